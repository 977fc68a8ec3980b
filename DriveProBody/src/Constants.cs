/*
 * Holds compile-time string codes for device models and product names, a table that maps each
 * listed model code to the product name it belongs to, and a long set of DPB_ string keys naming
 * device settings and commands, plus one int limit for user labels. The dictionary is the only
 * runtime state: it is built once, when the static class is first touched, and any code can read
 * or change it afterwards. Everything else is const, so its values are copied into each
 * referencing assembly at compile time.
 */
using System.Collections.Generic;

namespace DriveProBody
{
    /// <summary>
    /// Because every member except dicProductName is const, changing a value here reaches other
    /// assemblies only after they are rebuilt. The dictionary is a static field and is read at run
    /// time instead.
    /// </summary>
    public static class Constants
    {
        public const string CUSTOMIZED_LHOFWLABEL_I0822 = "I0822";
        public const string CUSTOMIZED_IBZFWLABEL_I0823 = "I0823";

        // Update Model list
        public const string MODEL_DPB10 = "DPB10";
        public const string MODEL_DPB20 = "DPB20";
        public const string MODEL_DPB52 = "DPB52";
        /// <summary>
        /// MODEL_DPB30 and MODEL_DPB60 carry the suffixed codes DPB30A and DPB60A. MODEL_DPB10B
        /// below carries DPB10B. These are the same text as the matching Product_ constants, so for
        /// these three the model code and the product name are one string.
        /// </summary>
        public const string MODEL_DPB30 = "DPB30A";
        public const string MODEL_DPB10B = "DPB10B";
        public const string MODEL_DPB60 = "DPB60A";
        /// <summary>
        /// Each DB50xx code below is mapped in dicProductName onto one of the DPB product names
        /// rather than onto a product of its own.
        /// </summary>
        public const string MODEL_DB5012 = "DB5012";
        public const string MODEL_DB5013 = "DB5013";
        public const string MODEL_DB5031 = "DB5031";
        public const string MODEL_DB5032 = "DB5032";
        public const string MODEL_DB5033 = "DB5033";
        public const string MODEL_DB5034 = "DB5034";
        public const string MODEL_DB5051 = "DB5051";
        public const string MODEL_DB5052 = "DB5052";
        public const string MODEL_DB5060 = "DB5060";
        public const string MODEL_DB5070 = "DB5070";
        public const string MODEL_DB5071 = "DB5071";

        //Product List
        public const string Product_DPB10A = "DPB10A";
        public const string Product_DPB10B = "DPB10B";
        public const string Product_DPB10C = "DPB10C";
        public const string Product_DPB20A = "DPB20A";
        public const string Product_DPB52A = "DPB52A";
        public const string Product_DPB30A = "DPB30A";
        public const string Product_DPB40A = "DPB40A";
        public const string Product_DPB60A = "DPB60A";
        public const string Product_DPB70A = "DPB70A";

        /// <summary>
        /// Maps a model code to a product name. Several keys share a value: MODEL_DPB30 and
        /// MODEL_DB5031 to MODEL_DB5034 all give DPB30A, and MODEL_DB5070 and MODEL_DB5071 both
        /// give DPB40A. Keys must stay distinct, because the initializer calls Add, which throws
        /// ArgumentException on a duplicate. That makes the first use of Constants fail with
        /// TypeInitializationException. The indexer throws KeyNotFoundException for an unlisted
        /// code, and keys compare case-sensitively, so "dpb10" finds nothing.
        /// </summary>
        public static Dictionary<string, string> dicProductName = new Dictionary<string, string>
        {
            {MODEL_DPB10, Product_DPB10A},
            {MODEL_DPB10B, Product_DPB10B},
            {MODEL_DB5012, Product_DPB10B},
            {MODEL_DB5013, Product_DPB10C},
            {MODEL_DPB20, Product_DPB20A},
            {MODEL_DPB52, Product_DPB52A},
            {MODEL_DPB30, Product_DPB30A},
            {MODEL_DPB60, Product_DPB60A},
            {MODEL_DB5031, Product_DPB30A},
            {MODEL_DB5032, Product_DPB30A},
            {MODEL_DB5033, Product_DPB30A},
            {MODEL_DB5034, Product_DPB30A},
            {MODEL_DB5051, Product_DPB60A},
            {MODEL_DB5052, Product_DPB60A},
            {MODEL_DB5060, Product_DPB70A},
            {MODEL_DB5070, Product_DPB40A},
            {MODEL_DB5071, Product_DPB40A}
        };

