/*
 * Writes one line per running process with its ID, name, working-set bytes and start time,
 * disposing each Process once its line is written.
 */
using System;
using System.Diagnostics;
using System.IO;
using LogTool.Model;
using System.ComponentModel.Composition;

namespace LogTool.Actions
{
    /// <summary>
    /// 列出运行中的进程：ID、名称、内存、启动时间
    /// </summary>
    [Export("GetProcessInformation", typeof(IAction))]
    class GetProcessInformationAction : WriteTextAction
    {
        protected override void Write(OutputItem item, TextWriter writer)
        {
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    string startTime = null;
                    // StartTime can throw for a process the current account may not inspect or one
                    // that has exited; the error is ignored and the null prints as an empty
                    // column.
                    try
                    {
                        startTime = process.StartTime.ToString();
                    }
                    catch (Exception)
                    {
                    }
                    writer.WriteLine("{0}  {1}  {2}  {3}", process.Id, process.ProcessName, process.WorkingSet64, startTime);
                }
            }
        }
    }
}
