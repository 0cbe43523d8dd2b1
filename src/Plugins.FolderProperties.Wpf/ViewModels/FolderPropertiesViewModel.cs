/*
 * Backs a dialog that creates or edits one vault folder. Initialize stores the folder, vault and
 * mode from the event args, then UpdateUI asynchronously loads the filtered folder-type list,
 * chooses the selected type and naming scheme, and snapshots the folder's starting values. Edits
 * stay in the bound properties until Add or OK. At that point UpdateFolderFromUI copies them onto
 * the folder object, adds component-folder parameters when a details view model exists, and the
 * vault adds or updates the folder in a transaction, after which any pending permission set is
 * exported. Cancel writes the snapshot back onto the folder object.
 */
using Altium.Controls.Wpf;
using DXP;
using EDP;
using Plugins.FolderProperties.Wpf.Components;
using Plugins.FolderProperties.Wpf.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VaultExplorer.Common;
using VaultExplorer.Common.Constants;
using VaultExplorer.Common.Entities.SDK;
using VaultExplorer.Common.Enums;
using VaultExplorer.Common.EventArguments;
using VaultExplorer.Common.Managers;
using VaultExplorer.Common.Services;
using VaultExplorer.Common.Utils;
using VaultExplorer.Common.Utils.ParametersCollector;
using VaultExplorer.Common.Wpf.Extensions;
using Window = System.Windows.Window;

namespace Plugins.FolderProperties.Wpf.ViewModels
{
    internal partial class FolderPropertiesViewModel : NotifyPropertyChangedBase, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Width used whenever the selected folder type has no components details panel.
        /// </summary>
        private const int NarrowWindowWidth = 530;

        /// <summary>
        /// Width used when the components details panel is shown, so the window can fit it.
        /// </summary>
        private const int WideWindowWidth = 850;

        /// <summary>
        /// Only the keys are consulted, via ContainsKey in IsFolderTypeReadOnly. The lookup uses
        /// the default ordinal comparer, so the GUID taken from the folder-type list must match the
        /// casing of these keys.
        /// </summary>
        private static readonly Dictionary<string, string> ReadOnlyFolderTypes = new Dictionary<string, string>
        {
            { "0B644BEE-E60C-11DF-B822-12313F0024A2", "altium-pcb-document" },
            { "95E7C9F8-B229-4C31-8E28-17A1541634FC", "altium-part-choice-list" },
            { "D401A12E-572D-4E10-B9BA-1032379166F1", "altium-content-cart" },
        };

        /// <summary>
        /// Cache for CanUpdate: it stays null until the first read, then keeps that answer even if
        /// Folder is replaced later.
        /// </summary>
        private bool? canUpdate;

        private string folderDescription;

        private string folderName;

        private IEnumerable<FolderTypeData> folderTypeList;

        private FolderPropertyMode mode;

        /// <summary>
        /// Snapshot taken at the end of UpdateUI. Cancel rolls back to it only once it exists.
        /// </summary>
        private InternalFolder oldFolderProperties;

        /// <summary>
        /// Permission edits made in the permission form. The wrapper is created lazily, reused
        /// across openings, and exported and cleared after a successful add or update.
        /// </summary>
        private IEDMS_PermissionSetWrapper permissionSetWrapper;

        private FolderTypeData selectedFolderType;

        private string selectedNamingScheme;

        private string namingSchemeWatermark;

        private ComponentsFolderDetailsViewModel componentsFolderDetailsViewModel;

        /// <summary>
        /// Starts narrow. The SelectedFolderType setter switches between the two widths.
        /// </summary>
        private double windowWidth = NarrowWindowWidth;

        /// <summary>
        /// The first entry is the literal that UpdateUI selects for "no scheme", both in add mode
        /// and when no ancestor supplies a scheme.
        /// </summary>
        public IEnumerable<string> NamingSchemeList { get; } = new List<string>
        {
            "[NO ITEM NAMING SCHEME]",
            "$CONTENT_TYPE_CODE-001-{0000}",
            "$CONTENT_TYPE_CODE-001-{A00}",
            "$FOLDER_TYPE_CODE-001-{0000}",
            "$FOLDER_TYPE_CODE-001-{A000}",
        };

        #endregion

        #region Constructors

