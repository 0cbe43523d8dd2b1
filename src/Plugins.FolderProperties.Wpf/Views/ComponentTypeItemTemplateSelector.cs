/*
 * Gives items rendered inside a TreeViewItem the TreeItemTemplate and every other item the
 * HeaderItemTemplate, so one item type can look different in the tree and in a header.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core.Native;

namespace Plugins.FolderProperties.Wpf.Views
{
    public class ComponentTypeItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeaderItemTemplate { get; set; }
        public DataTemplate TreeItemTemplate { get; set; }
        
        public override DataTemplate SelectTemplate (object item, DependencyObject container)
        {
            if (container.FindLayoutOrVisualParentObject<TreeViewItem>() != null)
            {
                return TreeItemTemplate;
            }

            return HeaderItemTemplate;
        }
    }
}
