/*
 * View model for the items dialog. It holds every value of an enum type and an editable list of
 * item objects, with commands to edit, delete, add and reorder items. Edits and additions go
 * through a modal ConfigWindow, whose propertyGrid.SelectedObject is read back only when its
 * DialogResult is true. Each command is created on the first read of its property, and every
 * can-execute check returns true.
 */
namespace LogTool
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows.Input;
	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;
	using LogTool.Model;

	/// <summary>
	/// 路径和配置的显示ViewModel
	/// </summary>
	public class ItemsConfigViewModel<EnumType> : ViewModelBase
	{
		/// <summary>
		/// The enum type passed in; ExecuteAddCommand also uses it to choose whether a new
		/// InputItem or OutputItem is created.
		/// </summary>
		private System.Type _type;

		public const string TypesPropertyName = "Types";
		private ObservableCollection<EnumType> types = new ObservableCollection<EnumType>();

		public const string ModelsPropertyName = "Models";
		private ObservableCollection<object> models = new ObservableCollection<object>();

		public ItemsConfigViewModel(IEnumerable<object> model, Type type)
		{
			_type = type;
			var enums = Enum.GetValues(type);
			if (enums != null)
			{
				// The foreach casts each boxed value to EnumType, so type must be that same enum
				// or the cast throws.
				foreach (EnumType e in enums)
				{
					this.Types.Add(e);
				}
			}
			// A null model leaves Models empty instead of failing.
			if (model != null)
			{
				foreach (var m in model)
				{
					this.Models.Add(m);
				}
			}
		}

		/// <summary>
		/// 输入类型
		/// </summary>
		/// <returns></returns>
		public ObservableCollection<EnumType> Types
		{
			get
			{
				return types;
			}

			set
			{
				// Reference comparison: assigning the same collection raises no change
				// notification.
				if (types == value)
				{
					return;
				}
				types = value;
				this.RaisePropertyChanged(TypesPropertyName);
			}
		}

		/// <summary>
		/// 模型们
		/// </summary>
		/// <returns></returns>
		public ObservableCollection<object> Models
		{
			get
			{
				return models;
			}
			set
			{
				if (models == value)
				{
					return;
				}
				models = value;
				this.RaisePropertyChanged(ModelsPropertyName);
			}
		}

		private RelayCommand<object> openInfoCommand;

		/// <summary>
		/// Gets the OpenInfoCommand.
		/// 打开窗口修改信息
		/// </summary>
		public RelayCommand<object> OpenInfoCommand
		{
			get
			{
				return openInfoCommand
					?? (openInfoCommand = new RelayCommand<object>(ExecuteOpenInfoCommand, CanExecuteOpenInfoCommand));
			}
		}

		private void ExecuteOpenInfoCommand(object parameter)
		{
			// IndexOf returns -1 for an object not in the list, and the method then does nothing.
			var index = Models.IndexOf(parameter);
			if (index < 0) return;
			var configWindow = new ConfigWindow();
			configWindow.SetObject(parameter);
			configWindow.ShowDialog();
			if (configWindow.DialogResult.HasValue && configWindow.DialogResult.Value)
			{
				// Assigning the slot raises a Replace notification so bound views refresh; on
				// cancel the original object is put back into the slot.
				Models[index] = configWindow.propertyGrid.SelectedObject;
			}
			else
			{
				Models[index] = parameter;
			}
		}

		private bool CanExecuteOpenInfoCommand(object parameter)
		{
			return true;
		}

		private RelayCommand<object> deleteCommand;

		/// <summary>
		/// Gets the DeleteCommand.
		/// 删除一条配置
		/// </summary>
		public RelayCommand<object> DeleteCommand
		{
			get
			{
				return deleteCommand
					?? (deleteCommand = new RelayCommand<object>(ExecuteDeleteCommand, CanExecuteDeleteCommand));
			}
		}

		private void ExecuteDeleteCommand(object parameter)
		{
			if (Models.Contains(parameter)) Models.Remove(parameter);
		}

		private bool CanExecuteDeleteCommand(object parameter)
		{
			return true;
		}

		private RelayCommand addCommand;

		/// <summary>
		/// Gets the AddCommand.
		/// 添加配置
		/// </summary>
		public RelayCommand AddCommand
		{
			get
			{
				return addCommand
					?? (addCommand = new RelayCommand(ExecuteAddCommand, CanExecuteAddCommand));
			}
		}

		private void ExecuteAddCommand()
		{
			var configWindow = new ConfigWindow();
			// Only InputType yields an InputItem; any other enum type yields an OutputItem.
			if (_type == typeof(InputType))
			{
				configWindow.SetObject(new InputItem());
			}
			else
			{
				configWindow.SetObject(new OutputItem());
			}
			configWindow.ShowDialog();
			// A new item is added only when the dialog is confirmed; otherwise it is discarded.
			if (configWindow.DialogResult.HasValue && configWindow.DialogResult.Value)
			{
				Models.Add(configWindow.propertyGrid.SelectedObject);
			}
		}

		private bool CanExecuteAddCommand()
		{
			return true;
		}

		private RelayCommand<object> upCommand;

		/// <summary>
		/// Gets the UpCommand.
		/// 往上一格
		/// </summary>
		public RelayCommand<object> UpCommand
		{
			get
			{
				return upCommand
					?? (upCommand = new RelayCommand<object>(ExecuteUpCommand, CanExecuteUpCommand));
			}
		}

		private void ExecuteUpCommand(object parameter)
		{
			if (Models.Contains(parameter))
			{
				var index = Models.IndexOf(parameter);
				if (index == 0) return;
				// For example, index 2 moves to 1 and the former item at 1 shifts down to 2.
				Models.Move(index, index - 1);
			}
		}

		private bool CanExecuteUpCommand(object parameter)
		{
			return true;
		}

		private RelayCommand<object> downCommand;

		/// <summary>
		/// Gets the DownCommand.
		/// 往下一格
		/// </summary>
		public RelayCommand<object> DownCommand
		{
			get
			{
				return downCommand
					?? (downCommand = new RelayCommand<object>(ExecuteDownCommand, CanExecuteDownCommand));
			}
		}

		private void ExecuteDownCommand(object parameter)
		{
			if (Models.Contains(parameter))
			{
				var index = Models.IndexOf(parameter);
				// For example, with Count 3 the item at index 2 is already last and stays; an item
				// at index 1 moves to 2.
				if (index == Models.Count - 1) return;
				Models.Move(index, index + 1);
			}
		}

		private bool CanExecuteDownCommand(object parameter)
		{
			return true;
		}
	}
}
