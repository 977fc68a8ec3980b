/*
 * Defines the fixed GA4 analytics vocabulary: user property names, event names, event parameter
 * keys, and the string values reported for views, settings, clicks and exceptions.
 * ParameterGroupChart maps each event name to the list of parameter keys that belongs to it. It
 * builds those lists from the static lists declared above it and stores null for events with no
 * fixed list. The Exc* classes reuse parameter keys and click labels, so an error report names an
 * item with the same text as the normal event. No method is defined; the content is static data
 * plus two enums.
 */
using System.Collections.Generic;

namespace DockingApp
{
    public static class TrackingClasses_GA4
    {
        //因為該參數需要且同時給予所有細項才有並存邏輯，故在此手動建立
        public static List<string> StatusParameter = new List<string> {EventParameter.Backup, EventParameter.Click, EventParameter.Leader, EventParameter.TeamSyncGroup};

        /// <summary>
        /// Each group list holds EventParameter keys, and one key can sit in several lists. Click,
        /// for example, is in the Status, DeviceSettings, FullScreen, SmartDetection and Preference
        /// lists.
        /// </summary>
        public static List<string> VideoStampParameter = new List<string>{EventParameter.VideoStamp, EventParameter.DateFormat, EventParameter.TimeFormat, EventParameter.Watermark};
        /// <summary>
        /// Ten keys. The trailing comma after the last one is legal in a collection initializer and
        /// adds no element.
        /// </summary>
        public static List<string> VideoSettingsParameter = new List<string>{EventParameter.Resolution, EventParameter.FileFormat, EventParameter.LoopRecording, EventParameter.VideoLength,
                                                                       EventParameter.LightFrequency, EventParameter.Microphone, EventParameter.DefaultRecordingMode, EventParameter.BufferedVideoLength, 
                                                                       EventParameter.BufferAudio, EventParameter.ImageStabilization, };
        /// <summary>
        /// Ten keys: nine device settings plus Click. ExcDeviceSettings below mirrors the nine
        /// settings and adds a sync-time label instead of Click.
        /// </summary>
        public static List<string> DeviceSettingsParameter = new List<string> { EventParameter.TimeZone, EventParameter.StealthMode, EventParameter.LEDIndicator, EventParameter.Buzzer,
                                                                                 EventParameter.Vibrator, EventParameter.Snapshot, EventParameter.InfraredLED, EventParameter.AudioSampleRate, EventParameter.HWReset, EventParameter.Click };
        public static List<string> FullScreenParameter = new List<string> { EventParameter.Click, EventParameter.Trim };

        public static List<string> SmartDetectionParameter = new List<string>{EventParameter.Click, EventParameter.Redaction, EventParameter.Detection };
        /// <summary>
        /// CultureLanguage is also in OSParameter, and Detection is also in
        /// SmartDetectionParameter. A key alone therefore does not tell which group it came from;
        /// only the event name it is grouped under does.
        /// </summary>
        public static List<string> PreferemceParameter = new List<string>{ EventParameter.NamingMethod, EventParameter.AutoBackup, EventParameter.BackupAndFormat, EventParameter.SecureData, EventParameter.RunStarup, EventParameter.RunMinimized,
                                                              EventParameter.CultureLanguage, EventParameter.AutoSync, EventParameter.Click, EventParameter.Detection };

        /// <summary>
        /// The APP and OS lists share the Version and Architecture keys. OS adds Edition and
        /// CultureLanguage.
        /// </summary>
        public static List<string> APPParameter = new List<string>{ EventParameter.Architecture, EventParameter.Version};
        public static List<string> OSParameter = new List<string> { EventParameter.Edition, EventParameter.Version, EventParameter.Architecture, EventParameter.CultureLanguage };
        /// <summary>
        /// Nine keys: eight exc_* keys plus ini_status. This is the last list the chart uses.
        /// Static field initializers run in textual order, so every list must stay above
        /// ParameterGroupChart, or the chart would store null for it.
        /// </summary>
        public static List<string> ExceptionParameter = new List<string> { EventParameter.ExcStatus, EventParameter.ExcVideoStamp, EventParameter.ExcVideoSettings, EventParameter.ExcDeviceSettings, 
                                                             EventParameter.ExcTools, EventParameter.ExcFileManager, EventParameter.ExcPreference, EventParameter.ExcSmartDetection, EventParameter.IniStatus };

