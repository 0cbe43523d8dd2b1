/*
 * Turns a FolderPropertyMode into a localized title for one-way WPF bindings by looking it up in a
 * fixed table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using VaultExplorer.Common.Enums;
using VaultExplorer.Common.Wpf.Converters;
using Plugins.FolderProperties.Wpf.Properties;

namespace Plugins.FolderProperties.Wpf.Components
{
    [ValueConversion(typeof(FolderPropertyMode), typeof(string))]
    public class FolderPropertyModeToTitleConverter : VaultConverterBase
    {
        /// <summary>
        /// Built once per type from resource strings; only AddNew and Edit have entries.
        /// </summary>
        private static IDictionary<FolderPropertyMode, string> titleDictionary
            = new Dictionary<FolderPropertyMode, string>
            {
                { FolderPropertyMode.AddNew, Resources.FolderPropertyMode_Add },
                { FolderPropertyMode.Edit, Resources.FolderPropertyMode_Edit }
            };

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unmapped mode raises KeyNotFoundException, and a null value fails the unboxing
            // cast.
            return titleDictionary[(FolderPropertyMode)value];
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Titles are not mapped back to a mode.
            throw new NotSupportedException();
        }
    }
}
