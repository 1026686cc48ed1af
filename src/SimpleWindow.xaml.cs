namespace LogTool
{
	using System;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;

	/// <summary>
	/// SimpleWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SimpleWindow : Window
    {
        private MainViewModel vm;
        public SimpleWindow()
        {
            this.InitializeComponent();
            this.vm = new MainViewModel();
            this.DataContext = this.vm;
            this.Title += string.Format("  v{0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

		private async void OutputButton_Click(object sender, RoutedEventArgs e)
		{
			// Awaiting keeps the UI thread free during output, and Close then runs back on the UI
			// thread.
			await Task.Run(()=> vm.Output());
			Close();
		}
	}
}
