/*
 * Checks how MainViewModel stores its three configs and how its private DeleteLog cleans up. The
 * round-trip test saves the output, input and common configs through one view model and reads them
 * through a new one, which loads them when constructed from the working directory that WorkDir
 * sets. The derived item types must come back as themselves, not as their base types. The
 * DeleteLog tests call the private method by reflection and read err.txt, the report it writes to
 * the current directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using LogTool.Model;
using LogTool.Model.InputEx;
using LogTool.Model.OutputItemEx;
using Xunit;

namespace LogTool.Tests
{
    public class ConfigTests : IDisposable
    {
        private readonly WorkDir _dir = new WorkDir();

        public void Dispose()
        {
            _dir.Dispose();
        }

        [Fact]
        public void SavedConfigs_LoadBackWithTheirItemTypes()
        {
            var vm = new MainViewModel();
            var outputs = new OutputConfig();
            outputs.Outputs.Add(new CopyLogEx { Name = "file", Type = OutputType.CopyFile, Parameter = "%TEMP%\\a.log", CanDelete = false });
            outputs.Outputs.Add(new CopyLogEx { Name = "folder", Type = OutputType.CopyFolder, Parameter = "logs" });
            outputs.Outputs.Add(new TargetFileEx { Name = "version", Type = OutputType.GetVersion, Parameter = "app.exe" });
            outputs.Outputs.Add(new SystemLogEx { Name = "log", Type = OutputType.GetSystemLog, LogPath = "System", CleanLog = true });
            // The four types without a parameter are stored as a plain OutputItem, each named
            // after its enum value.
            foreach (var type in new[] { OutputType.GetSystemEnvironment, OutputType.GetSimpleSystemEnvironment, OutputType.GetProcessInformation, OutputType.GetDiagnose })
                outputs.Outputs.Add(new OutputItem { Name = type.ToString(), Type = type });
            var inputs = new InputConfig();
            inputs.Inputs.Add(new InputItem { Name = "游戏名", Type = InputType.TextBox });
            inputs.Inputs.Add(new InputItem { Name = "请填写以下信息", Type = InputType.Description });
            inputs.Inputs.Add(new ReadOnlyEx { Name = "系统", Type = InputType.ReadOnly, Value = "Windows", IsReadOnly = true });
            vm.SaveOutputConfig(outputs);
            vm.SaveInputConfig(inputs);
            vm.SaveCommonConfig(new CommonConfig { SavePath = "logs_out", IsCompress = true, ZipPassword = "pw", CompressFileNames = "游戏名", PrefixName = "LT" });

            // A second instance reads back the files just saved, so nothing checked below comes
            // from the first instance's memory.
            var loaded = new MainViewModel();

            var items = loaded.OutputConfig.Outputs.ToArray();
            // Order is kept, and each entry comes back as the exact runtime type it was saved as.
            Assert.Equal(new[] { typeof(CopyLogEx), typeof(CopyLogEx), typeof(TargetFileEx), typeof(SystemLogEx), typeof(OutputItem), typeof(OutputItem), typeof(OutputItem), typeof(OutputItem) }, items.Select(m => m.GetType()));
            Assert.Equal(OutputType.GetDiagnose, ((OutputItem)items[7]).Type);
            Assert.Equal("%TEMP%\\a.log", ((CopyLogEx)items[0]).Parameter);
            Assert.False(((CopyLogEx)items[0]).CanDelete);
            // The second item never set CanDelete, so true here is the value a new CopyLogEx
            // starts with.
            Assert.True(((CopyLogEx)items[1]).CanDelete);
            Assert.Equal("app.exe", ((TargetFileEx)items[2]).Parameter);
            Assert.Equal("System", ((SystemLogEx)items[3]).LogPath);
            Assert.True(((SystemLogEx)items[3]).CleanLog);
            var readOnly = Assert.IsType<ReadOnlyEx>(loaded.InputConfig.Inputs[2]);
            Assert.Equal("Windows", readOnly.Value);
            Assert.True(readOnly.IsReadOnly);
            Assert.Equal(InputType.Description, Assert.IsType<InputItem>(loaded.InputConfig.Inputs[1]).Type);
            // All five common fields are compared at once as one string joined in the order
            // listed.
            Assert.Equal("logs_out|True|pw|游戏名|LT", string.Join("|", loaded.CommonConfig.SavePath, loaded.CommonConfig.IsCompress, loaded.CommonConfig.ZipPassword, loaded.CommonConfig.CompressFileNames, loaded.CommonConfig.PrefixName));
        }

        [Fact]
        public void DeleteLog_StopsProcesses_DeletesWhatMayBeDeleted_AndReports()
        {
            var file = _dir.Combine("app.log");
            File.WriteAllText(file, "log");
            var folder = Directory.CreateDirectory(_dir.Combine("logs")).FullName;
            var name = "lt" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // Copying sleep under a random name gives a process whose name is unique to this run,
            // so stopping by name can reach nothing else.
            File.Copy("/bin/sleep", _dir.Combine(name));
            var process = Process.Start(new ProcessStartInfo(_dir.Combine(name), "60") { UseShellExecute = false });
            try
            {
                var vm = new MainViewModel();
                // The configured name carries .exe while the running process does not, so the stop
                // step has to match names without the extension, yet the report still names it
                // with .exe.
                vm.CommonConfig.StopProcessNames = name + ".exe";
                vm.OutputConfig.Outputs.Add(new CopyLogEx { Name = "file", Type = OutputType.CopyFile, Parameter = file, CanDelete = true });
                // The file item allows deletion and the folder item forbids it, so the file is
                // expected gone and the folder kept and left out of the report.
                vm.OutputConfig.Outputs.Add(new CopyLogEx { Name = "folder", Type = OutputType.CopyFolder, Parameter = folder, CanDelete = false });

                typeof(MainViewModel).GetMethod("DeleteLog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

                Assert.False(File.Exists(file));
                Assert.True(Directory.Exists(folder));
                // The wait is bounded at five seconds; the finally block kills the process if
                // stopping it failed.
                Assert.True(process.WaitForExit(5000));
                var report = File.ReadAllText(_dir.Combine("err.txt"));
                Assert.Contains("stop process " + name + ".exe success", report);
                Assert.Contains("Delete file " + file + " success", report);
                Assert.DoesNotContain("Delete folder", report);
            }
            finally
            {
                if (!process.HasExited) process.Kill();
            }
        }

        [Fact]
        public void DeleteLog_WhenTheReportCannotBeWritten_IsNoLongerBusy()
        {
            // A directory named err.txt makes writing the report fail.
            Directory.CreateDirectory(_dir.Combine("err.txt"));
            var vm = new MainViewModel();
            vm.CommonConfig.StopProcessNames = "lt-none.exe";

            Assert.ThrowsAny<Exception>(() => typeof(MainViewModel).GetMethod("DeleteLog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null));

            // IsBusy must be cleared even when DeleteLog ends in an exception.
            Assert.False(vm.IsBusy);
        }
    }
}
