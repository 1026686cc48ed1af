/*
 * Picks the row template for an input item from its Type. The keyed DataTemplates are looked up
 * with FindResource starting at the application's main window, and ReadOnly reuses the TextBox
 * template.
 */
using LogTool.Model;
using LogTool.Model.InputEx;
using System;
using System.Windows;

namespace LogTool.Controls
{
    public class InputDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {   
            // The cast throws for anything that is not an InputItem, so only input items may be
            // bound to this selector.
            var inputitem = (InputItem)item;
            var element = container as UIElement;
            if (item is ReadOnlyEx)
            {
                // A ReadOnlyEx with IsReadOnly set disables its container, so its text cannot be
                // edited.
                if (element != null) element.IsEnabled = !((ReadOnlyEx)item).IsReadOnly;
            }

            var window = Application.Current.MainWindow;
            switch (inputitem.Type)
            {
                case InputType.Description:
                    return window.FindResource("descriptionTemplate") as DataTemplate;
                case InputType.TextBox:
                    return window.FindResource("textBoxTemplate") as DataTemplate;
                case InputType.ReadOnly:
                    return window.FindResource("textBoxTemplate") as DataTemplate;
                default:
                    return null;
            }
        }
    }
}
