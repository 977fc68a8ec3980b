/*
 * Drives body cameras that appear as USB drives or, in webcam mode, as USB video and audio
 * devices, by sending vendor commands through NvUSBcmd. DPBInfo scans drive letters D to Z and the
 * Windows device lists. It builds one DeviceObject per device in the shared static dicDPBInfo,
 * keyed by UUID, and reads each new device's settings once. GetCameras and GetCamera refresh that
 * registry and return DPBCamera wrappers, which read the cached fields and pass every write or
 * action to Methods. Methods looks the UUID up again, picks the command number from the model's
 * table in DPBCommand, talks to the device, and on success updates the cached DeviceObject.
 * Operations that make the device re-enumerate remove its registry entry and block while a worker
 * thread runs FindDPB until the device is seen again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AForge.Video.DirectShow;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net;
using System.Text;
using System.Management;

namespace DriveProBody
{
    public class DPBClass
    {
        static object findobj = new object();
        /// <summary>
        /// Lock used for scanning: both refreshDeviceInfo overloads hold it while they rebuild
        /// dicDPBInfo, so two scans never interleave. Other reads and writes of that dictionary,
        /// such as the removals in Methods, do not take it.
        /// </summary>
        static object scan = new object();

        /// <summary>
        /// Static constructor: runs once, before the first use of a static member of DPBClass such
        /// as GetCameras or TryGetDeviceCmd, so DPBCommand.CreateUSBVendorCmd has run before any
        /// lookup made through those entry points.
        /// </summary>
        static DPBClass()
        {
            DPBCommand.CreateUSBVendorCmd();
        }
        #region method

        /// <summary>
        /// Finds a command number for a model and firmware version without a connected device.
        /// DPBCommand.CommandVersion reduces the version to a table revision, and cmdName is looked
        /// up in the table keyed "&lt;model&gt;Cmd_&lt;revision&gt;" in dicCurModelNum. On failure
        /// cmd is -1 when the table is missing but 0 when the table exists without cmdName, because
        /// TryGetValue writes the default on a miss.
        /// </summary>
        public static bool TryGetDeviceCmd(string model, string version, string cmdName, out int cmd)
        {
            cmd = -1;
            // A null or empty model or version fails before any lookup, with cmd still -1.
            if (string.IsNullOrEmpty(model) || string.IsNullOrEmpty(version)) return false;
            var CMDVersion = DPBCommand.CommandVersion(model, version);
            string cmdDict = "";
            // For example, model "DPB52" whose version maps to revision 1 gives the key
            // "DPB52Cmd_1". TryGetDPBCmd and getDeviceSettings build the same key from the cached
            // cut, so the three formats must stay identical.
            cmdDict = model + ("Cmd_") + CMDVersion;

            //set model cmd
            if (DPBCommand.dicCurModelNum.TryGetValue(cmdDict, out var CmdNum))
            {
                if (CmdNum.TryGetValue(cmdName, out cmd))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Looks up the firmware zip file name for a model. zipFileName is cleared first, but on a
        /// miss TryGetValue writes null into it, so callers see null rather than an empty string
        /// when the model is unknown.
        /// </summary>
        public static bool TryGetDeviceFWZipFileName(string model, ref string zipFileName)
        {
            zipFileName = "";
            if (DPBCommand.dicFWZipFileName.TryGetValue(model, out zipFileName))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same lookup against dicFWBinFileName, the table updateFirmware and updateFirmwareByte
        /// use to name the file placed in the device's drive root. An unknown model leaves
        /// binFileName null.
        /// </summary>
        public static bool TryGetDeviceFWbinFileName(string model, out string binFileName)
        {
            binFileName = "";
            if (DPBCommand.dicFWBinFileName.TryGetValue(model, out binFileName))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Get All Connected DPB
        /// </summary>
        /// <returns></returns>
        public static DPBCamera[] GetCameras()
        {
            // A full rescan runs first, so the array reflects the devices present now. The scan
            // also drops records for devices that have gone and reads settings for new ones.
            DPBInfo.refreshDeviceInfo();
            DPBCamera[] camera = new DPBCamera[DPBInfo.dicDPBInfo.Count];
            int count = DPBInfo.dicDPBInfo.Count;
            // A snapshot is enumerated. The loop fills the array from the end, so it holds the
            // dictionary's enumeration order reversed: entries A, B, C end up as [C, B, A].
            var dicCountArr = DPBInfo.dicDPBInfo.ToArray();
            foreach (var dpb in dicCountArr)
            {
                count--;
                // Setting uuid binds the camera to its DeviceObject through the setter's
                // dictionary lookup.
                camera[count] = new DPBCamera { uuid = dpb.Key };
            }
            return camera;
        }
        /// <summary>
        /// Returns a camera for one drive letter, such as 'E'. The scan turns the letter into the
        /// drive number the device layer expects, so E becomes 5.
        /// </summary>
        public static DPBCamera GetCamera(char disk)
        {
            // Only this drive is scanned, and getDeviceInfo(char) first clears dicDPBInfo.
            // Afterwards the shared registry holds at most this one device until the next full
            // refresh, so cameras obtained earlier for other drives stop resolving in Methods.
            DPBInfo.refreshDeviceInfo(disk);
            DPBCamera camera = new DPBCamera();
            int count = DPBInfo.dicDPBInfo.Count;
            var dicCountArr = DPBInfo.dicDPBInfo.ToArray();
            // With at most one entry, the loop binds to that entry. When the drive held no
            // recognised device, the returned camera has a null uuid and its getters fall back to
            // their defaults.
            foreach (var dpb in dicCountArr)
            {
                count--;
                camera = new DPBCamera { uuid = dpb.Key };
            }
            return camera;
        }
        #region DPBCamera class

        /// <summary>
        /// Public handle for one device, bound by UUID. Getters read the cached DeviceObject and
        /// fall back to fixed defaults (-1, "DPB", "0", empty, null or false) when no device is
        /// bound. Actions go through Methods, and the cached value is updated only after the device
        /// accepted the change. The Set... methods for device settings catch exceptions and return
        /// false instead.
        /// </summary>
        public class DPBCamera
        {
            /// <summary>
            /// Reference taken when uuid is set. Reboot, format, webcam switching and password
            /// changes remove the dictionary entry, and a later scan adds a new DeviceObject while
            /// this field keeps the earlier one. Methods looks the UUID up afresh on each call, so
            /// the two can drift apart until a new camera is obtained from GetCameras.
            /// </summary>
            private DeviceObject DeviceObj;
            /// <summary>
            /// Helper with no fields of its own. Every piece of device state it touches lives in
            /// the static dicDPBInfo.
            /// </summary>
            private Methods methods = new Methods();
            private string UUID;
            /// <summary>
            /// Counter kept only in memory on the DeviceObject and set to 0 when the device is
            /// first found. Nothing in this class sends it to the device or increments it. Reads
            /// give -1 when no device is bound.
            /// </summary>
            public int passwordErrorCnt
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.passwordErrorCnt;
                    }
                    return -1;
                }
                set 
                {
                    DeviceObj.passwordErrorCnt = value;
                }
            }
            /// <summary>
            /// Command table revision of the bound device, or -1 when unbound.
            /// </summary>
            private int cut
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.cut;
                    }
                    return -1;
                }
            }
            /// <summary>
            /// Model string as read from the device, such as "DPB52", or "DPB" when unbound.
            /// </summary>
            public string model
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.model;
                    }
                    return "DPB";
                }
            }
            /// <summary>
            /// Display name from Constants.dicProductName, or the model itself when that table has
            /// no entry; "DPB" when unbound.
            /// </summary>
            public string productname
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.productname;
                    }
                    return "DPB";
                }
            }
            /// <summary>
            /// Key into dicDPBInfo. Only GetCameras and GetCamera set it, and setting it is what
            /// binds the camera to its cached record.
            /// </summary>
            public string uuid
            {
                get { return UUID; }
                internal set
                {
                    UUID = value;

                    // A null or empty UUID skips the lookup and leaves DeviceObj as it was. When
                    // the lookup fails, TryGetValue sets DeviceObj to null, so the getters switch
                    // to their fallbacks.
                    if (!string.IsNullOrEmpty(UUID) || !string.IsNullOrWhiteSpace(UUID))
                    {
                        DPBInfo.dicDPBInfo.TryGetValue(UUID, out DeviceObj);
                    }
                }
            }
            /// <summary>
            /// Firmware version string read at discovery. For old DPB10 units it comes from the
            /// legacy version command. Gives "0" when unbound.
            /// </summary>
            public string version
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.version;
                    }
                    return "0";
                }
            }
            /// <summary>
            /// Drive letter without a colon, such as "E". Empty for webcam-mode devices and when
            /// unbound.
            /// </summary>
            public string diskletter
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.diskletter;
                    }
                    return string.Empty;
                }
            }
            /// <summary>
            /// User label read during the settings scan. For devices found in webcam mode it is
            /// instead built from the camera name and the last six characters of the USB serial.
            /// </summary>
            public string userlabel
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.userlabel;
                    }
                    return string.Empty;
                }
                set
                {
                    // setUserLabel writes both the device and the dictionary entry, and this line
                    // also updates the bound reference. Labels over 25 characters are refused
                    // there, and since a setter cannot report failure, the old value simply stays.
                    if (methods.setUserLabel(UUID, value))
                        DeviceObj.userlabel = value;
                }
            }
            /// <summary>
            /// Metadata user id. It is null when unbound or when reading it failed, and empty when
            /// the model has no DPB_META_USERID command.
            /// </summary>
            public string userid
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.userid;
                    }
                    return null;
                }
            }
            /// <summary>
            /// Metadata category, read through the DeviceObject field spelled catgeory. The null
            /// and empty rules are the same as for userid.
            /// </summary>
            public string category
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.catgeory;
                    }
                    return null;
                }
            }
            /// <summary>
            /// The station properties below come from the DPB_STA_* commands. They are null when
            /// unbound or when the read failed, and empty when the model lacks the command.
            /// </summary>
            public string stationHostSSID
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.STA_HOSTSSID;
                    }
                    return null;
                }
            }
            public string stationHostPWD
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.STA_HOSTPWD;
                    }
                    return null;
                }
            }
            public string stationStaticIPAddr
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.STA_STATIC_IPADDR;
                    }
                    return null;
                }
            }
            /// <summary>
            /// Team sync group number read with GetWirelessGroupFromDevice. It is -1 when unbound
            /// or when the model has no DPB_TEAMSYNC_GROUP command.
            /// </summary>
            public int teamSyncGroup
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.TEAMSYNC_GROUP;
                    }
                    return -1;
                }
            }

            /// <summary>
            /// True when the DPB_IS_ENCRYPT read returned a value above zero during the settings
            /// scan. TurnPasswordOn and TurnPasswordOff flip the cached value after they succeed.
            /// </summary>
            public bool islock
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.islock;
                    }

                    return false;
                }
            }
            /// <summary>
            /// True when the model's command table has DPB_LOCKABLE, meaning this code can switch
            /// the password on and off. It says nothing about the current lock state.
            /// </summary>
            public bool passwordRemovable
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.pwdremoveable;
                    }
                    return false;
                }
            }
            /// <summary>
            /// True when the command table has DPB_RESET.
            /// </summary>
            public bool cameraSettingsResetable
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.resetable;
                    }
                    return false;
                }
            }
            /// <summary>
            /// True means the storage is visible (hidden-storage state 0); false means hidden.
            /// </summary>
            public bool diskStatus
            {
                get
                {
                    // A device that is neither locked nor able to take a password counts as
                    // visible without reading anything. Otherwise a bound camera returns the value
                    // cached by the scan or by the last show/hide call.
                    if (!islock && !passwordRemovable)
                        return true;
                    else
                    {
                        if (DeviceObj != null)
                        {

                            return DeviceObj.diskStatus;
                        }
                        else
                        {
                            return getDiskStatus();
                        }
                    }
                }
            }

            /// <summary>
            /// Not cached: each read sends DPB_ISCHARGING. Three models report charging as 0 and
            /// the rest as 1, and Methods.chargingStatus hides that difference.
            /// </summary>
            public bool chargingStatus
            {
                get
                {
                    return methods.chargingStatus(UUID);
                }
            }

            /// <summary>
            /// For a bound camera this returns the cached value. The settings scan resets it to
            /// None and setbackupstatus overwrites it, so the device is not re-read here. Unbound
            /// cameras ask the device through getbackupstatus.
            /// </summary>
            public BackupStatus backupStatus
            {
                get
                {
                    BackupStatus result = BackupStatus.None;
                    if (DeviceObj != null)
                    {
                        return DeviceObj.backupstatus;
                    }
                    else
                    {
                        methods.getbackupstatus(UUID, out result);
                        return result;
                    }
                }
            }

            /// <summary>
            /// Webcam endpoints (camera moniker, microphone, WaveIn index) gathered from Windows
            /// while the device is in webcam mode. Otherwise this is an empty object whose getters
            /// return "" or -1.
            /// </summary>
            public WebcamDeviceObject webcamDeviceObject
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.webcamDeviceObject;
                    }
                    return new WebcamDeviceObject();
                }
            }

            /// <summary>
            /// Typed settings, filled by reflection during the settings scan and kept in step by
            /// the Set... methods. Unlike the other getters there is no fallback, so it needs a
            /// bound camera.
            /// </summary>
            public Settings settings
            {
                get
                {
                    return DeviceObj.settings;
                }
            }

            /// <summary>
            /// Reserved space from DPB_RESERVEDSPACE_VIDEOSIZE, in the device's own units, or -1
            /// when unknown. UpdateReservedSpace_VideoSize re-reads it.
            /// </summary>
            public double reservedSpace
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.RESERVEDSPACE;
                    }
                    return -1d;
                }
            }
            /// <summary>
            /// Video size from the same reply as reservedSpace, -1 when unknown.
            /// </summary>
            public double videoSize
            {
                get
                {

                    if (DeviceObj != null)
                    {
                        return DeviceObj.VIDEOSIZE;
                    }
                    return -1d;
                }
            }
            /// <summary>
            /// True for old DPB10 units found through the legacy personal-stamp command. They carry
            /// a made-up UUID such as "DPB10(E)" and need a new UID written during a zip upgrade.
            /// </summary>
            public bool isOldDPB10
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.isOldDPB10;
                    }
                    return false;
                }
            }
            /// <summary>
            /// Set while the device is present as a USB camera instead of a drive. Such records
            /// survive refreshes without a drive letter and have no settings read.
            /// </summary>
            public bool isWebcamMode
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.isWebcamMode;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Set when DPB_SD_CARD_STATUS read above zero during the scan. It stays false for
            /// models without that command.
            /// </summary>
            public bool isSdCardStatusError
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.isSdCardStatusError;
                    }
                    return false;
                }
            }

            /// <summary>
            /// True when the command table has DPB_WEBCAM, the command SetWebcamMode sends.
            /// </summary>
            public bool isSupportWebcamMode
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        return DeviceObj.isSupportWebcamMode;
                    }
                    return false;
                }
            }

            public bool isSupportSpecialMode
            {
                get
                {
                    if (DeviceObj != null)
                    {
                        // The settings scan stores -1 for any setting whose DPB_ command the model
                        // lacks, or whose read threw. A non-negative value for any of these three
                        // therefore means the device reported at least one of them.
                        return DeviceObj.settings.EIS >= 0 || DeviceObj.settings.AUTOMODE >= 0 || DeviceObj.settings.POWERSAVING >= 0;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Shared pattern of the Set... methods. The enum value becomes a ushort, and Methods
            /// writes it under the matching EnumSettings name. The typed Settings property is
            /// mirrored here, because Methods itself updates only dic_settings. Methods returns
            /// false when the model lacks the setting (cached -1), and true with no device traffic
            /// when the cached value already equals the new one. Any exception, such as one from an
            /// unbound camera, becomes false.
            /// </summary>
            public bool SetResolution(RESOLUTION value)
            {
                try
                {
                    // RESOLUTION has overlapping numbers: RES_1080P and RESOLUTION_1440P_60FPS
                    // both send 0, so what the device does depends on its model.
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.RESOLUTION, cvalue);
                    // The bound record's Settings is changed only after the device took the value,
                    // so a refused write leaves the cache as it was.
                    if (result) DeviceObj.settings.RESOLUTION = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Sends a VIDEOLENGTH index: 0, 1 or 2 for 3, 5 or 10 minute segments.
            /// </summary>
            public bool SetVideoLength(VIDEOLENGTH value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VIDEOLENGTH, cvalue);
                    if (result) DeviceObj.settings.VIDEOLENGTH = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Pre-record buffer length as an index, from 0 for 30 seconds up to 3 for 120 seconds.
            /// </summary>
            public bool SetBufferVideoLength(BUFFERLENGTH value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.BUFFERLENGTH, cvalue);
                    if (result) DeviceObj.settings.BUFFERLENGTH = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Loop recording on or off through VIDEOLOOPRECORD, with 0 for off and 1 for on.
            /// </summary>
            public bool SetLoopRecord(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VIDEOLOOPRECORD, cvalue);
                    if (result) DeviceObj.settings.VIDEOLOOPRECORD = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Video stamp on or off through VIDEOSTAMP.
            /// </summary>
            public bool SetVideoStamp(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VIDEOSTAMP, cvalue);
                    if (result) DeviceObj.settings.VIDEOSTAMP = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Watermark on or off through WATERMARK.
            /// </summary>
            public bool SetWaterMark(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.WATERMARK, cvalue);
                    if (result) DeviceObj.settings.WATERMARK = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// EIS, AUTOMODE and POWERSAVING also feed isSupportSpecialMode. Writing one of them
            /// cannot make a model that reported -1 support it, because such a write is refused
            /// before anything is sent.
            /// </summary>
            public bool SetEIS(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.EIS, cvalue);
                    if (result) DeviceObj.settings.EIS = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Auto mode on or off; refused when the model reported -1 for AUTOMODE.
            /// </summary>
            public bool SetAutoMode(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.AUTOMODE, cvalue);
                    if (result) DeviceObj.settings.AUTOMODE = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Power saving on or off; refused when the model reported -1 for POWERSAVING.
            /// </summary>
            public bool SetPowerSaving(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.POWERSAVING, cvalue);
                    if (result) DeviceObj.settings.POWERSAVING = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Time display format index: 0 for 24-hour, 1 for AM/PM.
            /// </summary>
            public bool SetTimeFormat(TIMEFORMAT value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.TIMEFORMAT, cvalue);
                    if (result) DeviceObj.settings.TIMEFORMAT = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Date order index: 0 for YYYYMMDD, 1 for MMDDYYYY, 2 for DDMMYYYY.
            /// </summary>
            public bool SetDateFormat(DATEFORMAT value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.DATEFORMAT, cvalue);
                    if (result) DeviceObj.settings.DATEFORMAT = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Microphone on or off through MICROPHONE.
            /// </summary>
            public bool SetMicrophone(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.MICROPHONE, cvalue);
                    if (result) DeviceObj.settings.MICROPHONE = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Light frequency index: Freq_50HZ is 0 and Freq_60HZ is 1.
            /// </summary>
            public bool SetLightFrequency(LIGHTFREQ value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.LIGHTFREQ, cvalue);
                    if (result) DeviceObj.settings.LIGHTFREQ = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// IR switch mode: 0 for manual, 1 for auto.
            /// </summary>
            public bool SetIRStatus(IRSWITCH value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.IRSWITCH, cvalue);
                    if (result) DeviceObj.settings.IRSWITCH = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Buzzer on or off through BUZZERSWITCH.
            /// </summary>
            public bool SetBuzzerStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.BUZZERSWITCH, cvalue);
                    if (result) DeviceObj.settings.BUZZERSWITCH = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// LED on or off through LED.
            /// </summary>
            public bool SetLEDStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.LED, cvalue);
                    if (result) DeviceObj.settings.LED = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Vibrator on or off through VIBRATOR.
            /// </summary>
            public bool SetVibratorStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VIBRATOR, cvalue);
                    if (result) DeviceObj.settings.VIBRATOR = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Audio in the pre-record buffer on or off through BUFFERAUDIO.
            /// </summary>
            public bool SetBufferAudioStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.BUFFERAUDIO, cvalue);
                    if (result) DeviceObj.settings.BUFFERAUDIO = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// GPS on or off through GPS.
            /// </summary>
            public bool SetGPSStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.GPS, cvalue);
                    if (result) DeviceObj.settings.GPS = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Bluetooth on or off through BLUETOOTH.
            /// </summary>
            public bool SetBlueToothStatus(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.BLUETOOTH, cvalue);
                    if (result) DeviceObj.settings.BLUETOOTH = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Stealth on or off through STEALTH.
            /// </summary>
            public bool SetStealthMode(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.STEALTH, cvalue);
                    if (result) DeviceObj.settings.STEALTH = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Default mode at power-up in the device's numbering: 0 for buffer, 1 for record.
            /// </summary>
            public bool SetDefaultRecordingMode(RECORDINGMODE value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.RECORDINGMODE, cvalue);
                    if (result) DeviceObj.settings.RECORDINGMODE = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Enables or disables the hardware reset key through HWKEY_RESET.
            /// </summary>
            public bool SetResetFunctionButton(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.HWKEY_RESET, cvalue);
                    if (result) DeviceObj.settings.HWKEY_RESET = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// VOICE_RECORDING is written as IsEnableStatement. The VOICE_RECORDING enum describes
            /// what 0 and 1 mean for each model.
            /// </summary>
            public bool SetVoiceRecording(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VOICE_RECORDING, cvalue);
                    if (result) DeviceObj.settings.VOICE_RECORDING = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Sample rate index, from 0 for 48000 Hz to 4 for 22050 Hz.
            /// </summary>
            public bool SetVoiceRecordingSR(VOICE_SAMPLERATE value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.VOICE_SAMPLERATE, cvalue);
                    if (result) DeviceObj.settings.VOICE_SAMPLERATE = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Image flip on or off through IMAGEFLIP.
            /// </summary>
            public bool SetImageFilp(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.IMAGEFLIP, cvalue);
                    if (result) DeviceObj.settings.IMAGEFLIP = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Gyro sensitivity index, from 0 (off) to 3 (high).
            /// </summary>
            public bool SetGyroStatus(GYROSTATUS value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.GYROSTATUS, cvalue);
                    if (result) DeviceObj.settings.GYROSTATUS = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Wi-Fi band index: Freq_5G is 0 and Freq_2G is 1.
            /// </summary>
            public bool SetWiFiFreqBands(WIFI_FREQBANDS value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.WIFI_FREQBANDS, cvalue);
                    if (result) DeviceObj.settings.WIFI_FREQBANDS = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Goes through setTeamSyncSettings, which follows the same check, write and cache
            /// steps as setDeviceSettings.
            /// </summary>
            public bool SetTeamSync(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setTeamSyncSettings(UUID, EnumSettings.TEAMSYNC, cvalue);
                    if (result) DeviceObj.settings.TEAMSYNC = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// BLE trigger host on or off through BLE_TRIGGER_HOST.
            /// </summary>
            public bool SetBLETriggerHost(IsEnableStatement value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.BLE_TRIGGER_HOST, cvalue);
                    if (result) DeviceObj.settings.BLE_TRIGGER_HOST = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Network mode index: AP_MODE is 0 and STATION_MODE is 1.
            /// </summary>
            public bool SetNetWorkMode(NETWORKMODE value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.NETWORKMODE, cvalue);
                    if (result) DeviceObj.settings.NETWORKMODE = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// Station addressing: 0 for DHCP, 1 for static. The static addresses themselves are
            /// set with SetStationStaticIPAddr.
            /// </summary>
            public bool SetStationDHCP(STA_DHCP value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.STA_DHCP, cvalue);
                    if (result) DeviceObj.settings.STA_DHCP = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// RTSP live-view size index: FHD is 0 and HD is 1.
            /// </summary>
            public bool SetRTSPLViewSize(STA_RTSP_LVIEWSIZE value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.STA_RTSP_LVIEWSIZE, cvalue);
                    if (result) DeviceObj.settings.STA_RTSP_LVIEWSIZE = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// RTSP live-view frame rate index: FPS_15 is 0 and FPS_30 is 1.
            /// </summary>
            public bool SetRTSPLViewFPS(STA_RTSP_LVIEWFPS value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceSettings(UUID, EnumSettings.STA_RTSP_LVIEWFPS, cvalue);
                    if (result) DeviceObj.settings.STA_RTSP_LVIEWFPS = cvalue;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// The group is sent as a plain int through DPB_TEAMSYNC_GROUP, not as a setting.
            /// Values above 999 are refused, and only that upper bound is checked. On success the
            /// value is cached in TEAMSYNC_GROUP rather than in settings.
            /// </summary>
            public bool SetTeamSyncGroup(int group)
            {
                try
                {
                    string cvalue = Convert.ToString(group);
                    var result = methods.setTeamSyncGroup(UUID, group);
                    if (result) DeviceObj.TEAMSYNC_GROUP = group;
                    return result;
                }
                catch { return false; }
            }
            /// <summary>
            /// The device receives the zone as text: the enum name P_05_30 becomes "+05:30" through
            /// ParseTimeZone. The cache keeps the enum number, which is 22 for P_05_30.
            /// </summary>
            public bool SetTimeZone(TIME_ZONE value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setDeviceTimeZoneSettings(UUID, EnumSettings.TIME_ZONE, value);
                    if (result) DeviceObj.settings.TIME_ZONE = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// File container choice, 0 for MOV or 1 for MP4, written through
            /// setFileFormatSettings.
            /// </summary>
            public bool setFileFormat(FILEFORMAT value)
            {
                try
                {
                    ushort cvalue = (ushort)value;
                    var result = methods.setFileFormatSettings(UUID, EnumSettings.FILEFORMAT, cvalue);
                    if (result) DeviceObj.settings.FILEFORMAT = cvalue;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Nothing is mirrored here. setbackupstatus writes the new value onto the dictionary's
            /// DeviceObject, which is the bound one unless a re-enumeration has replaced it.
            /// </summary>
            public bool SetBackupStatus(BackupStatus value)
            {
                return methods.setbackupstatus(UUID, value);
            }

            /// <summary>
            /// Sends the password to the device's check command and reads back the verdict. No
            /// cached state changes, passwordErrorCnt included.
            /// </summary>
            public bool ConfirmPassword(string Password)
            {
                return methods.confirmPassword(UUID, Password);
            }

            /// <summary>
            /// Needs the current password to pass confirmPassword, and a new one of at least 8
            /// characters that each fit in 8 bits. Ends with a reboot, after which this camera's
            /// DeviceObj reference is stale.
            /// </summary>
            public bool ChangePassword(string OriginalPassword, string NewPassword)
            {
                return methods.changePassword(UUID, OriginalPassword, NewPassword);
            }

            public bool TurnPasswordOn(string NewPassword)
            {
                // Both operands of the non-short-circuit | are evaluated. The call is refused when
                // the model cannot lock or is already locked.
                if (!passwordRemovable | islock)
                    return false;
                if (methods.turnPasswordOn(UUID, NewPassword))
                {
                    // The local flag is set only after the device accepted the password,
                    // re-appeared, and the new password checked out.
                    DeviceObj.islock = true;
                    return true;
                }
                return false;
            }

            public bool TurnPasswordOff(string OriginalPassword)
            {
                // Refused when the model cannot lock or is not locked now.
                if (!passwordRemovable | !islock)
                    return false;
                else if (methods.turnPasswordOff(UUID, OriginalPassword))
                {
                    DeviceObj.islock = false;
                    return true;
                }
                else
                    return false;
            }

            /// <summary>
            /// Makes the storage visible after confirming Password. With writable set, read-only is
            /// also lifted, which needs a second password check. Each step waits for the device to
            /// re-appear. The disk state is re-read afterwards whatever the outcome.
            /// </summary>
            public bool SetDiskVisible(string Password, bool writable = false)
            {
                var result = methods.showStorage(UUID, Password, true);
                // unLockReadOnly runs only when showing the storage worked.
                if (writable && result)
                    result = methods.unLockReadOnly(UUID, Password);
                // Re-read so that diskStatus reports what the device says rather than what was
                // asked for.
                DeviceObj.diskStatus = methods.diskStatus(UUID);
                return result;
            }

            /// <summary>
            /// Hides the storage after confirming Password, then re-reads the state into the bound
            /// record.
            /// </summary>
            public bool SetDiskHidden(string Password)
            {
                var result = methods.showStorage(UUID, Password, false);
                DeviceObj.diskStatus = methods.diskStatus(UUID);
                return result;
            }

            /// <summary>
            /// Queries the hidden-storage state and caches it on the bound DeviceObject before
            /// returning it.
            /// </summary>
            private bool getDiskStatus()
            {
                DeviceObj.diskStatus = methods.diskStatus(UUID);
                return DeviceObj.diskStatus;
            }

            #region ReWrite
            /// <summary>
            /// Sends DPB_REBOOT and waits up to 90 seconds for the device to re-appear. The
            /// dictionary entry is replaced in the process.
            /// </summary>
            public bool Reboot()
            {
                return methods.reboot(UUID);
            }

            /// <summary>
            /// Sends DPB_FINDDEVICE and ignores the outcome; nothing waits for the device.
            /// </summary>
            public void FindDevice()
            {
                methods.findDevice(UUID);
            }

            /// <summary>
            /// Resets the settings and then reboots. An unlocked device needs no password. A locked
            /// one needs a non-blank Password that passes confirmPassword. The call returns false
            /// when any step fails, the reboot wait included.
            /// </summary>
            public bool ResetCameraSettings(string Password = null)
            {
                if (!islock)
                {
                    // reset 
                    if (methods.reset(UUID))
                    {

                        // Success needs both steps, and the value returned is the reboot's,
                        // including its 90-second wait for re-discovery.
                        return methods.reboot(UUID);

                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // password
                    if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                    {
                        // A wrong password stops before DPB_RESET is sent.
                        if (methods.confirmPassword(UUID, Password))
                        {
                            if (methods.reset(UUID))
                                return methods.reboot(UUID);
                        }
                        return false;
                    }

                    else
                        return false;
                }
            }


            /// <summary>
            /// No lock or password check happens here. isCompleteFormat selects state byte 0
            /// (complete) or 1 for DPB_RESETALL. resetAll waits for the device to come back and
            /// runs model-specific follow-ups, and then a reboot follows.
            /// </summary>
            public bool ResetToFactory(bool isCompleteFormat = true)
            {
                try
                {
                    if (methods.resetAll(UUID, isCompleteFormat))
                    {
                        return methods.reboot(UUID);
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Formats the storage and reboots. An unlocked device is formatted without a password;
            /// a locked one needs Password to pass confirmPassword.
            /// </summary>
            public bool FormatDisk(string Password = null, bool isCompleteFormat = true)
            {
                // no password
                if (!islock)
                {
                    if (methods.format(UUID, isCompleteFormat))
                    {
                        return methods.reboot(UUID);
                    }
                }
                else
                {
                    // Only a null or empty Password is turned away here. A whitespace-only one
                    // goes on to confirmPassword, which decides.
                    if (!string.IsNullOrEmpty(Password) || !string.IsNullOrWhiteSpace(Password))
                    {
                        if (methods.confirmPassword(UUID, Password))
                        {
                            if (methods.format(UUID, isCompleteFormat))
                            {
                                return methods.reboot(UUID);
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Copies a .bin firmware file to the device and starts the upgrade. Unlocked devices
            /// take the plain copy path with a null password. Locked ones need a non-blank
            /// password, which selects the path that hides the storage and lifts read-only first.
            /// </summary>
            public bool FirmwareUpgrade(string sourcePath, string Password = null)
            {
                if (!islock)
                    return methods.updateFirmware(UUID, sourcePath, null);
                else
                {
                    if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                    {
                        return methods.updateFirmware(UUID, sourcePath, Password);
                    }
                    else
                        return false;
                }
            }

            /// <summary>
            /// Re-reads reserved space and video size into the dictionary's DeviceObject. On a
            /// malformed reply both become -1 and the call returns false.
            /// </summary>
            public bool UpdateReservedSpace_VideoSize()
            {
                return methods.updateReservedspaceVideosize(UUID);
            }

            /// <summary>
            /// Same as the path overload, but the firmware bytes are written directly to the
            /// model's bin file name on the drive.
            /// </summary>
            public bool FirmwareUpgrade(byte[] sourcePath, string Password = null)
            {
                if (!islock)
                    return methods.updateFirmwareByte(UUID, sourcePath, null);
                else
                {
                    if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                    {
                        return methods.updateFirmwareByte(UUID, sourcePath, Password);
                    }
                    else
                        return false;
                }
            }

            /// <summary>
            /// Extracts a password-protected firmware zip onto the device and starts the upgrade.
            /// There is no lock check here; updateFirmwareZip picks its path from whether Password
            /// is given. newUID is required for old DPB10 units.
            /// </summary>
            public bool UpgradeFirmwareZip(string sourcePath, string Password = null, string newUID = null)
            {
                return methods.updateFirmwareZip(UUID, sourcePath, Password, newUID);
            }

            /// <summary>
            /// Sets the device clock to datetime, or to the local time now when datetime is null.
            /// </summary>
            public bool SetDateTime(DateTime? datetime)
            {
                return methods.setDateTime(UUID, datetime);
            }
            /// <summary>
            /// Sets the clock and, on devices that use the string date-time command, also the time
            /// zone. The cached TIME_ZONE is updated only when the model supports the setting, that
            /// is when the cached value is not -1.
            /// </summary>
            public bool SetDateTime(DateTime? datetime, TIME_ZONE timezone)
            {
                try
                {
                    var res = methods.setDateTime(UUID, datetime, timezone);
                    if (res)
                        if (DeviceObj.settings.TIME_ZONE >= 0)
                            DeviceObj.settings.TIME_ZONE = (ushort)timezone;
                    return res;
                }
                catch
                {
                    return false;
                }
            }
            #endregion
            /// <summary>
            /// Writes a new product UUID of at most 30 characters, after unlocking the command with
            /// DPB_CMDLOCK.
            /// </summary>
            public bool SetProductUUID(string newUUID)
            {
                try
                {

                    var result = methods.setProductUUID(UUID, newUUID);
                    // Only the record's uuid field changes. The dictionary key and this camera's
                    // UUID keep the old value until a rescan reads the new one from the device.
                    if (result)
                        DeviceObj.uuid = newUUID;
                    return result;
                }
                catch { return false; }
            }

            /// <summary>
            /// Metadata user id of at most 30 characters. Unlike the Set... methods for settings,
            /// exceptions (for example from a null userID) are not caught here.
            /// </summary>
            public bool SetMetaDataUserID(string userID)
            {
                var result = methods.setMetaDataUserID(UUID, userID);
                if (result)
                    DeviceObj.userid = userID;
                return result;
            }

            /// <summary>
            /// Category text, with the same 30-character limit and write path as the user id.
            /// </summary>
            public bool SetMetaDataCategory(string Category)
            {
                var result = methods.setMetaDataCategory(UUID, Category);
                if (result)
                    DeviceObj.catgeory = Category;
                return result;
            }

            /// <summary>
            /// Station-mode SSID for the device to join, at most 30 characters.
            /// </summary>
            public bool SetStationHostSSID(string ssid)
            {
                var result = methods.setStationHostSSID(UUID, ssid);
                if (result)
                    DeviceObj.STA_HOSTSSID = ssid;
                return result;
            }

            /// <summary>
            /// Station-mode password, at most 30 characters, sent with
            /// NewSetDevice_StringToByteData like the SSID.
            /// </summary>
            public bool SetStationHostPWD(string pwd)
            {
                var result = methods.setStationHostPWD(UUID, pwd);
                if (result)
                    DeviceObj.STA_HOSTPWD = pwd;
                return result;
            }

            /// <summary>
            /// Static IP configuration as space-separated addresses, at most 79 characters. Every
            /// piece must parse as an IP address before anything is sent.
            /// </summary>
            public bool SetStationStaticIPAddr(string config)
            {
                var result = methods.setStationStaticIPAddr(UUID, config);
                if (result)
                    DeviceObj.STA_STATIC_IPADDR = config;
                return result;
            }

            /// <summary>
            /// Device clock as text. The format depends on which date-time command the model has,
            /// and the result is empty when no command matched or no device was found.
            /// </summary>
            public string getDateTime()
            {
                string value = methods.getDateTime(UUID);
                return value;
            }

            /// <summary>
            /// Fills a level or a capacity, not both. Models with DPB_BATTERYLEVEL give a level and
            /// leave capacity at -1. Models with only DPB_BATTERYCAPACITY give capacity and leave
            /// level at NONE. Exceptions become false.
            /// </summary>
            public bool GetBatteryStatus(out BATTERYLEVEL batteryLevel, out int batteryCapacity)
            {
                batteryLevel = BATTERYLEVEL.NONE;
                batteryCapacity = -1;
                try
                {
                    var res = methods.getBatteryStatus(UUID, out batteryLevel, out batteryCapacity);
                    return res;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Switches the device to webcam mode and waits up to 60 seconds for it to re-appear.
            /// From then on it is found through the Windows camera lists instead of a drive letter.
            /// </summary>
            public bool SetWebcamMode()
            {
                try
                {
                    var res = methods.setWebcamMode(UUID);
                    return res;
                }
                catch
                {
                    return false;
                }
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// Device operations keyed by UUID. Each method resolves the UUID through
        /// TryGetDPBInfoAndCmd to its cached DeviceObject, the model's command table and the drive
        /// number, and fails when any of those is missing. It then sends vendor commands through
        /// NvUSBcmd and, on success, updates the cached record. Operations that make the device
        /// drop off the bus remove the dictionary entry and block while a worker thread runs
        /// FindDPB.
        /// </summary>
        private class Methods
        {
            /// <summary>
            /// Matches NvUSBcmd.SetDataToDevice: drive number, command number, value.
            /// </summary>
            private delegate bool SetDataDelegate(int DeviceHandle, int cmd, int value);

            #region Setting Methods 
            /// <summary>
            /// Writes one numeric setting. The command key is "DPB_" plus the EnumSettings name
            /// (EIS gives "DPB_EIS"), and the cached value sits in dic_settings under the bare
            /// name. Each result &amp;= inside a condition both stores and tests, so result becomes
            /// false at the first missing piece.
            /// </summary>
            internal bool setDeviceSettings(string UUID, EnumSettings item, int value)
            {
                int hDisk = -1;

                bool result = true;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                // The local DPBInfo holds the cached record and shadows the nested class name,
                // which is why the class is reached as DPBClass.DPBInfo.
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    // A missing key here throws KeyNotFoundException, so EnumSettings names must
                    // match Settings property names, which are the keys the settings scan writes.
                    // A value of -1 marks a setting the model does not support.
                    if (DPBInfo.dic_settings[item.ToString()] < 0) return false;
                    // Writing the same value again is skipped and reported as success, with
                    // nothing sent.
                    if (DPBInfo.dic_settings[item.ToString()] == value) return true;

                    SetDataDelegate SetData_Method = NvUSBcmd.SetDataToDevice;
                    int cmd;

                    var cmdName = "DPB_" + item;
                    if (result &= dicCmdObj.TryGetValue(cmdName, out cmd))
                    {
                        // Only dic_settings is updated here; the DPBCamera caller mirrors the
                        // value into the typed Settings property.
                        if (result &= SetData_Method(hDisk, cmd, value))
                        {
                            // Update Memory data 
                            DPBInfo.dic_settings[item.ToString()] = value;
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                            {
                                DPBClass.DPBInfo.dicDPBInfo[UUID].settings = DPBInfo.settings;
                            }
                        }
                    }
                }

                Console.WriteLine("Set Settings UUID : {0} Item : {1} Value : {2} result : {3}", UUID, item.ToString(), value, result);
                return result;
            }


            /// <summary>
            /// Turns an enum name into the text the device takes: P_05_30 becomes "+05:30" and
            /// N_03_30 becomes "-03:30". The P test comes first, and no N_ name contains a P. A
            /// number with no enum name formats as digits, matches neither test and gives null.
            /// </summary>
            private string ParseTimeZone(TIME_ZONE timezone)
            {
                var tz = timezone.ToString();
                                
                if (tz.Contains("P")) // need '+' 
                {
                    return ("+" + tz.Split('_')[1] + ":" + tz.Split('_')[2]);
                }
                else if (tz.Contains("N")) // need '-'
                {
                    return ("-" + tz.Split('_')[1] + ":" + tz.Split('_')[2]);
                }
                return null; 
            }

            /// <summary>
            /// Writes the time zone as text instead of a number. The comparison and the cache use
            /// the enum's ushort value, so P_00_00 is stored as 14.
            /// </summary>
            internal bool setDeviceTimeZoneSettings(string UUID, EnumSettings item, TIME_ZONE timezone)
            {
                int hDisk = -1;

                bool result = true;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (DPBInfo.dic_settings[item.ToString()] < 0) return false;
                    if (DPBInfo.dic_settings[item.ToString()] == (ushort)timezone) return true;

                    int cmd;

                    var cmdName = "DPB_" + item;
                    if (result &= dicCmdObj.TryGetValue(cmdName, out cmd))
                    {
                        // write TIMEZONE value as String            

                        if (DPBInfo.model == "DB5070" || DPBInfo.model == "DB5071")
                        {
                            // DB5070 and DB5071 take the string through
                            // SetDevice_StringToByteData; other models take it through
                            // NewSetDevice_StringToByteData.
                            result &= NvUSBcmd.SetDevice_StringToByteData(hDisk, ParseTimeZone(timezone), (byte) cmd);

                        }
                        else
                        {
                            result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, ParseTimeZone(timezone), (byte) cmd);
                        }

                        if (result)
                        {
                            // Update Memory data 
                            DPBInfo.dic_settings[item.ToString()] = (ushort)timezone;
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                            {
                                DPBClass.DPBInfo.dicDPBInfo[UUID].settings = DPBInfo.settings;
                            }
                        }
                    }
                }

                Console.WriteLine("Set Settings UUID : {0} Item : {1} Value : {2} result : {3}", UUID, item.ToString(), (int)timezone, result);
                return result;
            }
            /// <summary>
            /// Same steps as setDeviceSettings, used for the TEAMSYNC setting.
            /// </summary>
            internal bool setTeamSyncSettings(string UUID, EnumSettings item, int value)
            {
                int hDisk = -1;

                bool result = true;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (DPBInfo.dic_settings[item.ToString()] < 0) return false;
                    if (DPBInfo.dic_settings[item.ToString()] == value) return true;

                    SetDataDelegate SetData_Method = NvUSBcmd.SetDataToDevice;
                    int cmd;

                    var cmdName = "DPB_" + item;
                    if (result &= dicCmdObj.TryGetValue(cmdName, out cmd))
                    {
                        if (result &= SetData_Method(hDisk, cmd, value))
                        {
                            // Update Memory data 
                            DPBInfo.dic_settings[item.ToString()] = value;
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                            {
                                DPBClass.DPBInfo.dicDPBInfo[UUID].settings = DPBInfo.settings;
                            }
                        }
                    }
                }

                Console.WriteLine("Set Settings UUID : {0} Item : {1} Value : {2} result : {3}", UUID, item.ToString(), value, result);
                return result;
            }

            /// <summary>
            /// Same steps as setDeviceSettings, used for FILEFORMAT.
            /// </summary>
            internal bool setFileFormatSettings(string UUID, EnumSettings item, int value)
            {
                int hDisk = -1;
                bool result = true;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (DPBInfo.dic_settings[item.ToString()] < 0) return false;
                    if (DPBInfo.dic_settings[item.ToString()] == value) return true;

                    SetDataDelegate SetData_Method = NvUSBcmd.SetDataToDevice;
                    int cmd;

                    var cmdName = "DPB_" + item;
                    if (result &= dicCmdObj.TryGetValue(cmdName, out cmd))
                    {
                        if (result &= SetData_Method(hDisk, cmd, value))
                        {
                            // Update Memory data 
                            DPBInfo.dic_settings[item.ToString()] = value;
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                            {
                                DPBClass.DPBInfo.dicDPBInfo[UUID].settings = DPBInfo.settings;
                            }
                        }
                    }
                }

                Console.WriteLine("Set Settings UUID : {0} Item : {1} Value : {2} result : {3}", UUID, item.ToString(), value, result);
                return result;
            }
            #endregion

            #region Passsword


            /// <summary>
            /// Sends DPB_REBOOT with two zero bytes, drops the UUID from dicDPBInfo and waits up to
            /// 90 seconds for FindDPB to see it again. When the model has no DPB_REBOOT command,
            /// nothing is sent and result stays true.
            /// </summary>
            internal bool reboot(string UUID)
            {
                Console.WriteLine("reboot start : " + UUID);
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                byte[] value = new byte[2];
                bool result = true;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {

                    if (dicCmdObj.TryGetValue("DPB_REBOOT", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, value);
                        if (result)
                        {
                            // Remove Container 
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);

                            try
                            {
                                // FindDPB polls for up to 200 seconds on its own. Join gives up
                                // after 90 seconds and returns false, which makes result false,
                                // while the thread may keep polling afterwards.
                                Thread thisThread = new Thread(() =>
                                {
                                    // Find device after reboot
                                    result &= FindDPB(UUID);
                                });
                                thisThread.Start();
                                result &= thisThread.Join(TimeSpan.FromSeconds(90));
                            }
                            catch
                            {
                                result = false;
                            }
                        }
                    }
                }


                Console.WriteLine("reboot {0} result : {1} ", UUID, result);
                return result;
            }
            /// <summary>
            /// Checks a password with the device. A null Password throws at Length; an empty one
            /// returns false. The sequence is 32 zero bytes to DPB_SET_PWDCHECK, then the password
            /// bytes to the same command, then a read of DPB_GET_PWDCHECK, with 100 ms pauses in
            /// between. The write results are overwritten, so only the verdict byte counts.
            /// </summary>
            internal bool confirmPassword(string UUID, string Password)
            {
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = false;
                char[] pwchar;
                // Each character becomes one byte. A character above 255 makes the check fail,
                // so only 8-bit characters can be checked.
                int len = Password.Length;
                byte[] pwn = new byte[len];
                byte[] state = new byte[len];

                // All-zero block sent before the real password on every check.
                byte[] tmp_pwn = new byte[32];

                if (len <= 0) return false;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    pwchar = Password.ToArray();

                    for (int i = 0; i < pwchar.Length; i++)
                    {
                        state[i] = (byte)(0);
                        if (pwchar[i] > 255) return false;
                        pwn[i] = Convert.ToByte(pwchar[i]);
                    }

                    for (int i = 0; i < tmp_pwn.Length; i++)
                    {
                        tmp_pwn[i] = (byte)(0);
                    }

                    Thread.Sleep(100);
                    if (dicCmdObj.TryGetValue("DPB_SET_PWDCHECK", out cmd))
                        result = NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, tmp_pwn);
                    Thread.Sleep(100);

                    if (dicCmdObj.TryGetValue("DPB_SET_PWDCHECK", out cmd))
                        result = NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn);
                    Thread.Sleep(100);

                    if (dicCmdObj.TryGetValue("DPB_GET_PWDCHECK", out cmd))
                        result = NvUSBcmd.GetNOVAData(hDisk, (byte)cmd, ref state);
                    // A first reply byte of 1 means the password matched. state starts zeroed, so
                    // a model without DPB_GET_PWDCHECK always reads as a mismatch.
                    if (state[0] == 1)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                //DISK_LOCKED 
                Console.WriteLine("confirmPassword UUID : {0} result : {1} ", UUID, result);
                return result;
            }

            /// <summary>
            /// Confirms OriginalPassword, sends DPB_CLEAN, writes the new password with
            /// DPB_SET_PASSWORD and then DPB_LOCK_CARD, checks the new password and reboots. Any
            /// failure stops the chain, and the reboot's result decides the rest.
            /// </summary>
            internal bool changePassword(string UUID, string OriginalPassword, string NewPassword)
            {
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                int pwlen = NewPassword.Length;
                // New passwords need at least 8 characters, each of 8 bits. A null NewPassword
                // throws here.
                if (pwlen < 8 || NewPassword.Any(c => c > 255)) return false;
                char[] pwchar = new char[pwlen];
                byte[] pwn = new byte[pwlen];
                int[] state = new int[50];
                bool result = true;
                // A null OriginalPassword throws inside confirmPassword. A wrong one makes the
                // whole call false without sending anything else.
                result &= confirmPassword(UUID, OriginalPassword);

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk) && result)
                {
                    if (dicCmdObj.TryGetValue("DPB_CLEAN", out cmd))
                    {
                        // pwn is still all zeros here, one zero byte per new-password character,
                        // because the new password is copied in only afterwards. A 10-character
                        // password therefore sends 10 zero bytes to DPB_CLEAN.
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn);
                    }
                    pwchar = NewPassword.ToArray(); ;
                    for (int i = 0; i < pwchar.Length; i++) pwn[i] = Convert.ToByte(pwchar[i]);

                    if (dicCmdObj.TryGetValue("DPB_SET_PASSWORD", out cmd))
                    {
                        if ((result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn)))
                        {
                            // DPB_LOCK_CARD is sent the same new-password bytes, and only after
                            // DPB_SET_PASSWORD succeeded.
                            if (dicCmdObj.TryGetValue("DPB_LOCK_CARD", out cmd))
                            {
                                result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn);
                            }
                        }
                    }

                    if (!result) return result;
                    // Check password works or not 
                    result &= confirmPassword(UUID, NewPassword);

                    // The new password must pass the device check before the reboot is attempted.
                    if (!result) return result;
                    Console.WriteLine("CheckPassword UUID : {0} result : {1} ", UUID, result);
                    result &= reboot(UUID);
                }
                else
                {
                    result = false;
                }


                return result;
            }

            /// <summary>
            /// Enables password protection. The password bytes go to DPB_LOCKABLE, the entry is
            /// dropped, and the call waits up to 60 seconds for the device to re-appear before
            /// checking the password. A model without DPB_LOCKABLE returns false.
            /// </summary>
            internal bool turnPasswordOn(string UUID, string NewPassword)
            {
                int pwlen = NewPassword.Length;
                char[] pwchar;
                byte[] pwn;
                int cmd = 0;
                int hDisk;
                int[] state = new int[50];
                bool result = true;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                // Passwords shorter than 8 characters, or with a character above 255, are rejected
                // without contacting the device.
                if (pwlen < 8 || NewPassword.Any(c => c > 255))
                    return false;
                pwchar = new char[pwlen];
                pwn = new byte[pwlen];

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    pwchar = NewPassword.ToArray(); ;
                    for (int i = 0; i < pwchar.Length; i++) pwn[i] = Convert.ToByte(pwchar[i]);

                    // The ternary below only combines the previous result with the write. result
                    // is true at that point, so the write decides.
                    if (dicCmdObj.TryGetValue("DPB_LOCKABLE", out cmd))
                    {
                        // Add Password On        
                        result &= ((result == true && NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn))) ? true : false;
                        if (result)
                        {

                            if (result)
                            {
                                Console.WriteLine("Add Password UUID : {0} result : {1} ", UUID, result);
                                // Remove Container 
                                if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                    DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);

                                try
                                {
                                    Thread thisThread = new Thread(() =>
                                    {
                                        // Find device after reboot
                                        result &= FindDPB(UUID);
                                    });
                                    thisThread.Start();
                                    result &= thisThread.Join(TimeSpan.FromSeconds(60));
                                }
                                catch
                                {
                                    result = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        result = false;
                        return result;
                    }
                    // Runs even when the write or the re-find failed; result can only fall from
                    // there.
                    result &= confirmPassword(UUID, NewPassword);
                    Console.WriteLine("CheckPassword UUID : {0} result : {1} ", UUID, result);
                }
                else
                {
                    result = false;
                }

                return result;
            }

            /// <summary>
            /// Removes password protection. OriginalPassword must have at least 8 characters and
            /// pass confirmPassword. The same password bytes then go to DPB_LOCKABLE, as in
            /// turnPasswordOn. The call waits up to 60 seconds for the device and finally requires
            /// the storage to read as visible.
            /// </summary>
            internal bool turnPasswordOff(string UUID, string OriginalPassword)
            {
                int pwlen = OriginalPassword.Length;
                char[] pwchar;
                byte[] pwn;
                int cmd = 0;
                int hDisk;
                int[] state = new int[50];
                bool result = true;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (pwlen < 8)
                    return false;
                pwchar = new char[pwlen];
                pwn = new byte[pwlen];

                // A character above 255 fails confirmPassword, and the && below then skips the
                // byte conversion that would have thrown for it.
                result &= confirmPassword(UUID, OriginalPassword);
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk) && result)
                {
                    pwchar = OriginalPassword.ToArray(); ;
                    for (int i = 0; i < pwchar.Length; i++) pwn[i] = Convert.ToByte(pwchar[i]);

                    if (dicCmdObj.TryGetValue("DPB_LOCKABLE", out cmd))
                    {
                        // Remove Password
                        result &= ((result == true && NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, pwn))) ? true : false;

                        if (result)
                        {
                            if (result)
                            {
                                Console.WriteLine("Remove Password UUID : {0} result : {1} ", UUID, result);
                                // Remove Container 
                                if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                    DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);

                                try
                                {
                                    Thread thisThread = new Thread(() =>
                                    {
                                        // Find device after reboot
                                        result &= FindDPB(UUID);
                                    });
                                    thisThread.Start();
                                    result &= thisThread.Join(TimeSpan.FromSeconds(60));
                                }
                                catch
                                {
                                    result = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        result = false;
                        return result;
                    }

                    // Success also needs the hidden-storage state to read 0 (visible) once the
                    // password is gone.
                    result &= diskStatus(UUID);
                    Console.WriteLine("Check Visible  UUID : {0} result : {1} ", UUID, result);
                }
                else
                {
                    result = false;
                }

                return result;
            }

            /// <summary>
            /// Polls until UUID is back in dicDPBInfo or 200 seconds pass. After a first 500 ms
            /// pause, each round sleeps 500 ms and runs a full refreshDeviceInfo under the scan
            /// lock. A device found again gets a new DeviceObject with needUpdate set, so its
            /// settings are read in that same refresh.
            /// </summary>
            internal bool FindDPB(string UUID)
            {
                TimeSpan timeoutSpan = TimeSpan.FromSeconds(200);
                var tokensource = new CancellationTokenSource();
                tokensource.CancelAfter(timeoutSpan);
                Thread.Sleep(500);
                while (true)

                {
                    if (tokensource.IsCancellationRequested)
                    {
                        return false;
                    }
                    Thread.Sleep(500);
                    Console.WriteLine("Finding... DPB @@@@@@@ : " + UUID);
                    DPBInfo.refreshDeviceInfo();
                    if (DPBInfo.TryGetDPBInfo(UUID, out var foundInfo, out var hdisk))
                    {
                        Console.WriteLine("Found DPB @@@@@@@ : " + UUID);
                        return true;
                    }
                }
            }
            /// <summary>
            /// Shows (IsVisible true) or hides the storage after confirming Password. The first
            /// slot of the state block carries 0 for visible and 1 for hidden, the same encoding
            /// diskStatus reads back. The call then waits up to 60 seconds in FindDPB. Unlike
            /// reboot, the entry is not removed first, so FindDPB succeeds as soon as a scan still
            /// lists the device.
            /// </summary>
            internal bool showStorage(string UUID, string Password, bool IsVisible)
            {
                bool result = true;
                Console.WriteLine("showStorage UUID : {0} ", UUID);
                result &= confirmPassword(UUID, Password);
                int hDisk = -1;
                if (!result) return result;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    int[] reboot = new Int32[50];
                    if (IsVisible)
                        reboot[0] = ((int)0);
                    else
                        reboot[0] = ((int)1);
                    reboot[1] = ((int)0);

                    if (dicCmdObj.TryGetValue("DPB_HIDDENSTORAGE", out int cmd))
                    {
                        result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, reboot);
                    }

                    Thread thisThread = new Thread(() =>
                    {
                        // Find device after reboot
                        result &= FindDPB(UUID);
                    });
                    thisThread.Start();
                    result &= thisThread.Join(TimeSpan.FromSeconds(60));
                }

                Console.WriteLine("showStorage UUID : {0} result : {1}", UUID, result);
                return result;
            }

            /// <summary>
            /// Reads the hidden-storage state. A 0 gives true (visible) and a 1 gives false, and
            /// both are cached on the record. Any other value gives false without caching. A model
            /// without DPB_HIDDENSTORAGE leaves the zeroed slot at 0 and reads as visible.
            /// </summary>
            internal bool diskStatus(string UUID)
            {
                int hDisk = -1;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    int[] status = new Int32[50];
                    status[0] = ((int)0);
                    status[1] = ((int)0);
                    if (dicCmdObj.TryGetValue("DPB_HIDDENSTORAGE", out int cmd))
                    {
                        NvUSBcmd.GetNOVAState(hDisk, (byte)cmd, ref status);
                    }
                    if (status[0] == 0)
                    {
                        DPBInfo.diskStatus = true;
                        return true;
                    }
                    else if (status[0] == 1)
                    {
                        DPBInfo.diskStatus = false;
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }

            /// <summary>
            /// Sends DPB_FINDDEVICE with a zeroed state block and discards the outcome.
            /// </summary>
            internal void findDevice(string UUID)
            {
                int hDisk = -1;
                int cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    int[] status = new Int32[50];
                    status[0] = ((int)0);
                    status[1] = ((int)0);
                    if (dicCmdObj.TryGetValue("DPB_FINDDEVICE", out cmd))
                    {
                        NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, status);
                    }
                }
            }
            #endregion

            #region Reset Format
            /// <summary>
            /// Sends DPB_RESET with first state byte 1. It does not wait or reboot;
            /// ResetCameraSettings follows it with reboot.
            /// </summary>
            internal bool reset(string UUID)
            {
                Console.WriteLine("reset UUID : {0} start", UUID);
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;

                if ((result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk)))
                {
                    Byte[] state = new Byte[50];
                    state[0] = ((byte)1);
                    state[1] = ((byte)0);

                    if ((result &= dicCmdObj.TryGetValue("DPB_RESET", out cmd)))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, state);
                    }
                }
                Console.WriteLine("reset UUID : {0} result : ", UUID, result);
                return result;
            }
            /// <summary>
            /// Factory reset. DPB_RESETALL is sent with state byte 0 for a complete format, or 1
            /// otherwise. The entry is then dropped, the call pauses 5 seconds and waits for the
            /// device; Join allows 600 seconds but FindDPB stops at 200. Model-specific follow-ups
            /// then run on the same result.
            /// </summary>
            internal bool resetAll(string UUID, bool isCompleteFormat = true)
            {
                Console.WriteLine("resetAll UUID : {0} start", UUID);
                bool result = true;
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    Byte[] state = new Byte[50];
                    state[0] = ((byte)1);
                    state[1] = ((byte)0);

                    if (isCompleteFormat)  // complete format
                        state[0] = ((byte)0);

                    if (result &= dicCmdObj.TryGetValue("DPB_RESETALL", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, state);
                        if (result)
                        {
                            // Remove Container 
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);
                            Thread.Sleep(5000);

                            // Find device after reset
                            Thread thisThread = new Thread(() =>
                            {
                                // Find device after reboot
                                result &= FindDPB(UUID);
                            });
                            thisThread.Start();
                            result &= thisThread.Join(TimeSpan.FromSeconds(600));
                        }

                        // DPBInfo here is the record from before the reset, so islock,
                        // pwdremoveable and version describe the device as it was.
                        switch (DPBInfo.model)
                        {
                            case "DPB30A":
                                // For DPB30A, DPB52 and DPB20, a successful reset of a locked,
                                // password-capable unit whose firmware is below the version given
                                // is followed by turnPasswordOff, with the fixed string passed as
                                // the old password. calculateVer turns version strings into
                                // comparable numbers.
                                if (result && DPBInfo.islock && DPBInfo.pwdremoveable)
                                {
                                    Thread.Sleep(3000);
                                    if (DPBCommand.calculateVer(DPBInfo.version) < DPBCommand.calculateVer("1.7.1"))
                                        result &= turnPasswordOff(UUID, "12345678");
                                }
                                break;
                            case "DPB52":
                                if (result && DPBInfo.islock && DPBInfo.pwdremoveable)
                                {
                                    Thread.Sleep(3000);
                                    if (DPBCommand.calculateVer(DPBInfo.version) < DPBCommand.calculateVer("1.6.3"))
                                        result &= turnPasswordOff(UUID, "12345678");
                                }
                                break;
                            case "DPB20":
                                if (result && DPBInfo.islock && DPBInfo.pwdremoveable)
                                {
                                    Thread.Sleep(3000);
                                    if (DPBCommand.calculateVer(DPBInfo.version) < DPBCommand.calculateVer("1.5.1"))
                                        result &= turnPasswordOff(UUID, "12345678");
                                }
                                break;
                            // DPB10 gets a complete format after the reset, with its own wait for
                            // the device and its own format-status check.
                            case "DPB10":
                                if (result)
                                {
                                    Thread.Sleep(3000);
                                    //Format Video Dir
                                    result &= format(UUID, true);
                                }
                                break;
                            // The remaining listed models need no follow-up, and models not listed
                            // pass through the switch the same way.
                            case "DPB60A":
                                break;
                            case "DPB10B":
                                break;
                            case "DB5012":
                                break;
                            case "DB5013":
                                break;
                            case "DB5031":
                                break;
                            case "DB5032":
                                break;
                            case "DB5051":
                                break;
                            case "DB5052":
                                break;
                        }

                    }
                }
                Console.WriteLine("resetAll UUID : {0} result : ", UUID, result);
                return result;
            }

            /// <summary>
            /// Formats through DPB_FORMAT_1, with state byte 0 for complete and 1 otherwise. The
            /// entry is dropped, the call pauses 5 seconds and waits for the device, then polls the
            /// format status.
            /// </summary>
            internal bool format(string UUID, bool isCompleteFormat = true)
            {
                Console.WriteLine("format UUID : {0} start", UUID);
                bool result = true;
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    Byte[] state = new Byte[50];
                    state[0] = ((byte)1);
                    state[1] = ((byte)0);

                    if (isCompleteFormat)  // complete format
                        state[0] = ((byte)0);

                    if (result &= dicCmdObj.TryGetValue("DPB_FORMAT_1", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, state);
                        if (result)
                        {
                            // Remove Container 
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);
                            Thread.Sleep(5000);
                            // Find device after reset
                            Thread thisThread = new Thread(() =>
                            {
                                // Find device after reboot
                                result &= FindDPB(UUID);
                            });
                            thisThread.Start();
                            result &= thisThread.Join(TimeSpan.FromSeconds(600));

                            if (result)
                            {
                                // To check format done
                                result &= checkFormatStatus(UUID);
                            }
                        }
                    }
                }
                Console.WriteLine("format UUID : {0} result : ", UUID, result);
                return result;
            }

            /// <summary>
            /// Polls DPB_FORMAT_1 every 500 ms until its first byte reads 3, which counts as done,
            /// for at most 60 seconds. A read that fails simply repeats.
            /// </summary>
            internal bool checkFormatStatus(string UUID)
            {
                int diskHandler;
                int cmd;
                bool result = true;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out diskHandler))
                {
                    byte[] bytedata = new byte[50];
                    bytedata[0] = 0x00;
                    bytedata[1] = 0x00;
                    if (result &= dicCmdObj.TryGetValue("DPB_FORMAT_1", out cmd))
                    {
                        var timeoutSpan = TimeSpan.FromSeconds(60);
                        var cts = new CancellationTokenSource();
                        cts.CancelAfter(timeoutSpan);
                        var cancelToken = cts.Token;
                        var task = Task.Run(() =>
                        {
                            while (true)
                            {
                                if (cancelToken.IsCancellationRequested)
                                {
                                    result = false;
                                    return;
                                }
                                Console.WriteLine("checkformatstatus UUID : {0} ", UUID);
                                Thread.Sleep(500);
                                if (NvUSBcmd.GetNOVAData(diskHandler, (byte)cmd, ref bytedata))
                                {
                                    Console.WriteLine("checkformatstatus UUID Status: {0} ", bytedata[0]);
                                    if (bytedata[0] == 3)
                                    {
                                        cts.Cancel(); // cancel other token for performance
                                        result = true;
                                        return;
                                    }
                                }
                            }
                        }, cancelToken);

                        // Outer limit on waiting for the task; the inner 60-second token normally
                        // ends it first.
                        timeoutSpan = TimeSpan.FromSeconds(120);
                        if (!task.Wait(timeoutSpan))
                        {
                            result = false;
                        }

                    }
                }
                return result;
            }
            #endregion



            /// <summary>
            /// Writes the clock as two integers: date as yyyyMMdd (eight digits) and time as
            /// HHmmss. A time such as 07:08:09 becomes 70809 because the leading zero is lost. The
            /// model's table selects one of three forms: separate DPB_SYNCDATE and DPB_SYNCTIME,
            /// one DPB_SYNC_DATETIME pair, or one DPB_SYNC_DATETIME_STRING text. No matching
            /// command gives false.
            /// </summary>
            internal bool setDateTime(string UUID, DateTime? datetime)
            {
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    var localdt = DateTime.Now;
                    if (datetime != null) localdt = datetime.Value;
                    string strDate = localdt.Year.ToString("D4") + localdt.Month.ToString("D2") + localdt.Day.ToString("D2");
                    string strTime = localdt.Hour.ToString("D2") + localdt.Minute.ToString("D2") + localdt.Second.ToString("D2");
                    byte[] state = new Byte[50];

                    int[] datetime_arr = new int[2] { 0, 0 };

                    int[] date = new Int32[1];
                    int[] time = new Int32[1];

                    date[0] = Convert.ToInt32(strDate);
                    time[0] = Convert.ToInt32(strTime);


                    if (dicCmdObj.TryGetValue("DPB_SYNCDATE", out cmd))
                    {
                        // When the date command exists but the time command does not, the date has
                        // already been written and the call still reports false.
                        result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, date);
                        if (dicCmdObj.TryGetValue("DPB_SYNCTIME", out cmd))
                        {
                            result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, time);

                        }
                        else
                        {
                            result = false;
                        }

                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME", out cmd))
                    {
                        datetime_arr[0] = date[0];
                        datetime_arr[1] = time[0];
                        result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, datetime_arr);
                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME_STRING", out cmd))
                    {
                        int DateTimeCmd = cmd;
                        // PadLeft restores the six-digit time, so 70809 becomes "070809". The
                        // eight-digit date is unaffected by padding to 6, so the text has 14
                        // digits.
                        string dateTime = date[0].ToString().PadLeft(6, '0') + time[0].ToString().PadLeft(6, '0');
                        result &= NvUSBcmd.SetDevice_StringToByteData(hDisk, dateTime, (byte)DateTimeCmd);

                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }

            /// <summary>
            /// Same as the setDateTime above, but the string-command branch also sets the time zone
            /// when the table has DPB_TIME_ZONE.
            /// </summary>
            internal bool setDateTime(string UUID, DateTime? datetime, TIME_ZONE timezone)
            {
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    var localdt = DateTime.Now;
                    if (datetime != null) localdt = datetime.Value;
                    string strDate = localdt.Year.ToString("D4") + localdt.Month.ToString("D2") + localdt.Day.ToString("D2");
                    string strTime = localdt.Hour.ToString("D2") + localdt.Minute.ToString("D2") + localdt.Second.ToString("D2");
                    byte[] state = new Byte[50];

                    int[] datetime_arr = new int[2] { 0, 0 };

                    int[] date = new Int32[1];
                    int[] time = new Int32[1];

                    date[0] = Convert.ToInt32(strDate);
                    time[0] = Convert.ToInt32(strTime);


                    if (dicCmdObj.TryGetValue("DPB_SYNCDATE", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, date);
                        if (dicCmdObj.TryGetValue("DPB_SYNCTIME", out cmd))
                        {
                            result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, time);

                        }
                        else
                        {
                            result = false;
                        }

                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME", out cmd))
                    {
                        datetime_arr[0] = date[0];
                        datetime_arr[1] = time[0];
                        result &= NvUSBcmd.SetNOVAState(hDisk, (byte)cmd, datetime_arr);
                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME_STRING", out cmd))
                    {
                        int DateTimeCmd = cmd;
                        string dateTime = date[0].ToString().PadLeft(6, '0') + time[0].ToString().PadLeft(6, '0');
                        result &= NvUSBcmd.SetDevice_StringToByteData(hDisk, dateTime, (byte)DateTimeCmd);

                        // Check if Timezone cmd is available.
                        if (dicCmdObj.TryGetValue("DPB_TIME_ZONE", out cmd))
                        {
                            // The zone write's result is not combined into result, so the return
                            // value reflects the clock write only.
                            setDeviceTimeZoneSettings(UUID, EnumSettings.TIME_ZONE, timezone);                            
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads the clock back as text. For the separate and pair commands, the first one or
            /// two characters of each reply are cut off; the string command's reply is returned
            /// whole.
            /// </summary>
            internal string getDateTime(string UUID)
            {
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                string devicetime = string.Empty;
                string str_date = string.Empty;
                string str_time = string.Empty;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (dicCmdObj.TryGetValue("DPB_SYNCDATE", out cmd))
                    {

                        NvUSBcmd.GetDevice_ByteDataToLongString(hDisk, (byte)cmd, out str_date);
                        if (dicCmdObj.TryGetValue("DPB_SYNCTIME", out cmd))
                        {
                            NvUSBcmd.GetDevice_ByteDataToLongString(hDisk, (byte)cmd, out str_time);
                            // Each reply loses its first character before date and time are
                            // joined.
                            devicetime = str_date.Substring(1, str_date.Length - 1) + str_time.Substring(1, str_time.Length - 1);
                        }
                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME", out cmd))
                    {
                        NvUSBcmd.GetDevice_ByteDataToLongString(hDisk, (byte)cmd, out devicetime);
                        // The paired reply loses its first two characters.
                        devicetime = devicetime.Substring(2, devicetime.Length - 2);
                    }
                    else if (dicCmdObj.TryGetValue("DPB_SYNC_DATETIME_STRING", out cmd))
                    {
                        int DateTimeCmd = cmd;
                        NvUSBcmd.GetDevice_ByteDataToLongString(hDisk, (byte)DateTimeCmd, out devicetime);
                    }
                }
                return devicetime;
            }


            /// <summary>
            /// Confirms Password, sends DPB_UNLOCK_READONLY with first byte 1, and waits up to 60
            /// seconds for the device to re-appear.
            /// </summary>
            internal bool unLockReadOnly(string UUID, string Password)
            {
                bool result = true;
                result &= confirmPassword(UUID, Password);
                if (!result) return result;

                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    byte[] state = new Byte[50];
                    state[0] = ((byte)1);
                    state[1] = ((byte)0);

                    if (result &= dicCmdObj.TryGetValue("DPB_UNLOCK_READONLY", out cmd))
                    {
                        // Assigned rather than combined. The re-find wait below runs whatever this
                        // send returned, and the final result combines the send and the wait.
                        result = NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, state);
                        // Find device after set unlock readonly
                        Thread thisThread = new Thread(() =>
                        {
                            // Find device after reboot
                            result &= FindDPB(UUID);
                        });
                        thisThread.Start();
                        result &= thisThread.Join(TimeSpan.FromSeconds(60));
                    }
                }
                return result;
            }

            /// <summary>
            /// Sends DPB_FW_UPGRADE with first byte 1 and waits up to 200 seconds for the device to
            /// return.
            /// </summary>
            internal bool upgradeCommand(string UUID, string newUID = null)
            {
                bool result = true;
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    byte[] state = new Byte[50];
                    state[0] = ((byte)1);
                    state[1] = ((byte)0);
                    // Old DPB10 units are waited for under newUID, the UID that updateFirmwareZip
                    // wrote to the drive, instead of under the current key.
                    if (DPBInfo.isOldDPB10) UUID = newUID;
                    if (dicCmdObj.TryGetValue("DPB_FW_UPGRADE", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, state);
                        if (result)
                        {
                            // Find device after upgraded
                            Thread thisThread = new Thread(() =>
                            {
                                // Find device after reboot
                                result &= FindDPB(UUID);
                            });
                            thisThread.Start();
                            result &= thisThread.Join(TimeSpan.FromSeconds(200));
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Installs firmware from a file path. With a password, it hides the storage if
            /// visible, lifts read-only, copies the file over any existing one, hides the storage
            /// again and sends the upgrade command. Without a password it copies and upgrades. A
            /// model with no bin name in dicFWBinFileName returns false.
            /// </summary>
            internal bool updateFirmware(string UUID, string sourcefile, string password)
            {
                int hDisk;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;


                if ((result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk)))
                {
                    // A null or empty password takes the no-password path, while a whitespace-only
                    // one counts as a password here.
                    if (!string.IsNullOrEmpty(password) || !string.IsNullOrWhiteSpace(password))
                    {
                        // if storage is not hidden
                        if (diskStatus(UUID))
                            result &= showStorage(UUID, password, false);
                        // The copy happens only after read-only was lifted.
                        if ((result &= unLockReadOnly(UUID, password)))
                        {
                            string model = DPBInfo.model;
                            string BinFile = "";
                            if (!DPBCommand.dicFWBinFileName.TryGetValue(model, out BinFile))
                            {
                                return false;
                            }
                            // For drive "E" the target is the model's bin file name in the root of
                            // E:.
                            string to = DPBInfo.diskletter + ":\\" + BinFile;
                            try
                            {
                                System.IO.File.Copy(sourcefile, to, true);
                                result &= System.IO.File.Exists(to);
                            }
                            catch
                            {
                                result = false;
                            }
                            // The storage is hidden again even when the copy failed. The upgrade
                            // command is sent only if every step so far succeeded.
                            result &= showStorage(UUID, password, false);
                            if (result) result &= upgradeCommand(UUID);
                        }

                        return result;
                    }
                    else
                    {
                        string model = DPBInfo.model;
                        string BinFile = "";
                        if (!DPBCommand.dicFWBinFileName.TryGetValue(model, out BinFile))
                        {
                            return false;
                        }
                        string to = DPBInfo.diskletter + ":\\" + BinFile;
                        try
                        {
                            System.IO.File.Copy(sourcefile, to, true);
                            result &= System.IO.File.Exists(to);
                        }
                        catch
                        {
                            result = false;
                        }
                        if (result) result &= upgradeCommand(UUID);
                    }


                }
                return result;
            }

            /// <summary>
            /// Byte-array variant of updateFirmware with the same steps. The password path writes
            /// through ByteArrayToFile, the other path through File.WriteAllBytes.
            /// </summary>
            internal bool updateFirmwareByte(string UUID, byte[] sourcefile, string password)
            {
                int hDisk;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;

                if ((result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk)))
                {
                    if (!string.IsNullOrEmpty(password) || !string.IsNullOrWhiteSpace(password))
                    {
                        // if storage is not hidden
                        if (diskStatus(UUID))
                            result &= showStorage(UUID, password, false);
                        if ((result &= unLockReadOnly(UUID, password)))
                        {
                            string model = DPBInfo.model;
                            string BinFile = "";
                            if (!DPBCommand.dicFWBinFileName.TryGetValue(model, out BinFile))
                            {
                                return false;
                            }
                            string to = DPBInfo.diskletter + ":\\" + BinFile;
                            try
                            {
                                try
                                {
                                    result &= ByteArrayToFile(to, sourcefile);
                                }
                                catch { result = false; }
                            }
                            finally
                            {
                                // Runs even when the write failed. The write result and the existence
                                // check decide the outcome. The pauses give the drive time before the storage
                                // is hidden and the upgrade starts.
                                result &= System.IO.File.Exists(to);
                                Thread.Sleep(1000);
                                result &= showStorage(UUID, password, false);
                                Thread.Sleep(300);
                                if (result) result &= upgradeCommand(UUID);
                            }
                        }

                        return result;
                    }
                    else
                    {
                        string model = DPBInfo.model;
                        string BinFile = "";
                        if (!DPBCommand.dicFWBinFileName.TryGetValue(model, out BinFile))
                        {
                            return false;
                        }
                        string to = DPBInfo.diskletter + ":\\" + BinFile;
                        try
                        {
                            System.IO.File.WriteAllBytes(to, sourcefile);
                            result &= System.IO.File.Exists(to);
                        }
                        catch
                        {
                            result = false;
                        }
                        if (result) result &= upgradeCommand(UUID);
                    }


                }
                return result;
            }

            /// <summary>
            /// Creates or truncates fileName and writes all the bytes. Any exception, including one
            /// from a null array, is logged and turned into false.
            /// </summary>
            public bool ByteArrayToFile(string fileName, byte[] byteArray)
            {
                try
                {

                    using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(byteArray, 0, byteArray.Length);
                        return true;
                    };
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception caught in process: {0}", ex);
                    return false;
                }
            }

            /// <summary>
            /// Installs firmware from a zip. For old DPB10 units newUID must be non-blank, and it
            /// is first written to a file DPB10UID in the drive root. With a password, read-only is
            /// lifted, the zip is extracted to the drive root, the storage is hidden and the
            /// upgrade is sent. Without a password, extraction and the upgrade follow directly.
            /// </summary>
            internal bool updateFirmwareZip(string UUID, string sourcefile, string password, string newUID)
            {
                int hDisk;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    string from = sourcefile;
                    string to = DPBInfo.diskletter + ":\\";


                    if (DPBInfo.isOldDPB10)
                    {
                        if (string.IsNullOrEmpty(newUID) || string.IsNullOrWhiteSpace(newUID))
                        {
                            return false;
                        }
                        // Written before any password check or extraction, so the file stays on
                        // the drive even when a later step fails.
                        StreamWriter sw = new StreamWriter(to + "DPB10UID");
                        sw.Write(newUID);
                        sw.Close();
                    }

                    // As in updateFirmware, only a null or empty password counts as no password.
                    if (!string.IsNullOrEmpty(password) || !string.IsNullOrWhiteSpace(password))
                    {
                        if ((result &= unLockReadOnly(UUID, password)))
                        {
                            // A failed extraction sets result to false, so the upgrade is
                            // skipped.
                            try { DecompressFileWithPwd(from, to); } catch { result = false; }
                            result &= showStorage(UUID, password, false);
                            if (result)
                            {
                                if (DPBInfo.isOldDPB10)
                                {
                                    result &= upgradeCommand(UUID, newUID);
                                }
                                else
                                {
                                    result &= upgradeCommand(UUID);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a password, no read-only unlock or storage hiding takes place.
                        try { DecompressFileWithPwd(from, to); } catch { result = false; }
                        if (result)
                        {
                            if (DPBInfo.isOldDPB10)
                            {
                                result &= upgradeCommand(UUID, newUID);
                            }
                            else
                            {
                                result = upgradeCommand(UUID);
                            }
                        }
                    }
                }
                return result;
            }
            
            /// <summary>
            /// Extracts every entry under path, overwriting existing files. Entries whose full path
            /// falls outside path are skipped. Any exception ends the extraction and is passed on
            /// to the caller.
            /// </summary>
            internal void DecompressFileWithPwd(string filepath, string path)
            {
                // Fixed archive password, set on the archive and passed again for each entry.
                string password = "ZIP_PASSWORD_PLACEHOLDER";
                try
                { using (var zip = Ionic.Zip.ZipFile.Read(filepath))
                    {
                        zip.Password = password;
                        zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                        // Full path with a trailing separator, so the prefix test below cannot
                        // accept a sibling folder: for base C:\out\ the path C:\out2\x does not
                        // match.
                        string basePath = Path.GetFullPath(path);
                        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            basePath += Path.DirectorySeparatorChar;
                        foreach (var entry in zip)
                        {
                            // An entry named ..\x resolves outside the base and is skipped. The
                            // comparison ignores case, as Windows paths do.
                            string target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                            if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                                continue;
                            entry.ExtractWithPassword(path, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently, password);
                        }
                    }
                }
                catch (Exception e)
                {
                    e.StackTrace.ToString();
                    throw;
                }

               

            }

            /// <summary>
            /// Writes the user label, at most 25 characters; a null label throws at Length.
            /// Commands are tried in order: DPB_UTF8_USERLABEL as text, then DPB_UNICODE_USERLABEL
            /// as hex, then DPB_USERLABEL as text. A model with none of them gives false. On
            /// success the dictionary entry's label is updated.
            /// </summary>
            internal bool setUserLabel(string UUID, string userlabel)
            {
                if (userlabel.Length > 25)
                {
                    return false;
                }
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {

                    if (dicCmdObj.TryGetValue("DPB_UTF8_USERLABEL", out cmd))
                    {
                        result &= NvUSBcmd.SetDevice_StringToByteData(hDisk, userlabel, (byte)cmd);
                    }
                    else
                    {
                        // USB (Unicode) 
                        if (dicCmdObj.TryGetValue("DPB_UNICODE_USERLABEL", out cmd))
                        {
                            int strLength = userlabel.Length;
                            byte[] utf16Bytes = new byte[strLength * 2];
                            utf16Bytes = Encoding.Unicode.GetBytes(userlabel);
                            // Hex form: two hex digits of the character count, then each UTF-16
                            // code unit as four hex digits, high byte first. Encoding.Unicode is
                            // little-endian, so bytes i+1 and i are swapped. "Ab" gives "02" +
                            // "0041" + "0062" = "0200410062".
                            string dataStr = string.Format("{0:x2}", strLength);
                            for (int i = 0; i < strLength * 2; i = i + 2)
                                dataStr += string.Format("{0:x2}", utf16Bytes[i + 1]) + string.Format("{0:x2}", utf16Bytes[i]);
                            result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, dataStr, (byte)cmd);

                        }
                        else
                        {
                            // discouraged!
                            if (dicCmdObj.TryGetValue("DPB_USERLABEL", out cmd))
                            {
                                result &= NvUSBcmd.SetDevice_StringToByteData(hDisk, userlabel, (byte)cmd);
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                }
                else
                {
                    result = false;
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].userlabel = userlabel;
                    }
                }
                return result;
            }

            /// <summary>
            /// Product UUID write of at most 30 characters. DPB_CMDLOCK is sent a fixed key string
            /// first, then DPB_PRODUCT_UUID receives the new id. A missing command makes result
            /// false.
            /// </summary>
            internal bool setProductUUID(string UUID, string newUUID)
            {
                if (newUUID.Length > 30)
                {
                    return false;
                }

                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {

                    if (result &= dicCmdObj.TryGetValue("DPB_CMDLOCK", out cmd))
                    { 
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, "CMDLOCK_KEY_PLACEHOLDER", (byte)cmd);

                        if(result &= dicCmdObj.TryGetValue("DPB_PRODUCT_UUID", out cmd))
                            result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, newUUID, (byte)cmd);
                    }

                }

                // Only the record's uuid property changes; the dictionary key stays the old UUID.
                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].uuid = newUUID;
                    }
                }
                return result;
            }

            /// <summary>
            /// The text metadata writes here and below share one shape: a length check (30), one
            /// DPB_ command sent with NewSetDevice_StringToByteData, and on success the matching
            /// field of the dictionary entry updated.
            /// </summary>
            internal bool setMetaDataUserID(string UUID, string userid)
            {
                if (userid.Length > 30)
                {
                    return false;
                }

                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_META_USERID", out cmd))
                    {
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, userid, (byte)cmd);
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].userid = userid;
                    }
                }
                return result;
            }

            internal bool setMetaDataCategory(string UUID, string category)
            {
                if (category.Length > 30)
                {
                    return false;
                }
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_META_CATEGORY", out cmd))
                    {
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, category, (byte)cmd);
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].catgeory = category;
                    }
                }
                return result;
            }

            internal bool setStationHostSSID(string UUID, string ssid)
            {
                if (ssid.Length > 30)
                {
                    return false;
                }
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_STA_HOSTSSID", out cmd))
                    {
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, ssid, (byte)cmd);
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].STA_HOSTSSID = ssid;
                    }
                }
                return result;
            }

            internal bool setStationHostPWD(string UUID, string pwd)
            {
                if (pwd.Length > 30)
                {
                    return false;
                }
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_STA_HOSTPWD", out cmd))
                    {
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, pwd, (byte)cmd);
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].STA_HOSTPWD = pwd;
                    }
                }
                return result;
            }

            /// <summary>
            /// Accepts at most 79 characters. The text is split on single spaces, and every piece
            /// must pass IPAddress.TryParse, so a double space gives an empty piece that fails.
            /// TryParse also accepts short numeric forms such as "1". The string is sent unchanged.
            /// </summary>
            internal bool setStationStaticIPAddr(string UUID, string config)
            {
                if (config.Length > 79)
                {
                    return false;
                }
                //CHECK IP ADDRESS
                string[] ArrConfig = config.Split(' ');
                foreach (string s in ArrConfig) {
                    IPAddress bindIp;
                    if (!IPAddress.TryParse(s, out bindIp)) { return false; }
                }

                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_STA_STATIC_IPADDR", out cmd))
                    {
                        result &= NvUSBcmd.NewSetDevice_StringToByteData(hDisk, config, (byte)cmd); 
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].STA_STATIC_IPADDR = config;
                    }
                }
                return result;
            }
            /// <summary>
            /// Group numbers above 999 are refused; there is no lower bound. The value is sent as a
            /// number through SetDataToDevice.
            /// </summary>
            internal bool setTeamSyncGroup(string UUID, int group)
            {
                if (group > 999)
                {
                    return false;
                }
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                bool result = true;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_TEAMSYNC_GROUP", out cmd))
                    {
                        result &= NvUSBcmd.SetDataToDevice(hDisk, cmd, group);
                    }
                }

                if (result)
                {
                    if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                    {
                        DPBClass.DPBInfo.dicDPBInfo[UUID].TEAMSYNC_GROUP = group;
                    }
                }
                return result;
            }

            /// <summary>
            /// Writes the backup state to DPB_STATUS. On success the cached record holds the new
            /// value; on failure a found record is reset to None.
            /// </summary>
            internal bool setbackupstatus(string UUID, BackupStatus value)
            {
                bool result = true;

                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                byte[] reboot = new Byte[50];
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_STATUS", out cmd))
                    {
                        var cvalue = (ushort)value;
                        SetDataDelegate SetData_Method = NvUSBcmd.SetDataToDevice;
                        result &= SetData_Method(hDisk, cmd, cvalue);
                    }
                }
                if (result)
                {
                    DPBInfo.backupstatus = value;
                }
                else
                {
                    if (DPBInfo != null)
                    {
                        DPBInfo.backupstatus = BackupStatus.None;
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads one byte from DPB_STATUS: 1 is Standby, 2 Copying, 3 Finished, and anything
            /// else, including 4, is None. value stays None when no read happened.
            /// </summary>
            internal bool getbackupstatus(string UUID, out BackupStatus value)
            {
                bool result = true;

                int hDisk, cmd;
                DeviceObject DPBInfo;

                Dictionary<string, int> dicCmdObj;
                byte[] reboot = new Byte[50];
                value = BackupStatus.None;
                if (result &= DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (result &= dicCmdObj.TryGetValue("DPB_STATUS", out cmd))
                    {
                        var status = new byte[1];
                        if (result &= NvUSBcmd.GetNOVAData(hDisk, (byte)cmd, ref status))
                        {
                            //  1 : standby
                            //  2 : copying
                            //  3 : finished
                            switch (status[0])
                            {
                                case 1:
                                    value = BackupStatus.Standby;
                                    break;
                                case 2:
                                    value = BackupStatus.Copying;
                                    break;
                                case 3:
                                    value = BackupStatus.Finished;
                                    break;
                                default:
                                    value = BackupStatus.None;
                                    break;
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Reads DPB_ISCHARGING. DPB10, DPB20 and DPB52 report charging as 0, the other models
            /// as 1. The slot starts at 0, so without the command those three models read as
            /// charging and the others as not.
            /// </summary>
            internal bool chargingStatus(string UUID)
            {

                int hDisk = -1;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    int[] status = new Int32[50];


                    if (dicCmdObj.TryGetValue("DPB_ISCHARGING", out int cmd))
                    {
                        NvUSBcmd.GetNOVAState(hDisk, (byte)cmd, ref status);
                    }
                    var isCharging = false;
                    if (DPBInfo.model == "DPB10" || DPBInfo.model == "DPB20" || DPBInfo.model == "DPB52")
                        isCharging = status[0] == 0 ? true : false;
                    else
                        isCharging = status[0] == 1 ? true : false;

                    return isCharging;
                }
                return false;
            }

            /// <summary>
            /// Models with DPB_BATTERYLEVEL report a level: FULL when chargingStatus is false,
            /// otherwise the device's raw number cast to BATTERYLEVEL (0 FULL to 4 EXHAUSTED).
            /// Models with only DPB_BATTERYCAPACITY report the capacity as read. Returns false when
            /// the read fails or neither command exists.
            /// </summary>
            internal bool getBatteryStatus(string UUID, out BATTERYLEVEL level, out int capacity)
            {

                int hDisk = -1;
                level = BATTERYLEVEL.NONE;
                capacity = -1;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    int[] status = new Int32[50];

                    if (dicCmdObj.TryGetValue("DPB_BATTERYLEVEL", out int cmd))
                    {
                        // not charging
                        if (!chargingStatus(UUID))
                        {
                            level = BATTERYLEVEL.FULL;
                            return true;
                        }

                        if (NvUSBcmd.GetNOVAState(hDisk, (byte)cmd, ref status))
                        {
                            level = (BATTERYLEVEL)((ushort)status[0]);
                            return true;
                        }
                    }
                    else if (dicCmdObj.TryGetValue("DPB_BATTERYCAPACITY", out cmd))
                    {
                        if (NvUSBcmd.GetNOVAState(hDisk, (byte)cmd, ref status))
                        {
                            capacity = status[0];
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }

            /// <summary>
            /// Sends DPB_WEBCAM with first byte 1, drops the entry and waits up to 60 seconds. The
            /// next full scan finds the device through getWebCamDeviceInfo by its USB serial.
            /// </summary>
            internal bool setWebcamMode(string UUID)
            {
                Console.WriteLine("reboot start : " + UUID);
                int hDisk, cmd;
                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                byte[] value = new byte[2];
                value[0] = 0x01;
                bool result = true;

                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {

                    if (dicCmdObj.TryGetValue("DPB_WEBCAM", out cmd))
                    {
                        result &= NvUSBcmd.SetNOVAData(hDisk, (byte)cmd, value);
                        if (result)
                        {

                            // Remove Container 
                            if (DPBClass.DPBInfo.dicDPBInfo.ContainsKey(UUID))
                                DPBClass.DPBInfo.dicDPBInfo.Remove(UUID);
                            try
                            {
                                Thread thisThread = new Thread(() =>
                                {
                                    // Find device after reboot
                                    result &= FindDPB(UUID);
                                });
                                thisThread.Start();
                                result &= thisThread.Join(TimeSpan.FromSeconds(60));
                            }
                            catch
                            {
                                result = false;
                            }
                        }
                    }
                }

                Console.WriteLine("reboot {0} result : {1} ", UUID, result);
                return result;
            }

            /// <summary>
            /// True when the text file contains the model name. The model is cut at its first 'A',
            /// so "DPB30A" is searched as "DPB30"; a model without an 'A' is searched whole. A
            /// missing file throws.
            /// </summary>
            internal bool containModel(string filePath, string model)
            {
                if (model.Contains("A"))
                {
                    model = model.Split('A')[0];
                }
                string txtString = File.ReadAllText(filePath);

                return txtString.Contains(model);
            }

            /// <summary>
            /// Checks a firmware image. Bytes 0x0C to 0x0F hold a big-endian length, and adding the
            /// 0x10 header gives size. All 16-bit words of the first size bytes are summed in
            /// BitConverter order (little-endian on x86/x64). Then n(n-1)/2 with n = size/2 is
            /// added, and the low 16 bits must be zero. A longer file carries a second block
            /// checked the same way. Any exception, such as from a too-short file, gives false.
            /// </summary>
            internal bool isChecksumCorrect(string fileName)
            {
                // Check total checksum calculate from (true datasize & datasize in file)
                try
                {
                    byte[] Fdata = File.ReadAllBytes(fileName);
                    byte[] CheckData = new byte[2];
                    // The bytes are reversed into Header because ToUInt32 reads in machine order.
                    // Bytes 00 00 01 00 at 0x0C give 0x100, so size is 0x110.
                    byte[] Header = { Fdata[0xF], Fdata[0xE], Fdata[0xD], Fdata[0xC] };
                    uint size = BitConverter.ToUInt32(Header, 0) + 0x10;
                    uint i = 0;
                    uint total = 0;

                    // Header checksum
                    for (i = 0; i < size; i += 2)
                    {
                        // With an odd size, the last single byte is left out instead of being read
                        // as half a word.
                        if (i == size - 1) break;
                        Array.Copy(Fdata, i, CheckData, 0, 2);
                        total += BitConverter.ToUInt16(CheckData, 0);
                    }
                    // add tail checksum
                    total += (((size >> 1) * ((size >> 1) - 1)) >> 1);

                    // Example: size 0x110 (272) gives n = 136, so 136*135/2 = 9180 is added before
                    // the low 16 bits are tested. The arithmetic is unchecked, so the uint sum
                    // simply wraps.
                    if ((total & 0xFFFF) != 0) return false;

                    // Check if there is a backup of checksum
                    if (Fdata.Length > size)
                    {
                        // The second block starts 0x28 bytes after the first, past its 4-byte
                        // checksum and 36-byte backup. Its own length field sits 0xC bytes into
                        // it.
                        uint bigSiseStart = 0;
                        // Checksum(4 bytes) + Checksum Backup(36 bytes)
                        bigSiseStart = size + 0x28 + 0xC;
                        Array.Copy(Fdata, bigSiseStart, Header, 0, 4);
                        Array.Reverse(Header);
                        // size now describes the second block, and the sum restarts from zero; the
                        // first block's sum was already checked above.
                        size = BitConverter.ToUInt32(Header, 0) + 0x10;
                        i = 0;
                        total = 0;
                        bigSiseStart -= 0xC;

                        // Header checksum
                        for (i = bigSiseStart; i < size + bigSiseStart; i += 2)
                        {
                            if (i == size + bigSiseStart - 1) break;

                            Array.Copy(Fdata, i, CheckData, 0, 2);
                            total += BitConverter.ToUInt16(CheckData, 0);
                        }
                        // add tail checksum
                        total += (((size >> 1) * ((size >> 1) - 1)) >> 1);
                    }
                    // When a second block exists, only its sum is tested here.
                    return ((total & 0xFFFF) != 0) ? false : true;
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Reads "&lt;reserved&gt;-&lt;videosize&gt;" from DPB_RESERVEDSPACE_VIDEOSIZE, so
            /// "2.5-1.2" gives 2.5 and 1.2, and stores both on the cached record. A reply that is
            /// not exactly two parts parsing as doubles in the current culture stores -1 for both
            /// and returns false. A failed read leaves the record untouched.
            /// </summary>
            internal bool updateReservedspaceVideosize(string UUID)
            {
                bool result = false;
                int hDisk = -1;

                DeviceObject DPBInfo;
                Dictionary<string, int> dicCmdObj;
                if (DPBClass.DPBInfo.TryGetDPBInfoAndCmd(UUID, out DPBInfo, out dicCmdObj, out hDisk))
                {
                    if (dicCmdObj.TryGetValue("DPB_RESERVEDSPACE_VIDEOSIZE", out int cmd))
                    {
                        if (NvUSBcmd.GetDevice_ByteDataToLongString(hDisk, (byte)cmd, out string longStr))
                        {
                            double reserveSpaceSize, videoSize;
                            var splitStr = longStr.Split('-');
                            if (splitStr.Length == 2 &&
                                double.TryParse(splitStr[0], out reserveSpaceSize) &&
                                double.TryParse(splitStr[1], out videoSize))
                            {
                                result = true;
                            }
                            else
                            {
                                reserveSpaceSize = -1d;
                                videoSize = -1d;
                            }
                            DPBInfo.RESERVEDSPACE = reserveSpaceSize;
                            DPBInfo.VIDEOSIZE = videoSize;
                        }
                    }
                }
                return result;
            }

        }
        #endregion

        #region DPBInfo class  // before device plug in need ot call DPBinfo class to refresh device information
        /// <summary>
        /// Static registry of connected devices. refreshDeviceInfo scans drive letters and the
        /// Windows camera lists, creates or updates one DeviceObject per UUID, reads settings for
        /// new ones and drops the ones that have gone. The TryGet... helpers resolve a UUID to its
        /// record, command table and drive number for Methods.
        /// </summary>
        private class DPBInfo
        {
            public static object dpbDPBInfo { get; private set; }
            /// <summary>
            /// Keyed by UUID, or by a made-up "DPB10(&lt;letter&gt;)" for old DPB10 units. A plain
            /// Dictionary, shared by the scans, Methods and the DPBCamera lookups.
            /// </summary>
            public static Dictionary<string, DeviceObject> dicDPBInfo = new Dictionary<string, DeviceObject>();

            /// <summary>
            /// Pairs a WaveIn device index with its product name, so capture endpoints can be
            /// matched to WaveIn indexes by name prefix.
            /// </summary>
            internal class WaveInObject
            {
                public int Index { get; set; }
                public string ProductName { get; set; }
            }

            /// <summary>
            /// Returns the letters D to Z whose drive the device layer recognises; A to C are not
            /// probed.
            /// </summary>
            private static List<char> getDpbDeviceLetters()
            {
                List<char> deviceLetters = new List<char>();
                for (char dst = 'D'; dst <= 'Z'; dst++)
                {
                    // Drive number used by NvUSBcmd: 'A' is 1, so 'D' is 4 and 'Z' is 26.
                    int disk = dst - 'A' + 1;
                    bool find = false;
                    find = NvUSBcmd.isNovaDevice(disk);
                    if (find)
                    {
                        deviceLetters.Add(dst);
                    }
                }
                if (deviceLetters.Count > 0)
                    return deviceLetters;
                else
                    return new List<char>();
            }
            /// deviceDPBInfoRefresh
            //
            public static void refreshDeviceInfo()
            {
                // The order matters. Webcam devices are marked first, then drives are read, and a
                // device seen on its own drive letter gets its webcam flag cleared. Settings are
                // then read for new records. Finally, records neither on a listed drive nor in
                // webcam mode are removed.
                lock (scan)
                {
                    var listDisk = getDpbDeviceLetters();
                    getWebCamDeviceInfo();
                    getDeviceInfo(listDisk);
                    getDeviceSettings();
                    var disconnect = new List<string>();

                    // Removals are collected first because a Dictionary cannot be changed while it
                    // is being enumerated.
                    foreach (var dpbs in dicDPBInfo)
                    {
                        if (!listDisk.Any(c => c.ToString() == dpbs.Value.diskletter) && !dpbs.Value.isWebcamMode)
                        {
                            disconnect.Add(dpbs.Key);
                        }
                    }

                    foreach (var uuid in disconnect)
                    {
                        if (dicDPBInfo.ContainsKey(uuid))
                        {
                            dicDPBInfo.Remove(uuid);
                        }
                    }
                }
            }
            /// deviceDPBInfoRefresh
            //
            public static void refreshDeviceInfo(char disk)
            {
                // Scans one drive only. getDeviceInfo(char) clears the registry first, and no
                // webcam scan or removal pass runs.
                lock (scan)
                {
                    getDeviceInfo(disk);
                    getDeviceSettings();

                }
            }

            /// <summary>
            /// Identifies the device on each drive and adds a record for each new UUID. Each
            /// command table is tried in turn: DPB_UID, else DPB_INFORMATION text, else the legacy
            /// personal-stamp route of old DPB10 units. A model or firmware version still unknown
            /// is then read with DPB_MODEL and DPB_FWVERSION from any table.
            /// </summary>
            public static void getDeviceInfo(List<char> listDisks)
            {
                foreach (char dst in listDisks)
                {
                    int disk = dst - 'A' + 1;
                    string uuid = string.Empty;
                    string curUuid = string.Empty;
                    string model = string.Empty;
                    string version = string.Empty;
                    bool isOldDpb10 = false;

                    // By default every model's table is tried.
                    var specialcmd = DPBCommand.dicCurModelNum;
                    //get dic info before reboot  
                    var currentDPB = dicDPBInfo.FirstOrDefault(x => x.Value.diskletter == dst.ToString());

                    // When a record already sits on this letter and its own table is known, only
                    // that table is tried and its UUID is kept for comparison, so an unchanged
                    // device is recognised with a single query.
                    if (currentDPB.Key != null)
                    {
                        string cmds = currentDPB.Value.model + ("Cmd_") + currentDPB.Value.cut;


                        if (DPBCommand.dicCurModelNum.TryGetValue(cmds, out var cmd))
                        {
                            specialcmd = new Dictionary<string, Dictionary<string, int>> { { cmds, cmd } };
                            curUuid = currentDPB.Value.uuid;
                        }
                    }

                    foreach (var dicCmd in specialcmd)
                    {
                        // A reply longer than one character is taken as the UUID, and the search
                        // stops.
                        if (dicCmd.Value.TryGetValue("DPB_UID", out var cmd))
                        {
                            NvUSBcmd.GetDevice_ByteDataToLongString(disk, (byte)cmd, out uuid);
                            if (uuid.Length > 1)
                            {
                                break;
                            }
                        }
                        else if (dicCmd.Value.TryGetValue("DPB_INFORMATION", out cmd))
                        {
                            string strInfo = "";//OP-1 device returned dirty data 
                            NvUSBcmd.GetDevice_ByteDataToLongString(disk, (byte)cmd, out strInfo);
                            if (strInfo.Length>1)
                            {
                                if (strInfo != String.Empty)
                                {
                                    // The text is split on '-': the first part is the model, the
                                    // second the version, the last the UUID. "DPB52-1.0.3-ABC123"
                                    // gives model DPB52, version 1.0.3 and UUID ABC123.
                                    string[] word = strInfo.Split('-');
                                    uuid = word[word.Length - 1];
                                    version = word[1];
                                    // DPB30P is stored under the DPB30A model name. A model not in
                                    // SupportedDeviceModel leaves model empty, so DPB_MODEL is
                                    // asked below.
                                    if (word[0] == "DPB30P")
                                    {
                                        word[0] = "DPB30A";
                                    }
                                    var modeldevice = DPBCommand.SupportedDeviceModel.FirstOrDefault((string modelName) => modelName == word[0]);
                                    if (modeldevice != null)
                                        model = modeldevice;
                                    break;
                                }
                            }
                        }
                        else if (dicCmd.Value.TryGetValue("DPB_GetPersonalStamp", out cmd))
                        {
                            byte[] state = new Byte[30];
                            string strVer;
                            int[] tmp = new Int32[30];
                            // A reply of -1 from the single-byte read means the stamp command did
                            // not answer, and this table is passed over.
                            int result = NvUSBcmd.GetByteDataFromDevice(disk, (byte)cmd);
                            if (result != -1)
                            {
                                NvUSBcmd.GetNOVAState(disk, (byte)cmd, ref tmp);
                                if (dicCmd.Value.TryGetValue("DPB_FWVersion_Old", out var verCmd))
                                {
                                    byte[] fwVer = new byte[30];
                                    if (NvUSBcmd.GetNOVAData(disk, (byte)verCmd, ref fwVer))
                                    {
                                        strVer = NvUSBcmd.DataToString(fwVer);
                                        // An empty version string moves on to the next table. A
                                        // version that calculateVer rates below zero stops the
                                        // search with nothing found.
                                        if (string.IsNullOrEmpty(strVer))
                                        {
                                            continue;
                                        }
                                        if (DPBCommand.calculateVer(strVer) < 0)
                                        {
                                            break;
                                        }
                                        model = "DPB10";
                                        // Old DPB10 units have no readable UID, so the record key
                                        // is built from the drive letter, for example "DPB10(E)".
                                        uuid = "DPB10" + "(" + dst + ")";
                                        version = strVer;
                                        isOldDpb10 = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                            continue;
                    }
                    // A UUID that differs from the one cached on this letter, or no cached one,
                    // means a new device here, so a missing model and version are read. A matching
                    // UUID reuses the cached model and version.
                    if (!string.Equals(curUuid, uuid))
                    {
                        if (uuid != string.Empty)
                        {
                            if (string.IsNullOrEmpty(model) || string.IsNullOrWhiteSpace(model))
                            {
                                foreach (var dicCmd in DPBCommand.dicCurModelNum)
                                {
                                    if (dicCmd.Value.TryGetValue("DPB_MODEL", out var cmd))
                                    {
                                        NvUSBcmd.GetDevice_ByteDataToLongString(disk, (byte)cmd, out model);
                                        if (model != String.Empty)
                                        {
                                            break;
                                        }
                                        //  It must be str like "DPBXXX"
                                    }
                                }
                            }
                            // Models without an entry in dicCutVersion are skipped; this continue
                            // moves on to the next drive letter.
                            if (DPBCommand.dicCutVersion.Keys.ToList().FindIndex(x => x == model) < 0)
                                continue;

                            if (string.IsNullOrEmpty(version) || string.IsNullOrWhiteSpace(version))
                            {
                                foreach (var dicCmd in DPBCommand.dicCurModelNum)
                                {
                                    if (dicCmd.Value.TryGetValue("DPB_FWVERSION", out var cmd))
                                    {
                                        NvUSBcmd.GetDevice_ByteDataToString(disk, (byte)cmd, out version);
                                        if (version != String.Empty)
                                        {
                                            break;
                                        }
                                        // In some device it will take long time to get correct information
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Either the same UUID as before, or both empty because nothing was read
                        // and nothing is cached. In the empty case Value is null and the letter is
                        // skipped below.
                        if (currentDPB.Value != null)
                        {
                            model = currentDPB.Value.model;
                            version = currentDPB.Value.version;
                        }
                    }
                    // A record is kept only when both UUID and model are known.
                    if (uuid != string.Empty && model != string.Empty)
                    {
                        if (dicDPBInfo.TryGetValue(uuid, out var d))
                        {

                            // An existing record is updated in place. Its webcam flag is cleared
                            // only when it sits on this same letter, and its other fields,
                            // settings included, are kept.
                            if (d.diskletter == dst.ToString())
                            {
                                d.isWebcamMode = false;
                            }
                            dicDPBInfo[uuid] = d;
                        }
                        else
                        {
                            // New record: cut selects the command table revision for the life of
                            // the record, and needUpdate makes getDeviceSettings read its settings
                            // in this same refresh.
                            var tmpCut = DPBCommand.CommandVersion(model, version);
                            var u = new DeviceObject
                            {
                                diskletter = dst.ToString(),
                                passwordErrorCnt = 0,
                                cut = tmpCut,
                                uuid = uuid,
                                model = model,
                                productname = getProductName(model),
                                version = version,
                                settings = new Settings(),
                                dic_settings = new Dictionary<string, int>(),
                                isOldDPB10 = isOldDpb10,
                                needUpdate = true,
                                isWebcamMode = false,
                            };
                            dicDPBInfo.Add(uuid, u);
                        }

                    }
                }
            }

            /// <summary>
            /// Merges the devices found in webcam mode into the registry, keyed by the USB serial
            /// taken from the composite device's ID, so a record already held under that UUID is
            /// marked rather than duplicated. Records not seen here get isWebcamMode cleared.
            /// </summary>
            public static void getWebCamDeviceInfo()
            {
                List<string> uuids = new List<string>();
                List<WebcamDeviceObject> webcamModels = GetWebCamModeUsbDevice();
                foreach (var item in webcamModels)
                {
                    string model = "";
                    string uuid = "";
                    if (item.dicPNPDeviceID.TryGetValue("CAMERA", out var camera))
                    {
                        // The camera's trimmed friendly name serves as the model and as the start
                        // of the label.
                        if (camera.DeviceID.Contains("VID_8564&PID_8612"))
                        {
                            model = camera.Model.Trim();
                            uuid = camera.Model.Trim();
                        }
                    }

                    if (item.dicPNPDeviceID.TryGetValue("USB", out var usb))
                    {
                        if (usb.DeviceID.Contains("VID_8564&PID_8612"))
                        {
                            // The label prefix is the name cut at its first 'A'.
                            if (uuid.Contains("A"))
                            {
                                uuid = uuid.Split('A')[0];
                            }
                            // The serial is the third backslash-separated part of the USB device
                            // ID.
                            string uid = usb.DeviceID.Split('\\')[2];
                            // A trailing "000" is cut only when the first occurrence of "000" is
                            // at the end: "ABC123000" becomes "ABC123", while "A000B000" stays as
                            // it is.
                            if (uid.IndexOf("000") == uid.Length - 3) uid = uid.Remove(uid.Length - 3);

                            if (dicDPBInfo.TryGetValue(uid, out var d))
                            {
                                // The label is the name prefix, an underscore and the last six
                                // characters of the serial.
                                d.userlabel = uuid + "_" + uid.Substring(uid.Length - 6);
                                d.isWebcamMode = true;
                                d.webcamDeviceObject = item;
                                dicDPBInfo[uid] = d;
                                uuids.Add(uid);
                            }
                            else
                            {
                                // A device seen only as a webcam gets a record with no drive
                                // letter, cut 0 and needUpdate left false, so getDeviceSettings
                                // skips it.
                                var u = new DeviceObject
                                {
                                    diskletter = "",
                                    passwordErrorCnt = 0,
                                    cut = 0,
                                    uuid = uid,
                                    model = model,
                                    productname = getProductName(model),
                                    version = "",
                                    settings = new Settings(),
                                    dic_settings = new Dictionary<string, int>(),
                                    userlabel = uuid + "_" + uid.Substring(uid.Length - 6),
                                    isWebcamMode = true,
                                    webcamDeviceObject = item,
                                };
                                uuids.Add(uid);
                                dicDPBInfo.Add(uid, u);
                            }
                        }
                    }
                }
                // Records not found as webcams in this pass lose the webcam flag, which lets the
                // removal pass in refreshDeviceInfo drop them when they have no drive either.
                foreach (var uuid in dicDPBInfo.Keys.ToList())
                {
                    if (!uuids.Any(id => id == uuid))
                    {
                        if (dicDPBInfo.TryGetValue(uuid, out var d))
                        {
                            d.isWebcamMode = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Single-drive identification, like getDeviceInfo(list) but without the cached-table
            /// shortcut. It clears the whole registry first and stores a fresh record for the
            /// device it finds.
            /// </summary>
            public static void getDeviceInfo(char disk)
            {
                if (dicDPBInfo.Count > 0) dicDPBInfo.Clear();
                List<char> listDisks = new List<char> { disk };
                foreach (char dst in listDisks)
                {
                    int tmp = dst - 'A' + 1;
                    var isNova = NvUSBcmd.isNovaDevice(tmp);
                    string uuid = string.Empty;
                    string model = string.Empty;
                    string version = string.Empty;
                    bool isOldDpb10 = false;
                    // A drive the device layer does not recognise is skipped without any query.
                    if (isNova)
                        foreach (var dicCmd in DPBCommand.dicCurModelNum)
                        {
                            if (dicCmd.Value.TryGetValue("DPB_UID", out var cmd))
                            {
                                NvUSBcmd.GetDevice_ByteDataToLongString(tmp, (byte)cmd, out uuid);
                                if (uuid.Length > 1)
                                {
                                    break;
                                }
                            }
                            else if (dicCmd.Value.TryGetValue("DPB_INFORMATION", out cmd))
                            {
                                string strInfo = "";//OP-1 device returned dirty data 
                                NvUSBcmd.GetDevice_ByteDataToLongString(tmp, (byte)cmd, out strInfo);
                                if (strInfo.Length>1)
                                {
                                    if (strInfo != String.Empty)
                                    {
                                        string[] word = strInfo.Split('-');
                                        uuid = word[word.Length - 1];
                                        version = word[1];
                                        if (word[0] == "DPB30P")
                                        {
                                            word[0] = "DPB30A";
                                        }
                                        var modeldevice = DPBCommand.SupportedDeviceModel.FirstOrDefault((string modelName) => modelName == word[0]);
                                        if (modeldevice != null)
                                            model = modeldevice;
                                        break;
                                    }
                                }
                            }
                            else if (dicCmd.Value.TryGetValue("DPB_GetPersonalStamp", out cmd))
                            {
                                byte[] state = new Byte[30];
                                string strVer;
                                int[] tmp1 = new Int32[30];
                                int result = NvUSBcmd.GetByteDataFromDevice(tmp, (byte)cmd);
                                if (result != -1)
                                {
                                    NvUSBcmd.GetNOVAState(tmp, (byte)cmd, ref tmp1);
                                    if (dicCmd.Value.TryGetValue("DPB_FWVersion_Old", out var verCmd))
                                    {
                                        byte[] fwVer = new byte[30];
                                        if (NvUSBcmd.GetNOVAData(tmp, (byte)verCmd, ref fwVer))
                                        {
                                            strVer = NvUSBcmd.DataToString(fwVer);
                                            // Unlike the list scan, an empty version string goes
                                            // straight to calculateVer here.
                                            if (DPBCommand.calculateVer(strVer) < 0)
                                            {
                                                break;
                                            }
                                            model = "DPB10";
                                            uuid = "DPB10" + "(" + dst + ")";
                                            version = strVer;
                                            isOldDpb10 = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                                continue;
                        }
                    else
                        continue;

                    if (uuid != string.Empty)
                    {
                        if (string.IsNullOrEmpty(model) || string.IsNullOrWhiteSpace(model))
                        {
                            foreach (var dicCmd in DPBCommand.dicCurModelNum)
                            {
                                if (dicCmd.Value.TryGetValue("DPB_MODEL", out var cmd))
                                {
                                    NvUSBcmd.GetDevice_ByteDataToLongString(tmp, (byte)cmd, out model);
                                    if (model != String.Empty)
                                    {
                                        break;
                                    }
                                    //  It must be str like "DPBXXX"
                                }
                            }
                        }
                        if (DPBCommand.dicCutVersion.Keys.ToList().FindIndex(x => x == model) < 0)
                            continue;

                        if (string.IsNullOrEmpty(version) || string.IsNullOrWhiteSpace(version))
                        {
                            foreach (var dicCmd in DPBCommand.dicCurModelNum)
                            {
                                if (dicCmd.Value.TryGetValue("DPB_FWVERSION", out var cmd))
                                {
                                    NvUSBcmd.GetDevice_ByteDataToString(tmp, (byte)cmd, out version);
                                    if (version != String.Empty)
                                    {
                                        break;
                                    }
                                    // In some device it will take long time to get correct information
                                }
                            }
                        }
                    }
                    // The fresh record replaces any existing one, so cached fields such as the
                    // label and settings are read again.
                    if (uuid != string.Empty && model != string.Empty)
                    {
                        var tmpCut = DPBCommand.CommandVersion(model, version);
                        var u = new DeviceObject
                        {
                            diskletter = dst.ToString(),
                            passwordErrorCnt = 0,
                            cut = tmpCut,
                            uuid = uuid,
                            model = model,
                            productname = getProductName(model),
                            version = version,
                            settings = new Settings(),
                            dic_settings = new Dictionary<string, int>(),
                            isOldDPB10 = isOldDpb10,
                            needUpdate = true,
                            isWebcamMode = false,
                        };
                        if (dicDPBInfo.ContainsKey(uuid))
                        {
                            dicDPBInfo[uuid] = u;
                        }
                        else
                        {
                            dicDPBInfo.Add(uuid, u);
                        }

                    }
                }
            }

            /// <summary>
            /// Builds one WebcamDeviceObject per webcam-mode device in three steps. WMI lists the
            /// composite, video and audio function devices with the fixed USB ID, and a
            /// ParentIdPrefix is derived for each. DirectShow video inputs are then matched to them
            /// by that prefix inside the moniker. Finally the microphone endpoint whose registry
            /// entry contains the same prefix is attached, with its WaveIn index.
            /// </summary>
            public static List<WebcamDeviceObject> GetWebCamModeUsbDevice()
            {
                List<WebcamDeviceObject> webcamDeviceObjects = new List<WebcamDeviceObject>(); ;

                List<PNPDeviceObject> onlyVideoPnpClassObjects = new List<PNPDeviceObject>();
                List<PNPDeviceObject> onlyUsbPnpClassObjects = new List<PNPDeviceObject>();
                List<PNPDeviceObject> onlyAudioPnpClassObjects = new List<PNPDeviceObject>();

                #region get pnp device ID 
                // Win32_PnPEntity query filtered by driver service (usbccgp, usbaudio, usbvideo)
                // and by the fixed vendor/product string in the device ID.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity where (Service Like \"%usbccgp%\" OR Service Like \"%usbaudio%\" OR Service Like \"%usbvideo%\") AND PNPDeviceID Like \"%VID_8564&PID_8612%\""))
                {
                    var Win32PnPEntityList = searcher.Get();
                    foreach (var Win32PnPEntity in Win32PnPEntityList)
                    {
                        string deviceId = Win32PnPEntity.GetPropertyValue("PNPDeviceID").ToString();
                        string service = Win32PnPEntity.GetPropertyValue("Service").ToString();
                        string name = Win32PnPEntity.GetPropertyValue("Name").ToString();
                        string ParentIdPrefix = "";
                        switch (service = service.ToUpper())
                        {
                            case "USBAUDIO":
                                try
                                {
                                    // For function devices the prefix is the third part of the ID
                                    // up to its last '&', upper-cased: "X&Y&0&0000" gives "X&Y&0".
                                    // An ID with a different shape is skipped by the catch.
                                    ParentIdPrefix = deviceId.Split('\\')[2];
                                    ParentIdPrefix = ParentIdPrefix.Substring(0, ParentIdPrefix.LastIndexOf('&'));
                                    ParentIdPrefix = ParentIdPrefix.ToUpper();
                                    onlyAudioPnpClassObjects.Add(new PNPDeviceObject
                                    {
                                        DeviceID = deviceId,
                                        Model = name.ToUpper(),
                                        ParentIdPrefix = ParentIdPrefix
                                    });
                                }
                                catch
                                {
                                    ParentIdPrefix = "";
                                }
                                break;
                            case "USBVIDEO":
                                try
                                {
                                    ParentIdPrefix = deviceId.Split('\\')[2];
                                    ParentIdPrefix = ParentIdPrefix.Substring(0, ParentIdPrefix.LastIndexOf('&'));
                                    ParentIdPrefix = ParentIdPrefix.ToUpper();
                                    var onlyVideoPnpClassObject = new PNPDeviceObject
                                    {
                                        DeviceID = deviceId,
                                        Model = name.ToUpper(),
                                        ParentIdPrefix = ParentIdPrefix
                                    };
                                    onlyVideoPnpClassObjects.Add(onlyVideoPnpClassObject);
                                }
                                catch
                                {
                                    ParentIdPrefix = "";
                                }
                                break;
                            case "USBCCGP":
                                if (deviceId.Contains("VID_8564&PID_8612"))
                                {
                                    // For the composite parent the prefix is read from the
                                    // ParentIdPrefix value of its registry Enum key, defaulting to
                                    // empty when the value is absent.
                                    ParentIdPrefix = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\" + deviceId, "ParentIdPrefix", "");
                                    var onlyUsbPnpClassObject = new PNPDeviceObject
                                    {
                                        DeviceID = deviceId,
                                        Model = name.ToUpper(),
                                        ParentIdPrefix = ParentIdPrefix
                                    };
                                    onlyUsbPnpClassObjects.Add(onlyUsbPnpClassObject);
                                }
                                break;
                        }
                    }

                    Win32PnPEntityList.Dispose();
                }
                #endregion

                #region get VideoCaptureDevice 
                // DirectShow video input devices through AForge. Each moniker string is matched
                // case-insensitively against the three prefix lists.
                var videoInputDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                foreach (FilterInfo videoCaptureDevice in videoInputDevices)
                {
                    try
                    {
                        var onlyUsbPnpClassObject = onlyUsbPnpClassObjects.FirstOrDefault(it => videoCaptureDevice.MonikerString.ToUpper().Contains(it.ParentIdPrefix.ToUpper()));
                        var onlyVideoPnpClassObject = onlyVideoPnpClassObjects.FirstOrDefault(it => videoCaptureDevice.MonikerString.ToUpper().Contains(it.ParentIdPrefix.ToUpper()));
                        var onlyAudioPnpClassObject = onlyAudioPnpClassObjects.FirstOrDefault(it => videoCaptureDevice.MonikerString.ToUpper().Contains(it.ParentIdPrefix.ToUpper()));

                        // A webcam needs both a video and an audio function with the moniker's
                        // prefix; the composite entry is optional. The keys used are USB, CAMERA
                        // and MEDIA.
                        if (onlyVideoPnpClassObject != null && onlyAudioPnpClassObject != null)
                        {
                            var dicPNPDeviceID = new Dictionary<string, PNPDeviceObject>();
                            if (onlyUsbPnpClassObject != null)
                            {
                                dicPNPDeviceID.Add("USB", onlyUsbPnpClassObject);
                            }
                            if (onlyVideoPnpClassObject != null)
                            {
                                // The moniker is stored on the CAMERA entry, and
                                // WebcamDeviceObject.MonikerString returns it for opening the
                                // camera.
                                onlyVideoPnpClassObject.MonikerString = videoCaptureDevice.MonikerString;
                                dicPNPDeviceID.Add("CAMERA", onlyVideoPnpClassObject);
                            }
                            if (onlyAudioPnpClassObject != null)
                            {
                                dicPNPDeviceID.Add("MEDIA", onlyAudioPnpClassObject);
                            }
                            var webcamObj = new WebcamDeviceObject
                            {
                                dicPNPDeviceID = dicPNPDeviceID,
                                ParentIdPrefix = onlyAudioPnpClassObject.ParentIdPrefix
                            };

                            webcamDeviceObjects.Add(webcamObj);
                        }
                    }
                    catch
                    {

                    }

                }
                #endregion
                Task.Delay(10);
                #region new waveInDeviceFromWin32_PnPEntity method
                var WaveIns = new List<WaveInObject>();
                // WaveIn indexes with product names, used below to give the microphone a WaveIn
                // index.
                for (int i = 0; i < WaveIn.DeviceCount; i++)
                {
                    var cap = WaveIn.GetCapabilities(i);
                    var waveIn = new WaveInObject
                    {
                        Index = i,
                        ProductName = cap.ProductName
                    };
                    WaveIns.Add(waveIn);
                }
                var enumerator = new MMDeviceEnumerator();
                var audioCaptureDevices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                foreach (var audioDevice in audioCaptureDevices.ToList())
                {
                    try
                    {
                        // The part of the endpoint ID after the last '.' names the endpoint's key
                        // under MMDevices\Audio\Capture.
                        var ID = audioDevice.ID.Substring(audioDevice.ID.LastIndexOf('.') + 1);

                        // The 64-bit registry view is opened so the MMDevices key is read from the
                        // same place in 32-bit and 64-bit processes.
                        using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                        {
                            var registryKey = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\" + ID + "\\Properties");
                            if (registryKey != null)
                            {
                                // A property of the endpoint read as text. The webcam whose
                                // ParentIdPrefix occurs in it owns this microphone. A missing
                                // value can make the Contains call throw, and the endpoint is then
                                // skipped by the catch.
                                string registryValue = registryKey.GetValue("{b3f8fa53-0004-438e-9003-51a46e139bfc},2") as string;


                                // WaveIn product names are matched as prefixes of the endpoint's
                                // friendly name, and the first match wins.
                                var waveIn = WaveIns.FirstOrDefault(w => audioDevice.FriendlyName.StartsWith(w.ProductName));
                                var webcam = webcamDeviceObjects.FirstOrDefault(o => registryValue.Contains(o.ParentIdPrefix));
                                var micObj = new PNPDeviceObject
                                {
                                    DeviceID = audioDevice.ID,
                                    Model = audioDevice.DeviceFriendlyName
                                };
                                if (waveIn != null)
                                {
                                    micObj.WaveInDeviceIndex = waveIn.Index;
                                }

                                if (webcam != null)
                                {
                                    // A later matching endpoint replaces an earlier MIC entry.
                                    if (!webcam.dicPNPDeviceID.ContainsKey("MIC"))
                                    {
                                        webcam.dicPNPDeviceID.Add("MIC", micObj);
                                    }
                                    else
                                    {
                                        webcam.dicPNPDeviceID["MIC"] = micObj;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                return webcamDeviceObjects;
                #endregion
            }

            /// <summary>
            /// Reads settings and status for each record with needUpdate. Each Settings property X
            /// is read with command "DPB_X", and the value goes into dic_settings and, by
            /// reflection, into Settings; it is -1 when the model lacks the command or the read
            /// threw. Lock, capability and status flags and reserved space come next. Drive-mode
            /// devices also get their label, metadata, team sync, station fields and disk
            /// visibility read.
            /// </summary>
            public static void getDeviceSettings()
            {
                if (dicDPBInfo.Count > 0)
                {
                    var listDisks = dicDPBInfo.ToArray();
                    foreach (var dpb in listDisks)
                    {
                        if (!dpb.Value.needUpdate)
                        {
                            continue;
                        }
                        // Cleared before reading, so a record is read once per discovery even when
                        // parts of the read fail.
                        dpb.Value.needUpdate = false;

                        string version = dpb.Value.model + ("Cmd_") + dpb.Value.cut;

                        // The first character of the drive letter becomes the drive number: "E"
                        // gives 5.
                        char[] dst = dpb.Value.diskletter.ToCharArray(0, 1);
                        int tmp = dst[0] - 'A' + 1;

                        Dictionary<string, int> curSettingsCmds = new Dictionary<string, int>();
                        // A record whose model and cut have no command table keeps its defaults.
                        Dictionary<string, int> dicCmdObj = new Dictionary<string, int>();
                        //if device exist, then read settings
                        if (!DPBCommand.dicCurModelNum.TryGetValue(version, out dicCmdObj))
                            continue;

                        int cmd;
                        // Iterates the public properties of Settings, so adding a property there
                        // adds a setting read here. To be writable, its name must also match a
                        // DPB_ command and an EnumSettings member.
                        Type myType = typeof(Settings);
                        PropertyInfo[] props = myType.GetProperties();

                        foreach (PropertyInfo prop in props)
                        {
                            string tmpName = prop.Name.ToString();
                            string cmdName = ("DPB_") + tmpName;
                            int ivalue = -1;
                            if (dicCmdObj.TryGetValue(cmdName, out cmd))
                            {
                                try
                                {
                                    switch (cmdName)
                                    {
                                        // The group is read with its own call rather than the
                                        // single-byte read.
                                        case "DPB_TEAMSYNC_GROUP":
                                            ivalue = Convert.ToInt32(getWirelessBroadcastGroup(tmp, dicCmdObj));
                                            break;
                                        // The zone arrives as text such as "+05:30" and is stored
                                        // as the enum number. Text that does not parse throws, and
                                        // the catch leaves -1.
                                        case "DPB_TIME_ZONE":
                                            string _s = "";
                                            NvUSBcmd.GetDevice_UTF8StringWithLength(tmp, (byte)cmd, out _s);
                                            ivalue = ParseIntoTIME_ZONE(_s);
                                            
                                            break;
                                        default:
                                            // Every other setting is one byte read from the
                                            // device.
                                            ivalue = NvUSBcmd.GetByteDataFromDevice(tmp, (byte)cmd);
                                            break;
                                    }
                                }
                                catch { }
                            }

                            try
                            {
                                curSettingsCmds.Add(tmpName, ivalue);

                                // Looks for a non-public instance setter set_X. A public setter is
                                // not found with these flags; the null MethodInfo then throws and
                                // the catch swallows it, so the value would silently not reach
                                // Settings.
                                MethodInfo method = myType.GetMethod(("set_") + tmpName, BindingFlags.Instance | BindingFlags.NonPublic);
                                method.Invoke(dpb.Value.settings, new object[] { ivalue });
                            }
                            catch { }
                        }

                        // Replaces the whole dictionary, which then holds one key for each
                        // Settings property name.
                        dpb.Value.dic_settings = curSettingsCmds;

                        // The device counts as locked when the encryption read is above zero.
                        // Models without DPB_IS_ENCRYPT count as unlocked.
                        if (dicCmdObj.TryGetValue("DPB_IS_ENCRYPT", out cmd))
                        {
                            var status = NvUSBcmd.GetByteDataFromDevice(tmp, (byte)cmd) > 0 ? true : false;
                            dpb.Value.islock = status;
                        }
                        else
                        {
                            dpb.Value.islock = false;
                        }

                        // This flag and the next two record only whether the table has the
                        // command.
                        if (dicCmdObj.TryGetValue("DPB_LOCKABLE", out cmd))
                        {
                            dpb.Value.pwdremoveable = true;
                        }
                        else
                        {
                            dpb.Value.pwdremoveable = false;
                        }
                        if (dicCmdObj.TryGetValue("DPB_RESET", out cmd))
                        {
                            dpb.Value.resetable = true;
                        }
                        else
                        {
                            dpb.Value.resetable = false;
                        }

                        if (dicCmdObj.TryGetValue("DPB_WEBCAM", out cmd))
                        {
                            dpb.Value.isSupportWebcamMode = true;
                        }
                        else
                        {
                            dpb.Value.isSupportWebcamMode = false;
                        }
                        // Set only when the model has the command; otherwise the earlier value
                        // stays.
                        if (dicCmdObj.TryGetValue("DPB_SD_CARD_STATUS", out cmd))
                        {
                            var isError = NvUSBcmd.GetByteDataFromDevice(tmp, (byte)cmd) > 0 ? true : false;
                            dpb.Value.isSdCardStatusError = isError;
                        }
                        // 20191125 Reserve and videosize show adjust 
                        if (dicCmdObj.TryGetValue("DPB_RESERVEDSPACE_VIDEOSIZE", out cmd))
                        {
                            // Same "a-b" parse as updateReservedspaceVideosize, but a bad reply
                            // leaves the previous values instead of writing -1.
                            if (NvUSBcmd.GetDevice_ByteDataToLongString(tmp, (byte)cmd, out string longStr))
                            {
                                var splitStr = longStr.Split('-');
                                if (splitStr.Length == 2 &&
                                    double.TryParse(splitStr[0], out var reserveSpaceSize) &&
                                    double.TryParse(splitStr[1], out var videoSize))
                                {
                                    dpb.Value.RESERVEDSPACE = reserveSpaceSize;
                                    dpb.Value.VIDEOSIZE = videoSize;
                                }
                            }
                        }

                        // Webcam-mode records have no drive to query, so these reads are skipped
                        // for them.
                        if (!dpb.Value.isWebcamMode)
                        {
                            dpb.Value.userlabel = getDeviceUserLabel(tmp, dicCmdObj);
                            dpb.Value.userid = getMetadataUserID(tmp, dicCmdObj, dpb.Value.model);
                            dpb.Value.catgeory = getMetadataCatgeory(tmp, dicCmdObj);
                            dpb.Value.TEAMSYNC_GROUP = Convert.ToInt32(getWirelessBroadcastGroup(tmp, dicCmdObj));
                            dpb.Value.STA_HOSTSSID = getStationHostSSID(tmp, dicCmdObj, dpb.Value.model);
                            dpb.Value.STA_HOSTPWD = getStationHostPWD(tmp, dicCmdObj, dpb.Value.model);
                            dpb.Value.STA_STATIC_IPADDR = getStationStaticIPAddr(tmp, dicCmdObj, dpb.Value.model);

                            // Visibility is read through the static helper, which counts a model
                            // without DPB_HIDDENSTORAGE as hidden; Methods.diskStatus counts such
                            // a model as visible.
                            dpb.Value.diskStatus = getDiskStatus(tmp, dicCmdObj);
                            dpb.Value.backupstatus = BackupStatus.None;
                        }
                    }
                }
            }


            /// <summary>
            /// Inverse of ParseTimeZone: "+05:30" becomes "P_05_30", which is 22. Any text without
            /// '+' is taken as negative, so "-03:30" gives N_03_30 (10). Characters 1-2 and 4-5 are
            /// used, so the text needs at least six characters. Names not in TIME_ZONE, such as
            /// N_00_00 from "-00:00", make Enum.Parse throw.
            /// </summary>
            public static int ParseIntoTIME_ZONE(string timezoneStr)
            {            
                StringBuilder tz = new StringBuilder();
                if(timezoneStr.Contains("+"))
                {
                    tz.Append("P_");            // positive
                }
                else
                {
                    tz.Append("N_");            // negetive
                }
                tz.Append(timezoneStr.Substring(1, 2)).Append('_').Append(timezoneStr.Substring(4, 2));
                var timezone = (TIME_ZONE) Enum.Parse(typeof(TIME_ZONE), tz.ToString());
                return ((ushort)timezone);
            }

            #region API Methods
            #region get Camera Info
            /// <summary>
            /// Reads the label with the same command order as setUserLabel: UTF-8, then Unicode,
            /// then the plain command. A failed read gives an empty string, and so does a model
            /// with none of the three.
            /// </summary>
            private static string getDeviceUserLabel(int hDevice, Dictionary<string, int> CmdDic)
            {
                string userlabel = string.Empty;
                bool result = true;

                if (CmdDic.TryGetValue("DPB_UTF8_USERLABEL", out var cmd))
                {
                    result &= NvUSBcmd.GetDevice_ByteDataToLongString(hDevice, (byte)cmd, out userlabel);
                }
                else
                {
                    // USB (Unicode) 
                    if (CmdDic.TryGetValue("DPB_UNICODE_USERLABEL", out cmd))
                    {
                        result &= NvUSBcmd.NewGetDevice_ByteDataToString(hDevice, (byte)cmd, out userlabel);

                    }
                    else
                    {
                        // discouraged!
                        if (CmdDic.TryGetValue("DPB_USERLABEL", out cmd))
                        {
                            result &= NvUSBcmd.GetDevice_ByteDataToString(hDevice, (byte)cmd, out userlabel);
                        }
                    }
                }

                if (!result)
                    return string.Empty;

                return userlabel;
            }

            /// <summary>
            /// Reads the metadata user id as a UTF-8 string with length: null on a failed read,
            /// empty when the model lacks the command.
            /// </summary>
            private static string getMetadataUserID(int hDevice, Dictionary<string, int> CmdDic)
            {
                string metauserid = string.Empty;

                if (CmdDic.TryGetValue("DPB_META_USERID", out var cmd))
                {
                    bool result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out metauserid);
                    if (!result)
                        metauserid = null;
                }


                return metauserid;
            }

            /// <summary>
            /// Model-aware variant used by the settings scan. DPB10B, DPB60A, DB5012, DB5013,
            /// DB5051 and DB5052 use the long-string read; every other model uses the
            /// UTF-8-with-length read. The result is null on a failed read and empty without the
            /// command.
            /// </summary>
            private static string getMetadataUserID(int hDevice, Dictionary<string, int> CmdDic, string model)
            {
                string metauserid = string.Empty;

                if (CmdDic.TryGetValue("DPB_META_USERID", out var cmd))
                {
                    bool result = false;
                    switch (model)
                    {
                        case "DPB10B":
                        case "DPB60A":
                        case "DB5012":
                        case "DB5013":
                        case "DB5051":
                        case "DB5052":
                            {
                                result = NvUSBcmd.GetDevice_ByteDataToLongString(hDevice, (byte)cmd, out metauserid);
                                if (!result)
                                    metauserid = null;
                                break;
                            }
                        case "DPB10":
                        case "DPB30A":
                        case "DPB20":
                        case "DPB52":
                        case "DB5031":
                        case "DB5032":
                            {
                                result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out metauserid);
                                if (!result)
                                    metauserid = null;
                                break;
                            }
                        default:
                            result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out metauserid);
                            if (!result)
                                metauserid = null;
                            break;

                    }
                }

                return metauserid;
            }

            /// <summary>
            /// Category read, UTF-8 with length for every model; null on failure, empty without the
            /// command.
            /// </summary>
            private static string getMetadataCatgeory(int hDevice, Dictionary<string, int> CmdDic)
            {
                string metacategoty = string.Empty;

                if (CmdDic.TryGetValue("DPB_META_CATEGORY", out var cmd))
                {
                    bool result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out metacategoty);
                    if (!result)
                        metacategoty = null;
                }

                return metacategoty;
            }

            /// <summary>
            /// Station SSID. DPB60A, DB5051 and DB5052 use the long-string read; DPB30A and every
            /// other model use the UTF-8-with-length read, with the same null and empty rules. The
            /// password and static IP readers below split the models the same way.
            /// </summary>
            private static string getStationHostSSID(int hDevice, Dictionary<string, int> CmdDic, string model)
            {
                string hostssid = string.Empty;

                if (CmdDic.TryGetValue("DPB_STA_HOSTSSID", out var cmd))
                {
                    bool result = false;
                    switch (model)
                    {
                        case "DPB60A":
                        case "DB5051":
                        case "DB5052":
                            {
                                result = NvUSBcmd.GetDevice_ByteDataToLongString(hDevice, (byte)cmd, out hostssid);
                                if (!result)
                                    hostssid = null;
                                break;
                            }
                        case "DPB30A":
                        default:
                            result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out hostssid);
                            if (!result)
                                hostssid = null;
                            break;
                    }
                }

                return hostssid;
            }

            private static string getStationHostPWD(int hDevice, Dictionary<string, int> CmdDic, string model)
            {
                string hostpwd = string.Empty;

                if (CmdDic.TryGetValue("DPB_STA_HOSTPWD", out var cmd))
                {
                    bool result = false;
                    switch (model)
                    {
                        case "DPB60A":
                        case "DB5051":
                        case "DB5052":
                            {
                                result = NvUSBcmd.GetDevice_ByteDataToLongString(hDevice, (byte)cmd, out hostpwd);
                                if (!result)
                                    hostpwd = null;
                                break;
                            }
                        case "DPB30A":
                        default:
                            result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out hostpwd);
                            if (!result)
                                hostpwd = null;
                            break;
                    }
                }

                return hostpwd;
            }

            private static string getStationStaticIPAddr(int hDevice, Dictionary<string, int> CmdDic, string model)
            {
                string staticipaddr = string.Empty;

                if (CmdDic.TryGetValue("DPB_STA_STATIC_IPADDR", out var cmd))
                {
                    bool result = false;
                    switch (model)
                    {
                        case "DPB60A":
                        case "DB5051":
                        case "DB5052":
                            {
                                result = NvUSBcmd.GetDevice_ByteDataToLongString(hDevice, (byte)cmd, out staticipaddr);
                                if (!result)
                                    staticipaddr = null;
                                break;
                            }
                        case "DPB30A":
                        default:
                            result = NvUSBcmd.GetDevice_UTF8StringWithLength(hDevice, (byte)cmd, out staticipaddr);
                            if (!result)
                                staticipaddr = null;
                            break;
                    }
                }

                return staticipaddr;
            }

            /// <summary>
            /// Group number as text, or "-1" when the model has no DPB_TEAMSYNC_GROUP. Callers turn
            /// it back into an int with Convert.ToInt32.
            /// </summary>
            private static string getWirelessBroadcastGroup(int hDevice, Dictionary<string, int> CmdDic)
            {
                int broadcastgroup = -1;
                if (CmdDic.TryGetValue("DPB_TEAMSYNC_GROUP", out var cmd))
                {
                    broadcastgroup = NvUSBcmd.GetWirelessGroupFromDevice(hDevice, (byte)cmd);
                }

                return Convert.ToString(broadcastgroup);
            }

            /// <summary>
            /// Hidden-storage state: 0 gives true (visible), and anything else gives false, as does
            /// a model without DPB_HIDDENSTORAGE.
            /// </summary>
            private static bool getDiskStatus(int hDevice, Dictionary<string, int> CmdDic)
            {
                if (CmdDic.TryGetValue("DPB_HIDDENSTORAGE", out int cmd))
                {
                    int[] status = new Int32[50];
                    NvUSBcmd.GetNOVAState(hDevice, (byte)cmd, ref status);
                    if (status[0] == 0)
                    {
                        return true;
                    }
                    else if (status[0] == 1)
                    {
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            #endregion
            /// <summary>
            /// Resolves a UUID to its record and drive number. Webcam-mode records succeed with
            /// DiskHandler -1, since they have no drive. A null UUID, or a record with an empty
            /// drive letter, throws inside and yields false with a null record.
            /// </summary>
            public static bool TryGetDPBInfo(string UUID, out DeviceObject DPBInfo, out int DiskHandler)
            {
                try
                {
                    DiskHandler = -1;
                    if (dicDPBInfo.TryGetValue(UUID, out DPBInfo))
                    {
                        if (DPBInfo.isWebcamMode) return true;
                        char[] dst = DPBInfo.diskletter.ToCharArray(0, 1);
                        // For example "E" gives 5, the number the NvUSBcmd calls take.
                        DiskHandler = dst[0] - 'A' + 1;
                        return true;
                    }
                    else
                        return false;
                }
                catch
                {
                    DPBInfo = null;
                    DiskHandler = -1;
                    return false;
                }
            }

            /// <summary>
            /// Command table for a record, keyed "&lt;model&gt;Cmd_&lt;cut&gt;" exactly as in
            /// TryGetDeviceCmd.
            /// </summary>
            public static bool TryGetDPBCmd(DeviceObject DPBInfo, out Dictionary<string, int> DicDPBCmd)
            {
                string str = "";
                str = DPBInfo.model + ("Cmd_") + DPBInfo.cut;

                if (DPBCommand.dicCurModelNum.TryGetValue(str, out DicDPBCmd))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The entry point most Methods calls use. On any miss all three outputs are reset, so
            /// callers see a null record, a null table and a handle of -1.
            /// </summary>
            public static bool TryGetDPBInfoAndCmd(string UUID, out DeviceObject DPBInfo, out Dictionary<string, int> DicDPBCmd, out int DiskHandler)
            {
                if (TryGetDPBInfo(UUID, out DPBInfo, out DiskHandler))
                {
                    if (TryGetDPBCmd(DPBInfo, out DicDPBCmd))
                    {
                        return true;
                    }
                }

                DiskHandler = -1;
                DPBInfo = null;
                DicDPBCmd = null;
                return false;
            }

            /// <summary>
            /// Display name from Constants.dicProductName, or the model itself when the table has
            /// no entry.
            /// </summary>
            public static string getProductName(string model)
            {
                if (!Constants.dicProductName.TryGetValue(model, out var name))
                {
                    name = model;
                }

                return name;
            }
            #endregion
        }
        #endregion
        // Device information
        private class DeviceObject
        {
            /// <summary>
            /// Cached state of one device, shared through dicDPBInfo and referenced by DPBCamera.
            /// The scans write it, and so does Methods after successful writes. passwordErrorCnt is
            /// a plain counter with no device counterpart here.
            /// </summary>
            public int passwordErrorCnt { get; set; }
            /// <summary>
            /// Command table revision from DPBCommand.CommandVersion at discovery; together with
            /// model it selects the "&lt;model&gt;Cmd_&lt;cut&gt;" table. Webcam-only records get
            /// 0.
            /// </summary>
            public int cut { get; set; }
            public string model { get; set; }
            public string productname { get; set; }
            public string uuid { get; set; }
            public string version { get; set; }
            /// <summary>
            /// Letter only, such as "E"; empty for webcam-only records.
            /// </summary>
            public string diskletter { get; set; }
            public string userlabel { get; set; }
            public string userid { get; set; }
            public string catgeory { get; set; }
            /// <summary>
            /// Marks a device present as a USB camera. refreshDeviceInfo keeps such records even
            /// without a listed drive.
            /// </summary>
            public bool isWebcamMode { get; set; }
            public bool isSwitchingToWebcam { get; set; }
            public bool islock { get; set; }
            /// <summary>
            /// True when the storage is visible, that is hidden-storage state 0.
            /// </summary>
            public bool diskStatus { get; set; }
            public bool pwdremoveable { get; set; }
            public bool resetable { get; set; }
            /// <summary>
            /// Typed settings; getDeviceSettings invokes its setters by reflection.
            /// </summary>
            public Settings settings = new Settings();
            /// <summary>
            /// Setting name to raw value, with -1 for unsupported. Methods checks it before a write
            /// and updates it after one.
            /// </summary>
            public Dictionary<string, int> dic_settings { get; set; }
            /// <summary>
            /// Stays -1 until a DPB_RESERVEDSPACE_VIDEOSIZE read succeeds; VIDEOSIZE follows the
            /// same rule.
            /// </summary>
            public double RESERVEDSPACE { get; set; } = -1d;
            public double VIDEOSIZE { get; set; } = -1d;
            public WebcamDeviceObject webcamDeviceObject = new WebcamDeviceObject();
            /// <summary>
            /// Set for units found through the legacy personal-stamp route. upgradeCommand and
            /// updateFirmwareZip then switch to the newUID handling.
            /// </summary>
            public bool isOldDPB10 { get; set; }
            public int TEAMSYNC_GROUP { get; set; }
            public string STA_HOSTSSID { get; set; }
            public string STA_HOSTPWD { get; set; }
            public string STA_STATIC_IPADDR { get; set; }
            public bool isSupportWebcamMode { get; set; } = false;
            public BackupStatus backupstatus { get; set; }
            /// <summary>
            /// Set on new drive records so the next getDeviceSettings reads them, and cleared by
            /// that method.
            /// </summary>
            public bool needUpdate { get; set; }
            public bool isSdCardStatusError { get; set; } = false;
        }

        /// <summary>
        /// The code uses the names, not the numbers: "DPB_" + name is the command key and the bare
        /// name is the dic_settings key, so renaming a member changes which setting it reaches.
        /// </summary>
        public enum EnumSettings
        {
            RESOLUTION = 0,
            VIDEOLENGTH = 1,
            BUFFERLENGTH = 2,
            VIDEOSTAMP = 3,
            WATERMARK = 4,
            VIDEOLOOPRECORD = 5,
            TIMEFORMAT = 6,
            DATEFORMAT = 7,
            MICROPHONE = 8,
            LIGHTFREQ = 9,
            STEALTH = 10,
            EIS = 11,
            AUTOMODE = 12,
            POWERSAVING = 13,
            IRSWITCH = 14,
            BUZZERSWITCH = 15,
            LED = 16,
            RECORDINGMODE = 17,
            HWKEY_RESET = 18,
            VOICE_RECORDING = 19,
            VOICE_SAMPLERATE = 20,
            IMAGEFLIP = 21,
            GYROSTATUS = 22,
            TEAMSYNC = 23,
            TEAMSYNC_GROUP = 24,
            WIFI_FREQBANDS = 25,
            TIME_ZONE = 26,
            BLE_TRIGGER_HOST = 27,
            NETWORKMODE = 28,
            STA_DHCP = 29,
            STA_RTSP_LVIEWSIZE = 30,
            STA_RTSP_LVIEWFPS = 31,
            FILEFORMAT = 32,
            VIBRATOR = 33,
            BUFFERAUDIO = 34,
            GPS = 35,
            BLUETOOTH = 36,
            
        };

        private enum ErrorMsg
        {
            IncorrectPassword = 0,
        };

        /// <summary>
        /// Raw resolution index sent to the device. Names share values (RES_1080P and
        /// RESOLUTION_1440P_60FPS are both 0), so Enum.ToString or a debugger may show either name
        /// for 0 to 2.
        /// </summary>
        public enum RESOLUTION : ushort
        {
            RES_1080P = 0,
            RES_720P = 1,
            RES_480P = 2,
            // DB5070/DB5071 read the same numbers as these four resolutions.
            RESOLUTION_1440P_60FPS = 0,
            RESOLUTION_1440P_30FPS = 1,
            RESOLUTION_1080P_30FPS = 2,
            RESOLUTION_720P_30FPS = 3
        }

        /// <summary>
        /// Generic 0/1 value for the on/off settings.
        /// </summary>
        public enum IsEnableStatement : ushort
        {
            DISABLE = 0,
            ENABLE = 1
        }

        /// <summary>
        /// Values of the VOICE_RECORDING setting (written as IsEnableStatement): off leaves the
        /// snapshot key on Wi-Fi (DPB20/DPB52) or on IR (other models), on makes it record voice.
        /// </summary>
        public enum VOICE_RECORDING : ushort
        {
            /// <summary>
            /// WIFI and IR share 0, so ToString on 0 may give either name.
            /// </summary>
            WIFI = 0,
            IR = 0,
            VOICE = 1
        }
        /// <summary>
        /// Index values rather than minutes: 0 is 3 minutes and 2 is 10 minutes.
        /// </summary>
        public enum VIDEOLENGTH : ushort
        {
            Minutes_3 = 0,
            Minutes_5 = 1,
            Minutes_10 = 2
        }
        /// <summary>
        /// Index values: 0 is 30 seconds, up to 3 for 120 seconds.
        /// </summary>
        public enum BUFFERLENGTH : ushort
        {
            Seconds_30 = 0,
            Seconds_60 = 1,
            Seconds_90 = 2,
            Seconds_120 = 3
        }
        public enum TIMEFORMAT : ushort
        {
            Format_24HR = 0,
            Format_AMPM = 1
        }

        public enum DATEFORMAT : ushort
        {
            Format_YYYYMMDD = 0,
            Format_MMDDYYYY = 1,
            Format_DDMMYYYY = 2
        }

        public enum IRSWITCH : ushort
        {
            Status_Manual = 0,
            Status_Auto = 1
        }

        public enum RECORDINGMODE : ushort
        {
            Mode_Buffer = 0,
            Mode_Record = 1
        }

        public enum GYROSTATUS : ushort
        {
            Off = 0,
            Sensitivity_Low = 1,
            Sensitivity_Medium = 2,
            Sensitivity_High = 3
        }
        public enum LIGHTFREQ : ushort
        {
            Freq_50HZ = 0,
            Freq_60HZ = 1
        }
        /// <summary>
        /// Index values for the device: 0 is 48000 Hz and 4 is 22050 Hz.
        /// </summary>
        public enum VOICE_SAMPLERATE : ushort
        {
            SR_48000 = 0,
            SR_44100 = 1,
            SR_32000 = 2,
            SR_24000 = 3,
            SR_22050 = 4
        }

        /// <summary>
        /// Each name encodes the sign and offset as N_hh_mm or P_hh_mm, which ParseTimeZone and
        /// ParseIntoTIME_ZONE turn into and from "+hh:mm" or "-hh:mm". The number is the index
        /// stored in dic_settings. Members run in ascending offset order, with P_00_00 at 14.
        /// </summary>
        public enum TIME_ZONE : ushort
        {
            N_12_00 = 0,
            N_11_00 = 1,
            N_10_00 = 2,
            N_09_30 = 3,
            N_09_00 = 4,
            N_08_00 = 5,
            N_07_00 = 6,
            N_06_00 = 7,
            N_05_00 = 8,
            N_04_00 = 9,
            N_03_30 = 10,
            N_03_00 = 11,
            N_02_00 = 12,
            N_01_00 = 13,
            P_00_00 = 14,
            P_01_00 = 15,
            P_02_00 = 16,
            P_03_00 = 17,
            P_03_30 = 18,
            P_04_00 = 19,
            P_04_30 = 20,
            P_05_00 = 21,
            P_05_30 = 22,
            P_05_45 = 23,
            P_06_00 = 24,
            P_06_30 = 25,
            P_07_00 = 26,
            P_08_00 = 27,
            P_08_30 = 28,
            P_08_45 = 29,
            P_09_00 = 30,
            P_09_30 = 31,
            P_10_00 = 32,
            P_10_30 = 33,
            P_11_00 = 34,
            P_12_00 = 35,
            P_12_45 = 36,
            P_13_00 = 37,
            P_14_00 = 38
        }

        public enum WIFI_FREQBANDS : ushort
        {
            Freq_5G = 0,
            Freq_2G = 1
        }

        public enum NETWORKMODE : ushort
        {
            AP_MODE = 0,
            STATION_MODE = 1

        }
        public enum STA_DHCP : ushort
        {
            DHCP = 0,
            STATIC = 1
        }

        public enum STA_RTSP_LVIEWSIZE : ushort
        {
            FHD = 0,
            HD = 1,
        }

        public enum STA_RTSP_LVIEWFPS : ushort
        {
            FPS_15 = 0,
            FPS_30 = 1,
        }

        public enum FILEFORMAT : ushort
        {
            MOV = 0,
            MP4 = 1,
        }
        #region  Webcam Mode Device information class

        /// <summary>
        /// Windows-side view of a device in webcam mode: the entries found for it under the keys
        /// USB, CAMERA, MEDIA and MIC. The getters return "" or -1 when an entry is absent.
        /// </summary>
        public class WebcamDeviceObject
        {
            /// <summary>
            /// Filled by GetWebCamModeUsbDevice. It is null in the empty object DPBCamera returns
            /// when unbound, hence the null checks below.
            /// </summary>
            internal Dictionary<string, PNPDeviceObject> dicPNPDeviceID;

            /// <summary>
            /// Prefix shared by the device's function entries, taken from the audio function and
            /// used to match the microphone endpoint.
            /// </summary>
            internal string ParentIdPrefix { get; set; }
            /// <summary>
            /// DirectShow moniker of the camera, the form AForge's VideoCaptureDevice takes.
            /// </summary>
            public string MonikerString
            {
                get
                {
                    if (dicPNPDeviceID != null)
                    {
                        if (dicPNPDeviceID.TryGetValue("CAMERA", out var camera))
                        {
                            return camera.MonikerString;
                        }
                    }
                    return "";
                }
            }
            /// <summary>
            /// Camera name, returned only for a CAMERA entry whose ID has the fixed USB ID string.
            /// </summary>
            public string CameraName
            {
                get
                {
                    if (dicPNPDeviceID != null)
                    {
                        if (dicPNPDeviceID.TryGetValue("CAMERA", out var camera))
                        {
                            if (camera.DeviceID.Contains("VID_8564&PID_8612"))
                            {
                                return camera.Model.Trim();
                            }
                        }
                    }
                    return "";
                }
            }

            /// <summary>
            /// Microphone endpoint name from the MIC entry; MicDeviceID below gives its endpoint
            /// ID.
            /// </summary>
            public string MicName
            {
                get
                {
                    if (dicPNPDeviceID != null)
                    {
                        if (dicPNPDeviceID.TryGetValue("MIC", out var camera))
                        {
                            return camera.Model;
                        }
                    }
                    return "";
                }
            }
            public string MicDeviceID
            {
                get
                {
                    if (dicPNPDeviceID != null)
                    {
                        if (dicPNPDeviceID.TryGetValue("MIC", out var camera))
                        {
                            return camera.DeviceID;
                        }
                    }
                    return "";
                }
            }
            /// <summary>
            /// WaveIn index of the microphone, -1 without a MIC entry. A MIC entry that matched no
            /// WaveIn device keeps the default 0, the same as a real index 0.
            /// </summary>
            public int WaveInDeviceIndex
            {
                get
                {
                    if (dicPNPDeviceID != null)
                    {
                        if (dicPNPDeviceID.TryGetValue("MIC", out var camera))
                        {
                            return camera.WaveInDeviceIndex;
                        }
                    }
                    return -1;
                }
            }
        }

        /// <summary>
        /// One Windows device entry: the PnP or endpoint ID, the upper-cased name and the parent
        /// prefix. Camera entries also carry the moniker, and microphone entries the WaveIn index.
        /// </summary>
        internal class PNPDeviceObject
        {
            public string DeviceID { get; set; }
            public string Model { get; set; }
            public string ParentIdPrefix { get; set; }

            public string MonikerString { get; set; }
            public int WaveInDeviceIndex { get; set; }
        }
        #endregion
        /// <summary>
        /// Values 1 to 3 match the byte getbackupstatus reads; that mapping does not produce Error.
        /// </summary>
        public enum BackupStatus : ushort
        {
            None = 0,
            Standby = 1,
            Copying = 2,
            Finished = 3,
            Error = 4
        }

        /// <summary>
        /// Values are the device's raw level, cast directly by getBatteryStatus. NONE is the
        /// starting value when nothing was read.
        /// </summary>
        public enum BATTERYLEVEL : ushort
        {
            FULL = 0,
            HIGH = 1,
            MEDIUM = 2,
            LOW = 3,
            EXHAUSTED = 4,
            NONE = 5
        }
    }
}
