/*
 * Checks how ComponentsFolderDetailsViewModel builds its parameter list, type list and selections
 * from a folder held in an in-memory vault. Each test makes a components folder through
 * ComponentsFolder. That helper adds the folder to the vault, registers its component parameter
 * names under the GUID the vault gives it, and stores whether parameter visibility is configured.
 * Initialize then builds a view model over the vault and that folder. Visibility choices and the
 * stored component type are written as folder parameters before Initialize runs.
 */
using System.Collections.Generic;
using System.Linq;
using DXP;
using Plugins.FolderProperties.Wpf.ViewModels;
using VaultExplorer.Common.Data.AfsDataProvider;
using VaultExplorer.Common.Entities.SDK;
using VaultExplorer.Common.Utils;
using Xunit;

namespace Plugins.FolderProperties.Wpf.Tests
{
    public class ComponentsFolderDetailsViewModelTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test starts with an
        /// empty vault, and component types added in one test never reach another.
        /// </summary>
        private readonly InMemoryVault vault = new InMemoryVault();

        [Fact]
        public void ParameterListLeavesOutDescriptionAndNumberedFootprintsAndAddsComment()
        {
            // Of these five component parameter names, the expected list keeps only FootprintName
            // and Value and adds Comment at the end; Description and the numbered footprint names
            // are left out.
            var folder = ComponentsFolder(true, "Description", "FootprintName", "FootprintName1", "FootprintDescription2", "Value");
            // Stores the folder parameter "ParameterVisibility:FootprintName" as "True", which
            // GetVisibleParameters reads back as FootprintName, so only the first expected entry
            // is visible.
            VisibilityParametersProvider.SetParameterVisible(vault, folder, "FootprintName", true);

            var parameters = Initialize(folder).ParameterList.ToList();

            Assert.Equal(new[] { "FootprintName", "Value", "Comment" }, parameters.Select(p => p.DisplayName));
            Assert.Equal(new[] { true, false, false }, parameters.Select(p => p.IsVisible));
            // A second folder in the same vault, whose components already have Comment: the list
            // must still hold exactly one Comment, not a duplicate of the one that is added.
            Assert.Single(Initialize(ComponentsFolder(true, "Comment", "Value")).ParameterList, p => p.DisplayName == "Comment");
        }

        [Fact]
        public void SwitchingAParametersVisibilitySetsHasChanges()
        {
            // Value has no visibility parameter stored, so it starts hidden, and setting it
            // visible is a real change.
            var viewModel = Initialize(ComponentsFolder(true, "Value"));
            Assert.False(viewModel.HasChanges);

            viewModel.ParameterList.First().IsVisible = true;

            Assert.True(viewModel.HasChanges);
        }

        [Fact]
        public void WithVisibilityOffNoParameterListIsLoaded()
        {
            // With "ParameterVisibility" stored as "False", ParameterList is expected to be null,
            // not an empty list.
            Assert.Null(Initialize(ComponentsFolder(false, "Value")).ParameterList);
        }

        [Fact]
        public void TypeListHoldsTheComponentTypesAndTheStoredTypeIsSelected()
        {
            // Ceramic is a sub-value of Capacitor, so it is expected in the first entry's Children
            // rather than in TypeList itself.
            vault.ComponentTypes.Add(new ComponentTypeInfo("Capacitor", new ComponentTypeInfo("Ceramic")));
            vault.ComponentTypes.Add(new ComponentTypeInfo("Resistor"));
            var folder = ComponentsFolder(false);
            var parameter = vault.CreateFolderParameter();
            parameter.SetHRID(ComponentsFolderDetailsViewModel.ComponentTypeParameterName);
            // The stored type is the display value "Ceramic", and the nested Ceramic item is
            // expected to be the selected one.
            parameter.SetDefaultValue("Ceramic");
            folder.AddFolderParameter(parameter);

            var viewModel = Initialize(folder);

            Assert.Equal(new[] { "Capacitor", "Resistor" }, viewModel.TypeList.Select(t => t.DisplayValue));
            Assert.Equal("Ceramic", Assert.Single(viewModel.TypeList[0].Children).DisplayValue);
            Assert.Same(viewModel.TypeList[0].Children.Single(), viewModel.SelectedTypeItem);
            // With templates not allowed, the None item is expected as the selected template,
            // though no template was stored.
            Assert.Same(ComponentsFolderDetailsViewModel.TemplateItemData.NoneItem, viewModel.SelectedTemplateItem);
        }

        private InMemoryFolder ComponentsFolder(bool configureVisibility, params string[] componentParameters)
        {
            var folder = new InMemoryFolder();
            folder.SetFolderTypeGUID("89B6B381-D64E-456E-BF2A-E08CBB186A84");
            // AddFolders gives the folder its GUID, so the folder must be added first. Before
            // that, GetGUID returns null, and using null as a Dictionary key throws.
            vault.AddFolders(new InterfaceList { folder }, new TEDMS_VaultFlagSet());
            vault.ComponentParameters[folder.GetGUID()] = new List<string>(componentParameters);
            // Stored as "ParameterVisibility" with "True" or "False" from bool.ToString; this
            // value decides whether a parameter list is loaded at all.
            VisibilityParametersProvider.SetConfigureVisibilityOnAdd(vault, folder, configureVisibility);
            return folder;
        }

        private ComponentsFolderDetailsViewModel Initialize(IULB_Folder folder)
        {
            // The stub's AltiumAfsComponentTemplatesIsAllowed always answers false, so every view
            // model here is built with templates not allowed.
            var viewModel = new ComponentsFolderDetailsViewModel(EDMS.AltiumAfsComponentTemplatesIsAllowed(vault));
            viewModel.Initialize(vault, folder);
            return viewModel;
        }
    }
}