        public FolderPropertiesViewModel()
        {
            // The commands take the dialog Window so their actions can set DialogResult. Their
            // can-execute checks simply read the matching Can* property.
            this.AddCommand = new RelayCommand<Window>(this.AddCommandAction, w => this.CanAdd);
            this.OkCommand = new RelayCommand<Window>(this.OkCommandAction, w => this.CanOk);
            this.CancelCommand = new RelayCommand<Window>(this.CancelCommandAction, w => this.CanCancel);
            this.SetFolderPermissionCommand = new RelayCommand<object>(this.SetFolderPermissionCommandAction);
        }

        #endregion

        #region Properties

        public ICommand AddCommand { get; }

        /// <summary>
        /// Same rule as CanOk: adding needs a non-empty name. The FolderName setter raises change
        /// notifications for both.
        /// </summary>
        public bool CanAdd => !string.IsNullOrEmpty(this.FolderName);

        public bool CanCancel => true;

        public ICommand CancelCommand { get; }

        public bool CanOk => !string.IsNullOrEmpty(this.FolderName);

        /// <summary>
        /// Computes once and stores the result. With no Folder it caches false rather than null, so
        /// later reads never query a folder.
        /// </summary>
        public bool? CanUpdate => this.canUpdate ?? (this.canUpdate = this.Folder?.GetCanUpdate() ?? false);

        public string Error { get; }

        public IULB_Folder Folder { get; private set; }

        public string FolderDescription
        {
            get => this.folderDescription;
            set => this.Set(ref this.folderDescription, value);
        }

        public string FolderName
        {
            get => this.folderName;
            // Also notifies CanAdd and CanOk, so anything bound to them refreshes as the user
            // types.
            set => this.SetAndNotifyChangedProperties(
                ref this.folderName,
                value,
                nameof(this.FolderName),
                nameof(this.CanAdd),
                nameof(this.CanOk));
        }

        public IEnumerable<FolderTypeData> FolderTypeList => this.folderTypeList;

        /// <summary>
        /// Applies the same normalization as UpdateFolderFromUI but only compares, writing nothing.
        /// For example, a name of "  Parts " against an HRID of "Parts" counts as unchanged. Folder
        /// and FolderName must be non-null, because Trim is called on the name.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                var selectedItem = this.SelectedFolderType;

                string folderTypeGuid = selectedItem?.Guid ?? this.Folder.GetFolderTypeGUID();
                string hrid = this.FolderName.Trim();
                string description = string.IsNullOrEmpty(this.FolderDescription)
                                    ? string.Empty
                                    : this.FolderDescription.Trim();

                string namingScheme = string.IsNullOrEmpty(this.SelectedNamingScheme)
                                    ? string.Empty
                                    : this.SelectedNamingScheme.Trim();

                // A null description on the folder is compared as an empty string, matching the
                // empty string used for a null or empty UI description.
                if (this.Folder.GetFolderTypeGUID() == folderTypeGuid &&
                    this.Folder.GetHRID() == hrid &&
                    (this.Folder.GetDescription() ?? string.Empty) == description &&
                    this.Folder.GetNamingScheme() == namingScheme)
                {
                    // If every folder field matches, the components panel decides. Without that
                    // panel there are no changes.
                    return this.ComponentsFolderDetailsViewModel?.HasChanges ?? false;
                }