        /// <summary>
        /// The DPB_ keys below are plain string identifiers. Code that tests them sees only the
        /// quoted value, not the constant name, so the value is what must match at run time.
        /// </summary>
        public const string DPB_SYNCDATE = "DPB_SYNCDATE";
        public const string DPB_SYNCTIME = "DPB_SYNCTIME";
        public const string DPB_SYNC_DATETIME = "DPB_SYNC_DATETIME";
        public const string DPB_SYNC_DATETIME_STRING = "DPB_SYNC_DATETIME_STRING";
        public const string DPB_FWVersion_Old = "DPB_FWVersion_Old";
        public const string DPB_REBOOT = "DPB_REBOOT";
        public const string DPB_GetPersonalStamp = "DPB_GetPersonalStamp";
        public const string DPB_FORMAT_AND_REBOOT = "DPB_FORMAT_AND_REBOOT";
        public const string DPB_UNLOCK_READONLY = "DPB_UNLOCK_READONLY";
        public const string DPB_IS_ENCRYPT = "DPB_IS_ENCRYPT";

        public const string DPB_MODEL = "DPB_MODEL";
        public const string DPB_STATUS = "DPB_STATUS";
        public const string DPB_SD_CARD_STATUS = "DPB_SD_CARD_STATUS";
        public const string DPB_HIDDENSTORAGE = "DPB_HIDDENSTORAGE";
        public const string DPB_SET_PASSWORD = "DPB_SET_PASSWORD";
        public const string DPB_IS_PAIRED = "DPB_IS_PAIRED";
        public const string DPB_UNLOCK = "DPB_UNLOCK";
        public const string DPB_CLEAN = "DPB_CLEAN";
        public const string DPB_ERASE = "DPB_ERASE";
        public const string DPB_FORMAT = "DPB_FORMAT";
        public const string DPB_SET_PWDCHECK = "DPB_SET_PWDCHECK";
        public const string DPB_GET_PWDCHECK = "DPB_GET_PWDCHECK";
        public const string DPB_UID = "DPB_UID";
        public const string DPB_FWVERSION = "DPB_FWVERSION";
        public const string DPB_RESOLUTION = "DPB_RESOLUTION";
        public const string DPB_VIDEOSTAMP = "DPB_VIDEOSTAMP";
        public const string DPB_USERLABEL = "DPB_USERLABEL";
        public const string DPB_MICROPHONE = "DPB_MICROPHONE";
        public const string DPB_DATEFORMAT = "DPB_DATEFORMAT";
        public const string DPB_TIMEFORMAT = "DPB_TIMEFORMAT";
        public const string DPB_LIGHTFREQ = "DPB_LIGHTFREQ";
        public const string DPB_ISCHARGING = "DPB_ISCHARGING";
        public const string DPB_FORMAT_1 = "DPB_FORMAT_1";
        public const string DPB_RESETALL = "DPB_RESETALL";
        public const string DPB_FINDDEVICE = "DPB_FINDDEVICE";
        public const string DPB_LED = "DPB_LED";
        public const string DPB_IRSWITCH = "DPB_IRSWITCH";
        public const string DPB_VIDEOLOOPRECORD = "DPB_VIDEOLOOPRECORD";
        public const string DPB_VIDEOLENGTH = "DPB_VIDEOLENGTH";
        public const string DPB_UNICODE_USERLABEL = "DPB_UNICODE_USERLABEL";
        public const string DPB_RESETPWDMODEL = "DPB_RESETPWDMODEL";
        public const string DPB_RESETPWDCHECK = "DPB_RESETPWDCHECK";
        public const string DPB_CUSTOMIZEDPWDCHECK = "DPB_CUSTOMIZEDPWDCHECK";
        public const string DPB_BUZZERSWITCH = "DPB_BUZZERSWITCH";
        public const string DPB_RESET = "DPB_RESET";
        public const string DPB_INFORMATION = "DPB_INFORMATION";
        public const string DPB_RECORDINGMODE = "DPB_RECORDINGMODE";
        public const string DPB_BUFFERLENGTH = "DPB_BUFFERLENGTH";
        public const string DPB_EIS = "DPB_EIS";
        public const string DPB_AUDOMODE = "DPB_EIS";
        public const string DPB_POWERSAVING = "DPB_POWERSAVING";
        public const string DPB_WATERMARK = "DPB_WATERMARK";
        public const string DPB_STEALTH = "DPB_STEALTH";

