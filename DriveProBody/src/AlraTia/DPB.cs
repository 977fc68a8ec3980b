/*
 * Three classes that derive from Dictionary<string, string> hold camera data as string pairs: DPB
 * holds a camera's state, DPBSetting its settings and DPBPort the six dock ports. Values are read
 * and written through the dictionary indexer by key. The declared properties are private, so
 * outside code reaches the data only through keys.
 */
using System.Collections.Generic;
using Renci.SshNet;
using System.Web.Script.Serialization;

namespace DriveProBody.AlraTia
{
    /// <summary>
    /// Control Center GET 回來的 Camera 狀態
    /// 拔除的機器會有欄位值 "None"
    /// UsbPort: 記錄 Dock 的 1~6 port
    /// </summary>
    class DPB : Dictionary<string, string>
    {
        /// <summary>
        /// These have no access modifier, so they are private to the class. A dictionary entry
        /// under the same key is a separate value from the property.
        /// </summary>
        string ID { get; set; }
        string USB_PORT { get; set; }
        string FW { get; set; }
        string PATH { get; set; }
        string BACKUP_STATUS { get; set; }
        string BACKUP_PROCESS { get; set; }
        string CHARGING_STATUS { get; set; }
        string BATTERY_LEVEL { get; set; }
        string CONFIG { get; set; }
    }

    /// <summary>
    /// Same pattern as DPB: each setting is one string entry keyed by name.
    /// </summary>
    class DPBSetting : Dictionary<string, string>
    {
        string ID { get; set; }
        string PATH { get; set; }
        string TIMEFORMAT { get; set; }
        string DATEFORMAT { get; set; }
        string MICROPHONE { get; set; }
        string LIGHTFREQ { get; set; }
        string IRSWITCH { get; set; }
        string STEALTH { get; set; }
        string BOOTANDREC { get; set; }
        string HWKEY_RESET { get; set; }
        string RESOLUTION { get; set; }
        string VIDEOLENGTH { get; set; }
        string BUFFERLENGTH { get; set; }
        string VIDEOLOOPRECORD { get; set; }
        string VIDEOSTAMP { get; set; }
        string WARTERMARK { get; set; }
        string EIS { get; set; }
        string USERLABEL { get; set; }
        string Timezone { get; set; }
        string Category { get; set; }
        string UserID { get; set; }
        string BLETriggerHost { get; set; }
        string Teamsync { get; set; }
        /// <summary>
        /// These sit beside the mixed-case BLETriggerHost and Teamsync. As dictionary keys the two
        /// spellings are distinct, because the default comparer is case-sensitive.
        /// </summary>
        string BLE_TRIGGER_HOST { get; set; }
        string TEAMSYNC { get; set; }

    }

    /// <summary>
    /// Six entries, Port_0 to Port_5, the same names as the keys of DPD6N.PortStatus.
    /// </summary>
    class DPBPort : Dictionary<string, string>
    {
        string Port_0 { get; set; }
        string Port_1 { get; set; }
        string Port_2 { get; set; }
        string Port_3 { get; set; }
        string Port_4 { get; set; }
        string Port_5 { get; set; }
    }
}
