/*
 * Code-behind for the folder properties window; its layout and bindings come from its XAML.
 */
using Altium.Controls.Wpf;

namespace Plugins.FolderProperties.Wpf.Views
{
    public partial class FolderPropertiesView : Window
    {
        public FolderPropertiesView()
        {
            InitializeComponent();
        }
    }
}
