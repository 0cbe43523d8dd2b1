// Stand-in for Vault Explorer's own library (VaultExplorer.Common), the host of the plug-in: the members that the
// plug-in calls, done plainly. Logs and analytics go to standard output; images are blank placeholders.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DXP;
using VaultExplorer.Common.Entities.SDK;
using VaultExplorer.Common.EventArguments;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace VaultExplorer.Common
{
    public static class Logger
    {
        public static void Debug(object message) => Console.WriteLine($"debug: {message}");
    }
}

namespace VaultExplorer.Common.Constants
{
    public static class Constants
    {
        public static readonly string[] CFolderTypesExcludeGUIDs = new string[0];

        // Every folder type that a vault can hold, in the order in which the folder type list shows them.
        public static readonly Dictionary<string, int> CFolderTypesPositionOrder = new[]
            {
                "28E8A24F-56A4-4384-93B1-BEC0FB2687AD", "89B6B381-D64E-456E-BF2A-E08CBB186A84",
                "9A7DAAEA-CA99-43D5-B8B4-FCAB074F82AD", "CB449B31-5EA7-460D-BA8D-03E27DE04F84",
                "2543D354-6DAF-4B5C-9FB9-4641B18D5AD9", "0B644BEE-E60C-11DF-B822-12313F0024A2",
                "95E7C9F8-B229-4C31-8E28-17A1541634FC", "D401A12E-572D-4E10-B9BA-1032379166F1",
                "96FDF5E0-D463-4C5C-916B-C2EC23EE8BF5", "E9895FFE-4383-4C2F-ABB3-48FAAFB9060F",
                "0414662A-77E5-4CF0-972C-28ED4B824AB7", "1617A8B0-BFB2-47D8-883A-A0C88D038587",
                "CAF47F35-65A6-4183-BDB8-9CA6E5B617FF",
            }
            .Select((guid, position) => (guid, position))
            .ToDictionary(e => e.guid, e => e.position, StringComparer.OrdinalIgnoreCase);
    }
}

namespace VaultExplorer.Common.Enums
{
    public enum FolderPropertyMode
    {
        AddNew,
        Edit,
    }
}

namespace VaultExplorer.Common.EventArguments
{
    public class VaultPropertiesEventArgs : EventArgs
    {
        public IULB_Folder Folder { get; set; }

        public IEDMS_Vault Vault { get; set; }

        public Enums.FolderPropertyMode Mode { get; set; }
    }
}

namespace VaultExplorer.Common.Interfaces
{
    public interface IPluginFolderProperties
    {
        IULB_Folder CurrentFolder { get; }

        void Initialize(VaultPropertiesEventArgs args);

        int Show();

        int Show(IWin32Window owner);
    }
}

namespace VaultExplorer.Common.Interfaces.Services
{
    public class ComponentCompositionService
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static ComponentCompositionService Instance { get; } = new ComponentCompositionService();

        public void Register<T>(T service) => services[typeof(T)] = service;

        public T TryResolve<T>() where T : class => services.TryGetValue(typeof(T), out var service) ? (T)service : null;
    }
}

namespace VaultExplorer.Common.Services
{
    public static class AnalyticsMonitorService
    {
        public static void TrackFeatureValueAnalytic(string feature, long value) => Console.WriteLine($"analytics: {feature} {value}");
    }
}

namespace VaultExplorer.Common.Managers
{
    public class FolderComponentTypeManager
    {
        public FolderComponentTypeManager(IEDMS_Vault vault, IULB_Folder folder)
        {
        }

        // No component template can be used here (its licence check answers false), so there is nothing to apply.
        public bool ApplyComponentTypeFromFolderTemplate(ref string error) => true;
    }
}

namespace VaultExplorer.Common.Data.AfsDataProvider
{
    public class ComponentTypeInfo
    {
        public ComponentTypeInfo(string value, params ComponentTypeInfo[] subValues)
        {
            Value = value;
            SubValues = subValues;
        }

        public string Value { get; }

        public IEnumerable<ComponentTypeInfo> SubValues { get; }
    }

    public static class ComponentTypesProvider
    {
        public static IEnumerable<ComponentTypeInfo> GetComponentTypes(IEDMS_Vault vault) =>
            (vault as InMemoryVault)?.ComponentTypes ?? Enumerable.Empty<ComponentTypeInfo>();
    }
}

