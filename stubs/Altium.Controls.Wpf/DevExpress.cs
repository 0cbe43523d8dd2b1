// Stand-in for the DevExpress WPF types that the plug-in calls (DevExpress.Xpf.Core and DevExpress.Xpf.Grid),
// with the grid's XAML namespace.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public class GridColumn
    {
        public string FieldName { get; set; }

        public object Header { get; set; }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value)
        {
            Column = column;
            Value = value;
            DisplayText = value?.ToString();
        }

        public GridColumn Column { get; }

        public object Value { get; }

        public string DisplayText { get; set; }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        // The object itself or its nearest visual, else logical, parent of type T.
        public static T FindLayoutOrVisualParentObject<T>(this DependencyObject child) where T : class
        {
            for (var current = child; current != null;
                 current = (current is Visual ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current))
            {
                if (current is T found)
                    return found;
            }

            return null;
        }
    }
}
