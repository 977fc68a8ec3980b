using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace DockingApp
{
    /// <summary>
    /// State shared by the pages. Members without an initializer are set by the pages or at
    /// start-up (GA4tracker, Gtracker and the preferences read from the registry).
    /// </summary>
    public static class global_var
    {
        #region Device state
        public static global::DriveProBody.AlraTia.Camera selectCamera;
        public static global::DriveProBody.AlraTia.DPD6N selectDocking;
        /// <summary>-1 means no camera is selected.</summary>
        public static int selectIndex = -1;
        public static List<string> deviceWaitingList = new List<string>();
        /// <summary>Camera uuid to the password entered for it.</summary>
        public static Dictionary<string, string> PasswordList = new Dictionary<string, string>();
        public static Dictionary<string, Renci.SshNet.SshClient> IPAddress2SshClient = new Dictionary<string, Renci.SshNet.SshClient>();
        /// <summary>Caps the number of backups that run at the same time.</summary>
        public static Semaphore S = new Semaphore(Constants_.MaxBackupThread, Constants_.MaxBackupThread);
        /// <summary>Wrong password entries allowed before the password box is disabled.</summary>
        public static int passwordErrorMaximumTimes = 3;
        /// <summary>File that holds the dock list as JSON (Helper.cs).</summary>
        public static string DockingListFile = "DockingList.json";
        /// <summary>Fallback dock SSH password. Left empty: the value is not part of the code.</summary>
        public static string DockingTSPassword = string.Empty;
        #endregion

        #region Flags
        public static bool isDPBToolBusy;
        public static bool resetAllDockingList;
        public static bool settingIsShow;
        public static bool refreshIsShow;
        public static bool SWUpgradeReminderIsShow;
        public static bool isRefreshVideoSettings;
        public static bool isRefreshFeatureSettings;
        public static bool isRefreshDeviceSettings;
        public static bool isRefreshResetTools;
        #endregion

        #region Trackers
        public static GoogleTracker_GA4 GA4tracker;
        public static GoogleTracker Gtracker;
        public static string OSVersion = System.Environment.OSVersion.Version.ToString();
        public static string OSEdition = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "EditionID", "") as string;
        public static string OSArchitecture = System.Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
        #endregion

        #region Preferences
        public static bool AutoBackUp;
        public static bool AutoSyncTime;
        public static bool BackupAndFormat;
        public static bool DataEncrypt;
        public static bool PlateDetect;
        public static bool UseDefaultPwd;
        public static bool NetWorkStatus = new GetDriveInfo.DrvInfo().ConnectionExists();
        public static bool islite;
        public static string BackupPath;
        /// <summary>"0" names backup folders by uuid, "1" by user label.</summary>
        public static string backupFolderType;
        public static string UserLanguage = CultureInfo.CurrentUICulture.Name;
        /// <summary>Set when the language changes; each page clears its own entry after relabelling.</summary>
        public static bool[] resx_update = new bool[3];
        public static Dictionary<string, bool> EnableList = new Dictionary<string, bool>();
        #endregion

        #region Database and file manager
        public static string DB_Name = "data.db";
        public static string DATA_TABLE = "DATA";
        public static string OWNER_TABLE = "OWNER";
        public static string CATEGORY_TABLE = "CATEGORY";
        public static string BACKUP_TABLE = "BACKUP";

        public static string ownerQueryCondition = "";
        public static string categoryQueryCondition = "";
        public static string imageVideoQueryCondition = "";
        public static bool isOwnerQuery;
        public static bool isCategoryQuery;
        public static bool isImageVideoQuery;
        public static bool isOwnerTab;
        public static bool isSettingsLinkShow;
        public static bool isMapPlayer;
        public static bool isSupportJavaScriptApi;

        /// <summary>Entry 0 of the owner and category lists is the empty-value entry.</summary>
        public static List<ComboBoxQueryItem> totalOwnerQueryItemList = new List<ComboBoxQueryItem> { new ComboBoxQueryItem { ItemName = "" } };
        public static List<ComboBoxQueryItem> totalCategoryQueryItemList = new List<ComboBoxQueryItem> { new ComboBoxQueryItem { ItemName = "" } };
        /// <summary>File types of the type filter; each becomes URL LIKE '%.NAME%'.</summary>
        public static List<ComboBoxQueryItem> totalFileTypeQueryItemList = new List<ComboBoxQueryItem>
        {
            new ComboBoxQueryItem { ItemName = "MOV" },
            new ComboBoxQueryItem { ItemName = "MP4" },
            new ComboBoxQueryItem { ItemName = "JPG" },
            new ComboBoxQueryItem { ItemName = "WAV" },
        };

        public static string emptyStringItemName = "";
        public static string TYPE_HEADER_TAG = "TYPE";
        public static string OWNER_HEADER_TAG = "OWNER";
        public static string CATEGORY_HEADER_TAG = "CATEGORY";

        /// <summary>Compared with Path.GetExtension(..).ToUpper().</summary>
        public static string VIDEO_EXTENSION = ".MOV";
        public static string VIDEO_MP4_EXTENSION = ".MP4";
        public static string PHOTO_EXTENSION = ".JPG";
        public static string WAVE_EXTENSION = ".WAV";

        public static int checkVideoFileStatus;
        public static float vlcPosition;
        public static int vlcVolume;
        public static LibVLCSharp.Shared.VLCState vlcState;
        #endregion

        #region Icon data (path geometry on a 24 x 24 grid)
        public static string CheckedIconData = "M3,3 L21,3 L21,21 L3,21 Z M5,5 L5,19 L19,19 L19,5 Z M10,16.5 L6,12.5 L7.4,11.1 L10,13.7 L16.6,7.1 L18,8.5 Z";
        public static string UnCheckMarkIconData = "M3,3 L21,3 L21,21 L3,21 Z M5,5 L5,19 L19,19 L19,5 Z";
        public static string CloseIconData = "M6.4,5 L12,10.6 L17.6,5 L19,6.4 L13.4,12 L19,17.6 L17.6,19 L12,13.4 L6.4,19 L5,17.6 L10.6,12 L5,6.4 Z";
        public static string OKIconData = "M9,16.2 L4.8,12 L3.4,13.4 L9,19 L21,7 L19.6,5.6 Z";
        public static string SuccessData = "M12,2 A10,10 0 1 1 11.99,2 Z M10,16.5 L6,12.5 L7.4,11.1 L10,13.7 L16.6,7.1 L18,8.5 Z";
        public static string LockIconData = "M6,10 L18,10 L18,21 L6,21 Z M8,10 L8,7 A4,4 0 0 1 16,7 L16,10 L14,10 L14,7 A2,2 0 0 0 10,7 L10,10 Z";
        public static string UnLockIconData = "M6,10 L18,10 L18,21 L6,21 Z M8,10 L8,7 A4,4 0 0 1 16,7 L14,7 A2,2 0 0 0 10,7 L10,10 Z";
        #endregion
    }
}