namespace VaultExplorer.Common.Utils
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();
    }

    public static class NamingSchemeHelper
    {
        public static bool IsEmpty(string namingScheme) =>
            string.IsNullOrWhiteSpace(namingScheme) || namingScheme == "[NO ITEM NAMING SCHEME]";
    }

    public static class ProcessHelper
    {
        public static void SafeStartProcess(string fileName)
        {
            try
            {
                Process.Start(fileName);
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
            }
        }
    }

    // Keeps the parameters' visibility on add in the folder's parameters.
    public static class VisibilityParametersProvider
    {
        private const string ConfigureName = "ParameterVisibility";
        private const string ParameterPrefix = ConfigureName + ":";

        public static bool GetConfigureVisibilityOnAdd(IEDMS_Vault vault, IULB_Folder folder) =>
            Parameters(folder).Any(p => p.GetHRID() == ConfigureName && p.GetDefaultValue() == bool.TrueString);

        public static List<string> GetVisibleParameters(IEDMS_Vault vault, IULB_Folder folder) =>
            Parameters(folder)
                .Where(p => p.GetHRID().StartsWith(ParameterPrefix) && p.GetDefaultValue() == bool.TrueString)
                .Select(p => p.GetHRID().Substring(ParameterPrefix.Length))
                .ToList();

        public static void RemoveAllVisibilityParamters(IEDMS_Vault vault, IULB_Folder folder)
        {
            foreach (var parameter in Parameters(folder).Where(p => p.GetHRID().StartsWith(ConfigureName)).ToList())
                folder.RemoveFolderParameter(parameter.GetHRID());
        }

        public static void SetConfigureVisibilityOnAdd(IEDMS_Vault vault, IULB_Folder folder, bool value) =>
            Set(vault, folder, ConfigureName, value);

        public static void SetParameterVisible(IEDMS_Vault vault, IULB_Folder folder, string name, bool visible) =>
            Set(vault, folder, ParameterPrefix + name, visible);

        private static IEnumerable<IULB_FolderParameter> Parameters(IULB_Folder folder) =>
            folder.GetFolderParameters().OfType<IULB_FolderParameter>();

        private static void Set(IEDMS_Vault vault, IULB_Folder folder, string hrid, bool value)
        {
            var parameter = vault.CreateFolderParameter();
            parameter.SetHRID(hrid);
            parameter.SetDefaultValue(value.ToString());
            folder.AddFolderParameter(parameter);
        }
    }
}

namespace VaultExplorer.Common.Utils.ParametersCollector
{
    // Collects the names of the parameters of the components in the given folders.
    public class ComponentParametersCollector
    {
        private readonly IEDMS_Vault vault;

        public ComponentParametersCollector(IEDMS_Vault vault)
        {
            this.vault = vault;
        }

        public event EventHandler OnComplete;

        public IEnumerable<string> Parameters { get; private set; }

        public void Run(List<string> folderGuids)
        {
            Parameters = folderGuids.SelectMany(guid => (vault as InMemoryVault)?.GetComponentParameters(guid) ?? Enumerable.Empty<string>())
                .Distinct()
                .ToList();
            OnComplete?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class ParameterExtensions
    {
        // "Name=Value" into its name and value; a name alone has an empty value.
        public static KeyValuePair<string, string> ParseParameter(this string parameter)
        {
            var index = parameter.IndexOf('=');
            return index < 0
                ? new KeyValuePair<string, string>(parameter, string.Empty)
                : new KeyValuePair<string, string>(parameter.Substring(0, index), parameter.Substring(index + 1));
        }
    }
}

namespace VaultExplorer.Common.Wpf.Extensions
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }

    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new ObservableCollection<T>(source);
    }
}

namespace VaultExplorer.Common.Wpf.Converters
{
    public abstract class VaultConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace VaultExplorer.Common.Wpf.Interfaces
{
    public interface IWpfImageCacheService
    {
        ImageSource GetImageForContentType(string contentTypeGuid);
    }

    public class WpfImageCacheService : IWpfImageCacheService
    {
        private static ImageSource blank;

        public ImageSource GetImageForContentType(string contentTypeGuid)
        {
            if (blank == null)
            {
                blank = BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
                blank.Freeze();
            }

            return blank;
        }
    }
}
