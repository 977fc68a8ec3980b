/*
 * Models a six-port dock. It keeps the dock's network and clock details in DockInfo, one Camera
 * slot per USB port and a connected flag per port. Reboot, firmware upgrade, hostname, time zone
 * and NTP requests go to DockSshCommand. Most wrappers pass only DockInfo.DockingIP, so DockInfo
 * must be filled before they are called. Reboot, auto-NTP, NTP-server and date-time calls pass the
 * whole instance. The static constructor builds DPBCommand's USB vendor commands once, before the
 * type is first used.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web.Script.Serialization;

namespace DriveProBody.AlraTia
{
    public class DPD6N
    {
        public DockInfo DockInfo = new DockInfo();
        /// <summary>
        /// This class never assigns these two. They are internal so other code in the assembly can
        /// set and reuse one connection.
        /// </summary>
        internal Renci.SshNet.ConnectionInfo connectionInfo { get; set; }
        internal Renci.SshNet.SshClient sshClient { get; set; }
        /// <summary>
        /// Created together with the instance, so a token can be handed out or cancelled before any
        /// refresh starts.
        /// </summary>
        internal CancellationTokenSource periodicRefreshTokenSource = new CancellationTokenSource();
        internal object ConnectLock = new object();
        /// <summary>
        /// Starts false. Within this class, only ResetBusyStatus writes it, always setting it back
        /// to false.
        /// </summary>
        internal bool isBusy = false;
        internal bool isSupportHttp = true;
        internal object lockobject = new object();

        /// <summary>
        /// Six strings, one per dock slot: the same count as DPBs and as the Port_0 to Port_5 keys
        /// in PortStatus.
        /// </summary>
        internal string[] PortNumber = { "3-1.4:1", "3-1.3:1", "3-1.2.4", "3-1.2.3", "3-1.2.2", "3-1.2.1" };
        /// <summary>
        /// 與搬 0x18 的時候 usb port 順序有關
        /// </summary>
        public Camera[] DPBs = { new Camera(), new Camera(), new Camera(), new Camera(), new Camera(), new Camera() };

        /// <summary>
        /// Every port starts as not connected until something sets its flag.
        /// </summary>
        public Dictionary<string, bool> PortStatus = new Dictionary<string, bool> {
            { "Port_0", false },
            { "Port_1", false },
            { "Port_2", false },
            { "Port_3", false },
            { "Port_4", false },
            { "Port_5", false }
        };

        /// <summary>
        /// SetDockingHostName forwards the name without checking this limit itself.
        /// </summary>
        public const int HostName_MaxLength = 16;
        /// <summary>
        /// Each entry is "UTC±hh:mm" followed by a zone label. Several entries share an offset:
        /// three at UTC+00:00, three at UTC-03:00 and four at UTC+08:00. The offset alone therefore
        /// does not pick a single entry.
        /// </summary>
        public static List<string> timeZoneList = new List<string>() {
                "UTC-12:00 GMT+12",
                "UTC-11:00 Pacific/Midway",
                "UTC-10:00 US/Hawaii",
                "UTC-09:00 US/Alaska",
                "UTC-08:00 US/Pacific",
                "UTC-07:00 US/Arizona",
                "UTC-06:00 US/Central",
                "UTC-05:00 US/Eastern",
                "UTC-04:00 America/New_York",
                "UTC-03:00 America/Argentina/Buenos_Aires",
                "UTC-03:00 America/Belem",
                "UTC-03:00 America/Montevideo",
                "UTC-02:00 GMT+2",
                "UTC-01:00 Atlantic/Cape_Verde",
                "UTC+00:00 Europe/Belfast",
                "UTC+00:00 Europe/London",
                "UTC+00:00 Greenwich",
                "UTC+01:00 Europe/Brussels, Madrid, Paris",
                "UTC+02:00 Africa/Cairo",
                "UTC+02:00 Asia/Istanbul",
                "UTC+03:00 Europe/Moscow",
                "UTC+03:30 Asia/Tehran",
                "UTC+04:00 Asia/Dubai",
                "UTC+05:00 Asia/Karachi, Islamabad",
                "UTC+05:30 Asia/Kolkata, New Delhi",
                "UTC+06:00 Asia/Thimbu",
                "UTC+06:30 Asia/Rangoon",
                "UTC+07:00 Asia/Bangkok, Hanoi, Jakarta",
                "UTC+08:00 Asia/Hong_Kong, Beijing",
                "UTC+08:00 Asia/Singapore",
                "UTC+08:00 Asia/Taipei",
                "UTC+08:00 Australia/Perth",
                "UTC+09:00 Asia/Seoul",
                "UTC+09:00 Asia/Tokyo",
                "UTC+10:00 Australia/Brisbane",
                "UTC+11:00 Australia/Sydney",
                "UTC+11:00 GMT-11",
                "UTC+12:00 Pacific/Auckland, Wellington"
            };

        public int ConnectedCamerasCount
        {
            get
            {
                // The result ranges from 0 to 6. For example, if settings were fetched only for
                // slots 0 and 3, it returns 2.
                var cameraCount = 0;
                // 如果還沒進行過 connect, 就不會做 API 的 CameraSetting GET 的動作, dicSettings 會是 null
                foreach (var cd in DPBs)
                    if (cd.dicSettings != null)
                        cameraCount++;

                return cameraCount;
            }
        }

        public string DockHostName
        {
            get { return DockInfo.DockHostName; }
        }

        /// <summary>
        /// Runs once, before the first instance is created or a static member such as timeZoneList
        /// is first touched.
        /// </summary>
        static DPD6N()
        {
            DPBCommand.CreateUSBVendorCmd();
        }

        /// <summary>
        /// 搬 ssh
        /// 關機重開dock
        /// </summary>
        public void Reboot()
        {
            // Passes the whole instance rather than just the IP, unlike the hostname and time-zone
            // wrappers.
            DockSshCommand.dockingReboot(this);
        }

        /// <summary>
        /// 搬 ssh
        /// </summary>
        /// <param name="sourcePath">.sh executable PC端的位置</param>
        /// <returns></returns>
        public bool DockingFirmwareUpgrade(string sourcePath)
        {
            // Needs DockInfo.DockingIP to be set. The return value is whatever the upgrade call
            // reports.
            return DockSshCommand.dockingFirmwareUpgrade(DockInfo.DockingIP, sourcePath);
        }

        /// <summary>
        /// 搬 ssh
        /// hostname 最大長度 16
        /// </summary>
        public bool SetDockingHostName(string newHostName)
        {
            return DockSshCommand.setDockingHostName(DockInfo.DockingIP, newHostName);
        }

        public bool SetDockingTimeAndZone(int timeZoneIndex, string datetime)
        {
            // timeZoneIndex is passed on without any range check here.
            return DockSshCommand.setDockingTimeAndZone(DockInfo.DockingIP, timeZoneIndex, datetime);
        }

        public bool SetDockingTimeZone(int timeZoneIndex)
        {
            return DockSshCommand.setDockingTimeZone(DockInfo.DockingIP, timeZoneIndex);
        }

        public bool SetDockingAutoNTP(bool isAutoNTP)
        {
            return DockSshCommand.setDockAutoNTP(this, isAutoNTP);
        }

        public bool GetNTPServer(ref List<string> ServerIP)
        {
            // The list comes back through the ref argument.
            DockSshCommand.getNTPServer(this, ref ServerIP);
            // Returns true whatever getNTPServer did. Callers learn nothing from it, so they must
            // inspect ServerIP instead.
            return true;
        }

        public void RefreshDockDateTime()
        {
            DockSshCommand.getDockDateTime(this);
        }

        /// <summary>
        /// 解除 BusyStatus 讓 Refresh socket 可以進行， ResetBusyStatus 不保證一定會成功。
        /// 用途:
        ///  當執行某些耗時命令造成 Busy 時，下達指令讓 IsBusy = true。
        ///  這時候可以: 1. 不理會耗時命令回來的結果，直接 ResetBusyStatus，讓背景的 socket 可以繼續執行。 或
        ///              2. 希望接收耗時命令回來的結果後，再讓背景的 socket 可以繼續執行。(無法預期耗時命令回來的時間)
        /// </summary>
        public void ResetBusyStatus()
        {
            isBusy = false;
        }
    }
}
