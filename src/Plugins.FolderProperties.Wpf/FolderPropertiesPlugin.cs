/*
 * Exports a folder-properties plugin through MEF that builds a view model from the event arguments
 * and shows it in a modal WPF window. Initialize must run before Show, because Show binds the
 * window to the view model that Initialize created. CurrentFolder is taken from the view model's
 * Folder after Initialize, and again only when the dialog is confirmed.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using IWin32Window = System.Windows.Forms.IWin32Window;
using System.Windows.Interop;
using DXP;
using Plugins.FolderProperties.Wpf.ViewModels;
using Plugins.FolderProperties.Wpf.Views;
using VaultExplorer.Common.Data.AfsDataProvider;
using VaultExplorer.Common.EventArguments;
using VaultExplorer.Common.Interfaces;

namespace Plugins.FolderProperties.Wpf
{
    [Export(typeof(IPluginFolderProperties))]
    public class FolderPropertiesPlugin : IPluginFolderProperties
    {
        private readonly object lockObject = new object();

        private FolderPropertiesViewModel currentDataContext;

        /// <inheritdoc />
        public IULB_Folder CurrentFolder { get; private set; }

        /// <inheritdoc />
        public void Initialize(VaultPropertiesEventArgs args)
        {
            // The lock covers only replacing the view model and setting CurrentFolder; Show reads
            // both without taking it.
            lock (lockObject)
            {
                currentDataContext = new FolderPropertiesViewModel();
                currentDataContext.Initialize(args);
                CurrentFolder = currentDataContext?.Folder;
            }
        }

        /// <inheritdoc />
        public int Show()
        {
            return Show(null);
        }

        /// <inheritdoc />
        public int Show(IWin32Window owner)
        {
            var topWindow = new FolderPropertiesView();
            if (owner != null)
                new WindowInteropHelper(topWindow).Owner = owner.Handle;
            topWindow.DataContext = currentDataContext;
            // Invoking an empty action at DataBind priority lets queued dispatcher work at that
            // priority or higher run before the dialog opens.
            Application.Current.Dispatcher.Invoke(new Action(() => {}),
                System.Windows.Threading.DispatcherPriority.DataBind);
            var dialogResult = topWindow.ShowDialog();
            // ShowDialog returns a nullable bool, so both null and false count as cancel,
            // returning 1 and leaving CurrentFolder unchanged.
            if (dialogResult == true)
            {
                CurrentFolder = currentDataContext?.Folder;
                return 0; // OK
            }
            else
            {
                // Cancel
                return 1;
            }
        }
    }
}
