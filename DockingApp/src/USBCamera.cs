/*
 * Keeps the shared static CamerasList of connected cameras and drives their backup, GPS
 * assist-data copy and post-backup format. WMI arrival and removal events trigger a locked rescan.
 * The rescan rebuilds the DPBInfo entries, keeps each known camera's DPBStatus object, drops
 * vanished cameras that are not busy, assigns free display slots and raises refresh flags. A
 * separate 5-second timer walks a copy of the list and starts Backup for cameras that are not
 * busy. Backup queues a thread-pool job gated by a semaphore, and checkBackupStatus maps the job
 * state onto the device's backup LED status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using Sentry;
using SMG = System.Management.ManagementObjectSearcher;
using System.Windows.Controls;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;
using DockingApp.BackUpProc;
using DPB = DriveProBody.DPBClass.DPBCamera;
using Microsoft.AppCenter.Crashes;

namespace DockingApp
{
    public class USBCamera
    {

        /// <summary>
        /// Serialises the rescans started by the two WMI watchers, whose events arrive on their own
        /// threads.
        /// </summary>
        static Object usbObject = new Object();
        /// <summary>
        /// One entry per camera uuid. The DPBStatus object inside an entry survives rescans, so
        /// flags, progress and order persist while the camera stays listed.
        /// </summary>
        public static List<DPBInfo> CamerasList = new List<DPBInfo>();
        public static List<DriveProBody.DPBClass.DPBCamera> originalCamerasList = new List<DriveProBody.DPBClass.DPBCamera>();
        /// <summary>
        /// Set during a rescan when a camera is added or removed or changes webcam mode. Cleared at
        /// the start and end of each rescan.
        /// </summary>
        private static Boolean bUpdateUI = false;

        private static List<String> unlockWaitingList = new List<string>();
        static Object lockobj = new Object();

        /// <summary>
        /// In Win32_DeviceChangeEvent, EventType 2 is device arrival and 3 is removal. Both
        /// watchers feed the same handler, so any device change, not only a camera, causes a full
        /// rescan.
        /// </summary>
        public static void USBEventWatcher()
        {
            ManagementEventWatcher insertWatcher = new ManagementEventWatcher();
            ManagementEventWatcher removeWatcher = new ManagementEventWatcher();
            WqlEventQuery insertQuery;
            WqlEventQuery removeQuery;
            insertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            removeQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            insertWatcher.EventArrived += new EventArrivedEventHandler(USBEventArrived);
            insertWatcher.Query = insertQuery;
            removeWatcher.EventArrived += new EventArrivedEventHandler(USBEventArrived);
            removeWatcher.Query = removeQuery;
            insertWatcher.Start();
            removeWatcher.Start();
        }

        private static void USBEventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (usbObject)
            {
                CheckUSBCamerasStatus();
            }
        }

        /// <summary>
        /// Merges the cameras reported by GetCameras into CamerasList. A camera whose uuid is
        /// already listed reuses that entry's DPBStatus object by reference. A new camera gets a
        /// fresh status with order -1, which is filled in by the slot pass further down.
        /// </summary>
        public static void CheckUSBCamerasStatus()
        {
            bUpdateUI = false;

            originalCamerasList = DriveProBody.DPBClass.GetCameras().ToList();
            List<DriveProBody.DPBClass.DPBCamera> currentCameras = originalCamerasList;
            List<DPBInfo> newList = new List<DPBInfo>();
            foreach (DriveProBody.DPBClass.DPBCamera camera in currentCameras)
            {
                int index = -1;

                DPBStatus dpbstatus = new DPBStatus();
                if ((index = CamerasList.FindIndex(x => x.camera.uuid == camera.uuid)) >= 0)
                {
                    dpbstatus = CamerasList[index].status;
                }
                Boolean isCustomizedFW = false;
                Boolean isBindingSW = false;
                Boolean isSupportRussianRetVal = false;
                try
                {
                    // The length difference counts the dots. "3.0.F25C.S" has 3 dots, so it counts
                    // as customized, and the character after the last dot is "S", so isBindingSW
                    // is true. "1.00.FF8" has only 2 dots and leaves both flags false.
                    if (camera.version.Length - camera.version.Replace(".", string.Empty).Length > 2)
                    {
                        isCustomizedFW = true;
                        string val;
                        int loc = camera.version.LastIndexOf(".");
                        // A version ending in "." makes Substring throw; the catch then leaves
                        // isCustomizedFW true and isBindingSW false.
                        val = camera.version.Substring(loc + 1, 1).ToString();
                        if (val == "S")
                        {
                            isBindingSW = true;
                        }
                        else if (val == "F")
                        {
                            isBindingSW = false;
                        }
                    }
                }
                catch (Exception hh)
                {
                    var errorMessage = "isBindingSW exception.\n" + hh.Message;

                    var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");

                    Crashes.TrackError(hh, null, attachment);

                    SentrySdk.CaptureMessage(hh.Message, configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;

                        byte[] content = Encoding.UTF8.GetBytes(errorMessage);
                        scope.AddAttachment(content, "Info.txt");
                    });
                }

                try
                {
                    int defVal = 0;

                    // Support is inferred from whether either the UTF-8 or the Unicode user-label
                    // command exists for this model and version; the returned value in defVal is
                    // ignored.
                    if (DriveProBody.DPBClass.TryGetDeviceCmd(camera.model, camera.version, "DPB_UTF8_USERLABEL", out defVal))
                    {
                        isSupportRussianRetVal = true;
                    }
                    else if (DriveProBody.DPBClass.TryGetDeviceCmd(camera.model, camera.version, "DPB_UNICODE_USERLABEL", out defVal))
                    {
                        isSupportRussianRetVal = true;
                    }
                    else
                    {
                        isSupportRussianRetVal = false;
                    }
                }
                catch (Exception ex)
                {
                    isSupportRussianRetVal = false;

                    var errorMessage = "isSupportRussian exception.\n" + ex.Message;

                    var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");

                    Crashes.TrackError(ex, null, attachment);

                    SentrySdk.CaptureMessage(ex.Message, configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;

                        byte[] content = Encoding.UTF8.GetBytes(errorMessage);
                        scope.AddAttachment(content, "Info.txt");
                    });
                }

                newList.Add(new DPBInfo
                {
                    camera = camera,
                    status = dpbstatus,
                    isCustomizedFW = isCustomizedFW,
                    isBindingSW = isBindingSW,
                    isSupportRussian = isSupportRussianRetVal,
                });

            }


            // A vanished camera is removed only when its status is not busy. A camera that
            // disappears while setting, formatting, upgrading or switching stays listed until a
            // later rescan finds it idle.
            List<DPBInfo> removeList = new List<DPBInfo>();
            foreach (DPBInfo info in CamerasList)
            {
                string uuid = info.camera.uuid;
                if (newList.Any(x => x.camera.uuid == uuid))
                {
                    //still existing
                }
                else
                {
                    if (info.status.isbusy == false)
                    {
                        removeList.Add(info);
                    }
                }
            }



            foreach (DPBInfo info in removeList)
            {
                string uuid = info.camera.uuid;
                // Removal also clears the uuid from the waiting list and drops its backup
                // bookkeeping, so a reconnect starts a new backup job.
                if (global_var.deviceWaitingList.Contains(uuid))
                {
                    global_var.deviceWaitingList.Remove(uuid);
                }

                Backup_Thread.RemoveDeviceInfo(uuid);

                if (CamerasList.Contains(info))
                {


                    CamerasList.Remove(info);
                }

                bUpdateUI = true;
            }

            // Existing entries are replaced by the freshly built ones, which hold the same status
            // object. Removing and re-adding moves the entry to the end of the list.
            foreach (DPBInfo dpbInfo in newList)
            {
                DPBInfo existing = CamerasList.FirstOrDefault(x => x.camera.uuid == dpbInfo.camera.uuid);
                if (existing == null)//new DPB
                {
                    // The clock is synced only once, when a uuid first appears; the result of
                    // SyncTime is not checked.
                    if (global_var.AutoSyncTime)
                    {
                        SyncTime(dpbInfo);
                    }

                    CamerasList.Add(dpbInfo);
                    bUpdateUI = true;
                }
                else//exist DPB
                {
                    // A change of webcam mode is the only difference in an already-listed camera
                    // that flags a UI refresh.
                    if (dpbInfo.camera.isWebcamMode != existing.camera.isWebcamMode)//DPB51, switch mode
                    {
                        dpbInfo.status.order = existing.status.order;
                        bUpdateUI = true;
                    }

                    CamerasList.Remove(existing);

                    CamerasList.Add(dpbInfo);
                }
            }

            // Each entry still at order -1 takes the lowest slot from 0 to 21 that no entry uses.
            // With orders 0 and 2 taken, a new camera gets 1. If all 22 slots are used, it stays
            // at -1. Entries earlier in the list are served first.
            foreach (DPBInfo dpbInfo in CamerasList)
            {
                if (dpbInfo.status.order < 0)
                {
                    for (int i = 0; i < 22; i++)
                    {
                        if (CamerasList.Any(device => device.status.order == i) == false)
                        {
                            dpbInfo.status.order = i;
                            break;
                        }
                    }
                }
            }

    
            FirmwareManager.GetAWSIniData(CamerasList);

            // The refresh flags are only raised, never lowered, here.
            if (bUpdateUI == true)
            {
                NewSettings.Refresh = true;
                NewTools.Refresh = true;
                WebCamTool.Refresh = true;
            }

            bUpdateUI = false;
        }


        public static ComboBoxItem selectCamera = new ComboBoxItem();

        /// <summary>
        /// Each call starts another 5000 ms timer whose ticks run on thread-pool threads, so
        /// calling it twice doubles the polling.
        /// </summary>
        public static void CheckBackUpStatus()
        {
            Timer aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            aTimer.Interval = 5000;
            aTimer.Enabled = true;
        }

        private static void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {

            // Iterates a snapshot copy, so a concurrent rescan that changes CamerasList does not
            // break the enumeration.
            List<DPBInfo> tempList = CamerasList.ToList();
            foreach (DPBInfo dpbInfo in tempList)
            {
                if (dpbInfo.status.isbusy == false)
                {
                    DPB dpb = dpbInfo.camera;


                    // A locked camera with diskStatus false gets no backup attempt. Otherwise,
                    // while isDoingBackup is set, every tick starts a background thread running
                    // Backup; Backup refreshes progress on each call and starts a new job only
                    // when none exists for the uuid.
                    if ((dpb.islock == true && dpb.diskStatus == false))
                    {
                    }
                    else if (dpbInfo.status.isDoingBackup == true)
                    {
                        new Thread(new ThreadStart(() =>
                        {
                            Thread.CurrentThread.IsBackground = true;
                            Backup(dpbInfo);
                        })).Start();

                    }


                    // HasGPSOfflineData is set before copying, so each status object attempts the
                    // copy once. It is false again for a new camera and after an auto format. The
                    // model decides between u-blox AssistNow and EPO data, and other models get
                    // nothing.
                    if (dpbInfo.status.isDoingBackup == false && dpb.islock == false) // lock device not supported GPS offline data feature
                    {
                        switch (dpb.model)
                        {
                            case "DB5051":
                            case "DB5052":
                            case "DPB60A":
                                // Upload GPS Offline data to SD card
                                if (!dpbInfo.status.HasGPSOfflineData)
                                {
                                    dpbInfo.status.HasGPSOfflineData = true;
                                    GPSAssistNow.copyAssistFilesToDPB(dpb.diskletter, GPSAssistNow.GPSDataType.UBloxAssistNow);
                                }
                                break;
                            case "DB5060":
                            case "DB5070":
                            case "DB5071":
                                if (!dpbInfo.status.HasGPSOfflineData)
                                {
                                    dpbInfo.status.HasGPSOfflineData = true;
                                    GPSAssistNow.copyAssistFilesToDPB(dpb.diskletter, GPSAssistNow.GPSDataType.EPOData);
                                }
                                break;
                            default: break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-camera state that the rescan, the timer, the backup threads and AutoFormat all read
        /// and write.
        /// </summary>
        public class DPBStatus
        {
            double backupprogress = 0;
            public DockingApp.BackUpProc.BackupProcStatus CurrentBackupProcStatus;
            public Boolean isDoingBackup = false;
            /// <summary>
            /// -1 means no display slot yet; the rescan assigns one.
            /// </summary>
            private int Order = -1;
            private string backFileName = "";
            private string currentCount = "";

            private Boolean IsUpgrading = false;
            private Boolean IsFormating = false;
            private Boolean IsSetting = false;
            private Boolean IsSwitchingToWebcam = false;
            private Boolean IsUnassign = false;

            private Boolean HasFormated = false;
            private Boolean HasSet = false;
            private Boolean HasUnassigned = false;
            public Boolean HasGPSOfflineData = false; 
            private DriveProBody.DPBClass.BackupStatus backupLEDStatus;

            public DriveProBody.DPBClass.BackupStatus BackupLEDStatus
            {
                get { return backupLEDStatus; }
                set { backupLEDStatus = value; }
            }

            /// <summary>
            /// IsUnassign is not part of the busy check.
            /// </summary>
            public Boolean isbusy
            {
                get
                {
                    return this.IsSetting || this.IsFormating || this.IsUpgrading || this.IsSwitchingToWebcam;
                }
            }

            public double BackupProgress
            {
                get { return backupprogress; }
                set { backupprogress = value; }
            }

            public string BackupFileName
            {
                get { return backFileName; }
                set { backFileName = value; }
            }

            public string CurrentCount
            {
                get { return currentCount; }
                set { currentCount = value; }
            }

            public string password = string.Empty;

            /// <summary>
            /// Starting a format latches HasFormated, and nothing shown resets it. This makes the
            /// post-backup auto format run at most once per status object.
            /// </summary>
            public Boolean isFormating
            {
                get { return IsFormating; }
                set
                {
                    if (value) HasFormated = true;
                    IsFormating = value;
                }
            }
            /// <summary>
            /// Starting a setting operation latches HasSet in the same way.
            /// </summary>
            public Boolean isSetting
            {
                get { return IsSetting; }
                set
                {
                    if (value) HasSet = true;
                    IsSetting = value;
                }
            }
            public Boolean isUpgrading
            {
                get { return IsUpgrading; }
                set
                {
                    IsUpgrading = value;
                }
            }
            public Boolean isSwitchingToWebcam
            {
                get { return IsSwitchingToWebcam; }
                set
                {
                    IsSwitchingToWebcam = value;
                }
            }

            public Boolean hasFormated
            {
                get { return HasFormated; }
            }
            public Boolean hasSet
            {
                get { return HasSet; }
            }
            public Boolean hasUnassigned
            {
                get { return HasUnassigned; }
            }

            public int order { get => Order; set => Order = value; }
        }

        public class DPBInfo
        {
            public DPB camera { get; set; }
            public DPBStatus status { get; set; }
            public Boolean isCustomizedFW { get; set; }  //"1.00.FF8" or "3.0.F25C.S"
            public Boolean isBindingSW { get; set; }
            public Boolean isSupportRussian { get; set; }
        }

        /// <summary>
        /// Item shown in a camera selector; ToString returns Text for display.
        /// </summary>
        public class ComboBoxItem
        {
            public string Text { get; set; }
            public int WaveInDeviceIndex { get; set; } = -1;
            public string MonikerString { get; set; }

            public string MicDeviceID { get; set; }

            public DPBInfo dpbInfo { get; set; }

            public override string ToString()
            {
                return Text;
            }

            private string UUID = "";
            /// <summary>
            /// An explicitly set uuid wins. While it is empty and dpbInfo is present, the camera's
            /// own uuid is returned, and setting "" restores that fallback.
            /// </summary>
            public string CameraUUID
            {
                get
                {
                    if (this.dpbInfo != null && this.UUID == "")
                    {
                        return this.dpbInfo.camera.uuid;
                    }
                    else
                    {
                        return this.UUID;
                    }
                }
                set { this.UUID = value; }
            }
        }



        /// <summary>
        /// Does nothing unless a backup is requested, the uuid is non-empty, the camera is not
        /// isOldDPB10 and diskStatus is true. A job is created only when no bookkeeping exists for
        /// the uuid and is queued only when init answers BackUpProc_Wait. The folder is named after
        /// the uuid when backupFolderType is "0", otherwise after the user label.
        /// </summary>
        public static void Backup(DPBInfo dpbInfo)
        {
            if (dpbInfo.status.isDoingBackup)
            {
                DPB dpb = dpbInfo.camera;

                if (string.IsNullOrEmpty(dpb.uuid))
                {
                    return;
                }

                // DB51 old fw && marketing phase do not support

                if (dpbInfo.camera.isOldDPB10)
                {
                    return;
                }

                System.Console.WriteLine(" Backup_BW_DoWork instance = " + dpb.uuid);

                if (dpb.diskStatus)
                {
                    if (!Backup_Thread.macAddressToDeviceInfo.ContainsKey(dpb.uuid))
                    {
                        dpbInfo.status.BackupProgress = 0;
                        // Gives the drive root as the letter plus a colon, for example "E:".
                        ThreadProcessData threadProcessData = new ThreadProcessData(dpb.diskletter + ":", dpb.uuid);

                        if (global_var.backupFolderType == "0")
                        {
                            threadProcessData.SetFolderName(dpb.uuid);
                        }
                        else
                        {
                            threadProcessData.SetFolderName(dpb.userlabel);
                        }

                        BackupProcStatus backupProcStatus = Backup_Thread.ThreadBackupInit(dpb.model, ref threadProcessData);

                        if (backupProcStatus == BackupProcStatus.BackUpProc_Wait)
                        {
                            Backup_ThreadPool(threadProcessData, dpbInfo);
                        }
                    }
                    dpbInfo.status.CurrentBackupProcStatus = checkBackupStatus(dpbInfo);
                }
            }
        }

        /// <summary>
        /// Maps the job state onto status fields and the LED value and returns the job state. It
        /// returns BackUpProc_Err when no job is recorded for the uuid, turning a Copying LED into
        /// Error.
        /// </summary>
        private static BackupProcStatus checkBackupStatus(DPBInfo dpbInfo)
        {
            DPB dpb = dpbInfo.camera;

            if (Backup_Thread.macAddressToDeviceInfo.TryGetValue(dpbInfo.camera.uuid, out BackUp_DeviceInfo backUpInfo))
            {
                BackupProcStatus backupProcStatus = backUpInfo.Status;
                switch (backupProcStatus)
                {
                    case BackupProcStatus.BackUpProc_DoWork:
                        dpbInfo.status.BackupProgress = backUpInfo.Progress;
                        dpbInfo.status.BackupFileName = backUpInfo.FileName;
                        dpbInfo.status.CurrentCount = backUpInfo.CompleteFileNum.ToString() + " / " + backUpInfo.TotalFile.ToString();
                        dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Copying;
                        break;
                    // Completion is written on a separate thread, so this call may still see the
                    // old LED value at the comparison below. With BackupAndFormat on, a
                    // not-yet-formatted camera is formatted and will get GPS data copied again
                    // afterwards.
                    case BackupProcStatus.BackUpProc_Cmplt:
                        if (dpbInfo.status.BackupLEDStatus != DriveProBody.DPBClass.BackupStatus.Finished)
                        {
                            new Thread(new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                dpbInfo.status.isDoingBackup = false;
                                dpbInfo.status.BackupProgress = 100;
                                dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Finished;
                                dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                            })).Start();
                        }
                        if (global_var.BackupAndFormat && !dpbInfo.status.hasFormated)
                        {
                            new Thread(new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                AutoFormat(dpbInfo);
                                dpbInfo.status.HasGPSOfflineData = false;
                            })).Start();
                        }
                        break;
                    case BackupProcStatus.BackUpProc_Unplugged:
                    case BackupProcStatus.BackUpProc_NoFile:
                        dpbInfo.status.isDoingBackup = false;
                        dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Finished;
                        break;
                    case BackupProcStatus.BackUpProc_Wait:
                        dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Standby;
                        break;
                    case BackupProcStatus.BackUpProc_None:
                        break;
                    // Any other state ends the backup and shows Error, keeping the file name from
                    // the job.
                    default:
                        dpbInfo.status.isDoingBackup = false;
                        dpbInfo.status.BackupFileName = backUpInfo.FileName;
                        dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Error;
                        break;
                }

                // The LED is pushed to the device only when it differs from the device's
                // backupStatus.
                if (dpb.backupStatus != dpbInfo.status.BackupLEDStatus)
                {
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }

                return backupProcStatus;
            }
            else
            {
                if (dpbInfo.status.BackupLEDStatus == DriveProBody.DPBClass.BackupStatus.Copying)
                {
                    dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Error;
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }
            }

            return BackupProcStatus.BackUpProc_Err;
        }

        /// <summary>
        /// Setting isFormating marks the camera busy, so timer ticks and rescan removals skip it,
        /// and latches hasFormated. It waits 2 s, runs a complete format on a pool task, using the
        /// stored password for a locked camera and null otherwise, then waits 5 s more before
        /// clearing busy.
        /// </summary>
        private async static void AutoFormat(DPBInfo dpbInfo)
        {
            dpbInfo.status.isFormating = true;
            await System.Threading.Tasks.Task.Delay(2000);
            if (dpbInfo.camera.islock == true)
            {
                string password = "";
                global_var.PasswordList.TryGetValue(dpbInfo.camera.uuid, out password);
                await System.Threading.Tasks.Task.Factory.StartNew(() => dpbInfo.camera.FormatDisk(password, isCompleteFormat: true));
            }
            else
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() => dpbInfo.camera.FormatDisk(null, isCompleteFormat: true));
            }

            await System.Threading.Tasks.Task.Delay(5000);
            dpbInfo.status.isFormating = false;
        }

        /// <summary>
        /// Sends local time and a TIME_ZONE parsed from the current offset's TimeSpan string, for
        /// example "08:00:00". Returns the device's answer.
        /// </summary>
        public static Boolean SyncTime(DPBInfo dpbInfo)
        {
            DateTime currentTime = DateTime.Now;
            TimeSpan timespan = TimeZoneHelper.getCurrentTimeSpan();
            DriveProBody.DPBClass.TIME_ZONE timezone = TimeZoneHelper.ParseIntoTIME_ZONE(timespan.ToString());
            return dpbInfo.camera.SetDateTime(currentTime, timezone);
        }

        private static void Backup_ThreadPool(ThreadProcessData threadProcessData, DPBInfo dpbInfo)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(o => DPB_Backup_DoWork_Proc(threadProcessData, dpbInfo));
        }

        /// <summary>
        /// The result starts as BackupThreadError, so an exception from the backup also ends with
        /// the LED set to Standby. A job that returns WaitLine gets Standby as well.
        /// </summary>
        private static void DPB_Backup_DoWork_Proc(ThreadProcessData threadProcessData, DPBInfo dpbInfo)
        {
            BackupThreadPoolStatus BackupRetVal = BackupThreadPoolStatus.BackupThreadError; ;
            DPB dpb = dpbInfo.camera;

            try
            {
                global_var.S.WaitOne();    // Cap the number of concurrent backup tasks here
                dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Copying;
                dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                BackupRetVal = Backup_Thread.ThreadBackup(threadProcessData);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                global_var.S.Release();    // Release the lock.
                if (BackupRetVal == BackupThreadPoolStatus.BackupThreadWaitLine || BackupRetVal == BackupThreadPoolStatus.BackupThreadError)
                {
                    dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Standby;
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }
            }

        }

    }
}
