// Stand-in for the EDP part of Altium's SDK, the host's services that the plug-in calls. The licence checks
// (AltiumAfsComponentTemplatesIsAllowed, ReuseSnippetsIsAllowed, ReuseBlocksIsAllowed, HarnessDesignIsAllowed)
// always answer false. Errors go to standard error, notifications to standard output; the permission form
// is not shown: its wrapper keeps the folder's sharing control.
using System;
using DXP;

namespace DXP
{
    public static class EDMS
    {
        public static void ShowError(string message, string caption) => Console.Error.WriteLine($"{caption} {message}".Trim());

        public static bool IsUsableRevision(IEDMS_Vault vault, IULB_ItemRevision revision) => revision != null;

        public static bool AltiumAfsComponentTemplatesIsAllowed(IEDMS_Vault vault) => false;

        public static bool ReuseSnippetsIsAllowed(IEDMS_Vault vault) => false;

        public static bool ReuseBlocksIsAllowed(IEDMS_Vault vault) => false;

        public static bool HarnessDesignIsAllowed() => false;
    }
}

namespace EDP
{
    public enum NotificationCode
    {
        RefreshDataOnHomePage = 1,
    }

    public enum FolderNotificationCode
    {
        FolderNotificationCodePermissionChanged = 1,
    }

    public class EDMNotification
    {
        public EDMNotification(int code, string objectGuid = null, string data = null)
        {
            Code = code;
            ObjectGuid = objectGuid;
            Data = data;
        }

        public int Code { get; }

        public string ObjectGuid { get; }

        public string Data { get; }

        public override string ToString() => $"notification {Code} {ObjectGuid} {Data}".Trim();
    }

    public class NotificationClient
    {
        public void BroadcastNotification(EDMNotification notification) => Console.WriteLine(notification);

        public void BroadcastNotificationAsynchronously(EDMNotification notification) => Console.WriteLine(notification);
    }

    public class PermissionSetWrapper : IEDMS_PermissionSetWrapper2
    {
        private readonly int sharingControl;

        public PermissionSetWrapper(int sharingControl)
        {
            this.sharingControl = sharingControl;
        }

        public int GetSharingControl() => sharingControl;

        public bool ExportToVault(IEDMS_Vault vault, IULB_Folder folder, ref string result)
        {
            folder.SetSharingControl(sharingControl);
            return true;
        }
    }

    public class DesignData
    {
        public void CreatePermissionSetWrapper(IEDMS_Vault vault, IULB_Folder folder, out IEDMS_PermissionSetWrapper wrapper) =>
            wrapper = new PermissionSetWrapper(folder.GetSharingControl());

        public void ExecuteNewFolderPermissionForm(IEDMS_Vault vault, IULB_Folder folder, ref IEDMS_PermissionSetWrapper wrapper) =>
            Console.WriteLine($"permission form of folder {folder.GetHRID()}");
    }

    public static class GlobalVars
    {
        public static NotificationClient Client { get; } = new NotificationClient();

        public static DesignData EDesignData { get; } = new DesignData();
    }

    public static class Utils
    {
        public static object GetDXPServerManager() => new object();
    }
}
