/*
 * Holds one int per device setting for the rest of the program to read. Each value starts at 0 and
 * can be written only from this assembly or from subclasses, since every setter is protected
 * internal.
 */
namespace DriveProBody
{
    public class Settings
    {
        /// <summary>
        /// No range check is made here, so any int assigned is kept. A value such as -1, which
        /// NvUSBcmd.GetByteDataFromDevice returns on failure, would be stored like any other
        /// number.
        /// </summary>
        public int RESOLUTION { get; protected internal set; }

        public int VIDEOLENGTH { get; protected internal set; }

        public int BUFFERLENGTH { get; protected internal set; }

        public int VIDEOSTAMP { get; protected internal set; }

        public int WATERMARK { get; protected internal set; }

        public int VIDEOLOOPRECORD { get; protected internal set; }

        public int TIMEFORMAT { get; protected internal set; }

        public int DATEFORMAT { get; protected internal set; }

        public int MICROPHONE { get; protected internal set; }

        public int LIGHTFREQ { get; protected internal set; }

        public int STEALTH { get; protected internal set; }

        public int EIS { get; protected internal set; }

        public int AUTOMODE { get; protected internal set; }

        public int POWERSAVING { get; protected internal set; }

        public int IRSWITCH { get; protected internal set; }

        public int BUZZERSWITCH { get; protected internal set; }

        public int LED { get; protected internal set; }

        public int VIBRATOR { get; protected internal set; }

        public int BUFFERAUDIO { get; protected internal set; }

        public int RECORDINGMODE { get; protected internal set; }

        public int HWKEY_RESET { get; protected internal set; }

        public int VOICE_RECORDING { get; protected internal set; }

        public int VOICE_SAMPLERATE { get; protected internal set; }

        public int IMAGEFLIP { get; protected internal set; }

        public int GYROSTATUS { get; protected internal set; }

        public int WIFI_FREQBANDS { get; protected internal set; }

        public int TIME_ZONE { get; protected internal set; }

        public int TEAMSYNC { get; protected internal set; }

        public int BLE_TRIGGER_HOST { get; protected internal set; }

        /// <summary>
        /// NETWORKMODE and the STA_ properties after it share their names with the DPB_NETWORKMODE
        /// and DPB_STA_ keys in Constants.
        /// </summary>
        public int NETWORKMODE { get; protected internal set; }

        public int STA_DHCP { get; protected internal set; }

        public int STA_RTSP_LVIEWSIZE { get; protected internal set; }

        public int STA_RTSP_LVIEWFPS { get; protected internal set; }

        public int FILEFORMAT { get; protected internal set; }

        public int WEBCAM { get; protected internal set; }

        public int GPS { get; protected internal set; }

        public int BLUETOOTH { get; protected internal set; }
    }
}
