/*
 * Runs Output on a view model wired to a small source tree and checks the save folder, the zip
 * variant and recovery after a failure. NewViewModel writes a file and a nested folder under the
 * given source, adds one TextBox input with a value, and adds three outputs: a file copy, a folder
 * copy and a diagnose item. A run is expected to create one subfolder under SavePath, which is why
 * the tests look it up with Single.
 */
using System;
using System.IO;
using System.Linq;
using LogTool.Model;
using LogTool.Model.OutputItemEx;
using Xunit;

namespace LogTool.Tests
{
    public class OutputTests : IDisposable
    {
        private readonly WorkDir _dir = new WorkDir();

        public void Dispose()
        {
            _dir.Dispose();
        }

        private MainViewModel NewViewModel(string source)
        {
            File.WriteAllText(Path.Combine(source, "app.log"), "log line");
            Directory.CreateDirectory(Path.Combine(source, "logs", "sub"));
            File.WriteAllText(Path.Combine(source, "logs", "sub", "a.log"), "a");

            var vm = new MainViewModel();
            vm.CommonConfig.SavePath = _dir.Combine("out");
            // The input's name and value are expected in Readme.txt as name:value.
            vm.InputConfig.Inputs.Add(new InputItem { Name = "游戏名", Type = InputType.TextBox, Value = "Demo" });
            vm.OutputConfig.Outputs.Add(new CopyLogEx { Name = "file", Type = OutputType.CopyFile, Parameter = Path.Combine(source, "app.log") });
            vm.OutputConfig.Outputs.Add(new CopyLogEx { Name = "folder", Type = OutputType.CopyFolder, Parameter = Path.Combine(source, "logs") });
            vm.OutputConfig.Outputs.Add(new OutputItem { Name = "diagnose", Type = OutputType.GetDiagnose });
            return vm;
        }

        [Fact]
        public void Output_WritesReadmeCopiesAndDiagnoseIntoSaveFolder()
        {
            var vm = NewViewModel(Directory.CreateDirectory(_dir.Combine("src")).FullName);

            vm.Output();

            var folder = Directory.GetDirectories(_dir.Combine("out")).Single();
            Assert.Contains("游戏名:Demo", File.ReadAllText(Path.Combine(folder, "Readme.txt")));
            var results = vm.OutputConfig.Outputs.Cast<OutputItem>().Select(m => m.Result).ToArray();
            Assert.Equal(Path.Combine(folder, "app.log"), results[0]);
            // A copied folder is placed under the item name, an underscore and the source folder's
            // name, and keeps its subfolders.
            Assert.Equal(Path.Combine(folder, "folder_logs"), results[1]);
            Assert.Equal(Path.Combine(folder, "diagnose.txt"), results[2]);
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "folder_logs", "sub", "a.log")));
            Assert.Contains(Environment.MachineName, File.ReadAllText(results[2]));
            // Output also starts a process that opens the folder; WaitForFile polls for up to
            // about five seconds for the log that process writes, which must contain the /select
            // argument with the folder.
            Assert.Contains("/select," + folder, _dir.WaitForFile("explorer.log"));
        }

        [Fact]
        public void Output_AfterAFailedOutput_RunsAgain()
        {
            var vm = NewViewModel(Directory.CreateDirectory(_dir.Combine("src")).FullName);
            // A file at the save path makes creating the save folder throw; once it is removed,
            // the second Output must run instead of being blocked by the first failure.
            File.WriteAllText(_dir.Combine("out"), "a file where the save folder goes");
            Assert.ThrowsAny<Exception>(() => vm.Output());
            File.Delete(_dir.Combine("out"));

            vm.Output();

            Assert.Single(Directory.GetDirectories(_dir.Combine("out")));
        }

        [Fact]
        public void Output_WithIsCompress_ZipsTheFolderWithPassword()
        {
            var vm = NewViewModel(Directory.CreateDirectory(_dir.Combine("src")).FullName);
            vm.CommonConfig.IsCompress = true;
            vm.CommonConfig.ZipPassword = "secret";

            vm.Output();

            var zipPath = Directory.GetFiles(_dir.Combine("out"), "*.zip").Single();
            // With compression on, only the zip stays and the folder is removed.
            Assert.Empty(Directory.GetDirectories(_dir.Combine("out")));
            using (var zip = Ionic.Zip.ZipFile.Read(zipPath))
            {
                zip.Password = "secret";
                var readme = zip.Single(e => e.FileName.EndsWith("Readme.txt"));
                using (var stream = new MemoryStream())
                {
                    readme.Extract(stream);
                    Assert.Contains("游戏名:Demo", System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                }
                Assert.Contains(zip.EntryFileNames, n => n.EndsWith("folder_logs/sub/a.log"));
                Assert.Contains(zip.EntryFileNames, n => n.EndsWith("diagnose.txt"));
                // Extraction must fail with a wrong password, which shows that the entries are
                // encrypted.
                zip.Password = "wrong";
                Assert.ThrowsAny<Exception>(() => readme.Extract(new MemoryStream()));
            }
        }
    }
}
