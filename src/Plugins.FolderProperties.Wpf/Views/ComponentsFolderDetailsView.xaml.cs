using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Plugins.FolderProperties.Wpf.Views
{
    public partial class ComponentsFolderDetailsView : UserControl
    {
        public ComponentsFolderDetailsView()
        {
            InitializeComponent();
        }

        private void CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "DisplayName")
            {
                if (e.Value.ToString() == "Comment")
                {
                    e.DisplayText = "Name/Comment";
                }
            }
        }
    }
}
