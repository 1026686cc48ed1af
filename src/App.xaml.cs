/*
 * Starts the WPF application. The constructor shows any unhandled UI-thread exception in a message
 * box and initializes the MVVM Light dispatcher helper. Startup opens SimpleWindow modally when
 * there are no command-line arguments, and MainWindow otherwise.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;

namespace LogTool
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
           Application.Current.DispatcherUnhandledException+=Current_DispatcherUnhandledException;
            // This runs on the UI thread so that DispatcherHelper can later marshal calls back to
            // it.
            DispatcherHelper.Initialize();
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

       
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args == null || e.Args.Length == 0)
            {
                var simpleWindow = new SimpleWindow();
                simpleWindow.ShowDialog();
            }
            else
            {
                var mainwindow = new MainWindow();
                mainwindow.ShowDialog();
            }
        }
    }
}