        /// <summary>
        /// 建立產品中所有的設定選項與GA4 Event Parameter之間的對應
        /// </summary>
        public static Dictionary<string, List<string>> ParameterGroupChart = new Dictionary<string, List<string>>
        {//有狀態細項的結構 && 非數字型細項的邏輯判定用在任一之後，請使用static List<string>來手動細項名稱
            {   EventName.View ,null},
            {   EventName.Device ,null},
            {   EventName.Status ,StatusParameter},
            {   EventName.VideoStamp ,VideoStampParameter},
            {   EventName.VideoSettings ,VideoSettingsParameter},
            {   EventName.DeviceSettings ,DeviceSettingsParameter},
            {   EventName.Tools ,null},
            {   EventName.Preference ,PreferemceParameter},
            {   EventName.FileManagerLayout ,null},
            {   EventName.FullScreen ,FullScreenParameter},
            {   EventName.OwnerCategory ,null},
            {   EventName.SmartDetection ,SmartDetectionParameter},
            {   EventName.Exception ,ExceptionParameter},
            {   EventName.Initialize ,null},
            {   EventName.APPInfo, APPParameter},
            {   EventName.OSInfo, OSParameter},

        };
        #region Custom Parameters
        /// <summary>
        /// Names of user-scoped properties, kept apart from the per-event keys in EventParameter.
        /// For example, app_version here is separate from the plain version key that both info
        /// events use.
        /// </summary>
        public static class UserProperty
        {
            //範圍200，日期不該放在此處，請使用EventParameter中的Version
            public static string AppArchitecture = "app_architecture";
            public static string AppVersion = "app_version";
            public static string OSEdition = "os_edition";
            public static string OSVersion = "os_version";
            public static string OSArchitecture = "os_architecture";
            public static string Culture = "culture";
            public static string ModelName = "model_name";

        }
        /// <summary>
        /// Every value except WebCam is a key of ParameterGroupChart, which holds 16 of these 17
        /// names. The values must stay distinct, because a duplicate key in the chart's initializer
        /// throws and fails this class's type initialization.
        /// </summary>
        public static class EventName
        {
            public static string View = "View";
            public static string Device = "Device";
            public static string WebCam = "WebCam";
            public static string Status = "Status";
            public static string VideoStamp = "Video_Stamp";
            public static string VideoSettings = "Video_Settings";
            public static string DeviceSettings = "Device_Settings";
            public static string Tools = "Tools";
            public static string Preference = "Preference";
            public static string FileManagerLayout = "File_Manager_Layout";
            /// <summary>
            /// The field is named FullScreen, but its value is Media_Cabinet_Content. That value,
            /// not the field name, is the chart key.
            /// </summary>
            public static string FullScreen = "Media_Cabinet_Content"; 
            public static string OwnerCategory = "Owner_Category";
            public static string SmartDetection = "Smart_Detection";
            public static string Exception = "Exception";
            public static string Initialize = "Initialize";
            public static string APPInfo = "APP_Info";
            public static string OSInfo = "OS_Info";

        }
        /// <summary>
        /// Keys used inside events. Every group list above copies these strings, so editing a value
        /// here changes the key in each list and Exc* class that references it.
        /// </summary>
        public static class EventParameter
        {
            /// <summary>
            /// These five keys, and GPS and BlueTooth below, appear in none of the group lists in
            /// this class.
            /// </summary>
            public static string EngagementTimeMsec = "engagement_time_msec";
            public static string SessionID = "session_id";
            public static string Value = "value";
            public static string Model = "model";
            public static string FWVersion = "fw_version";
            /*------Status Parameter------*/
            public static string Click = "click";
            public static string Backup = "backup";
            public static string TeamSyncGroup = "team_sync_group";
            public static string Leader = "leader";
            /*------VideoStamp Parameter------*/
            public static string VideoStamp = "video_stamp";
            public static string DateFormat = "data_format";
            public static string TimeFormat = "time_format";
            public static string Watermark = "watermark";
            /*------VideoSettings Parameter------*/
            public static string Resolution = "resolution";
            public static string FileFormat = "file_format";
            public static string LoopRecording = "loop_recording";
            public static string VideoLength = "video_length";
            public static string LightFrequency = "light_frequency";
            public static string Microphone = $"microphone";
            public static string DefaultRecordingMode = "default_recording_mode";
            public static string BufferedVideoLength = "buffered_video_length";
            public static string BufferAudio = "buffer_audio";
            public static string ImageStabilization = "image_stabilization";
            /*------DeviceSettings Parameter------*/
            public static string TimeZone = "time_zone";
            public static string StealthMode = "stealth_mode";
            public static string LEDIndicator = $"LED_indicator";
            public static string Buzzer = "buzzer";
            public static string Vibrator = "vibrator";
            public static string Snapshot = "snapshot";
            public static string InfraredLED = "infrared_LED";
            public static string AudioSampleRate = "audio_sample_rate";
            public static string HWReset = "reset_using_functin_button";
            /*------Device Parameter------*/
            public static string GPS = "gps";
            public static string BlueTooth = "blueTooth";
            /*------FullScreen Parameter------*/
            public static string Trim = "trim";
            /*------Preference Parameter------*/
            public static string NamingMethod = "naming_method";
            public static string AutoBackup = "auto_backup";
            public static string BackupAndFormat = "delete_files_after_backup_completed";
            public static string SecureData = "secure_data";
            public static string RunStarup = "run_on_windows_startup";
            public static string RunMinimized = "run_minimized";
            public static string AutoSync = "auto_sync_time_with_PC";            
            /*------SmartDetection Parameter------*/
            public static string Detection = "detection";
            public static string Redaction = "redaction";
            /*-----UserProperty Parameter------*/
            public static string CultureLanguage = "SW_language";
            /*------Exception Parameter------*/
            public static string ExcStatus = "exc_status";
            public static string ExcVideoStamp = "exc_video_stamp";
            public static string ExcVideoSettings = "exc_video_settings";
            public static string ExcDeviceSettings = "exc_device_settings";
            public static string ExcTools = "exc_tools";
            public static string ExcFileManager = "exc_file_manager";
            public static string ExcPreference = "exc_preference";
            public static string ExcSmartDetection = "exc_smart_detection";
            public static string IniStatus = "ini_status";
            //APP Info、OS Info Parameter
            public static string Version = "version";
            /// <summary>
            /// Architecture and Version serve both the APP and OS info lists, while Edition is used
            /// only by the OS list.
            /// </summary>
            public static string Architecture = "architecture";
            public static string Edition = "edition";
        }
        /// <summary>
        /// 狀態頁-狀態參數 -值，ANALYTICS_MAX_VALUE_LENGTH有長度限制(100)且%、, ', ‚或 ,都是特別使用的，不可使用
        /// </summary>
        public static class Value
        {
            /// <summary>
            /// Each value is far under the 100-character limit; the longest, Smart Detection View,
            /// has 20 characters. The slash in Owner/Category View is not one of the excluded
            /// characters.
            /// </summary>
            public static string About = "About View";
            public static string OwnerCategory = "Owner/Category View";
            public static string Preference = "Preference View";
            public static string Settings = "Settings View";
            public static string Status = "Status View";
            public static string Tools = "Tools View";
            public static string FileManager = "File Manager View";
            public static string SmartDetection = "Smart Detection View";
            //Exception
            public static string Exception = "Exception";
            //Exception錯誤回傳的參數之value
            public static string UserPermission = "UserPermission";
        }
        /// <summary>
        /// 設備數值的設定預設值
        /// </summary>
        public static class Setting
        {
            /// <summary>
            /// These are values, not keys. True and False match what bool.ToString() returns, so
            /// true.ToString() gives the same text as Setting.True.
            /// </summary>
            public static string NotSupport = "Not Support";
            public static string Start = "Start";
            public static string Stop = "Stop";           
            public static string ON = "ON";
            public static string OFF = "OFF";  
            /*------SmartDetection Value------*/
            public static string PlateON = "Plate Detect ON";
            public static string PlateOFF = "Plate Detect OFF";
            public static string Success = "Success";
            public static string Fail = "Fail";
            public static string True = "True";
            public static string False = "False";
            public static string Disable = "DISABLE";
            public static string Enable = "ENABLE";
            /*------FileManagerLayout的DataSize Value------*/
            public static string Full = "Full";
            /// <summary>
            /// Full and Lite are the two data-size values, and NA below marks a device that has no
            /// such setting.
            /// </summary>
            public static string Lite = "Lite";
            //用在不支援或無該配置的設備數值
            public static string NonSettingObject = "NA";
        }
        /// <summary>
        /// 用於標記設定選項的切換與操作點擊
        /// </summary>
        public static class Click 
        {
            /// <summary>
            /// Label texts recorded for button presses. ExcStatus, ExcDeviceSettings, ExcTools,
            /// ExcFileManager and ExcSmartDetection reuse them as-is, so any spelling here carries
            /// into those classes.
            /// </summary>
            public static string Buzzer = "Buzzer";
            public static string EditUserLabel = "Edit User Label";
            public static string OpenDisk = "Open Disk";
            public static string WebCamMode = "WebCam Mode";
            public static string SynTime = "Syn Time";
            public static string SetPassword = "Set Password";
            public static string ChangePassword = "Change Password";
            public static string DisablePassword = "Disable Passowrd";
            public static string Format = "Format";
            public static string ResetAll = "Reset All";
            public static string ResetToDefault = "Reset to Defalut";
            public static string Upgrade = "Upgrade";
            public static string Play = "Play";
            public static string Pause = "Pause";
            public static string Delete = "Delete";
            public static string Search = "Search";
            public static string Export = "Exoprt";
            public static string HideMap = "Hide Map";
            public static string ShowMap = "Show Map";
            public static string Edit = "Edit";
            public static string Refresh = "Refresh";
            public static string Reset = "Reset";
            public static string FullSize = "Full Size";
            public static string NormalSize = "Normal Size";
            public static string Redaction = "Redaction";
            public static string RemoveAudio = "Remove Audio";
            public static string Snapshot = "Snapshot";
            /// <summary>
            /// ExcStatus.PathofBackup does not reuse this value; it holds its own longer text.
            /// </summary>
            public static string PathofBackup = "Path of Backup";

