// Stand-in for the vault server: an in-memory vault that answers from the folders, folder types, item revisions,
// component types and component parameters that it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using DXP;
using VaultExplorer.Common.Data.AfsDataProvider;

namespace VaultExplorer.Common.Entities.SDK
{
    public class InMemoryVault : IEDMS_Vault
    {
        private readonly Dictionary<string, IULB_Folder> folders = new Dictionary<string, IULB_Folder>(StringComparer.OrdinalIgnoreCase);

        public List<IULB_FolderType> FolderTypes { get; } = new List<IULB_FolderType>();

        public List<InMemoryItemRevision> ItemRevisions { get; } = new List<InMemoryItemRevision>();

        public List<ComponentTypeInfo> ComponentTypes { get; } = new List<ComponentTypeInfo>();

        // The parameter names of the components in a folder, by the folder's GUID.
        public Dictionary<string, List<string>> ComponentParameters { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public IULB_Folder GetFolder(string guid) => guid != null && folders.TryGetValue(guid, out var folder) ? folder : null;

        public IEnumerable<string> GetComponentParameters(string folderGuid) =>
            folderGuid != null && ComponentParameters.TryGetValue(folderGuid, out var parameters) ? parameters : Enumerable.Empty<string>();

        public IULB_FoldersResult AddFolders(InterfaceList folderList, TEDMS_VaultFlagSet flags)
        {
            foreach (InMemoryFolder folder in folderList)
            {
                folder.Guid = folder.Guid ?? Guid.NewGuid().ToString().ToUpperInvariant();
                folders[folder.Guid] = folder;
            }

            return new VaultResult(folderList);
        }

        public IULB_FoldersResult UpdateFolders(InterfaceList folderList, TEDMS_VaultFlagSet flags)
        {
            var unknown = folderList.OfType<IULB_Folder>().FirstOrDefault(folder => GetFolder(folder.GetGUID()) == null);
            if (unknown != null)
                return new VaultResult(new InterfaceList(), $"The vault holds no folder '{unknown.GetHRID()}'.");

            foreach (IULB_Folder folder in folderList)
                folders[folder.GetGUID()] = folder;
            return new VaultResult(folderList);
        }

        public void GetAllFolderTypes(TEDMS_VaultFlagSet flags, AsyncCallbackDXP callback, object userData) =>
            callback.Receive(new VaultResult(new InterfaceList(FolderTypes)));

        // The folder and its ancestors, the root first.
        public void GetFolderParentsHierarchy(string folderGuid, TEDMS_VaultFlagSet flags, AsyncCallbackDXP callback, object userData)
        {
            var hierarchy = new InterfaceList();
            for (var folder = GetFolder(folderGuid); folder != null; folder = GetFolder(folder.GetParentFolderGUID()))
                hierarchy.Insert(0, folder);

            callback.Receive(new VaultResult(hierarchy, hierarchy.Count == 0 ? $"The vault holds no folder {folderGuid}." : null));
        }

        public IULB_FolderParameter CreateFolderParameter() => new InMemoryFolderParameter();

        public IULB_ItemsResult SearchItems(string contentTypeGuid) =>
            new VaultResult(new InterfaceList(ItemRevisions.Where(revision =>
                string.Equals(revision.ContentTypeGuid, contentTypeGuid, StringComparison.OrdinalIgnoreCase))));
    }

    public class InMemoryFolder : IULB_Folder
    {
        private readonly List<IULB_FolderParameter> parameters = new List<IULB_FolderParameter>();
        private string hrid;
        private string description;
        private string folderTypeGuid;
        private string namingScheme;
        private int sharingControl;

        public InMemoryFolder(string parentFolderGuid = null)
        {
            ParentFolderGuid = parentFolderGuid;
        }

        // Given by the vault when the folder is added.
        public string Guid { get; internal set; }

        public string ParentFolderGuid { get; }

        public string GetGUID() => Guid;

        public string GetParentFolderGUID() => ParentFolderGuid;

        public string GetHRID() => hrid;

        public void SetHRID(string value) => hrid = value;

        public string GetDescription() => description;

        public void SetDescription(string value) => description = value;

        public string GetFolderTypeGUID() => folderTypeGuid;

        public void SetFolderTypeGUID(string value) => folderTypeGuid = value;

        public string GetNamingScheme() => namingScheme;

        public void SetNamingScheme(string value) => namingScheme = value;

        public int GetSharingControl() => sharingControl;

        public void SetSharingControl(int value) => sharingControl = value;

        public bool GetCanUpdate() => true;

        public bool GetCanDelete() => true;

        public InterfaceList GetFolderParameters() => new InterfaceList(parameters);

        // A folder holds one parameter of a name: a new one takes the place of the old.
        public void AddFolderParameter(IULB_FolderParameter parameter)
        {
            RemoveFolderParameter(parameter.GetHRID());
            parameters.Add(parameter);
        }

        public void RemoveFolderParameter(string hrid) => parameters.RemoveAll(parameter => parameter.GetHRID() == hrid);
    }

    public class InMemoryFolderParameter : IULB_FolderParameter
    {
        private string hrid;
        private string defaultValue;

        public string GetHRID() => hrid;

        public void SetHRID(string value) => hrid = value;

        public string GetDefaultValue() => defaultValue;

        public void SetDefaultValue(string value) => defaultValue = value;
    }

    public class InMemoryFolderType : IULB_FolderType
    {
        private readonly string guid;
        private readonly string hrid;

        public InMemoryFolderType(string guid, string hrid)
        {
            this.guid = guid;
            this.hrid = hrid;
        }

        public string GetGUID() => guid;

        public string GetHRID() => hrid;

        public string GetDescription() => null;
    }

    public class InMemoryItemRevision : IULB_ItemRevision
    {
        private readonly string guid;
        private readonly string hrid;

        public InMemoryItemRevision(string guid, string hrid, string contentTypeGuid)
        {
            this.guid = guid;
            this.hrid = hrid;
            ContentTypeGuid = contentTypeGuid;
        }

        public string ContentTypeGuid { get; }

        public string GetGUID() => guid;

        public string GetHRID() => hrid;

        public string GetDescription() => null;
    }

    // The answer to a vault call: what it gives, and the error message of a call that failed.
    public class VaultResult : IULB_FoldersResult, IULB_FolderTypesResult, IULB_ItemsResult, IEDM_Output
    {
        private readonly InterfaceList items;
        private readonly string errorMessage;

        public VaultResult(InterfaceList items, string errorMessage = null)
        {
            this.items = items;
            this.errorMessage = errorMessage;
        }

        public IEDM_Output GetResult() => this;

        public IEDM_Output GetOutput() => this;

        public bool GetSuccess() => errorMessage == null;

        public string GetMessage() => errorMessage;

        public string GetFirstErrorMessage() => errorMessage;

        public InterfaceList GetFolders() => items;

        public IULB_Folder GetFirstFolder() => items.OfType<IULB_Folder>().FirstOrDefault();

        public InterfaceList GetFolderTypes() => items;

        public InterfaceList GetItemRevisions() => items;
    }
}
