/*
 * Edits a list of configuration items in a modal dialog. SetItems wraps the items and an enum type
 * in an ItemsConfigViewModel and sets it as the DataContext. After the dialog closes, GetResult
 * copies the view model's Models. GetResult must use the same EnumType as SetItems, because it
 * finds the view model by casting DataContext to that closed generic type.
 */
namespace LogTool
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Controls;
	using LogTool.Model;

	/// <summary>
	/// ItemsConfigWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ItemsConfigWindow : Window
	{
		public ItemsConfigWindow()
		{
			this.InitializeComponent();
		}

		internal void SetItems<EnumType>(IEnumerable<object> items, System.Type type)
		{
			var vm = new ItemsConfigViewModel<EnumType>(items, type);
			this.DataContext = vm;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			var result =  MessageBox.Show("确认取消？", "提示", MessageBoxButton.OKCancel);
			if (result != MessageBoxResult.OK) return;
			// Setting DialogResult on a window opened with ShowDialog closes it, so a declined
			// confirmation leaves the dialog open.
			DialogResult = false;
		}

		internal ObservableCollection<object> GetResult<EnumType>()
		{
			var vm = this.DataContext as ItemsConfigViewModel<EnumType>;
			// A new collection holding the same item references, so later changes to the view
			// model's list do not alter the returned one.
			var result = new ObservableCollection<object>();
			foreach(var item in vm.Models)
			{
				result.Add(item);
			}
			return result;
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
