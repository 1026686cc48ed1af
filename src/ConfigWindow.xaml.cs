/*
 * Edits one configuration object in a Windows Forms PropertyGrid and closes with DialogResult true
 * on save or false on cancel. When the grid's Type property changes, SetObject replaces the
 * selected object with the subclass for the new type, copying properties across by name, so the
 * grid shows that type's extra fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using LogTool.Model;
using LogTool.Model.InputEx;
using LogTool.Model.OutputItemEx;

namespace LogTool
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        public ConfigWindow()
        {
            InitializeComponent(); 
            propertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;

        }

        private void PropertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            // Only a change of Type rebuilds the object; every other edit stays on the current
            // instance.
            if (e.ChangedItem.PropertyDescriptor.Name == "Type")
            {
                SetObject(propertyGrid.SelectedObject);
            }
        }

        public Object SelectedObject
        {
            get { return propertyGrid.SelectedObject; }
        }

        internal void SetObject(object config)
        {
            // Both copy types become CopyLogEx, GetVersion becomes TargetFileEx, GetSystemLog
            // becomes SystemLogEx, and any other type becomes a plain OutputItem, which drops the
            // subclass-only fields. Example: switching a CopyFile item to CopyFolder keeps its
            // Parameter, because the source is already a CopyLogEx.
            if (config is OutputItem)
            {
                var temp = config as OutputItem;
                switch (temp.Type)
                {
                    case OutputType.CopyFile:
                    case OutputType.CopyFolder:
                        config = new CopyLogEx(temp);
                        break;
                    case OutputType.GetVersion:
                        config = new TargetFileEx(temp);
                        break;
                    case OutputType.GetSystemLog:
                        var systemLogEx = new SystemLogEx();
                        OutputItem.Copy(config, systemLogEx);
                        config = systemLogEx;
                        break;
                    default:
                        var item = new OutputItem();
                        OutputItem.Copy(config, item);
                        config = item;
                        break;
                }
            }

            // An object converted above is no longer an InputItem, so only input items reach this
            // switch. TextBox and Description become a plain InputItem, ReadOnly becomes
            // ReadOnlyEx, and other objects, such as CommonConfig, pass through unchanged.
            if (config is InputItem)
            {
                var temp = config as InputItem;
                switch (temp.Type)
                {
                    case InputType.TextBox:
                    case InputType.Description:
                        var item = new InputItem();
                        OutputItem.Copy(config, item);
                        config = item;
                        break;
                    case InputType.ReadOnly:
                        var input = new ReadOnlyEx();
                        OutputItem.Copy(config, input);
                        config = input;
                        break;
                    default:
                        break;
                }
            }

            propertyGrid.SelectedObject = config;
        }
      

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