        public const string DPB_UTF8_USERLABEL = "DPB_UTF8_USERLABEL";

        public const string DPB_HWKEY_RESET = "DPB_HWKEY_RESET";

        public const string DPB_FW_UPGRADE = "DPB_FW_UPGRADE";
        public const string DPB_LOCK_CARD = "DPB_LOCK_CARD";

        public const string DPB_VOICE_RECORDING = "DPB_VOICE_RECORDING";
        public const string DPB_VOICE_SAMPLERATE = "DPB_VOICE_SAMPLERATE";
        public const string DPB_IMAGEFLIP = "DPB_IMAGEFLIP";
        public const string DPB_META_CATEGORY = "DPB_META_CATEGORY";
        public const string DPB_META_USERID = "DPB_META_USERID";
        public const string DPB_BATTERYLEVEL = "DPB_BATTERYLEVEL";
        public const string DPB_BATTERYCAPACITY = "DPB_BATTERYCAPACITY";
        public const string DPB_LOCKABLE = "DPB_LOCKABLE";
        public const string DPB_GYROSTATUS = "DPB_GYROSTATUS";
        public const string DPB_TIME_ZONE = "DPB_TIME_ZONE";
        public const string DPB_TEAMSYNC = "DPB_TEAMSYNC";
        public const string DPB_TEAMSYNC_GROUP = "DPB_TEAMSYNC_GROUP";
        public const string DPB_WIFI_FREQBANDS = "DPB_WIFI_FREQBANDS";
        public const string DPB_CMDLOCK = "DPB_CMDLOCK";
        public const string DPB_PRODUCT_UUID = "DPB_PRODUCT_UUID";
        public const string DPB_RESERVEDSPACE_VIDEOSIZE = "DPB_RESERVEDSPACE_VIDEOSIZE";

        public const string DPB_NETWORKMODE = "DPB_NETWORKMODE";
        public const string DPB_STA_HOSTSSID = "DPB_STA_HOSTSSID";
        public const string DPB_STA_HOSTPWD = "DPB_STA_HOSTPWD";
        public const string DPB_STA_DHCP = "DPB_STA_DHCP";
        public const string DPB_STA_STATIC_IPADDR = "DPB_STA_STATIC_IPADDR";
        public const string DPB_STA_RTSP_LVIEWSIZE = "DPB_STA_RTSP_LVIEWSIZE";
        public const string DPB_STA_RTSP_LVIEWFPS = "DPB_STA_RTSP_LVIEWFPS";
        public const string DPB_FILEFORMAT = "DPB_FILEFORMAT";
        public const string DPB_WEBCAM = "DPB_WEBCAM";
        /// <summary>
        /// This is the only int constant in the class. As a const it is inlined into callers, so
        /// raising or lowering it takes effect there only after they are rebuilt.
        /// </summary>
        public const int DPB_UserLabel_MaxLength = 20;
    }
}
