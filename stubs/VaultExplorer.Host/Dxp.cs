// Stand-in for the DXP part of Altium's SDK: the interfaces, sets and helpers that the plug-in calls.
// The vault behind these interfaces is the in-memory one in InMemoryVault.cs. IsFeatureAllowed is a licence
// check: it always answers false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DXP
{
    public interface IULB_Folder
    {
        string GetGUID();
        string GetParentFolderGUID();
        string GetHRID();
        void SetHRID(string value);
        string GetDescription();
        void SetDescription(string value);
        string GetFolderTypeGUID();
        void SetFolderTypeGUID(string value);
        string GetNamingScheme();
        void SetNamingScheme(string value);
        int GetSharingControl();
        void SetSharingControl(int value);
        bool GetCanUpdate();
        bool GetCanDelete();
        InterfaceList GetFolderParameters();
        void AddFolderParameter(IULB_FolderParameter parameter);
        void RemoveFolderParameter(string hrid);
    }

    public interface IULB_FolderParameter
    {
        string GetHRID();
        void SetHRID(string value);
        string GetDefaultValue();
        void SetDefaultValue(string value);
    }

    public interface IULB_FolderType
    {
        string GetGUID();
        string GetHRID();
        string GetDescription();
    }

    public interface IULB_ItemRevision
    {
        string GetGUID();
        string GetHRID();
        string GetDescription();
    }

    public interface IEDMS_Vault
    {
        IULB_FoldersResult AddFolders(InterfaceList folders, TEDMS_VaultFlagSet flags);
        IULB_FoldersResult UpdateFolders(InterfaceList folders, TEDMS_VaultFlagSet flags);
        void GetAllFolderTypes(TEDMS_VaultFlagSet flags, AsyncCallbackDXP callback, object userData);
        void GetFolderParentsHierarchy(string folderGuid, TEDMS_VaultFlagSet flags, AsyncCallbackDXP callback, object userData);
        IULB_FolderParameter CreateFolderParameter();
        IULB_ItemsResult SearchItems(string contentTypeGuid);
    }

    public interface IEDM_Output
    {
        bool GetSuccess();
        string GetMessage();
        string GetFirstErrorMessage();
    }

    public interface IEDM_AsyncBasicResult
    {
        IEDM_Output GetResult();
        IEDM_Output GetOutput();
    }

    public interface IULB_FoldersResult : IEDM_AsyncBasicResult
    {
        InterfaceList GetFolders();
        IULB_Folder GetFirstFolder();
    }

    public interface IULB_FolderTypesResult : IEDM_AsyncBasicResult
    {
        InterfaceList GetFolderTypes();
    }

    public interface IULB_ItemsResult : IEDM_AsyncBasicResult
    {
        InterfaceList GetItemRevisions();
    }

    public interface IEDMS_PermissionSetWrapper
    {
        bool ExportToVault(IEDMS_Vault vault, IULB_Folder folder, ref string result);
    }

    public interface IEDMS_PermissionSetWrapper2 : IEDMS_PermissionSetWrapper
    {
        int GetSharingControl();
    }

    public class InterfaceList : List<object>
    {
        public InterfaceList()
        {
        }

        public InterfaceList(IEnumerable<object> items) : base(items)
        {
        }

        public int GetCount() => Count;

        public object Get(int index) => this[index];
    }

    public class AsyncCallbackDXPEventArgs : EventArgs
    {
        public object Result { get; set; }
    }

    public class AsyncCallbackDXP
    {
        public event EventHandler<AsyncCallbackDXPEventArgs> OnRecieveResult;

        public void Receive(object result) => OnRecieveResult?.Invoke(this, new AsyncCallbackDXPEventArgs { Result = result });
    }

    public enum TEDMS_VaultFlag
    {
        VaultFlagNoDuplicateDetect = 1,
        VaultFlagTransactions,
        VaultFlagAsynchronous,
        eVaultFlag_Remote,
        eVaultFlag_Local,
    }

    public class TEDMS_VaultFlagSet : HashSet<TEDMS_VaultFlag>
    {
        public TEDMS_VaultFlagSet(params TEDMS_VaultFlag[] flags) : base(flags)
        {
        }
    }

    public enum TEDMS_GetOption
    {
        eGetOption_LatestRevision = 1,
    }

    public class TEDMS_GetOptionSet : HashSet<TEDMS_GetOption>
    {
    }

    public static class IEDMS_VaultHelper
    {
        public static IULB_ItemsResult SearchItems(IEDMS_Vault vault, string searchText, string folderGuid, string contentTypeGuid,
            string lifeCycleState, string revisionState, string parameters, int maxCount, TEDMS_GetOptionSet options,
            TEDMS_VaultFlagSet flags, AsyncCallbackDXP callback, object userData) => vault.SearchItems(contentTypeGuid);
    }

    public static class IEDM_AsyncBasicResultHelper
    {
        public static IEDM_Output GetResult(IEDM_AsyncBasicResult result) => result.GetResult();
    }

    public static class IULB_ItemsResultHelper
    {
        public static IEnumerable<IULB_ItemRevision> GetItemRevisions(IULB_ItemsResult result) =>
            result.GetItemRevisions().OfType<IULB_ItemRevision>();
    }

    public static class IEDMS_DXPServerManagerHelper
    {
        public static ProjectsService GetProjectsService(object serverManager) => new ProjectsService();
    }

    // The workspace's projects service: its pages lie under the address that WORKSPACE_URL gives, by default this machine.
    public class ProjectsService
    {
        public string GetProjectUrl(string projectGuid) =>
            (Environment.GetEnvironmentVariable("WORKSPACE_URL") ?? "http://localhost/") + "projects/" + projectGuid;
    }

    public static class Utils
    {
        public static bool IsFeatureAllowed(IEDMS_Vault vault, string feature) => false;
    }
}
