/*
 * Runs the output actions end to end through MainViewModel: each test adds one item to
 * OutputConfig, calls Output, and checks the item's Result and the files written. Every test gets
 * a fresh WorkDir, which becomes the current directory, and a save path inside it, so the config
 * files and the output land in a temporary folder that Dispose removes. The tests change
 * process-wide state such as the registry, event log sources and environment variables, so they
 * rely on test parallelization being turned off for the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LogTool.Model;
using LogTool.Model.OutputItemEx;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace LogTool.Tests
{
    public class ActionTests : IDisposable
    {
        private readonly WorkDir _dir = new WorkDir();
        private readonly MainViewModel _vm = new MainViewModel();

        public ActionTests()
        {
            // Pointing SavePath inside the work directory keeps each run's output within what
            // Dispose deletes.
            _vm.CommonConfig.SavePath = _dir.Combine("out");
        }

        public void Dispose()
        {
            _dir.Dispose();
        }

        /// <summary>
        /// Items accumulate in OutputConfig across calls within one test; only the Result of the
        /// item passed in is returned.
        /// </summary>
        private string Output(OutputItem item)
        {
            _vm.OutputConfig.Outputs.Add(item);
            _vm.Output();
            return item.Result;
        }

        [Fact]
        public void GetVersion_ReadsFileVersionFromRegistryPath_AndNamesTheOutput()
        {
            // A random subkey name keeps runs from colliding, and the finally block deletes it
            // even when an assertion fails.
            var key = @"Software\LogToolTest_" + Guid.NewGuid().ToString("N");
            using (var registryKey = Registry.CurrentUser.CreateSubKey(key))
            {
                // The value ends with a separator because the parameter below puts the file name
                // directly after the registry reference, with nothing between them.
                registryKey.SetValue("Dir", Path.GetDirectoryName(typeof(JsonConvert).Assembly.Location) + Path.DirectorySeparatorChar);
            }
            try
            {
                // CompressFileNames names the item whose result becomes part of the output name.
                _vm.CommonConfig.CompressFileNames = "版本";
                _vm.CommonConfig.PrefixName = "LogTool";
                var item = new TargetFileEx { Name = "版本", Type = OutputType.GetVersion, Parameter = "<HKEY_CURRENT_USER:" + key + "<Dir>>Newtonsoft.Json.dll" };

                var version = Output(item);

                Assert.Equal(typeof(JsonConvert).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, version);
                // The expected name is the prefix, the version read from the file, then a
                // timestamp made of a four-digit year and five two-digit fields, all joined by
                // underscores.
                Assert.Matches("^LogTool_" + Regex.Escape(version) + @"_\d{4}(_\d\d){5}$", _vm.GetOutputName());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void GetSystemLog_WritesEntriesAndCleansTheLog()
        {
            // This variable points Mono's EventLog at a local directory store, so creating a
            // source and writing entries needs no system log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _dir.Combine("eventlog"));
            EventLog.CreateEventSource("LogToolTest", "LogToolTestLog");
            EventLog.WriteEntry("LogToolTest", "first entry");
            EventLog.WriteEntry("LogToolTest", "second entry", EventLogEntryType.Warning);

            var path = Output(new SystemLogEx { Name = "log", Type = OutputType.GetSystemLog, LogPath = "LogToolTestLog", CleanLog = true });

            var text = File.ReadAllText(path);
            Assert.Contains("first entry", text);
            // Each entry is expected as its type, source and message separated by two spaces.
            Assert.Contains("Warning  LogToolTest  second entry", text);
            using (var log = new EventLog("LogToolTestLog"))
            {
                // With CleanLog set, the log must be empty after it has been written out.
                Assert.Empty(log.Entries);
            }
        }

        [Fact]
        public void EnvironmentActions_WriteTheSummary_AndTheFullOneAddsVariables()
        {
            Environment.SetEnvironmentVariable("LOGTOOL_TEST_VARIABLE", "set by the test");
            var simple = Output(new OutputItem { Name = "simple", Type = OutputType.GetSimpleSystemEnvironment });
            var full = Output(new OutputItem { Name = "full", Type = OutputType.GetSystemEnvironment });

            Assert.Contains("MachineName: " + Environment.MachineName, File.ReadAllText(simple));
            // The simple summary must leave out the variable set above, while the full one lists
            // it as name=value.
            Assert.DoesNotContain("LOGTOOL_TEST_VARIABLE", File.ReadAllText(simple));
            Assert.Contains("MachineName: " + Environment.MachineName, File.ReadAllText(full));
            Assert.Contains("LOGTOOL_TEST_VARIABLE=set by the test", File.ReadAllText(full));
        }

        [Fact]
        public void GetProcessInformation_ListsThisProcess()
        {
            var path = Output(new OutputItem { Name = "processes", Type = OutputType.GetProcessInformation });

            var id = Process.GetCurrentProcess().Id.ToString();
            // Process lines start with the id followed by two spaces; matching that prefix keeps
            // an id from matching a longer id that begins with the same digits.
            Assert.Contains(File.ReadAllLines(path), line => line.StartsWith(id + "  "));
        }

        [Fact]
        public void Output_WithOnlyGetDiagnose_CreatesTheSaveFolder()
        {
            // A GetDiagnose item on its own must still produce the save folder and Readme.txt; its
            // result is diagnose.txt there, and the text includes the StopDiagnose return code.
            var path = Output(new OutputItem { Name = "diagnose", Type = OutputType.GetDiagnose });

            Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "diagnose.txt"), path);
            Assert.Contains("StopDiagnose 0", File.ReadAllText(path));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(path), "Readme.txt")));
        }
    }
}