            public static string AddCategory = "Add Category";
            public static string DeleteCategory = "Delete Category";
            public static string ModifyCategory = "Modify Category";

            public static string AddOwner = "Add Owner";
            public static string DeleteOwner = "Delete Owner";
            public static string ModifyOwner = "Modify Owner";
        }
        /// <summary>
        /// Backed by ushort. DeviceID is 0 and UserName is 1 by declaration order, so reordering
        /// the members changes their numbers.
        /// </summary>
        public enum NamingMethodSetting : ushort
        {
            DeviceID,
            UserName
        }
        /// <summary>
        /// DISABLE is 0 and ENABLE is 1. The member names match Setting.Disable and Setting.Enable,
        /// so IsEnableStatement.ENABLE.ToString() equals Setting.Enable.
        /// </summary>
        public enum IsEnableStatement : ushort
        {
            DISABLE,
            ENABLE
        }
        /// <summary>
        /// Each field takes the referenced string when this class is first initialized. The class
        /// mixes EventParameter keys, Click labels and one literal of its own.
        /// </summary>
        public static class ExcStatus
        {
            public static string Backup = EventParameter.Backup;
            public static string EditUserLabel = Click.EditUserLabel;
            public static string Leader = EventParameter.Leader;
            public static string TeamSyncGroup = EventParameter.TeamSyncGroup;          
            public static string PathofBackup = "Path of Backup Not Found";
            public static string WebCamMode = Click.WebCamMode;
        }
        /// <summary>
        /// Mirrors all four VideoStampParameter keys one for one.
        /// </summary>
        public static class ExcVideoStamp
        {
            public static string VideoStamp = EventParameter.VideoStamp;
            public static string DateFormat = EventParameter.DateFormat;
            public static string TimeFormat = EventParameter.TimeFormat;
            public static string Watermark = EventParameter.Watermark;
        }
        /// <summary>
        /// Mirrors all ten VideoSettingsParameter keys one for one.
        /// </summary>
        public static class ExcVideoSettnigs
        {
            public static string Resolution = EventParameter.Resolution;
            public static string FileFormat = EventParameter.FileFormat;
            public static string LoopRecording = EventParameter.LoopRecording;
            public static string VideoLength = EventParameter.VideoLength;
            public static string LightFrequency = EventParameter.LightFrequency;
            public static string Microphone = EventParameter.Microphone;
            public static string DefaultRecordingMode = EventParameter.DefaultRecordingMode;
            public static string BufferedVideoLength = EventParameter.BufferedVideoLength;
            public static string BufferAudio = EventParameter.BufferAudio;
            public static string ImageStabilization = EventParameter.ImageStabilization;
        }
        /// <summary>
        /// Mirrors the nine non-click DeviceSettingsParameter keys and adds the SynTime click
        /// label.
        /// </summary>
        public static class ExcDeviceSettings
        {
            public static string TimeZone = EventParameter.TimeZone;
            public static string StealthMode = EventParameter.StealthMode;
            public static string LEDIndicator = EventParameter.LEDIndicator;
            public static string Buzzer = EventParameter.Buzzer;
            public static string Vibrator = EventParameter.Vibrator;
            public static string Snapshot = EventParameter.Snapshot;
            public static string InfraredLED = EventParameter.InfraredLED;
            public static string AudioSampleRate = EventParameter.AudioSampleRate;
            public static string HWReset = EventParameter.HWReset;
            public static string SynTime = Click.SynTime;
        }
        /// <summary>
        /// All seven values are Click labels for tool actions, such as the password, format, reset
        /// and upgrade actions.
        /// </summary>
        public static class ExcTools
        {
            public static string SetPassword = Click.SetPassword;
            public static string ChangePassword =Click.ChangePassword;
            public static string DisablePassword = Click.DisablePassword;
            public static string Format = Click.Format;
            public static string ResetAll = Click.ResetAll;
            public static string ResetToDefault =Click.ResetToDefault;
            public static string Upgrade =Click.Upgrade;
        }
        /// <summary>
        /// Combines three Click labels with the trim parameter key.
        /// </summary>
        public static class ExcFileManager
        {
            public static string Delete = Click.Delete;
            public static string Export = Click.Export;
            public static string Snapshot = Click.Snapshot;
            public static string Trim = EventParameter.Trim;
        }
        public static class ExcPreference
        {
            public static string NamingMethod = EventParameter.NamingMethod;
        }
        /// <summary>
        /// Snapshot here and in ExcFileManager both hold Click.Snapshot, so the two classes report
        /// identical text.
        /// </summary>
        public static class ExcSmartDetection
        {
            public static string Redaction = EventParameter.Redaction;
            public static string RemoveAudio = Click.RemoveAudio;
            public static string Snapshot = Click.Snapshot;
        }
        /// <summary>
        /// These values are plain literals of their own rather than reused keys or labels.
        /// </summary>
        public static class IniStatus
        {
            public static string BrowserFail = "Browser Fail";
            public static string BrowserSucess = "Browser Version";
            public static string StartAsAdmin = "Start As Admin";
            public static string AdminPermissions = "Admin Permissions";
            public static string ContainGPSFile = "Contain GPS File";
           
        }
        #endregion
    }

}
