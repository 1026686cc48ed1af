/*
 * Runs a diagnosis through DiagnoseLib and records it in "<item Name>.txt" in the save folder,
 * returning that file's path or an exception message. Execute opens a synchronized, auto-flushing
 * writer that the callbacks share, then calls InitModule, StartDiagnose and StopDiagnose in that
 * order, logging each return code, and closes the writer. Progress percentages go to the callback
 * stored by UpdateMessage.
 */
using System;
using System.IO;
using LogTool.Model;
using System.ComponentModel.Composition;

namespace LogTool.Actions
{
    [Export("GetDiagnose", typeof(IAction))]
    class GetDiagnoseAction:IAction
    {
        private Action<string> _printLog;
        public TextWriter _streamWriter;

        public GetDiagnoseAction()
        {
            
        }

        

        public string Execute(OutputItem item)
        {
            try
            {
                if (item == null) return null;
                var savePath = MainViewModel.ShareInstance.GetCurrentSavePath();
                var path = Path.Combine(savePath, string.Format("{0}.txt", item.Name));
                // Any earlier report with the same name is removed, so each run starts a fresh
                // file.
                if (File.Exists(path)) File.Delete(path);
                if (_streamWriter != null)
                {
                    _streamWriter.Close();
                    _streamWriter.Dispose();
                }
                // Synchronized serializes writes from the callbacks, whatever thread they come
                // from, and AutoFlush puts each line on disk as it is written.
                _streamWriter= TextWriter.Synchronized(new StreamWriter(path) {AutoFlush = true});
                var ret = DiagnoseLib.InitModule(OnNativeDllCrashed, ProgressChanged);
                _streamWriter.WriteLine("InitModule {0}", ret);
                ret = DiagnoseLib.StartDiagnose(OnReportDiagnoseItemCallback);
                _streamWriter.WriteLine("StartDiagnose {0}", ret);
                ret = DiagnoseLib.StopDiagnose();
                _streamWriter.WriteLine("StopDiagnose {0}", ret);
                _streamWriter.Close();
                _streamWriter.Dispose();
                return path;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        void ProgressChanged(int progressPercentage)
        {
            // Example: a progress value of 42 is passed on as "42%".
            _printLog.Invoke(string.Format("{0}%",progressPercentage));
        }

        private void OnNativeDllCrashed(string minidumpFilePath)
        {
            _streamWriter.WriteLine("NativeDllCrashed {0}", minidumpFilePath);
        }

        private void OnReportDiagnoseItemCallback(string langCode, string value, string itemId, string parentId)
        {
            _streamWriter.WriteLine("{0}  {1}  {2}  {3}", itemId, langCode, parentId, value);
        }

        public void UpdateMessage(Action<string> action)
        {
            _printLog = action;
        }
    }
}
