/*
 * Backs a folder properties view for component folders. Initialize reads the folder's parameter
 * defaults to preselect a template and a component type. It then fills the template list and type
 * tree from the vault and wires up a ComponentParametersCollector. When the collector raises
 * OnComplete, the collected names become ParameterWrapper items whose visibility comes from the
 * folder's visible-parameter list. HasChanges turns true on any selection or wrapper edit and is
 * cleared at the end of Initialize, so Initialize must run before the view binds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Altium.Controls.Wpf;
using DXP;
using VaultExplorer.Common.Data.AfsDataProvider;
using VaultExplorer.Common.Utils;
using VaultExplorer.Common.Utils.ParametersCollector;
using VaultExplorer.Common.Wpf.Extensions;

namespace Plugins.FolderProperties.Wpf.ViewModels
{
    internal class ComponentsFolderDetailsViewModel : NotifyPropertyChangedBase
    {
        // The folder parameters that keep the chosen template and component type.
        internal const string TemplateParameterName = "ComponentTemplate";
        internal const string ComponentTypeParameterName = "ComponentType";

        private ComponentParametersCollector collector;
        private IULB_Folder folder;
        /// <summary>
        /// Parameter name prefixes that are hidden when followed by a non-zero number; see
        /// IsParamShouldBeIgnored.
        /// </summary>
        private static readonly HashSet<string> footprintsParameters = new HashSet<string>(new [] { "FootprintName", "FootprintDescription", "FootprintRevisionID"  });
        private Dictionary<string, string> folderParameterDefaultDictionary;
        private bool isConfigParamsEnable;
        private IEnumerable<ParameterWrapper> parameterList;
        private TemplateItemData selectedTemplateItem;
        private IEDMS_Vault vault;
        private List<string> visibleParameters;
        private ComponentTypeTreeItemViewModel selectedTypeItem;

        public ComponentsFolderDetailsViewModel(bool useTemplates)
        {
            UseTemplates = useTemplates;
        }

        /// <summary>
        /// Plain property without change notification; callers must read it rather than bind to it.
        /// </summary>
        public bool HasChanges { get; private set; }

        public bool IsConfigParamsEnable
        {
            get => isConfigParamsEnable;
            set => SetAndRun(ref isConfigParamsEnable, value, ReloadParameterList);
        }

        public IEnumerable<ParameterWrapper> ParameterList
        {
            get => parameterList;
            private set => Set(ref parameterList, value);
        }

        public IEnumerable<TemplateItemData> TemplateList { get; private set; } = Enumerable.Empty<TemplateItemData>();

        public TemplateItemData SelectedTemplateItem
        {
            get => selectedTemplateItem;
            set
            {
                // Compares by Guid, not by reference, so a different object with the same Guid is
                // ignored. Null to null also returns early.
                if (selectedTemplateItem?.Guid == value?.Guid)
                    return;

                selectedTemplateItem = value;
                HasChanges = true;
                OnPropertyChanged();
            }
        }
        
        public ComponentTypeTreeItemViewModel SelectedTypeItem
        {
            get => selectedTypeItem;
            set => SetAndRun(ref selectedTypeItem, value, () => HasChanges = true);
        }
        
        public ObservableCollectionEx<ComponentTypeTreeItemViewModel> TypeList { get; } = new ObservableCollectionEx<ComponentTypeTreeItemViewModel>();
        public bool UseTemplates { get; }

        public void Initialize(IEDMS_Vault vault, IULB_Folder folder)
        {
            this.vault = vault;
            this.folder = folder;
            // Maps each folder parameter's HRID to its default value; both lookups below leave the
            // out value null when the key is absent.
            folderParameterDefaultDictionary = folder.GetFolderParameters()
                .OfType<IULB_FolderParameter>()
                .ToDictionary(p => p.GetHRID(), p => p.GetDefaultValue());
            folderParameterDefaultDictionary.TryGetValue(TemplateParameterName, out var templateGuid);
            folderParameterDefaultDictionary.TryGetValue(ComponentTypeParameterName, out var componentType);

            // LoadTemplates returns null when there is no vault or the search fails, so
            // EmptyIfNull lets the list still hold the None entry.
            var templates = UseTemplates ? LoadTemplates().EmptyIfNull() : Enumerable.Empty<IULB_ItemRevision>();
            TemplateList = new[] { TemplateItemData.NoneItem }
                .Concat(templates.Select(r => new TemplateItemData { Guid = r.GetGUID(), Hrid = r.GetHRID(), Description = r.GetDescription(), Revision = r }))
                .ToList();
            // With no stored template Guid, templateGuid is null and cannot equal NoneItem's empty
            // Guid, so the ?? fallback selects NoneItem. A stored empty Guid matches NoneItem
            // directly.
            SelectedTemplateItem = TemplateList.FirstOrDefault(t => t.Guid == templateGuid) ?? TemplateItemData.NoneItem;

            foreach (var componentTypeInfo in ComponentTypesProvider.GetComponentTypes(vault))
                TypeList.Add(new ComponentTypeTreeItemViewModel(componentTypeInfo));

            // Flattens the type tree depth-first, parent before its children, so the first match
            // is the shallowest one along the earliest branch.
            IEnumerable<ComponentTypeTreeItemViewModel> WithChildren(IEnumerable<ComponentTypeTreeItemViewModel> items) =>
                items.SelectMany(item => new[] { item }.Concat(WithChildren(item.Children)));
            // Null when no type in the tree has the stored value.
            SelectedTypeItem = WithChildren(TypeList).FirstOrDefault(t => t.Model.Value == componentType);

            visibleParameters = VisibilityParametersProvider.GetVisibleParameters(vault, folder);
            collector = new ComponentParametersCollector(vault);
            collector.OnComplete += Collector_OnComplete;
            // Set after the collector exists, so a reload triggered by this setter finds collector
            // and folder already assigned.
            IsConfigParamsEnable = VisibilityParametersProvider.GetConfigureVisibilityOnAdd(vault, folder);

            // The selection setters above set HasChanges to true; resetting it here makes a
            // freshly loaded folder count as unchanged.
            HasChanges = false;
        }

        private void Collector_OnComplete(object sender, System.EventArgs e)
        {
            var parameters = collector?.Parameters.EmptyIfNull();

            // Each raw entry is parsed into a key, and blank, Description and numbered footprint
            // keys are dropped before wrappers are built.
            var list = parameters
                .Select(s => s.ParseParameter())
                .Where(parameter => !IsParamShouldBeIgnored(parameter.Key))
                .Select(parameter => CreateParameterModel(parameter.Key))
                .ToList();

            // "Comment" is currently used as the actual display name in components. Add it if it hasn't been already
            if (!parameters.Contains("Comment"))
            {
                list.Add(CreateParameterModel("Comment"));
            }

            // Any later property change on a wrapper, such as toggling IsVisible, marks the view
            // model as changed.
            foreach (var parameter in list)
                parameter.PropertyChanged += (_, __) => { HasChanges = true; };

            ParameterList = list.ToObservableCollection();
        }

        private ParameterWrapper CreateParameterModel(string name)
        {
            // Id is left unset; IsVisible is true only when the name appears in the folder's
            // visible-parameter list.
            return new ParameterWrapper
            {
                DisplayName = name,
                IsVisible = visibleParameters.Contains(name)
            };
        }

        /// <summary>
        /// Ignores null or empty names and an exact, case-sensitive "Description". Example:
        /// "FootprintName2" loses the prefix to give "2", which parses to 2 and is ignored.
        /// "FootprintName0" parses to 0 and "FootprintName" leaves an empty string that fails to
        /// parse, so both are kept.
        /// </summary>
        private bool IsParamShouldBeIgnored(string paramName)
        {
            if (string.IsNullOrEmpty(paramName))
                return true;

            if (string.Equals(paramName, "Description"))
                return true;

            // MVC-1449
            // For sch,pcb placement we use several custom parameters.
            // There should be not need to show that parameters in folder property dialog
            // Current code ignores these parameters when followed by a non-zero number:
            // FootprintName;
            // FootprintDescription;
            // FootprintRevisionID.

            return footprintsParameters.Any(e =>
            {
                if (paramName.StartsWith(e))
                {
                    // Replace removes every occurrence of the prefix, not only the leading one,
                    // before the rest is parsed as an unsigned number.
                    if (uint.TryParse(paramName.Replace(e, string.Empty), out var result) && result != 0)
                        return true;
                }

                return false;
            });
        }

        private IEnumerable<IULB_ItemRevision> LoadTemplates()
        {
            if (vault == null)
                return null;

            // Asks for the latest revision only, searching both remote and local vault stores.
            var getOptions = new TEDMS_GetOptionSet { TEDMS_GetOption.eGetOption_LatestRevision };
            var vaultFlags = new TEDMS_VaultFlagSet { TEDMS_VaultFlag.eVaultFlag_Remote, TEDMS_VaultFlag.eVaultFlag_Local };

            var result = IEDMS_VaultHelper.SearchItems(vault, string.Empty, string.Empty,
                                                       "D26647D6-2546-4945-852E-CDE06B7E55AD",
                                                       string.Empty, string.Empty, string.Empty, 0,
                                                       getOptions, vaultFlags, null, null);

            if (IEDM_AsyncBasicResultHelper.GetResult(result).GetSuccess())
            {
                // Keeps only revisions that EDMS.IsUsableRevision accepts for this vault.
                return IULB_ItemsResultHelper.GetItemRevisions(result).AsEnumerable()
                        .Where(r => EDMS.IsUsableRevision(vault, r)).ToList();
            }

            return null;
        }

        private void ReloadParameterList()
        {
            // Clearing first leaves the view with no list until Collector_OnComplete assigns the
            // new one.
            ParameterList = null;

            // Collects parameters for this folder only, identified by its GUID.
            collector?.Run(new List<string>() { folder.GetGUID() });
        }

        internal class ParameterWrapper : NotifyPropertyChangedBase
        {
            private bool isVisible;
            public string DisplayName { get; set; }

            public string Id { get; set; }

            public bool IsVisible
            {
                get => isVisible;
                set => Set(ref isVisible, value);
            }
        }

        internal class TemplateItemData
        {
            /// <summary>
            /// One shared instance with an empty Guid, placed first in TemplateList and used as the
            /// fallback selection.
            /// </summary>
            public static TemplateItemData NoneItem { get; } = new TemplateItemData
            {
                Guid = string.Empty,
                Hrid = Properties.Resources.NoneTemplateItemData,
                Description = null
            };
            
            public string Description { get; set; }
            public string Guid { get; set; }
            public string Hrid { get; set; }
            public IULB_ItemRevision Revision { get; set; }
        }
    }
}
