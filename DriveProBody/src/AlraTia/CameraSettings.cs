/*
 * Reads and writes camera settings through the dock connection, and keeps a local copy of each
 * value in the inherited Settings properties. GetSettings fetches one setting by its EnumSettings
 * key and stores it through reflection into the Settings setter of the same name. Each Set method
 * casts its enum argument to ushort and sends it for the camera identified by cameraInfo.uuid. It
 * updates the matching local property only when the device call reports success. cameraInfo must
 * be assigned before any call, and every method turns a reported failure or any exception into
 * false.
 */
using System;

namespace DriveProBody.AlraTia
{
    public class CameraSettings : Settings
    {
        /// <summary>
        /// The camera whose uuid goes with every command; if it is null, each method throws inside
        /// its try block and returns false.
        /// </summary>
        internal CameraInfo cameraInfo { set; get; }

        /// <summary>
        /// dockと通信し、機器の設定を取得、その設定値をprivate値として格納する
        /// </summary>
        internal bool GetSettings(DPBClass.EnumSettings cmdName)
        {
            // value starts at -1 and is filled by getDeviceSettings through ref. It is stored only
            // when that call returns true, so a failed read leaves the local property as it was.
            try
            {
                Type type = typeof(Settings);
                Settings st = this;
                int value = -1;

                bool isSuccess = DockSshCommand.getDeviceSettings(cameraInfo.uuid, cmdName, ref value);

                if (isSuccess)
                {
                    // The setter is found by name: for cmdName RESOLUTION the lookup is
                    // set_RESOLUTION, an instance method that must be non-public, since only
                    // NonPublic is requested. If no such setter exists, GetMethod returns null and
                    // the Invoke call throws. The method then returns false even though the device
                    // read itself succeeded.
                    System.Reflection.MethodInfo mi
                        = type.GetMethod("set_" + cmdName.ToString(),
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    // The int read from the device is passed as the setter's single argument, and
                    // the write lands on this same object through its Settings view.
                    mi.Invoke(st, new object[] { value });
                }

                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetResolution(DPBClass.RESOLUTION value)
        {
            // Every Set method below keeps this order: cast, send, and assign only after success.
            // This way the local Settings value tracks what the device accepted; assigning first
            // would keep a value the camera never took whenever the call fails or throws.
            try
            {
                Settings type = this;
                // The enum's numeric value is what travels. A member whose value is 3 is sent as
                // 3, and that same number is cached.
                ushort settingValue = (ushort)value;
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.RESOLUTION, settingValue);
                // Writing through the Settings-typed reference sets the inherited RESOLUTION
                // property of this object.
                if (isSuccess) type.RESOLUTION = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetVideoLength(DPBClass.VIDEOLENGTH value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The command key and the cached property share the name VIDEOLENGTH, which is
                // also the name GetSettings builds its set_ lookup from.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VIDEOLENGTH, settingValue);
                if (isSuccess) type.VIDEOLENGTH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetBufferVideoLength(DPBClass.BUFFERLENGTH value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The method says BufferVideoLength, but both the key and the cached property are
                // BUFFERLENGTH, and GetSettings works from that key name.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.BUFFERLENGTH, settingValue);
                if (isSuccess) type.BUFFERLENGTH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetLoopRecord(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // IsEnableStatement is cast like any other enum, so the device receives that
                // member's number rather than a bool; the key here is VIDEOLOOPRECORD.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VIDEOLOOPRECORD, settingValue);
                if (isSuccess) type.VIDEOLOOPRECORD = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetVideoStamp(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // On false or an exception, the cached VIDEOSTAMP keeps its earlier value.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VIDEOSTAMP, settingValue);
                if (isSuccess) type.VIDEOSTAMP = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetWaterMark(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // A rejected WATERMARK change likewise leaves the local copy untouched.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.WATERMARK, settingValue);
                if (isSuccess) type.WATERMARK = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetEIS(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // EIS is sent in a single statement, but the steps and the success check match the
                // other setters.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid, DPBClass.EnumSettings.EIS, settingValue);
                if (isSuccess) type.EIS = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetTimeFormat(DPBClass.TIMEFORMAT value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The TIMEFORMAT value reaches the TIMEFORMAT property only after the dock call
                // returns true.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.TIMEFORMAT, settingValue);
                if (isSuccess) type.TIMEFORMAT = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetDateFormat(DPBClass.DATEFORMAT value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // DATEFORMAT is cached apart from TIMEFORMAT, so changing one never alters the
                // other's stored value.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.DATEFORMAT, settingValue);
                if (isSuccess) type.DATEFORMAT = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetMicrophone(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // MICROPHONE is cached as the ushort that was sent, not as the enum member.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.MICROPHONE, settingValue);
                if (isSuccess) type.MICROPHONE = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetLightFrequency(DPBClass.LIGHTFREQ value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The method name says LightFrequency while the key and property are LIGHTFREQ;
                // reads through GetSettings must use the key name.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.LIGHTFREQ, settingValue);
                if (isSuccess) type.LIGHTFREQ = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetIRStatus(DPBClass.IRSWITCH value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // This setter takes its own IRSWITCH enum rather than IsEnableStatement, and sends
                // and caches it under IRSWITCH.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.IRSWITCH, settingValue);
                if (isSuccess) type.IRSWITCH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetBuzzerStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // Key and cached property are both BUZZERSWITCH.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.BUZZERSWITCH, settingValue);
                if (isSuccess) type.BUZZERSWITCH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.0  NKV040C, NKJ040C
        internal bool SetVibratorStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // VIBRATOR is cached only when the dock reports success.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VIBRATOR, settingValue);
                if (isSuccess) type.VIBRATOR = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.0  NKV040C, NKJ040C
        internal bool SetLEDStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // LED follows the same send-then-cache order.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.LED, settingValue);
                if (isSuccess) type.LED = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion1.1
        internal bool SetStealthMode(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // STEALTH is stored locally only after the device accepts it.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.STEALTH, settingValue);
                if (isSuccess) type.STEALTH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion1.1
        internal bool SetDefaultRecordingMode(DPBClass.RECORDINGMODE value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The method name says DefaultRecordingMode, while the key and the property are
                // RECORDINGMODE.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.RECORDINGMODE, settingValue);
                if (isSuccess) type.RECORDINGMODE = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion1.2
        internal bool SetResetFunctionButton(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The method name says ResetFunctionButton, while the key and the property are
                // HWKEY_RESET.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.HWKEY_RESET, settingValue);
                if (isSuccess) type.HWKEY_RESET = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.1
        internal bool SetVoiceRecording(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // VOICE_RECORDING holds the on/off number, while the sample rate is kept
                // separately under VOICE_SAMPLERATE.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VOICE_RECORDING, settingValue);
                if (isSuccess) type.VOICE_RECORDING = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.1
        internal bool SetVoiceRecordingSR(DPBClass.VOICE_SAMPLERATE value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // The sample rate comes from the VOICE_SAMPLERATE enum and is sent and cached
                // under the same name.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.VOICE_SAMPLERATE, settingValue);
                if (isSuccess) type.VOICE_SAMPLERATE = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.2
        internal bool SetImageFilp(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // Despite the method's spelling, the key and the cached property are IMAGEFLIP.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.IMAGEFLIP, settingValue);
                if (isSuccess) type.IMAGEFLIP = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.2
        internal bool SetGyroStatus(DPBClass.GYROSTATUS value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // GYROSTATUS has its own enum type, cast to ushort like the rest.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.GYROSTATUS, settingValue);
                if (isSuccess) type.GYROSTATUS = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.3
        internal bool SetWiFiFreqBands(DPBClass.WIFI_FREQBANDS value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // WIFI_FREQBANDS is cached only after the dock call succeeds.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.WIFI_FREQBANDS, settingValue);
                if (isSuccess) type.WIFI_FREQBANDS = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetTimeZone(DPBClass.TIME_ZONE value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // Unlike the other setters, this one goes through setDeviceTimeZoneSettings. It
                // still passes the uuid, the TIME_ZONE key and the ushort value, and caches the
                // result the same way.
                bool isSuccess = DockSshCommand.setDeviceTimeZoneSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.TIME_ZONE, settingValue);
                if (isSuccess) type.TIME_ZONE = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.4
        internal bool SetTeamSync(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // TEAMSYNC is cached only after the dock accepts the change.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.TEAMSYNC, settingValue);
                if (isSuccess) type.TEAMSYNC = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //DPBVersion2.5
        internal bool SetBLETriggerHost(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // BLE_TRIGGER_HOST is sent and stored under the same name.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.BLE_TRIGGER_HOST, settingValue);
                if (isSuccess) type.BLE_TRIGGER_HOST = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        //////////////////////////v2.14/////////////////////////
        internal bool SetFileFormat(DPBClass.FILEFORMAT value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // FILEFORMAT is cast from its own enum and cached after success.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.FILEFORMAT, settingValue);
                if (isSuccess) type.FILEFORMAT = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetBufferAudioStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // BUFFERAUDIO is cached only after the dock reports success.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.BUFFERAUDIO, settingValue);
                if (isSuccess) type.BUFFERAUDIO = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetGPSStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // GPS follows the same send-then-cache rule.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.GPS, settingValue);
                if (isSuccess) type.GPS = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetBlueToothStatus(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // BLUETOOTH keeps its old local value when the call fails or throws.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.BLUETOOTH, settingValue);
                if (isSuccess) type.BLUETOOTH = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }

        internal bool SetAutoMode(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // AUTOMODE is cached only after the dock reports success.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.AUTOMODE, settingValue);
                if (isSuccess) type.AUTOMODE = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }
        ///////////////////////////v1.44/////////////////////////
        internal bool SetPowerSaving(DPBClass.IsEnableStatement value)
        {
            try
            {
                Settings type = this;
                ushort settingValue = (ushort)value;
                // POWERSAVING is sent and, only on success, stored locally.
                bool isSuccess = DockSshCommand.setDeviceSettings(cameraInfo.uuid,
                    DPBClass.EnumSettings.POWERSAVING, settingValue);
                if (isSuccess) type.POWERSAVING = settingValue;
                return isSuccess;
            }
            catch { return false; }
        }
    }
}
