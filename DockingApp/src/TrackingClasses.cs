/*
 * Defines three nested static groups of display-ready strings: Category for areas of the
 * application, Action for individual operations, models and OS versions, and Label for OS bitness.
 * The fields are public static but neither const nor readonly, so any code can reassign them at
 * run time, and readers always get the current value. Several values repeat across fields and
 * groups, so a value alone does not always identify the field it came from.
 */
using System;

namespace DockingApp
{
    public static class TrackingClasses
    {
        /// <summary>
        /// Each value here is a human-readable area name. "File Manager" is also the value of
        /// Action.View_FileManager, so the two compare equal as strings.
        /// </summary>
        public static class Category
        {
            public static string OSVersion = "User OS Version";
            public static string Device = "Device";
            public static string View = "View";
            public static string Status = "Status";
            public static string Settings = "Settings";
            public static string Tools = "Tools";
            public static string FileManager = "File Manager";
            public static string OwnerCategory = "Owner/Category";
            public static string FWRecovery = "FW Recovery";
            public static string Preference = "Preference";
            public static string About = "About";
            public static string Exception = "Exception";
            public static string IniBrowser = "Initialize Browser";
            public static string SmartDetectionAnalyze = "Smart Detection Analyze";
            public static string SmartDetection = "Smart Detection";
            /// <summary>
            /// The value "Redaction" is the same as Action.SD_Redaction, even though the two fields
            /// sit in different groups.
            /// </summary>
            public static string SmartDetectionRedaction = "Redaction";
        }

        /// <summary>
        /// Field prefixes group the actions by the area they belong to, such as View_, Status_,
        /// Settings_, Tools_, FM_, OC_, Prefer_ and SD_. Values are not unique. Status_Buzzer and
        /// Settings_Buzzer are both "Buzzer", FM_Snapshot and SD_Snapshot are both "Snapshot", and
        /// the IniBrowser_ and SD_Action_ results share "Success" and "Fail". Only the field used
        /// tells them apart.
        /// </summary>
        public static class Action
        {
            public static string OS_Ver_Win7 = "Windows 7";
            public static string OS_Ver_Win8 = "Windows 8";
            public static string OS_Ver_Win8_1 = "Windows 8.1";
            public static string OS_Ver_Win10 = "Windows 10";
            public static string OS_Ver_Others = "Other OS version";
            /// <summary>
            /// This value is lowercase, unlike its neighbours. Ordinal string comparison in .NET is
            /// case-sensitive, so "Lite" would not match it.
            /// </summary>
            public static string OS_Lite = "lite";
            /// <summary>
            /// In the DPB model strings, each value is the same as its field name.
            /// </summary>
            public static string DPB10 = "DPB10";
            public static string DPB20 = "DPB20";
            public static string DPB30 = "DPB30";
            public static string DPB40 = "DPB40";
            public static string DPB52 = "DPB52";
            public static string DPB60 = "DPB60";

            /// <summary>
            /// Every View_ value ends in " View" except View_FileManager. That one is plain "File
            /// Manager", identical to Category.FileManager.
            /// </summary>
            public static string View_Status = "Status View";
            public static string View_Settings = "Settings View";
            public static string View_Tools = "Tools View";
            public static string View_FileManager = "File Manager";
            public static string View_FWRecovery = "FW Recovery View";
            public static string View_Preference = "Preference View";
            public static string View_About = "About View";
            public static string View_AddOwnerCategory = "Owner/Category View";
            public static string View_WebCam = "WebCam View";
            public static string View_SmartDetection = "SmartDetection View";

            /// <summary>
            /// The Status_ group reuses "Buzzer", which is also the value of Settings_Buzzer below.
            /// </summary>
            public static string Status_EditUserLabel = "Edit User Label";
            public static string Status_Buzzer = "Buzzer";
            public static string Status_OpenDisk = "Open Disk";
            public static string Status_TeamSyncGroup = "Team Sync Group";
            public static string Status_Leader = "Leader";
            public static string Status_Backup = "Backup";
            public static string Status_AssistNow = "AssistNow Offline";

