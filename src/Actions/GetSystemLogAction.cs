/*
 * Writes every entry of the event log named by the item's LogPath, one line each with time, type,
 * source and message.
 */
using System.Diagnostics;
using System.IO;
using LogTool.Model;
using System.ComponentModel.Composition;
using LogTool.Model.OutputItemEx;

namespace LogTool.Actions
{
    /// <summary>
    /// 导出系统事件日志，可在收集后清理
    /// </summary>
    [Export("GetSystemLog", typeof(IAction))]
    class GetSystemLogAction : WriteTextAction
    {
        protected override void Write(OutputItem outputItem, TextWriter writer)
        {
            var item = (SystemLogEx)(outputItem);
            using (var log = new EventLog(item.LogPath))
            {
                foreach (EventLogEntry entry in log.Entries)
                {
                    writer.WriteLine("{0}  {1}  {2}  {3}", entry.TimeGenerated, entry.EntryType, entry.Source, entry.Message);
                }
                // Clearing comes only after the whole log has been written, so entries are saved
                // before CleanLog removes them.
                if (item.CleanLog) log.Clear();
            }
        }
    }
}
