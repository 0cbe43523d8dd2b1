// Does Vault Explorer's part: composes the plug-in, hands it an in-memory vault and a folder, and shows it,
// first to add a folder, then to edit it.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;
using DXP;
using VaultExplorer.Common.Data.AfsDataProvider;
using VaultExplorer.Common.Entities.SDK;
using VaultExplorer.Common.Enums;
using VaultExplorer.Common.EventArguments;
using VaultExplorer.Common.Interfaces;
using VaultExplorer.Common.Interfaces.Services;
using VaultExplorer.Common.Wpf.Interfaces;

internal static class Program
{
    /// <summary>
    /// WPF requires a single-threaded apartment for its windows and controls, so Main must run on
    /// an STA thread.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        // Constructing the Application sets Application.Current for the plug-in's WPF windows, so
        // the instance need not be stored.
        new Application();
        ComponentCompositionService.Instance.Register<IWpfImageCacheService>(new WpfImageCacheService());
        // Assembly.Load throws if the assembly cannot be found, and GetExportedValue throws unless
        // exactly one IPluginFolderProperties export exists.
        var catalog = new AssemblyCatalog(Assembly.Load("Plugins.FolderProperties.Wpf"));
        var plugin = new CompositionContainer(catalog).GetExportedValue<IPluginFolderProperties>();

        var vault = new InMemoryVault();
        vault.FolderTypes.Add(new InMemoryFolderType("28E8A24F-56A4-4384-93B1-BEC0FB2687AD", "Generic Folder"));
        vault.FolderTypes.Add(new InMemoryFolderType("89B6B381-D64E-456E-BF2A-E08CBB186A84", "Components"));
        vault.ComponentTypes.Add(new ComponentTypeInfo("Capacitor", new ComponentTypeInfo("Ceramic")));
        var parent = new InMemoryFolder();
        parent.SetHRID("Library");
        parent.SetNamingScheme("$FOLDER_TYPE_CODE-001-{0000}");
        vault.AddFolders(new InterfaceList { parent }, new TEDMS_VaultFlagSet());

        var folder = Show(plugin, vault, new InMemoryFolder(parent.GetGUID()), FolderPropertyMode.AddNew);
        // Edit runs only when the folder returned by the add pass has a GUID.
        if (folder.GetGUID() != null)
            Show(plugin, vault, folder, FolderPropertyMode.Edit);
    }

    private static IULB_Folder Show(IPluginFolderProperties plugin, InMemoryVault vault, IULB_Folder folder, FolderPropertyMode mode)
    {
        plugin.Initialize(new VaultPropertiesEventArgs { Vault = vault, Folder = folder, Mode = mode });
        Console.WriteLine($"{mode}: Show returned {plugin.Show()}");
        // Looking the folder up by GUID reports what the vault actually stored, not the plug-in's
        // own object; null means nothing was saved.
        var held = vault.GetFolder(plugin.CurrentFolder.GetGUID());
        Console.WriteLine(held == null
            ? "The vault holds no such folder."
            : $"The vault holds '{held.GetHRID()}' ({held.GetDescription()}), type {held.GetFolderTypeGUID()}, naming scheme '{held.GetNamingScheme()}', " +
              $"{held.GetFolderParameters().Count} folder parameters.");
        // The plug-in's current folder is returned, which may not be the object passed in.
        return plugin.CurrentFolder;
    }
}