            public static string Settings_DateFormat = "Date Format";
            public static string Settings_TimeFormat = "Time Format";
            public static string Settings_TimeZone = "Time Zone";
            public static string Settings_LEDIndicator = "LED Indicator";
            public static string Settings_Buzzer = "Buzzer";
            public static string Settings_Vibrator = "Vibrator";
            public static string Settings_StealthMode = "Stealth Mode";
            public static string Settings_DefaultRecordingMode = "Default Recording Mode";
            public static string Settings_SnapshotButton = "Snapshot Button";
            public static string Settings_AudioSampleRate = "Audio Sample Rate";
            public static string Settings_InfraredLED = "Infrared LED";
            public static string Settings_ResetUsingFunctionButtons = "Reset Using Function Buttons";
            public static string Settings_Resolution = "Resolution";
            public static string Settings_LoopRecording = "Loop Recording";
            /// <summary>
            /// This value has no space, unlike the other multi-word settings, so "File Format"
            /// would not match it.
            /// </summary>
            public static string Settings_FileFormat = "FileFormat";
            public static string Settings_VideoLength = "Video Length";
            public static string Settings_BufferedVideoLength = "Buffered Video Length";
            public static string Settings_LightFrequency = "Light Frequency";
            public static string Settings_VideoStamp = "Video Stamp";
            public static string Settings_Watermark = "Watermark";
            /// <summary>
            /// The value spells out "Image Stabilization" instead of the field's abbreviation.
            /// </summary>
            public static string Settings_EIS = "Image Stabilization";
            public static string Settings_Microphone = "Microphone";
            public static string Settings_BufferAudio = "Buffer Audio";


            /// <summary>
            /// The three password actions are separate values, one each for set, change and
            /// disable.
            /// </summary>
            public static string Tools_Upgrade = "Upgrade";
            public static string Tools_SetPassword = "Set Password";
            public static string Tools_ChangePassword = "Change Password";
            public static string Tools_DisablePassword = "Disable Password";
            public static string Tools_Format = "Format";
            public static string Tools_ResetToDefault = "Reset to Default";
            public static string Tools_ResetAll = "Reset All";

            /// <summary>
            /// The FM_ values include opposite pairs, Play/Pause, Full Size/Normal Size and Hide
            /// Map/Show Map, as separate strings.
            /// </summary>
            public static string FM_Play = "Play";
            public static string FM_Pause = "Pause";
            public static string FM_Snapshot = "Snapshot";
            public static string FM_Trim = "Trim";
            public static string FM_Export = "Export";
            public static string FM_FullSize = "Full Size";
            public static string FM_NormalSize = "Normal Size";
            public static string FM_HideMap = "Hide Map";
            public static string FM_ShowMap = "Show Map";
            public static string FM_Search = "Search";
            public static string FM_Reset = "Reset";
            public static string FM_Refresh = "Refresh";
            public static string FM_Delete = "Delete";
            public static string FM_Edit = "Edit";
            public static string FM_ContainGPSFile = "Contain GPS File";

            /// <summary>
            /// The OC_ values give add, delete and modify actions for owners and for categories.
            /// </summary>
            public static string OC_AddOwner = "Add Owner";
            public static string OC_DeleteOwner = "Delete Owner";
            public static string OC_ModifyOwner = "Modify Owner";
            public static string OC_AddCategory = "Add Category";
            public static string OC_DeleteCategory = "Delete Category";
            public static string OC_ModifyCategory = "Modify Category";

            /// <summary>
            /// Static field initializers run in textual order, so DPB30 and DPB60 are already
            /// assigned when these copy them. Because the copy is made at type initialization, a
            /// later reassignment of DPB30 does not change FWR_DPB30.
            /// </summary>
            public static string FWR_DPB30 = DPB30;
            public static string FWR_DPB60 = DPB60;

            /// <summary>
            /// Prefer_DeleteFiles holds a full phrase rather than a short name, and is matched
            /// character for character.
            /// </summary>
            public static string Prefer_RunStartup = "Run on Windows Startup";
            public static string Prefer_RunMin = "Run minimized";
            public static string Prefer_Language = "Language";
            public static string Prefer_AutoBackup = "Auto Backup";
            public static string Prefer_DeleteFiles = "Delete Files After Backup is Completed";
            public static string Prefer_Secure = "Secure Data";
            public static string Prefer_Path = "Path of Backup";
            public static string Prefer_AutoSync = "Auto Sync Time with PC";

            public static string About_License = "License";
            /// <summary>
            /// The value is singular "Release Note" although the field name is plural.
            /// </summary>
            public static string About_ReleaseNotes = "Release Note";

            /// <summary>
            /// UserPermission has no group prefix and no space in its value.
            /// </summary>
            public static string UserPermission = "UserPermission";

            public static string IniBrowser_Success = "Success";
            public static string IniBrowser_Fail = "Fail";

            /// <summary>
            /// SD_Snapshot and SD_Redaction repeat values used elsewhere: FM_Snapshot and
            /// Category.SmartDetectionRedaction.
            /// </summary>
            public static string SD_Snapshot = "Snapshot";
            public static string SD_ClickThumb = "Click Thumbnails";
            public static string SD_Redaction = "Redaction";
            public static string SD_Action_Success = "Success";
            public static string SD_Action_Fail = "Fail";
            public static string SD_RemoveAudio = "Remove Audio";
        }

        /// <summary>
        /// This group holds only the two bitness strings, "32 bits" and "64 bits".
        /// </summary>
        public static class Label
        {
            public static string OS_Ver_x86 = "32 bits";
            public static string OS_Ver_x64 = "64 bits";

        }
    }
}
