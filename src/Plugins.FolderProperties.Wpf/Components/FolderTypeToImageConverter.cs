/*
 * Maps a folder type entry to its icon for WPF bindings by passing the entry's Guid to an image
 * cache service, which is resolved from the composition service on first conversion and then kept.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Plugins.FolderProperties.Wpf.ViewModels;
using VaultExplorer.Common.Interfaces.Services;
using VaultExplorer.Common.Wpf.Converters;
using VaultExplorer.Common.Wpf.Interfaces;

namespace Plugins.FolderProperties.Wpf.Components
{
    [ValueConversion(typeof(FolderPropertiesViewModel.FolderTypeData), typeof(ImageSource))]
    internal class FolderTypeToImageConverter : VaultConverterBase
    {
        /// <summary>
        /// If resolution gives null, the field stays null and the next access tries again.
        /// </summary>
        private IWpfImageCacheService IconCacheService => imageCacheService ?? (imageCacheService = ComponentCompositionService.Instance.TryResolve<IWpfImageCacheService>());

        private IWpfImageCacheService imageCacheService;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or one that is not FolderTypeData passes a null Guid to the cache.
            return IconCacheService.GetImageForContentType((value as FolderPropertiesViewModel.FolderTypeData)?.Guid);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
