/*
 * Copies a whole directory, named by a CopyLogEx item's Parameter, into the save folder under
 * "<item Name>_<source folder name>", including every subfolder. It returns the destination path,
 * or the message of any exception. DirectoryCopy does the recursive work and creates each
 * destination level before filling it.
 */
using System;
using System.Collections.Generic;
using LogTool.Model;
using System.IO;
using System.ComponentModel.Composition;
using LogTool.Model.OutputItemEx;

namespace LogTool.Actions
{
    [Export("CopyFolder", typeof(IAction))]
    class CopyFolderAction : IAction
    {

        public string Execute(OutputItem outputItem)
        {
            try
            {
                var item = (CopyLogEx)(outputItem);
                var savePath = MainViewModel.ShareInstance.GetCurrentSavePath();
                var relativePath = item.Parameter;
                if (relativePath != null)
                    relativePath = MainViewModel.ExpandEnvironmentVariables(relativePath);
                var dirinfo = new DirectoryInfo(relativePath);
                var dirName = dirinfo.Name;
                // Example: Name "Game" with Parameter "%APPDATA%\Game\Logs" gives a destination
                // folder named "Game_Logs" under the save path.
                dirName = string.Format("{0}_{1}", item.Name, dirName);
                var path = Path.Combine(savePath, dirName);
                // This is the parent of the destination, which is the save folder itself; the
                // destination folder is created later by DirectoryCopy.
                var dirPath = Path.GetDirectoryName(path);
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
                DirectoryCopy(relativePath, path, true);
                return path;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the source directory does not exist, throw an exception.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory does not exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the file contents of the directory to copy.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file already present at the destination throws, which
                // aborts the rest of the copy and comes back from Execute as the returned message.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Each subfolder is copied depth-first into a same-named folder under the
                    // destination, and the flag is passed down so every level recurses.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        public void UpdateMessage(Action<string> action)
        {
            // Null is passed straight to the callback, so no progress text is reported.
            action.Invoke(null);
        }
    }
}
