using System;
using System.IO;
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
            var stubs = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            var path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(stubs)) Environment.SetEnvironmentVariable("PATH", stubs + System.IO.Path.PathSeparator + path);
            Environment.CurrentDirectory = Path;
        }

        public string Combine(params string[] parts)
        {
            return System.IO.Path.Combine(Path, System.IO.Path.Combine(parts));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDirectory;
            Directory.Delete(Path, true);
        }
    }
}
