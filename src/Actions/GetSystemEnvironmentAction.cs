/*
 * Two exported actions write system facts into the text file that WriteTextAction opens. The
 * simple one writes six labelled lines. The full one first writes those same six lines, then a
 * blank line and every environment variable as NAME=value, then another blank line and one line
 * per ready drive giving its name, format, total size and free space in bytes.
 */
using System;
using System.Collections;
using System.IO;
using LogTool.Model;
using System.ComponentModel.Composition;

namespace LogTool.Actions
{
    /// <summary>
    /// 系统概要：系统版本、位数、机器名、用户名、处理器数、CLR 版本
    /// </summary>
    [Export("GetSimpleSystemEnvironment", typeof(IAction))]
    class GetSimpleSystemEnvironmentAction : WriteTextAction
    {
        protected override void Write(OutputItem item, TextWriter writer)
        {
            writer.WriteLine("OSVersion: {0}", Environment.OSVersion);
            writer.WriteLine("Is64BitOperatingSystem: {0}", Environment.Is64BitOperatingSystem);
            writer.WriteLine("MachineName: {0}", Environment.MachineName);
            writer.WriteLine("UserName: {0}", Environment.UserName);
            writer.WriteLine("ProcessorCount: {0}", Environment.ProcessorCount);
            writer.WriteLine("CLRVersion: {0}", Environment.Version);
        }
    }

    /// <summary>
    /// 系统概要，加上所有环境变量和各个就绪的磁盘
    /// </summary>
    [Export("GetSystemEnvironment", typeof(IAction))]
    class GetSystemEnvironmentAction : GetSimpleSystemEnvironmentAction
    {
        protected override void Write(OutputItem item, TextWriter writer)
        {
            // Calling the parent first makes both outputs begin with identical lines.
            base.Write(item, writer);
            writer.WriteLine();
            foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
            {
                writer.WriteLine("{0}={1}", variable.Key, variable.Value);
            }
            writer.WriteLine();
            foreach (var drive in DriveInfo.GetDrives())
            {
                // DriveFormat and the size properties throw IOException on a drive that is not
                // ready, so such drives are skipped.
                if (!drive.IsReady) continue;
                writer.WriteLine("{0}  {1}  {2}  {3}", drive.Name, drive.DriveFormat, drive.TotalSize, drive.AvailableFreeSpace);
            }
        }
    }
}
