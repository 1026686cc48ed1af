/*
 * Copies the single file named by a CopyLogEx item's Parameter into the current save folder and
 * returns the new path, or the exception message on any failure; it is exported to MEF as an
 * IAction under the contract name "CopyFile".
 */
using System;
using LogTool.Model;
using System.IO;
using System.ComponentModel.Composition;
using LogTool.Model.OutputItemEx;

namespace LogTool.Actions
{
    [Export("CopyFile", typeof(IAction))]
    class CopyFileAction : IAction
    {

        public string Execute(OutputItem outputItem)
        {
            try
            {
                var item = (CopyLogEx)outputItem;
                var savePath = MainViewModel.ShareInstance.GetCurrentSavePath();
                var relativePath = item.Parameter;
                if (relativePath != null) relativePath = MainViewModel.ExpandEnvironmentVariables(relativePath);
                var name = Path.GetFileName(relativePath);
                // Only the file name is kept, so "%TEMP%\app\x.log" lands as savePath\x.log; a
                // file already there makes File.Copy throw, and that message is returned.
                var path = Path.Combine(savePath, name);
                var directoryName = Path.GetDirectoryName(path);
                if (!Directory.Exists(directoryName))
                    Directory.CreateDirectory(directoryName);
                File.Copy(relativePath, path);
                return path;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public void UpdateMessage(Action<string> action)
        {
            // Null is passed straight to the callback, so this action reports no progress text.
            action.Invoke(null);
        }
    }
}
