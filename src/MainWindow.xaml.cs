/*
 * Creates a MainViewModel as the data context and opens dialogs for the output, input and common
 * configuration. On OK it saves the dialog's result through the view model; on cancel it reloads
 * that configuration. Output runs as a background task, and clicking a path cell in the grid opens
 * that file or folder in Explorer.
 */
using LogTool.Model;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Diagnostics;

namespace LogTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        MainViewModel vm;
        public MainWindow()
        {
            InitializeComponent();
            vm = new MainViewModel();
            this.DataContext = vm;
            // Appends the executing assembly's four-part version to the window title.
            this.Title += string.Format("  v{0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        private void OutputConfigMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var configwindow = new ItemsConfigWindow();
            configwindow.SetItems<OutputType>(vm.OutputConfig.Outputs, typeof(OutputType));
            configwindow.ShowDialog();
            // DialogResult is a nullable bool, and only an explicit true counts as OK; any other
            // value takes the reload path.
            if (configwindow.DialogResult.HasValue && configwindow.DialogResult.Value)
            {
                // Any exception from GetResult or from saving is caught and ignored here.
                try
                {
                    vm.OutputConfig.Outputs = configwindow.GetResult<OutputType>();
                    vm.SaveOutputConfig(vm.OutputConfig);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // On cancel, LoadOutputConfig is called instead of saving.
                vm.LoadOutputConfig();
            }
        }

        private void InputConfigMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var window = new ItemsConfigWindow();
            window.SetItems<InputType>(vm.InputConfig.Inputs, typeof(InputType));
            window.ShowDialog();
            if (window.DialogResult.HasValue && window.DialogResult.Value)
            {
                vm.InputConfig.Inputs = window.GetResult<InputType>();
                vm.SaveInputConfig(vm.InputConfig);
            }
            else
            {
                vm.LoadInputConfig();
            }
        }

        private void CommonConfigMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var window = new ConfigWindow();
            window.SetObject(vm.CommonConfig);
            window.ShowDialog();
            if (window.DialogResult.HasValue && window.DialogResult.Value)
            {
                // The grid still holds the same CommonConfig, because SetObject passes it through
                // unchanged: it is neither an output item nor an input item.
                CommonConfig config = window.propertyGrid.SelectedObject as CommonConfig;
                vm.SaveCommonConfig(config);
            }
            else
            {
                vm.LoadCommonConfig();
            }
        }

        private async void OutputButton_Click(object sender, RoutedEventArgs e)
        {
            // Task.Run moves Output off the UI thread so the window stays responsive, and the
            // await resumes on the UI thread when Output finishes.
            await Task.Run(vm.Output);
        }

        private void OpenDirButton_Click(object sender, RoutedEventArgs e)
        {
            vm.OpenSaveDir();
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.OriginalSource is TextBlock)
                {
                    string path = (e.OriginalSource as TextBlock).Text;
                    if (string.IsNullOrEmpty(path)) return;
                    // Environment variables are expanded first, so a cell such as "%TEMP%\app.log"
                    // becomes a real path.
                    path = MainViewModel.ExpandEnvironmentVariables(path);
                    string ext = System.IO.Path.GetExtension(path);
                    string dir  =  null;
                    // A path with an extension is treated as a file, and one without as a
                    // directory. Example: "C:\Logs\a.txt" opens Explorer with a.txt selected,
                    // while "C:\Logs" opens the folder itself.
                    if(string.IsNullOrEmpty(ext)) dir = path; else dir = System.IO.Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        if (File.Exists(path)) Process.Start("Explorer", "/select," + path);
                        else MessageBox.Show("the file is not exist");
                    }
                    else
                    {
                        if (Directory.Exists(dir)) Process.Start(dir);
                        else MessageBox.Show("the dir is not exist");
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
    }
}
