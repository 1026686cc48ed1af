// Stand-in for the vendor's native diagnose library, which is not available here.
// It reports a few items read from this machine, with progress, through the callbacks LogTool hands in.
using System;

namespace LogTool.Actions
{
    static class DiagnoseLib
    {
        private static Action<int> _progress;

        public static int InitModule(Action<string> crashed, Action<int> progress)
        {
            _progress = progress;
            return 0;
        }

        public static int StartDiagnose(Action<string, string, string, string> report)
        {
            var items = new[]
            {
                new[] { "OSVersion", Environment.OSVersion.ToString() },
                new[] { "MachineName", Environment.MachineName },
                new[] { "ProcessorCount", Environment.ProcessorCount.ToString() },
            };
            for (int i = 0; i < items.Length; i++)
            {
                report(items[i][0], items[i][1], (i + 1).ToString(), "0");
                _progress((i + 1) * 100 / items.Length);
            }
            return 0;
        }

        public static int StopDiagnose()
        {
            return 0;
        }
    }
}
