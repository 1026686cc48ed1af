/*
 * Drives a WPF log-collection tool. The constructor registers the shared instance, builds a MEF
 * container from the executing assembly and loads three JSON config files. Output walks the
 * configured inputs and outputs, runs an IAction for each output and writes a Readme.txt summary
 * into a timestamped folder, then optionally zips and removes that folder. DeleteLogCommand stops
 * configured processes and services, deletes the files and folders named by copy outputs that
 * allow deletion, and writes an err.txt report. Path parameters pass through
 * ExpandEnvironmentVariables, which can splice in a registry value before expanding %VAR% tokens.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using LogTool.Actions;
using LogTool.Model;
using LogTool.Model.InputEx;
using LogTool.Model.OutputItemEx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;



namespace LogTool
{
    /// <summary>
    /// View model that holds the three configs plus busy and progress state; Output and DeleteLog
    /// both update Message, TotalProcess and CurrentProcess, and both set IsBusy for the length of
    /// their run.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by each constructor call, so it points at the most recently built instance; Compress
        /// reads the save path through it.
        /// </summary>
        public static MainViewModel ShareInstance { get; set; }

        public MainViewModel()
        {
            ShareInstance = this;
            // The catalog holds only the executing assembly, so every IAction that Output resolves
            // has to be exported from this assembly.
            var catalog = new AggregateCatalog();
            var currentAssemblyCatalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
            catalog.Catalogs.Add(currentAssemblyCatalog);

            Container = new CompositionContainer(catalog);

            // Fills this instance's MEF imports before the configs load, so imports are ready
            // before any config-driven work starts.
            Container.ComposeParts(this);
            LoadInputConfig();
            LoadOutputConfig();
            LoadCommonConfig();
        }

        /// <summary>
        /// Name of the current output folder; Output sets it before any path is built from it, and
        /// GetCurrentSavePath combines it with the expanded save path.
        /// </summary>
        private string currentDirName;

        #region property config

        public InputConfig InputConfig
        {
            get { return _InputConfig; }
            private set
            {
                _InputConfig = value;
                RaisePropertyChanged(() => InputConfig);

            }
        }
        public OutputConfig OutputConfig
        {
            get { return _OutputConfig; }
            set
            {
                _OutputConfig = value;
                RaisePropertyChanged(() => OutputConfig);

            }
        }
        public CommonConfig CommonConfig
        {
            get { return _CommonConfig; }
            set
            {
                _CommonConfig = value;
                RaisePropertyChanged(() => CommonConfig);

            }
        }
        #endregion

        #region property is busy
        /// <summary>
        /// True while Output or DeleteLog runs; Output returns early when it is set, and
        /// DeleteLogCommand cannot execute while it is set.
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }
        #endregion

        #region property message

        /// <summary>
        /// Step total for the progress display: inputs plus outputs in Output, and the number of
        /// copy items in DeleteLog.
        /// </summary>
        public double TotalProcess
        {
            get { return _TotalProcess; }
            set
            {
                _TotalProcess = value;
                RaisePropertyChanged(() => TotalProcess);
            }
        }

        public double CurrentProcess
        {
            get { return _CurrentProcess; }
            set
            {
                _CurrentProcess = value;
                RaisePropertyChanged(() => CurrentProcess);
            }
        }
        /// <summary>
        /// The <see cref="Message" /> property's name.
        /// </summary>
        public const string MessagePropertyName = "Message";

        private string message = null;

        /// <summary>
        /// Gets the Message property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                if (message == value)
                {
                    return;
                }

                message = value;
                RaisePropertyChanged(MessagePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SubMessage" /> property's name.
        /// </summary>
        public const string SubMessagePropertyName = "SubMessage";

        private string _subMessage = null;

        /// <summary>
        /// Gets the SubMessage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string SubMessage
        {
            get
            {
                return _subMessage;
            }

            set
            {
                if (_subMessage == value)
                {
                    return;
                }

                _subMessage = value;
                RaisePropertyChanged(SubMessagePropertyName);
            }
        }

        #endregion


        #region static fields   
        /// <summary>
        /// Static, so the container built by the latest constructor call is shared by every caller.
        /// </summary>
        public static CompositionContainer Container = null;
        private InputConfig _InputConfig;
        private OutputConfig _OutputConfig;
        private CommonConfig _CommonConfig;
        private bool _IsBusy;
        private double _TotalProcess;
        private double _CurrentProcess;
        /// <summary>
        /// Relative file names, so the config files are read and written in the process's working
        /// directory.
        /// </summary>
        const string inputSavePath = "inputConfig.json";
        const string outputSavePath = "outputConfig.json";
        const string commonSavePath = "commonConfig.json";
        #endregion

        #region public methods

        /// <summary>
        /// Elements of Inputs come back from JSON as untyped objects; this rebuilds each element
        /// into the concrete class its Type field names and swaps in the new collection.
        /// </summary>
        internal void LoadInputConfig()
        {
            InputConfig = JsonHelper.Deserialize<InputConfig>(inputSavePath);
            if (InputConfig != null && InputConfig.Inputs != null)
            {
                ObservableCollection<object> list = new ObservableCollection<object>();
                foreach (var item in InputConfig.Inputs)
                {
                    var obj = GetInputObj(item);
                    list.Add(obj);
                }
                InputConfig.Inputs = list;
            }
            // When deserialization yields null, an empty default config stands in, so later code
            // can dereference InputConfig.
            if (InputConfig == null)
                InputConfig = new LogTool.Model.InputConfig();
        }
        internal void SaveInputConfig(InputConfig config)
        {
            JsonHelper.Serialize<InputConfig>(inputSavePath, config);
        }

        /// <summary>
        /// Same rebuild as LoadInputConfig, using GetOutputObj so each output entry becomes the
        /// class its Action expects.
        /// </summary>
        internal void LoadOutputConfig()
        {
            OutputConfig = JsonHelper.Deserialize<OutputConfig>(outputSavePath);
            if (OutputConfig != null && OutputConfig.Outputs != null)
            {
                ObservableCollection<object> list = new ObservableCollection<object>();
                foreach (var item in OutputConfig.Outputs)
                {
                    var obj = GetOutputObj(item);
                    list.Add(obj);
                }
                OutputConfig.Outputs = list;
            }
            if (OutputConfig == null)
                OutputConfig = new OutputConfig();
        }

        /// <summary>
        /// Turns the element back into JSON text and deserializes it again as the class chosen by
        /// its Type; TextBox and Description share InputItem. Enum values without a case map to
        /// null, which is then added to the list as a null element.
        /// </summary>
        private object GetInputObj(dynamic item)
        {
            // Enum.Parse throws on a Type string that is not an InputType name, which aborts the
            // whole load.
            var type = (InputType)Enum.Parse(typeof(InputType), item.Type.ToString());
            string itemStr = item.ToString();
            switch (type)
            {
                case InputType.TextBox:
                case InputType.Description:
                    return JsonConvert.DeserializeObject<InputItem>(itemStr);
                case InputType.ReadOnly:
                    return JsonConvert.DeserializeObject<ReadOnlyEx>(itemStr);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Picks the concrete output class from Type: both copy kinds map to CopyLogEx, four info
        /// kinds share OutputItem, GetSystemLog maps to SystemLogEx and GetVersion to TargetFileEx.
        /// Other enum values map to null.
        /// </summary>
        private object GetOutputObj(dynamic item)
        {
            var type = (OutputType)Enum.Parse(typeof(OutputType), item.Type.ToString());
            string itemStr = item.ToString();
            switch (type)
            {
                case OutputType.CopyFile:
                case OutputType.CopyFolder:
                    return JsonConvert.DeserializeObject<CopyLogEx>(itemStr);
                case OutputType.GetSystemEnvironment:
                case OutputType.GetSimpleSystemEnvironment:
                case OutputType.GetProcessInformation:
                case OutputType.GetDiagnose:
                    return JsonConvert.DeserializeObject<OutputItem>(itemStr);
                case OutputType.GetSystemLog:
                    return JsonConvert.DeserializeObject<SystemLogEx>(itemStr);
                case OutputType.GetVersion:
                    return JsonConvert.DeserializeObject<TargetFileEx>(itemStr);
                default:
                    return null;
            }
        }

        internal void SaveOutputConfig(OutputConfig config)
        {
            JsonHelper.Serialize<OutputConfig>(outputSavePath, config);
        }

        /// <summary>
        /// CommonConfig has no nested collections, so it needs no rebuild; a null result is
        /// replaced by a default instance.
        /// </summary>
        internal void LoadCommonConfig()
        {
            CommonConfig = JsonHelper.Deserialize<CommonConfig>(commonSavePath);
            if (CommonConfig == null)
                CommonConfig = new LogTool.Model.CommonConfig();
        }
        internal void SaveCommonConfig(CommonConfig config)
        {
            JsonHelper.Serialize<CommonConfig>(commonSavePath, config);
        }


        /// <summary>
        /// Runs one collection pass: inputs first, each adding a Name:Value line, then outputs,
        /// each executed through its exported IAction. Writes Readme.txt, then either zips the
        /// folder or keeps it, saves the output config and selects the result in Explorer.
        /// Thread.Sleep and the UI dispatcher call imply it runs off the UI thread.
        /// </summary>
        internal void Output()
        {
            // A second call while a run is in progress does nothing.
            if (IsBusy) return;
            StringBuilder sb = new StringBuilder();
            // Example: with 3 inputs and 5 outputs the total is 8, and messages run from "0/8"
            // upward as CurrentProcess grows.
            TotalProcess = OutputConfig.Outputs.Count + InputConfig.Inputs.Count;

            CurrentProcess = 0;
            IsBusy = true;
            string directoryPath = null;
            try
            {

            foreach (dynamic item in InputConfig.Inputs)
            {
                Thread.Sleep(100);
                Message = string.Format("{0}/{1} Collecting {2}...", CurrentProcess, TotalProcess, item.Name);

                // When an input value equals either of these two strings, the entry assembly is
                // relaunched with the argument "d", application shutdown is queued on the UI
                // thread, and the input loop stops.
                if (item.Value == "log666" || item.Value == "l6")
                {
                    var entryAssembly = Assembly.GetEntryAssembly();
                    Process.Start(entryAssembly.Location, "d");
                    DispatcherHelper.CheckBeginInvokeOnUI(() => System.Windows.Application.Current.Shutdown());
                    break;
                }
                // Counted only after the special-value check, so a breaking item does not advance
                // the progress.
                CurrentProcess++;
                sb.AppendFormat("{0}:{1}", item.Name, item.Value);
                sb.AppendLine();
                sb.AppendLine();

            }

          
            // The folder name is fixed here, before any output runs, so every action writes under
            // the same directory.
            currentDirName = GetOutputName();
            Directory.CreateDirectory(GetCurrentSavePath());
            // Each element is cast to OutputItem, so every entry must be an OutputItem or derive
            // from it; a null left by GetOutputObj is not skipped here.
            foreach (OutputItem item in OutputConfig.Outputs)
            {
                string typeString = item.Type.ToString();
                Thread.Sleep(100);

                Message = string.Format("{0}/{1} Collecting {2}...", CurrentProcess, TotalProcess, item.Name);
                CurrentProcess++;
               
                // The MEF contract name is the enum name of the item's Type, such as "CopyFile",
                // so each OutputType used needs an IAction exported under exactly that name or
                // GetExportedValue throws.
                var action = Container.GetExportedValue<IAction>(typeString);
                // Hands the action a callback that writes its progress text into SubMessage.
                action.UpdateMessage(UpdateMessage);
                string result = action.Execute(item);
                // Stored on the item so GetOutputName can use it when building the zip name later
                // in this run.
                item.Result = result;
                sb.AppendFormat("{0}:{1}", item.Name, result );
                sb.AppendLine();
                sb.AppendLine();
            }

            // Written after all outputs so it holds every collected name with its input value or
            // action result, each entry followed by a blank line.
            var readmePath = Path.Combine(GetCurrentSavePath(), "Readme.txt");
            using (StreamWriter writer = new StreamWriter(readmePath))
            {
                writer.Write(sb.ToString());
            }

         
            // directoryPath ends up as either the zip file or the kept folder, and Explorer later
            // selects whichever it is.
            if (CommonConfig.IsCompress)
            {
                Message = "Compressing...";
                directoryPath = Compress();
            }
            else
            {
               directoryPath = GetCurrentSavePath();
            }

            // Persists the output config, whose items now carry the Result values set above.
            JsonHelper.Serialize<OutputConfig>(outputSavePath, _OutputConfig);
            }
            finally
            {
                // Cleared even when an action or the write throws, so the delete command becomes
                // available again.
                IsBusy = false;
            }
            // Runs only after a normal finish; if an exception escaped, directoryPath stays null
            // and Explorer is not opened.
            if (directoryPath != null)
                Process.Start("explorer.exe", "/select,\"" + directoryPath + "\"");

        }

        private void UpdateMessage(string msg)
        {
            SubMessage = msg;
        }

        /// <summary>
        /// Zips the current output folder into SavePath, deletes the folder and returns the path of
        /// the zip file.
        /// </summary>
        private string Compress()
        {
            string sourcePath = MainViewModel.ShareInstance.GetCurrentSavePath();
 


            string saveDirPath = ExpandEnvironmentVariables(CommonConfig.SavePath);


            // Computed again here, so the zip's timestamp is taken at compression time and can
            // differ from the folder name set in Output.
            var outputName = GetOutputName();
            string saveFilePath = Path.Combine(saveDirPath, outputName + ".zip");
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddProgress += new EventHandler<Ionic.Zip.AddProgressEventArgs>(Zip_AddProgress);
                zip.SaveProgress += new EventHandler<Ionic.Zip.SaveProgressEventArgs>(Zip_SaveProgress);
                // An empty or null password leaves the archive without a password.
                if (!string.IsNullOrEmpty(CommonConfig.ZipPassword))
                    zip.Password = CommonConfig.ZipPassword;
                
                zip.AddDirectory(sourcePath);
                zip.Save(saveFilePath);
                // Removing a freshly built delegate works because delegates compare by target and
                // method.
                zip.AddProgress -= new EventHandler<Ionic.Zip.AddProgressEventArgs>(Zip_AddProgress);

                zip.SaveProgress -= new EventHandler<Ionic.Zip.SaveProgressEventArgs>(Zip_SaveProgress);
            }
            // The source folder is removed with all contents once the zip has been saved, so only
            // the archive remains.
            Directory.Delete(sourcePath, true);
            return saveFilePath;
        }

        private void Zip_AddProgress(object sender, Ionic.Zip.AddProgressEventArgs e)
        {
        }

        /// <summary>
        /// Reports "saved/total" entry counts into SubMessage after each entry is written; other
        /// save events are ignored.
        /// </summary>
        private void Zip_SaveProgress(object sender, Ionic.Zip.SaveProgressEventArgs e)
        {
            if (e.EventType == Ionic.Zip.ZipProgressEventType.Saving_AfterWriteEntry)
                SubMessage = string.Format("{0}/{1}", e.EntriesSaved, e.EntriesTotal);
        }

        /// <summary>
        /// Builds "Prefix_values_timestamp". Example: PrefixName "Log", CompressFileNames
        /// "User,Version", input User with value "A1" and output Version with result "2.0" give
        /// "Log_A1_2.0_" followed by the yyyy_MM_dd_HH_mm_ss time.
        /// </summary>
        public string GetOutputName()
        {
            string concatStrings = null;

            // Names are matched exactly as split on commas, so a space after a comma becomes part
            // of the next name and it will not match.
            var compressFileNames = CommonConfig.CompressFileNames;
            if (compressFileNames != null)
            {
                StringBuilder sb = new StringBuilder();
                var names = compressFileNames.Split(',');
                if (names != null && names.Length > 0)
                {
                    // Each element is cast to InputItem, so this throws if an input entry is not
                    // an InputItem or derived from it.
                    foreach (var item in InputConfig.Inputs)
                    {
                        var inputItem = (InputItem)item;
                        if (names.Contains(inputItem.Name))
                            sb.AppendFormat("{0}_", inputItem.Value);
                    }
                    foreach (var item in OutputConfig.Outputs)
                    {
                        var outputItem = (OutputItem)item;
                        if (names.Contains(outputItem.Name))
                            sb.AppendFormat("{0}_", outputItem.Result);
                    }
                    concatStrings = sb.ToString();
                    // Trims the trailing separator so the joined values end cleanly before the
                    // separators added below.
                    if (concatStrings.EndsWith("_"))
                        concatStrings = concatStrings.Remove(concatStrings.Length - 1, 1);
                }
            }

            var prefixName = CommonConfig.PrefixName;
            if (!string.IsNullOrEmpty(prefixName))
                prefixName += "_";

            if (!string.IsNullOrEmpty(concatStrings))
                concatStrings += "_";

            // The timestamp goes to the second, so two runs in the same second produce the same
            // name.
            var name = string.Format("{0}{1}{2}", prefixName, concatStrings, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));


            return name;
        }

        /// <summary>
        /// Valid only after Output has set currentDirName; before that, the folder name is null.
        /// </summary>
        internal string GetCurrentSavePath()
        {
            string saveDirPath = ExpandEnvironmentVariables(CommonConfig.SavePath);
            var sourcePath = Path.Combine(saveDirPath, currentDirName);
            return sourcePath;
        }

        /// <summary>
        /// Opens Explorer on the expanded save directory.
        /// </summary>
        internal void OpenSaveDir()
        {
            string saveDirPath = ExpandEnvironmentVariables(CommonConfig.SavePath);
            Process.Start("explorer.exe", saveDirPath);
        }
        #endregion

        #region clear log fields method
        private RelayCommand _DeleteLogCommand;
        /// <summary>
        /// Built on first access and cached; after the user confirms, DeleteLog runs on a
        /// thread-pool thread so the UI stays responsive.
        /// </summary>
        public RelayCommand DeleteLogCommand
        {
            get
            {
                #region Get
                if (_DeleteLogCommand == null)
                {
                    _DeleteLogCommand = new RelayCommand(
                       () =>
                       {
                           var result = MessageBox.Show("Clean Logs?", "Confirm", MessageBoxButton.OKCancel);
                           if (result != MessageBoxResult.OK) return;
                           Task.Run(() => DeleteLog());
                        },
                       () =>
                       {
                           // Disables the command while a collection or delete run is in progress.
                           return !IsBusy;
                       });
                }
                return _DeleteLogCommand;
                #endregion
            }
        }

        /// <summary>
        /// Stops the configured processes, then the configured services, and only then deletes copy
        /// targets, which lets files held by those programs be removed. Every step's outcome goes
        /// into logSb.
        /// </summary>
        private void DeleteLog()
        {

            IsBusy = true;
            try
            {
            // Deferred query: it is evaluated once by Count() and again by the foreach below.
            var deleteItems = OutputConfig.Outputs.Select(m => (OutputItem)m).Where(m => m.Type == OutputType.CopyFile || m.Type == OutputType.CopyFolder);

            TotalProcess = deleteItems.Count();
            CurrentProcess = 0;
            StringBuilder logSb = new StringBuilder();

            #region Stop Process

            // Comma-separated list; each name is passed to StopProcess as it stands.
            string processNames = CommonConfig.StopProcessNames;
            if (!string.IsNullOrEmpty(processNames))
            {
                var names = processNames.Split(',');
                if (names != null && names.Length > 0)
                {
                    foreach (var name in names)
                    {
                        var result = StopProcess(name);
                        // A null or empty result from StopProcess means success, so the line reads
                        // like "stop process app.exe success"; otherwise it holds the exception
                        // text.
                        logSb.AppendFormat("stop process {0}", string.IsNullOrEmpty(result) ? name + " success" : result);
                        logSb.AppendLine();
                    }
                }
            }
            #endregion


            #region Stop Service
            string serviceNames = CommonConfig.StopServiceNames;
            if (!string.IsNullOrEmpty(serviceNames))
            {
                var names = serviceNames.Split(',');
                if (names != null && names.Length > 0)
                {
                    foreach (var name in names)
                    {
                        var result = StopService(name);
                        logSb.AppendFormat("stop services {0}", string.IsNullOrEmpty(result) ? name + " success" : result);
                        logSb.AppendLine();
                    }
                }
            }

            #endregion


            CopyLogEx outputItem = null;
            foreach (var item in deleteItems)
            {
                Thread.Sleep(100);
                Message = string.Format("{0}/{1} deleteing log {2}...", CurrentProcess, TotalProcess, item.Name);
                outputItem = item as CopyLogEx;
                // Items that are not CopyLogEx are skipped before the progress count increments.
                if (outputItem == null) continue;
                try
                {
                    var parameter = ExpandEnvironmentVariables(outputItem.Parameter);
                    switch (item.Type)
                    {
                        case OutputType.CopyFile:
                            // Deletes only when the expanded path exists and the item's CanDelete
                            // flag is set; otherwise nothing is logged for the item.
                            if (File.Exists(parameter) && outputItem.CanDelete)
                            {
                                File.Delete(parameter);
                                logSb.AppendFormat("Delete file {0} success", outputItem.Parameter);
                                logSb.AppendLine();
                            }
                            break;
                        case OutputType.CopyFolder:
                            if (Directory.Exists(parameter) && outputItem.CanDelete)
                            {
                                Directory.Delete(parameter, true);
                                logSb.AppendFormat("Delete folder {0} success", outputItem.Parameter);
                                logSb.AppendLine();
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failure on one item is logged with its unexpanded parameter and the loop
                    // continues with the next item.
                    logSb.AppendFormat("Delete Failed {0}", outputItem == null ? "null" : outputItem.Parameter);
                    logSb.AppendLine();
                    logSb.AppendLine(e.Message);
                    logSb.AppendLine();
                }
                CurrentProcess++;
            }

            // Success lines are logged too, so the report is written whenever any stop or delete
            // was attempted, not only on errors.
            if (logSb.Length > 0)
            {
                // Relative path, so err.txt is written to the working directory and overwrites any
                // earlier report.
                using (StreamWriter writer = new StreamWriter("err.txt"))
                {
                    writer.Write(logSb.ToString());
                    writer.Flush();
                }
                Process.Start("explorer.exe", "err.txt");
            }
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Returns null on success, or the exception text when the service cannot be found or
        /// stopped.
        /// </summary>
        private string StopService(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    // Stop is only requested for a running service; the call does not wait for the
                    // service to reach Stopped.
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                    }
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
            return null;
        }

        /// <summary>
        /// Kills every process with the given name and waits for each to exit; returns null on
        /// success or the exception text.
        /// </summary>
        private string StopProcess(string processName)
        {
            try
            {
                // GetProcessesByName expects the name without an extension, so "app.exe" becomes
                // "app".
                processName = processName.Replace(".exe", "");
                var allProcess = Process.GetProcessesByName(processName);
                if (allProcess != null && allProcess.Length > 0)
                {
                    foreach (var p in allProcess)
                    {
                        p.Kill();
                        p.WaitForExit();
                    }
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
            return null;

        }
        #endregion

        #region log transfor
        /// <summary>
        /// Resolves a path parameter in three steps: it substitutes a
        /// &lt;ROOT:subkey&lt;value&gt;&gt; registry lookup, drops "(x86)" on 32-bit Windows, then
        /// expands %VAR% tokens.
        /// </summary>
        internal static string ExpandEnvironmentVariables(string parameter)
        {

            // Greedy, so it spans from the first '<' to the last '>'. Example:
            // "<HKEY_LOCAL_MACHINE:SOFTWARE\X<Dir>>\logs" captures
            // "HKEY_LOCAL_MACHINE:SOFTWARE\X<Dir>", and the whole bracketed part is replaced by
            // that registry value.
            string pattern = "<(.*)>";
            Match match = Regex.Match(parameter, pattern);
            if (match.Groups.Count > 1)
            {
                var str = match.Groups[1].Value;
                var value = ReadRegedit(str);
                parameter = Regex.Replace(parameter, pattern, value);

            }
            // On 32-bit Windows there is no ProgramFiles(x86) variable, so "%ProgramFiles(x86)%"
            // is turned into "%ProgramFiles%" before expansion.
            if (!Environment.Is64BitOperatingSystem)
                if (parameter.Contains("(x86)"))
                {
                    parameter = parameter.Replace("(x86)", "");
                }

            var path = Environment.ExpandEnvironmentVariables(parameter);
            return path;

        }

        /// <summary>
        /// Reads one registry value. The text before ':' picks the hive, the text up to '&lt;' is
        /// the subkey and the text inside the brackets is the value name; for example
        /// "HKEY_CURRENT_USER:Software\X&lt;Dir&gt;" reads Dir under HKCU\Software\X.
        /// </summary>
        private static string ReadRegedit(string path)
        {
            try
            {
                string pattern = "(.*):(.*)<(.*)>";

                Match match = Regex.Match(path, pattern);
                if (match.Groups.Count < 4) return null;
                string rootKey = match.Groups[1].Value;

                path = match.Groups[2].Value;
                string key = match.Groups[3].Value;
                string value = null;
                // Hive names must match one of these exactly; any other name leaves value null.
                switch (rootKey)
                {
                    case "HKEY_CLASSES_ROOT":
                        Microsoft.Win32.RegistryKey resultCR = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(path);
                        value = resultCR.GetValue(key).ToString();
                        break;
                    case "HKEY_CURRENT_USER":
                        Microsoft.Win32.RegistryKey resultCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path);
                        value = resultCU.GetValue(key).ToString();
                        break;
                    case "HKEY_LOCAL_MACHINE":
                        Microsoft.Win32.RegistryKey resultLoc = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
                        value = resultLoc.GetValue(key).ToString();
                        break;
                    case "HKEY_USERS":
                        Microsoft.Win32.RegistryKey resultUsers = Microsoft.Win32.Registry.Users.OpenSubKey(path);
                        value = resultUsers.GetValue(key).ToString();
                        break;
                    case "HKEY_CURRENT_CONFIG":
                        Microsoft.Win32.RegistryKey resultCC = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(path);
                        value = resultCC.GetValue(key).ToString();
                        break;
                }
                return value;
            }
            catch (Exception)
            {
                // A missing subkey or value makes the chained calls throw, and this catch turns
                // that failure into a null result.
                return null;
            }
        }
        #endregion
    }
}
