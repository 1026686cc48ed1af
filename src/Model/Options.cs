/*
 * Configuration model edited in the property grids and serialized with Newtonsoft.Json.
 * OutputConfig and InputConfig hold lists typed as object so that subclasses fit. InputItem and
 * OutputItem carry Name and Type, and the InputEx and OutputItemEx subclasses add the fields each
 * type needs. Attributes set each property's grid category, label, editor and visibility. Setters
 * raise PropertyChanged so bound views refresh, and OutputItem.Copy moves matching public
 * properties between item types when the type changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace LogTool.Model
{
    public class OutputConfig : ObservableObject
    {
        /// <summary>
        /// The list is typed as object so CopyLogEx, SystemLogEx, TargetFileEx and plain OutputItem
        /// instances can share it.
        /// </summary>
        private ObservableCollection<object> _Outputs = new ObservableCollection<Object>();
        public ObservableCollection<Object> Outputs
        {
            get { return _Outputs;}
            set
            {
                // Replacing the whole collection raises Outputs so bindings re-read it; changes
                // inside the collection are reported by the ObservableCollection itself.
                _Outputs = value;
                RaisePropertyChanged(() => Outputs);
            }
        }
    }

    public class InputConfig : ObservableObject
    {
        private ObservableCollection<object> _Inputs = new ObservableCollection<Object>();
        public ObservableCollection<Object> Inputs
        {
            get { return _Inputs;}
            set
            {
                _Inputs = value;
                RaisePropertyChanged(() => Inputs);
            }
        }
    }

    public class InputItem : ObservableObject
    {
        private string _Name;
        [Category("必填项")]
        [DisplayName("名称")]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Type decides which subclass ConfigWindow builds and which DataTemplate
        /// InputDataTemplateSelector returns.
        /// </summary>
        private InputType _Type;
        [DisplayName("类型")]
        [Description("不同类型有不同的作用")]
        [Category("必填项")]
        public InputType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        private string _Value;
        /// <summary>
        /// Value is hidden from the grid on the base class, and ReadOnlyEx redeclares it with
        /// Browsable(true), so only read-only items show it in the grid.
        /// </summary>
        [Category("选填项")]
        [Browsable(false)]
        [DisplayName("结果")]
        public virtual string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged(() => Value);
            }
        }
    }

    namespace InputEx
    {
        class ReadOnlyEx : InputItem
        {
            /// <summary>
            /// When true, InputDataTemplateSelector disables the item's container.
            /// </summary>
            private bool _IsReadOnly;
            [DisplayName("是否只读")]
            [Category("必填项")]
            public bool IsReadOnly
            {
                get { return _IsReadOnly; }
                set
                {
                    _IsReadOnly = value;
                    RaisePropertyChanged(() => IsReadOnly);
                }
            }

            private string _Value;
            [Category("其他参数")]
            [Browsable(true)]
            [DisplayName("显示文字")]
            public new string Value
            {
                get { return _Value; }
                set
                {
                    _Value = value;
                    RaisePropertyChanged(() => Value);
                }
            }

        }
    }


    /// <summary>
    /// One collection step: Type selects the subclass and its extra fields, and Name also names
    /// outputs such as the GetDiagnose report file and the CopyFolder target folder.
    /// </summary>
    public class OutputItem : ObservableObject
    {
        private string _Name;
        [Category("类型")]
        [DisplayName("名称")]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private OutputType _Type;
        [DisplayName("类型")]
        [Description("不同类型有不同的作用")]
        [Category("类型")]
        public OutputType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        private string _Result;
        /// <summary>
        /// JsonIgnore keeps this runtime-only value out of saved configs, and Browsable(false)
        /// keeps it off the grid.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public string Result
        {
            get { return _Result; }
            set 
            { 
                _Result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        /// <summary>
        /// Uses reflection to copy each public instance property of source, read from its runtime
        /// type, onto the same-named property of target. A property that fails is skipped by the
        /// empty catch: one absent on target (GetProperty yields null), read-only, or of another
        /// type. Example: copying a CopyLogEx to a plain OutputItem passes Name, Type and Result
        /// and drops Parameter and CanDelete.
        /// </summary>
        public static void Copy(Object source, Object target)
        {
            var properties = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var item in properties)
            {
                try
                {
                    var value = item.GetValue(source);
                    var name = item.Name;
                    target.GetType().GetProperty(name).SetValue(target,value);
                }
                catch (Exception)
                {
                    
                }    
            }

        }

    }

    namespace OutputItemEx
    {
        class SystemLogEx : OutputItem
        {
            /// <summary>
            /// The default is "Application"; per the description, it names an event log such as
            /// System or Security.
            /// </summary>
            private string logPath = "Application";
            [DisplayName("日志类型")]
            [Description("Application、System、Security等")]
            [Category("其他选项")]
            public string LogPath
            {
                get { return logPath; }
                set {
                    // Setters in these subclasses return early on an unchanged value, so no
                    // redundant PropertyChanged is raised.
                    if (logPath == value) return;
                    logPath = value;
                    RaisePropertyChanged(LogPathPropertyName);
                }
            }
            public const string LogPathPropertyName = "LogPath";

            private bool cleanLog = false;
            [DisplayName("收集后清理日志")]
            [Category("其他选项")]
            public bool CleanLog
            {
                get { return cleanLog; }
                set {
                    if (cleanLog == value) return;
                    cleanLog = value;
                    RaisePropertyChanged(CleanLogPropertyName);
                }
            }
            public const string CleanLogPropertyName = "CleanLog";
        }

        public class CopyLogEx : OutputItem
        {
            private string _Parameter;
            /// <summary>
            /// New copy items are deletable by default.
            /// </summary>
            private bool canDelete = true;
            public CopyLogEx()
            {
                
            }
            /// <summary>
            /// Builds a CopyLogEx from any item by copying its same-named public properties; fields
            /// the source lacks keep their defaults, so CanDelete stays true.
            /// </summary>
            public CopyLogEx(OutputItem item)
            {
                OutputItem.Copy(item, this);
            }

            [DisplayName("是否可以清理")]
            [Description("True清理日志，会删除掉")]
            [Category("其他选项")]
            public bool CanDelete
            {
                get { return canDelete; }
                set {
                    if (canDelete == value) return;
                    canDelete = value;
                    RaisePropertyChanged(CanDeletePropertyName);
                }
            }
            public const string CanDeletePropertyName = "CanDelete";

            /// <summary>
            /// The FileNameEditor gives a file picker in the grid, and CopyFileAction and
            /// CopyFolderAction expand environment variables in this value before using it as the
            /// source path.
            /// </summary>
            [DisplayName("拷贝路径")]
            [Category("其他选项")]
            [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string Parameter
            {
                get { return _Parameter; }
                set 
                {
                    _Parameter = value;
                    RaisePropertyChanged(() => Parameter);
                }
            }
        }

        public class TargetFileEx : OutputItem
        {
            private string _Parameter;
            public TargetFileEx() { }
            /// <summary>
            /// This uses the same by-name copy as CopyLogEx, so a Parameter entered for CopyFile
            /// survives a switch to GetVersion.
            /// </summary>
            public TargetFileEx(OutputItem item)
            {
                OutputItem.Copy(item, this);
            }

            [DisplayName("程序位置")]
            [Category("其他选项")]
            [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public string Parameter
            {
                get { return _Parameter; }
                set 
                {
                    _Parameter = value;
                    RaisePropertyChanged(() => Parameter);
                }
            }
        }
    }

    public class CommonConfig : ObservableObject
    {
        /// <summary>
        /// Default output folder; the grid edits it with a folder picker.
        /// </summary>
        private string _SavePath = @"C:\OutputLogs";

       [DisplayName("输出日志位置")]  
       [Category("必填项")]
       [Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
       public string SavePath 
       {
           get { return _SavePath; }
           set 
           {
               _SavePath = value;
               RaisePropertyChanged(() => SavePath);
           }
       }

        /// <summary>
        /// Whether a compressed archive is produced, per its label; it is off by default.
        /// </summary>
        private bool isCompress = false;
        [DisplayName("是否生成压缩包")]
        public bool IsCompress 
        {
            get { return isCompress; }
            set {
                if (isCompress == value) return;
                isCompress = value;
                RaisePropertyChanged(IsCompressPropertyName);
            }
        }
        public const string IsCompressPropertyName = "IsCompress";

        private string zipPassword = "<zip-password>";
        [DisplayName("压缩密码")]
        public string ZipPassword
        {
            get { return zipPassword; }
            set {
                if (zipPassword == value) return;
                zipPassword = value;
                RaisePropertyChanged(ZipPasswordPropertyName);
            }
        }
        public const string ZipPasswordPropertyName = "ZipPassword";


        /// <summary>
        /// Comma-separated field names, per the description; null until set.
        /// </summary>
        private string compressFileNames = null;
        [DisplayName("输出字段名")]
        [Description("逗号分隔例如 游戏名,系统")]
        public string CompressFileNames
        {
            get { return compressFileNames; }
            set {
                if (compressFileNames == value) return;
                compressFileNames = value;
                RaisePropertyChanged(CompressFileNamesPropertyName);
            }
        }
        public const string CompressFileNamesPropertyName = "CompressFileNames";

       

        private string prefixName = null;
        [DisplayName("输出前缀名")]
        public string PrefixName
        {
            get { return prefixName; }
            set {
                if (prefixName == value) return;
                prefixName = value;
                RaisePropertyChanged(PrefixNamePropertyName);
            }
        }
        public const string PrefixNamePropertyName = "PrefixName";

        /// <summary>
        /// Comma-separated process names to stop before logs are cleaned, per the description; null
        /// means none are listed.
        /// </summary>
        private string _StopProcessNames = null;
        [Description("stop some process before cleanlog (e.g. 'ProcessName1,ProcessName2')")]
        [DisplayName("清理日志前关闭进程")]
        public string StopProcessNames
        {
            get { return _StopProcessNames; }
            set {
                if (_StopProcessNames == value) return;
                _StopProcessNames = value; 
                RaisePropertyChanged(StopProcessNamesPropertyName);
            }
        }
        public const string StopProcessNamesPropertyName = "StopProcessNames";

        /// <summary>
        /// Same form as StopProcessNames, but for service names.
        /// </summary>
        private string _StopServiceNames = null;
        [Description("stop some services before cleanlog (e.g. 'ServiceName1,ServiceName2')")]
        [DisplayName("清理日志前停止服务")]
        public string StopServiceNames
        {
            get { return _StopServiceNames; }
            set {
                if (_StopServiceNames == value) return;
                _StopServiceNames = value;
                RaisePropertyChanged(StopServiceNamesPropertyName);
            }
        }
        public const string StopServiceNamesPropertyName = "StopServiceNames";
       
    }
}
