/*
 * Wraps a component type record for tree display. It shows the record's Value and builds one child
 * view model for each SubValues entry, recursively, so the whole subtree exists once construction
 * finishes.
 */
using System.Collections.Generic;
using System.Linq;
using VaultExplorer.Common.Data.AfsDataProvider;

namespace Plugins.FolderProperties.Wpf.ViewModels
{
    public class ComponentTypeTreeItemViewModel
    {
        public ComponentTypeTreeItemViewModel(ComponentTypeInfo model)
        {
            Model = model;
            DisplayValue = model.Value;
            Children = model.SubValues.Select(x=> new ComponentTypeTreeItemViewModel(x)).ToList();

        }

        public ComponentTypeInfo Model { get; }
        public string DisplayValue { get; }
        public IEnumerable<ComponentTypeTreeItemViewModel> Children { get; }
    }
}
