using System;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogTool.Tests
{
    /// <summary>
    /// A temporary working directory for MainViewModel's config files, with stubs/ at the front of PATH.
    /// </summary>
    public class WorkDir : IDisposable
    {
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        public readonly string Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "logtool_" + Guid.NewGuid().ToString("N"))).FullName;

        public WorkDir()
        {
            // The stubs folder is found relative to the test build output folder.
            var stubs = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            var path = Environment.GetEnvironmentVariable("PATH");
            // PATH is process-wide, and the prefix check stops it growing with each new instance.
            if (!path.StartsWith(stubs)) Environment.SetEnvironmentVariable("PATH", stubs + System.IO.Path.PathSeparator + path);
            // The current directory is process-wide too, which is why test parallelization is off.
            Environment.CurrentDirectory = Path;
        }

        public string Combine(params string[] parts)
        {
            return System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));
        }

        /// <summary>
        /// The text of a file that a process started by the code under test writes, once it is there.
        /// </summary>
        public string WaitForFile(string name)
        {
            var path = Combine(name);
            // This polls for at most 50 × 100 ms = 5 s. If the file never shows up, ReadAllText
            // throws.
            for (int i = 0; i < 50 && !File.Exists(path); i++) Thread.Sleep(100);
            // This gives the writer time to finish the file after it first appears.
            Thread.Sleep(100);
            return File.ReadAllText(path);
        }

        public void Dispose()
        {
            // Restore the directory first, because a directory in use as the current directory
            // can't be deleted.
            Environment.CurrentDirectory = _oldDirectory;
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
                // explorer.exe, started by Output(), may still be writing its log here
            }
        }
    }
}