                return true;
            }
        }

        /// <summary>
        /// Finds the folder's current type in the loaded list case-insensitively, then tests the
        /// list entry's own GUID against ReadOnlyFolderTypes. Returns false while the list is
        /// unloaded or when the type was filtered out.
        /// </summary>
        public bool IsFolderTypeReadOnly
        {
            get
            {
                var folder = this.FolderTypeList?.FirstOrDefault(e =>
                    string.Equals(e.Guid, this.Folder?.GetFolderTypeGUID(), StringComparison.OrdinalIgnoreCase));
                if (folder == null)
                {
                    return false;
                }

                return ReadOnlyFolderTypes.ContainsKey(folder.Guid);
            }
        }

        public FolderPropertyMode Mode
        {
            get => this.mode;
            set => this.Set(ref this.mode, value);
        }

        public ICommand OkCommand { get; }

        public FolderTypeData SelectedFolderType
        {
            get => this.selectedFolderType;

            set
            {
                // Set reports whether the value actually changed, so the details panel is rebuilt
                // and the width reset only on a real change.
                if (this.Set(ref this.selectedFolderType, value))
                {
                    // Only this one folder-type GUID gets a components details view model. Its
                    // constructor receives the result of a vault feature check.
                    var componentsFolderDetails = value?.Guid == "89B6B381-D64E-456E-BF2A-E08CBB186A84"
                        ? new ComponentsFolderDetailsViewModel(EDMS.AltiumAfsComponentTemplatesIsAllowed(this.Vault))
                        : null;

                    // Initialized before it is assigned, so bindings never see an uninitialized
                    // panel.
                    componentsFolderDetails?.Initialize(this.Vault, this.Folder);
                    this.ComponentsFolderDetailsViewModel = componentsFolderDetails;

                    this.WindowWidth = componentsFolderDetails == null
                        ? NarrowWindowWidth
                        : WideWindowWidth;
                }
            }
        }

        public ComponentsFolderDetailsViewModel ComponentsFolderDetailsViewModel
        {
            get => this.componentsFolderDetailsViewModel;
            set => this.Set(ref this.componentsFolderDetailsViewModel, value);
        }

        public string SelectedNamingScheme
        {
            get => this.selectedNamingScheme;
            set => this.Set(ref this.selectedNamingScheme, value);
        }

        public string NamingSchemeWatermark
        {
            get => this.namingSchemeWatermark;
            set => this.Set(ref this.namingSchemeWatermark, value);
        }

        public ICommand SetFolderPermissionCommand { get; }

        public IEDMS_Vault Vault { get; private set; }

        public double WindowWidth
        {
            get => this.windowWidth;
            set => this.UnconditionalSet(ref this.windowWidth, value);
        }

        /// <summary>
        /// Requires a Folder. Because &amp;&amp; binds tighter than ||, sharing is allowed when
        /// CanUpdate is true, or when the folder can be deleted and its type equals the given GUID
        /// compared case-insensitively.
        /// </summary>
        public bool CanShare =>
            this.Folder != null
            && (this.CanUpdate == true
                || this.Folder.GetCanDelete()
                && string.Equals(this.Folder.GetFolderTypeGUID(), "9A7DAAEA-CA99-43D5-B8B4-FCAB074F82AD", StringComparison.OrdinalIgnoreCase));

        #endregion

        #region Interface IDataErrorInfo

        /// <summary>
        /// No object-level error is reported; validation is per property only.
        /// </summary>
        string IDataErrorInfo.Error => null;

        /// <summary>
        /// Only FolderName is validated. An empty string means no error for every other column.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (columnName == nameof(this.FolderName) && string.IsNullOrEmpty(this.FolderName))
                {
                    return Resources.FolderPropertiesViewModel_FolderNameCannotBeEmpty;
                }

                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Being async void, this returns to its caller at the first incomplete await inside
        /// UpdateUI, so the remaining properties fill in later. Until then the watermark shows the
        /// loading text.
        /// </summary>
        public async void Initialize(VaultPropertiesEventArgs args)
        {
            this.Folder = args.Folder;
            this.Vault = args.Vault;
            this.Mode = args.Mode;

            this.NamingSchemeWatermark = Resources.FolderPropertiesView_ItemNamingScheme_Loading;

            await this.UpdateUI(this.Folder);
        }

        /// <summary>
        /// Restores only the four values captured by StoreFolderProperties. Sharing control and any
        /// folder parameters added by UpdateFolderFromUI are not part of the snapshot.
        /// </summary>
        private static void RollbackFolderProperties(
            IULB_Folder folder, InternalFolder cachFolder)
        {
            folder.SetDescription(cachFolder.Description);
            folder.SetFolderTypeGUID(cachFolder.FolderTypeGuid);
            folder.SetHRID(cachFolder.Hrid);
            folder.SetNamingScheme(cachFolder.NamingScheme);
        }

        /// <summary>
        /// Captures the same four fields that RollbackFolderProperties later writes back.
        /// </summary>
        private static InternalFolder StoreFolderProperties(IULB_Folder folder) =>

            new InternalFolder
            {
                Hrid = folder.GetHRID(),
                FolderTypeGuid = folder.GetFolderTypeGUID(),
                Description = folder.GetDescription(),
                NamingScheme = folder.GetNamingScheme()
            };

        /// <summary>
        /// Writes the UI values onto the folder first, then submits it to the vault as a one-item
        /// list.
        /// </summary>
        private void AddCommandAction(Window window)
        {
            this.UpdateFolderFromUI();

            try
            {
                // The same flag set is used for the update in OkCommandAction: a default flag, no
                // duplicate detection, and transactions.
                var udmtFlags = new TEDMS_VaultFlagSet(
                    default(TEDMS_VaultFlag),
                    TEDMS_VaultFlag.VaultFlagNoDuplicateDetect,
                    TEDMS_VaultFlag.VaultFlagTransactions);

                var foldersInterfaceList = new FoldersInterfaceList();
                foldersInterfaceList.Add(this.Folder);

                var result = this.Vault.AddFolders(foldersInterfaceList, udmtFlags);

                // A non-null exception is thrown into the catch below, which logs it, shows its
                // message, and leaves the dialog open.
                var exception = GetFirstEditException(result, Resources.FolderPropertiesViewModel_FailedToCreateNewFolder);
                if (exception != null)
                {
                    throw exception;
                }

                // Switches to the folder instance the vault returned, so the permission export
                // targets the stored folder.
                this.Folder = result.GetFirstFolder();

                var exportResult = string.Empty;
                // Exports only if the permission form was opened. An export failure shows its
                // message, but the dialog still closes with success.
                if (this.permissionSetWrapper != null && !this.permissionSetWrapper.ExportToVault(this.Vault, this.Folder, ref exportResult))
                {
                    EDMS.ShowError(exportResult, string.Empty);
                }

                this.permissionSetWrapper = null;

                window.DialogResult = true;
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);

                EDMS.ShowError(exception.Message, string.Empty);
            }
        }

        /// <summary>
        /// Rollback is skipped when UpdateUI never finished, because no snapshot exists yet.
        /// </summary>
        private void CancelCommandAction(Window window)
        {
            if (this.oldFolderProperties != null)
            {
                RollbackFolderProperties(this.Folder, this.oldFolderProperties);
            }

            window.DialogResult = false;
        }

        /// <summary>
        /// Checks the result in a fixed order: a null result, then a failed record list, then a
        /// missing output, then a failed output. The first problem found becomes an
        /// UpdateFoldersException; null means success. It returns the exception rather than
        /// throwing, so each caller decides to throw it inside its own try.
        /// </summary>
        private Exception GetFirstEditException(IEDM_AsyncBasicResult folderResult, string description)
        {
            if (folderResult == null)
            {
                return new UpdateFoldersException(this.Folder, Resources.FolderPropertiesViewModel_NoResponseReceived);
            }

            // A null record list is not treated as an error; checking falls through to the output.
            var recordList = folderResult?.GetResult();

            if (recordList != null && !recordList.GetSuccess())
            {
                // The caller's description prefixes the vault's first error message, with a
                // generic resource text used when the description is blank.
                var message = (string.IsNullOrWhiteSpace(description)
                    ? Resources.FolderPropertiesViewModel_AProblemHasOccurredTalkingToYourReleaseVault
                    : description)
                    + Environment.NewLine
                    + recordList.GetFirstErrorMessage();

                return new UpdateFoldersException(this.Folder, message);
            }

            var updateResult = folderResult?.GetOutput();

            if (updateResult == null)
            {
                return new UpdateFoldersException(this.Folder, Resources.FolderPropertiesViewModel_NoResponseReceived);
            }

            if (!updateResult.GetSuccess())
            {
                return new UpdateFoldersException(this.Folder, updateResult.GetMessage());
            }

            return null;
        }

        /// <summary>
        /// For this one folder type the dialog closes successfully without writing or sending
        /// anything to the vault.
        /// </summary>
        private void OkCommandAction(Window window)
        {
            if (this.Folder?.GetFolderTypeGUID() == "9A7DAAEA-CA99-43D5-B8B4-FCAB074F82AD")
            {
                window.DialogResult = true;
                return;
            }

            this.UpdateFolderFromUI();

            // One stopwatch feeds two analytics values: the time through permission handling, and
            // the time through the whole update.
            var stopwatch = Stopwatch.StartNew();

            try
            {
                var udmtFlags = new TEDMS_VaultFlagSet(
                    default(TEDMS_VaultFlag),
                    TEDMS_VaultFlag.VaultFlagNoDuplicateDetect,
                    TEDMS_VaultFlag.VaultFlagTransactions);

                var foldersInterfaceList = new FoldersInterfaceList();
                foldersInterfaceList.Add(this.Folder);

                // Updates the existing folder, unlike AddCommandAction, which adds it; the result
                // is checked in the same way.
                var result = this.Vault.UpdateFolders(foldersInterfaceList, udmtFlags);

                var exception = GetFirstEditException(result, Resources.FolderPropertiesViewModel_FailedToUpdateFolder);
                if (exception != null)
                {
                    throw exception;
                }

                this.Folder = result.GetFirstFolder();

                var exportResult = string.Empty;
                // When no permission wrapper exists, the condition is false, so the
                // permission-changed notification is still broadcast.
                if (this.permissionSetWrapper != null && !this.permissionSetWrapper.ExportToVault(this.Vault, this.Folder, ref exportResult))
                {
                    EDMS.ShowError(exportResult, string.Empty);
                }
                else
                { 
                    var notification = new EDMNotification(
                        (int)FolderNotificationCode.FolderNotificationCodePermissionChanged,
                        this.Folder.GetGUID(),
                        string.Empty);

                    GlobalVars.Client.BroadcastNotification(notification);
                }

                AnalyticsMonitorService.TrackFeatureValueAnalytic("VE.FolderPermissionsUpdate", stopwatch.ElapsedMilliseconds);

                this.permissionSetWrapper = null;

                var manager = new FolderComponentTypeManager(this.Vault, this.Folder);
                // exportResult is reused to receive the component-type message. An error is shown
                // only when the apply fails with a non-empty message; a success or a silent
                // failure broadcasts a home-page refresh instead.
                if (!manager.ApplyComponentTypeFromFolderTemplate(ref exportResult)
                    && !string.IsNullOrEmpty(exportResult))
                {
                    EDMS.ShowError(exportResult, string.Empty);
                }
                else
                {
                    var notification = new EDMNotification((int)NotificationCode.RefreshDataOnHomePage);

                    GlobalVars.Client.BroadcastNotificationAsynchronously(notification);
                }

                // Reached only if nothing above threw; on an exception the dialog stays open with
                // the error shown.
                window.DialogResult = true;

                stopwatch.Stop();

                AnalyticsMonitorService.TrackFeatureValueAnalytic("VE.FolderPropertiesUpdate", stopwatch.ElapsedMilliseconds);
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);

                EDMS.ShowError(exception.Message, string.Empty);
            }
            finally
            {
                // Also stops the stopwatch when an exception skipped the Stop call in the try
                // block.
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// For this one folder type, opens the project's access page in a browser when a projects
        /// service is available. Without a service it falls through to the normal permission form.
        /// </summary>
        private void SetFolderPermissionCommandAction(object obj)
        {
            if (this.Folder.GetFolderTypeGUID() == "9A7DAAEA-CA99-43D5-B8B4-FCAB074F82AD")
            {
                var service = IEDMS_DXPServerManagerHelper.GetProjectsService(EDP.Utils.GetDXPServerManager());
                if (service != null)
                {
                    ProcessHelper.SafeStartProcess(service.GetProjectUrl(this.Folder.GetGUID() + "#access"));
                    return;
                }
            }

            // The wrapper is created once, so reopening the form continues from earlier unsaved
            // permission edits.
            if (this.permissionSetWrapper == null)
            {
                GlobalVars.EDesignData.CreatePermissionSetWrapper(this.Vault, this.Folder, out this.permissionSetWrapper);
            }

            GlobalVars.EDesignData.ExecuteNewFolderPermissionForm(this.Vault, this.Folder, ref this.permissionSetWrapper);
        }

        /// <summary>
        /// Copies the UI state onto the folder, calling each setter only when the value differs.
        /// With no selected type, the folder keeps its current type GUID.
        /// </summary>
        private void UpdateFolderFromUI()
        {
            var selectedItem = this.SelectedFolderType;

            string folderTypeGuid = selectedItem?.Guid ?? this.Folder.GetFolderTypeGUID();
            string hrid = this.FolderName.Trim();
            string description = string.IsNullOrEmpty(this.FolderDescription) ? string.Empty : this.FolderDescription.Trim();
            string namingScheme = string.IsNullOrEmpty(this.SelectedNamingScheme) ? string.Empty : this.SelectedNamingScheme.Trim();

            if (this.Folder.GetFolderTypeGUID() != folderTypeGuid)
            {
                this.Folder.SetFolderTypeGUID(folderTypeGuid);
            }

            if (this.Folder.GetHRID() != hrid)
            {
                this.Folder.SetHRID(hrid);
            }

            if ((this.Folder.GetDescription() ?? string.Empty) != description)
            {
                this.Folder.SetDescription(description);
            }

            if (this.Folder.GetNamingScheme() != namingScheme)
            {
                this.Folder.SetNamingScheme(namingScheme);
            }

            // Sharing control comes from the permission wrapper, and only when that wrapper
            // implements the extended interface.
            if (this.permissionSetWrapper is IEDMS_PermissionSetWrapper2 permissionSetWrapper2)
            {
                if (this.Folder.GetSharingControl() != permissionSetWrapper2.GetSharingControl())
                {
                    this.Folder.SetSharingControl(permissionSetWrapper2.GetSharingControl());
                }
            }

            this.ApplyTemplateAndParametersVisibility();
        }

        /// <summary>
        /// Only applies to components folders. It adds two folder parameters, using empty defaults
        /// when no template or type is selected, then writes the visibility settings.
        /// </summary>
        private void ApplyTemplateAndParametersVisibility()
        {
            var details = this.ComponentsFolderDetailsViewModel;
            if (details == null)
            {
                return;
            }

            this.AddFolderParameter(this.Vault, this.Folder, ComponentsFolderDetailsViewModel.TemplateParameterName, details.SelectedTemplateItem?.Guid ?? string.Empty);
            this.AddFolderParameter(this.Vault, this.Folder, ComponentsFolderDetailsViewModel.ComponentTypeParameterName, details.SelectedTypeItem?.Model.Value ?? string.Empty);
            this.ApplyParametersVisibility();
        }

        /// <summary>
        /// Clears every visibility parameter before writing new ones, so settings never accumulate.
        /// Per-parameter visibility is written only when configuration is enabled, and EmptyIfNull
        /// covers a null list. It is only called after the details panel was checked for null.
        /// </summary>
        private void ApplyParametersVisibility()
        {
            VisibilityParametersProvider.RemoveAllVisibilityParamters(this.Vault, this.Folder);
            VisibilityParametersProvider.SetConfigureVisibilityOnAdd(this.Vault, this.Folder, this.ComponentsFolderDetailsViewModel.IsConfigParamsEnable);

            if (this.ComponentsFolderDetailsViewModel.IsConfigParamsEnable)
            {
                foreach (var parameter in this.ComponentsFolderDetailsViewModel.ParameterList.EmptyIfNull())
                {
                    VisibilityParametersProvider.SetParameterVisible(this.Vault, this.Folder, parameter.DisplayName, parameter.IsVisible);
                }
            }
        }

        /// <summary>
        /// Builds a vault folder parameter named by hrid with the given default, then attaches it
        /// to the folder.
        /// </summary>
        private void AddFolderParameter(IEDMS_Vault vault, IULB_Folder folder, string hrid, string defaultValue)
        {
            var folderParameter = vault.CreateFolderParameter();
            folderParameter.SetHRID(hrid);
            folderParameter.SetDefaultValue(defaultValue);

            folder.AddFolderParameter(folderParameter);
        }

        /// <summary>
        /// In add mode the name starts as the resource default; otherwise it is the folder's HRID.
        /// </summary>
        private async Task UpdateUI(IULB_Folder folder)
        {
            this.FolderName = this.Mode == FolderPropertyMode.AddNew
                ? Resources.FolderPropertiesViewModel_NewFolderName
                : folder.GetHRID();

            this.FolderDescription = folder.GetDescription();

            // Assigned to the field directly, with no notification; the final
            // OnPropertyChanged(null) refreshes bindings.
            this.folderTypeList = await this.InitializeGetAllFolderTypesAsync();

            var folderTypeGuid = folder.GetFolderTypeGUID();

            // Setting the property runs the setter's side effects: the details panel and window
            // width. If the folder's type is not in the filtered list, a fixed fallback GUID is
            // tried, and the selection stays null if that is missing too.
            this.SelectedFolderType = this.FolderTypeList.FirstOrDefault(e =>
                string.Equals(e.Guid, folderTypeGuid, StringComparison.OrdinalIgnoreCase));

            if (this.SelectedFolderType == null)
            {
                this.SelectedFolderType = this.FolderTypeList.FirstOrDefault(e =>
                    string.Equals(e.Guid, "28E8A24F-56A4-4384-93B1-BEC0FB2687AD", StringComparison.OrdinalIgnoreCase));
            }

            var namingScheme = this.Mode == FolderPropertyMode.AddNew
                ? "[NO ITEM NAMING SCHEME]"
                : folder.GetNamingScheme();

            var folderWatermark = string.Empty;

            // An empty scheme is resolved from ancestors. If an ancestor has a scheme, the
            // selection becomes an empty string and the watermark shows the inherited scheme.
            // Otherwise the selection is the no-scheme literal, and the watermark is whatever
            // GetAncestorNamingSchemeAsync returned, possibly null.
            if (NamingSchemeHelper.IsEmpty(namingScheme))
            {
                folderWatermark = await this.GetAncestorNamingSchemeAsync();
                namingScheme = NamingSchemeHelper.IsEmpty(folderWatermark)
                    ? "[NO ITEM NAMING SCHEME]"
                    : string.Empty;
            }

            this.SelectedNamingScheme = namingScheme;
            this.NamingSchemeWatermark = folderWatermark;

            // The snapshot is taken only after loading finishes; a Cancel before this point rolls
            // nothing back.
            this.oldFolderProperties = StoreFolderProperties(folder);

            // A null property name asks listeners to refresh every property at once.
            this.OnPropertyChanged(null);
        }

        /// <summary>
        /// Starts from the constant exclusion list and adds folder-type GUIDs for features the
        /// vault or application does not allow. The three GUIDs in the third group are excluded
        /// only when both of their features are disallowed.
        /// </summary>
        private List<string> ExcludedFolderTypes()
        {
            var folderTypesGuids = Constants.CFolderTypesExcludeGUIDs.ToList();

            if (!DXP.Utils.IsFeatureAllowed(this.Vault, "Altium_Vault_Managed_Outjobs"))
            {
                folderTypesGuids.Add("2543D354-6DAF-4B5C-9FB9-4641B18D5AD9");
            }

            if (!DXP.Utils.IsFeatureAllowed(this.Vault, "Altium_AFS_Component_Templates"))
            {
                folderTypesGuids.Add("CB449B31-5EA7-460D-BA8D-03E27DE04F84");
            }

            if (!EDMS.ReuseSnippetsIsAllowed(this.Vault) && !EDMS.ReuseBlocksIsAllowed(this.Vault))
            {
                folderTypesGuids.Add("96FDF5E0-D463-4C5C-916B-C2EC23EE8BF5");
                folderTypesGuids.Add("E9895FFE-4383-4C2F-ABB3-48FAAFB9060F");
                folderTypesGuids.Add("0414662A-77E5-4CF0-972C-28ED4B824AB7");
            }

            if (!EDMS.HarnessDesignIsAllowed())
            {
                folderTypesGuids.Add("1617A8B0-BFB2-47D8-883A-A0C88D038587");
                folderTypesGuids.Add("CAF47F35-65A6-4183-BDB8-9CA6E5B617FF");
            }

            return folderTypesGuids;
        }

        /// <summary>
        /// Wraps the vault's callback-based request in a TaskCompletionSource. The callback filters
        /// out excluded types and orders the rest by Position.
        /// </summary>
        private async Task<IEnumerable<FolderTypeData>> InitializeGetAllFolderTypesAsync()
        {
            var tcs = new TaskCompletionSource<IEnumerable<FolderTypeData>>();

            var callback = new AsyncCallbackDXP();
            callback.OnRecieveResult += (s, e) =>
            {
                try
                {
                    if (e.Result is IULB_FolderTypesResult result && result.GetOutput().GetSuccess())
                    {
                        var folderTypes = result.GetFolderTypes();

                        var excludedFolderTypes = this.ExcludedFolderTypes();

                        // Walks indexes 0 to count-1. OfType drops entries that are not folder
                        // types before the exclusion filter runs.
                        var folderTypeList = Enumerable.Range(0, folderTypes.GetCount())
                                                      .Select(folderTypes.Get)
                                                      .OfType<IULB_FolderType>()
                                                      .Where(folderType => !excludedFolderTypes.Contains(folderType.GetGUID()))
                                                      .Select(FolderTypeData.Create)
                                                      .OrderBy(item => item.Position)
                                                      .ToObservableCollection();

                        // The result is set before the converter runs; the converter is then
                        // called once per item in the list.
                        tcs.SetResult(folderTypeList);

                        var folderTypeToImageConverter = new FolderTypeToImageConverter();

                        foreach (var folderTypeData in folderTypeList)
                        {
                            folderTypeToImageConverter.Convert(folderTypeData, null, null, null);
                        }
                    }
                    else
                    {
                        // A result of the wrong type or a failed output yields an empty list,
                        // which leaves SelectedFolderType null in UpdateUI.
                        tcs.SetResult(Enumerable.Empty<FolderTypeData>());
                    }
                }
                catch (Exception exception)
                {
                    // Errors raised before the task completes fault it, and they resurface at the
                    // await in UpdateUI.
                    tcs.SetException(exception);
                }
            };

            // Issued after the handler is attached, so the result cannot arrive unobserved. An
            // empty flag set is passed here, while the hierarchy request below passes the
            // asynchronous flag.
            this.Vault.GetAllFolderTypes(new TEDMS_VaultFlagSet(), callback, null);

            return await tcs.Task;
        }

        /// <summary>
        /// Returns an empty string when there is no parent GUID, and null when the request fails or
        /// no folder in the hierarchy has a scheme.
        /// </summary>
        private async Task<string> GetAncestorNamingSchemeAsync()
        {
            var parentFolderGuid = this.Folder?.GetParentFolderGUID();

            if (string.IsNullOrEmpty(parentFolderGuid))
            {
                return string.Empty;
            }

            var tcs = new TaskCompletionSource<string>();

            var callback = new AsyncCallbackDXP();
            callback.OnRecieveResult += (s, e) =>
            {
                try
                {
                    if (!(e.Result is IULB_FoldersResult result) || !result.GetOutput().GetSuccess())
                    {
                        tcs.SetResult(null);
                        return;
                    }

                    var folders = result.GetFolders();
                    // Scans the hierarchy from its last entry backward and returns the first
                    // non-empty naming scheme it meets.
                    for (int index = folders.GetCount() - 1; index >= 0; index--)
                    {
                        if (folders.Get(index) is IULB_Folder folder)
                        {
                            var namingScheme = folder.GetNamingScheme();

                            if (!NamingSchemeHelper.IsEmpty(namingScheme))
                            {
                                tcs.SetResult(namingScheme);
                                return;
                            }
                        }
                    }

                    tcs.SetResult(null);
                }
                catch (Exception exception)
                {
                    tcs.SetException(exception);
                }
            };

            this.Vault.GetFolderParentsHierarchy(parentFolderGuid, new TEDMS_VaultFlagSet(TEDMS_VaultFlag.VaultFlagAsynchronous), callback, null);

            return await tcs.Task;
        }

        /// <summary>
        /// Display data for one folder type. Position comes from a constant table keyed by the
        /// type's GUID and sets the list order.
        /// </summary>
        internal class FolderTypeData
        {
            #region Properties

            public string Description { get; set; }

            public string Guid { get; set; }

            public string Hrid { get; set; }

            public int Position { get; private set; }

            #endregion

            public static FolderTypeData Create(IULB_FolderType folder)
            {
                return new FolderTypeData
                {
                    Guid = folder.GetGUID(),
                    Hrid = folder.GetHRID(),
                    Description = folder.GetDescription(),
                    Position = Constants.CFolderTypesPositionOrder[folder.GetGUID()],
                };
            }
        }

        /// <summary>
        /// Plain holder for the four values captured by StoreFolderProperties and restored by
        /// RollbackFolderProperties.
        /// </summary>
        private class InternalFolder
        {
            #region Public Properties

            public string Description { get; set; }

            public string FolderTypeGuid { get; set; }

            public string Hrid { get; set; }

            public string NamingScheme { get; set; }

            #endregion
        }
    }
}
