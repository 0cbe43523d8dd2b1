/*
 * Code-behind for the components folder details view that hands the type tree's selection to its
 * view model and relabels one grid value.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Plugins.FolderProperties.Wpf.ViewModels;

namespace Plugins.FolderProperties.Wpf.Views
{
    public partial class ComponentsFolderDetailsView : UserControl
    {
        public ComponentsFolderDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must be a ComponentsFolderDetailsViewModel; a selected item of any other
        /// type sets SelectedTypeItem to null.
        /// </summary>
        private void TypeTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((ComponentsFolderDetailsViewModel)DataContext).SelectedTypeItem = e.NewValue as ComponentTypeTreeItemViewModel;
        }

        private void CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "DisplayName")
            {
                // Only a DisplayName of "Comment" is relabelled, and all other values keep their
                // default text.
                if (e.Value.ToString() == "Comment")
                {
                    e.DisplayText = "Name/Comment";
                }
            }
        }
    }
}
