/*
 * Returns a file's version string as the result rather than writing a file; the item's Parameter,
 * with environment variables expanded, is the file path.
 */
using System;
using System.Diagnostics;
using LogTool.Model;
using System.ComponentModel.Composition;
using LogTool.Model.OutputItemEx;

namespace LogTool.Actions
{
    /// <summary>
    /// 读取程序的文件版本，结果即版本号
    /// </summary>
    [Export("GetVersion", typeof(IAction))]
    class GetVersionAction : IAction
    {
        public string Execute(OutputItem outputItem)
        {
            try
            {
                var item = (TargetFileEx)(outputItem);
                var path = MainViewModel.ExpandEnvironmentVariables(item.Parameter);
                return FileVersionInfo.GetVersionInfo(path).FileVersion;
            }
            catch (Exception ex)
            {
                // A wrong item type or an unreadable file returns the exception message, which
                // callers receive just like a version string.
                return ex.Message;
            }
        }

        public void UpdateMessage(Action<string> action)
        {
            action.Invoke(null);
        }
    }
}
