/*
 * Exposes one device, addressed by the uuid stored in cameraInfo, as cached read-only properties
 * plus methods that send commands through the static DockSshCommand helpers. The properties read
 * from the shared CameraInfo object and fall back to fixed defaults when it is null. Most commands
 * pass cameraInfo.uuid to a DockSshCommand call and, only when that call reports success, write
 * the new value back into cameraInfo, so the cache follows the device. Recording settings are
 * forwarded to a CameraSettings object that the constructor points at the same CameraInfo.
 * Password-gated operations check the cached islock flag first, and several fetch device info with
 * TryGetDPBInfo before confirming the password.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO.Compression;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Web.Script.Serialization;
using System.Web;
using DriveProBody.AlraTia;

namespace DriveProBody
{
    namespace AlraTia
    {
        public class Camera
        {
            public Dictionary<string, int> dicSettings = null;

            public bool needUpdate = true;



            /// <summary>
            /// Shared cache of device state; the properties below read from it, and the methods
            /// write to it after successful commands.
            /// </summary>
            public CameraInfo cameraInfo = new CameraInfo(); // 相機的資訊

            public CameraSettings settings = new CameraSettings(); //相機的設定

            /// <summary>
            /// The settings object gets the same CameraInfo reference, so changes made through it
            /// and through this class land in one place. Assigning a new CameraInfo to the
            /// cameraInfo field later does not update settings.cameraInfo, so both must be
            /// reassigned together.
            /// </summary>
            public Camera() // Constructor
            {
                settings.cameraInfo = cameraInfo;
            }




            /// <summary>
            /// Getter returns -1 when there is no info object, so -1 means "unknown" rather than a
            /// count. The setter writes straight into the cache and sends nothing to the device.
            /// </summary>
            public int PasswordErrorCnt
            {
                get
                {

                    if (cameraInfo != null)
                    {
                        return cameraInfo.passwordErrorCnt;
                    }
                    else
                        return -1;
                }
                set
                {
                    cameraInfo.passwordErrorCnt = value;
                }

            }

            /// <summary>
            /// Private read of the cached cut value, with -1 when the info object is absent,
            /// following the same pattern as the public getters.
            /// </summary>
            int Cut
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.cut;
                    }
                    else
                        return -1;
                }
            }

            /// <summary>
            /// Model and ProductName both fall back to the literal "DPB" when no info object
            /// exists, so callers never get null from them.
            /// </summary>
            public string Model
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.model;
                    }
                    else
                        return "DPB";
                }
            }

            public string ProductName
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.productname;
                    }
                    else
                        return "DPB";
                }
            }


            /// <summary>
            /// Gives an empty string without info. Every DockSshCommand call in this class uses
            /// cameraInfo.uuid to choose the target device, so an empty or wrong uuid sends
            /// commands to no device or to another one.
            /// </summary>
            public string UUID
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.uuid;
                    }
                    else
                        return "";
                }

            }

            /// <summary>
            /// Falls back to the string "0" rather than null or empty, so version comparisons
            /// always get a value.
            /// </summary>
            public string Version
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.version;
                    }
                    else
                        return "0";
                }
            }


            /// <summary>
            /// DiskPath and MountPath return string.Empty when the info object is missing, and the
            /// cached string otherwise, which may itself be null.
            /// </summary>
            public string DiskPath
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.diskPath;
                    }
                    else
                        return string.Empty;
                }
            }

            public string MountPath
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.mountPath;
                    }
                    else
                        return string.Empty;
                }
            }

            /// <summary>
            /// Getter shows the uuid when no custom label is cached. For example, with userlabel
            /// null and uuid "X1", it returns "X1".
            /// </summary>
            public string UserLabel
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        if (cameraInfo.userlabel != null)
                            return cameraInfo.userlabel;
                        else
                            return cameraInfo.uuid;
                    }
                    else
                        return string.Empty;
                }
                // The setter pushes the label to the device through SetUserlabel and updates the
                // cache only if the device accepts it. On failure the old label stays, and no
                // exception reaches the caller.
                set
                {
                    if (SetUserlabel(value))
                        cameraInfo.userlabel = value;
                }
            }

            /// <summary>
            /// Returns null, not an empty string, without info. Callers must tell "no info" from
            /// "no user id set" by checking cameraInfo themselves.
            /// </summary>
            public string userid
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.userid;
                    }
                    else
                        return null;
                }
            }

            public string Category
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.category;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// StationHostSSID, StationHostPWD and StationStaticIPAddr only read cached values.
            /// Nothing here queries the device or sets these fields.
            /// </summary>
            public string StationHostSSID
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.STA_HOSTSSID;
                    }
                    else
                        return null;
                }
            }

            public string StationHostPWD
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.STA_HOSTPWD;
                    }
                    else
                        return null;
                }
            }

            public string StationStaticIPAddr
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.STA_STATIC_IPADDR;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Cached sync group, updated by SetTeamSyncGroup on success. The value is -1 when no
            /// info object exists.
            /// </summary>
            public int TeamSyncGroup
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.TEAMSYNC_GROUP;
                    }
                    else
                        return -1;
                }
            }

            /// <summary>
            /// Cached lock flag. FirmwareUpgrade, ResetCameraSettings, FormatDisk and the
            /// TurnPassword methods branch on cameraInfo.islock directly, not through this
            /// property.
            /// </summary>
            public bool IsLock
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.islock;
                    }
                    else
                        return false;
                }
            }

            public bool PasswordRemovable
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.pwdremoveable;
                    }
                    else
                        return false;
                }
            }

            public bool CameraSettingsResetable
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.resetable;
                    }
                    else
                        return false;
                }
            }



            /// <summary>
            /// When the camera is neither locked nor password-removable, this returns true without
            /// looking at the cache. Otherwise it returns the cached diskStatus, which
            /// GetDiskStatus refreshes.
            /// </summary>
            public bool diskStatus
            {
                get
                {
                    // Example: IsLock false and PasswordRemovable false give true at once. IsLock
                    // true reads cameraInfo.diskStatus.
                    if (!IsLock && !PasswordRemovable)
                        return true;
                    else
                    {
                        if (cameraInfo != null)
                        {
                            return cameraInfo.diskStatus;
                        }
                        else
                        {
                            return GetDiskStatus();
                        }
                    }
                }
            }


            /// <summary>
            /// 查詢充電狀態
            /// </summary>
            public bool chargingStatus
            {
                get
                {
                    // Reads only the cached flag and, unlike the other getters, has no null
                    // fallback for cameraInfo.
                    return cameraInfo.chargingStatus;
                }
            }

            /// <summary>
            /// Returns the cached status when info exists. Otherwise it returns whatever
            /// GetBackupStatus put into its out value, whether or not that call succeeded.
            /// </summary>
            public DPBClass.BackupStatus backupStatus
            {
                get
                {
                    DPBClass.BackupStatus status = new DPBClass.BackupStatus();
                    if (cameraInfo != null)
                    {
                        return cameraInfo.backupStatus;
                    }
                    else
                    {
                        GetBackupStatus(out status);
                        return status;
                    }
                }
            }

            /// <summary>
            /// reservedSpace and videoSize show the values last stored by
            /// UpdateReservedSpace_VideoSize, or -1 when cameraInfo is null.
            /// </summary>
            public double reservedSpace
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.RESERVEDSPACE;
                    }
                    else
                        return -1;
                }
            }

            public double videoSize
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.VIDEOSIZE;
                    }
                    else
                        return -1;
                }
            }


            #region cameraInfo

            /// <summary>
            /// The flags in this region are plain cache reads that default to false without an info
            /// object.
            /// </summary>
            public bool isOldDPB10
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.isOldDPB10;
                    }
                    else
                        return false;
                }
            }

            public bool isWebcamMode
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.isWebcamMode;
                    }
                    else
                        return false;
                }
            }

            public bool isSdCardStatusError
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.isSdCardStatusError;
                    }
                    else
                        return false;
                }
            }

            public bool isSupportWebcamMode
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return cameraInfo.isSupportWebcamMode;
                    }
                    else
                        return false;
                }
            }

            /// <summary>
            /// True when EIS and AUTOMODE are not both negative, or when POWERSAVING is
            /// non-negative. Example: EIS -1, AUTOMODE -1, POWERSAVING 0 gives false for the first
            /// clause and true for the second, so the result is true. The check guards on
            /// cameraInfo but reads the values from settings.
            /// </summary>
            public bool isSupportSpecialMode
            {
                get
                {
                    if (cameraInfo != null)
                    {
                        return !(settings.EIS < 0 && settings.AUTOMODE < 0) || !(settings.POWERSAVING < 0);
                    }
                    else
                        return false;
                }
            }

            #endregion

            /// <summary>
            /// 取得卡片是隱藏磁區或開啟磁區。
            /// </summary>
            /// <returns></returns>
            public bool GetDiskStatus()
            {
                try
                {
                    // The result starts as false, and getDiskStatus may overwrite it through the
                    // ref.
                    bool diskStatus = false;
                    bool result = DockSshCommand.getDiskStatus(cameraInfo.uuid, ref diskStatus);
                    // The cache changes only on success. The returned value is whatever the ref
                    // variable holds after the call, even if the call failed.
                    if (result)
                    {
                        cameraInfo.diskStatus = diskStatus;
                    }
                    return diskStatus;
                }
                catch 
                {
                    // Any exception, including a null cameraInfo, is swallowed and reported as a
                    // hidden or false status.
                    return false;
                }
            }

            /// <summary>
            /// 取得相機的備份狀況
            /// </summary>
            public bool GetBackupStatus(out DPBClass.BackupStatus value)
            {
                try
                {
                    // The out value is passed to the caller even when result is false, but only a
                    // successful result is copied into the cache.
                    bool result = DockSshCommand.getBackupStatus(cameraInfo.uuid, out value);
                    if (result)
                    {
                        cameraInfo.backupStatus = value;
                    }
                    return result;
                }
                catch 
                {
                    // On exception the status is the enum's zero member, which the SetBackupStatus
                    // docs list as state 0. Callers must check the returned bool before trusting
                    // the value.
                    value = 0; 
                    return false;
                }
                
            }

            /// <summary>
            /// 取得日期與時間
            /// </summary>
            public string GetDateTime()
            {
                try
                {
                    // An empty string is returned for both a failed call and an exception, so
                    // callers cannot tell failure from an empty device reply.
                    string dateTime = "";
                    bool result = DockSshCommand.getDateTime(cameraInfo.uuid, ref dateTime);
                    if (result)
                    {
                        return dateTime;
                    }
                    return string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
               
            }

            /// <summary>
            /// 取得備份空間與單一影片大小
            /// </summary>
            public bool UpdateReservedSpace_VideoSize()
            {
                try
                {
                    double reservedSpace = 0;
                    double videoSize = 0;
                    // Both sizes are fetched in one command and stored together. A partial update
                    // of the cache never happens on the success path.
                    bool result = DockSshCommand.getReservedSpace_VideoSize(cameraInfo.uuid, ref reservedSpace, ref videoSize);
                    if (result)
                    {
                        cameraInfo.RESERVEDSPACE = reservedSpace;
                        cameraInfo.VIDEOSIZE = videoSize;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }

            }

            /// <summary>
            /// 設定使用自定卡片名稱
            /// </summary>
            /// <param name="userlabel"> 要設定為... </param>
            public bool SetUserlabel(string userlabel)
            {
                try
                {
                    // The cache is updated only after the device accepts the label. The UserLabel
                    // setter depends on this return value to decide whether to update the cache.
                    bool result = DockSshCommand.setUserlabel(cameraInfo.uuid, userlabel);
                    if (result)
                    {
                        cameraInfo.userlabel = userlabel;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// 設定 User ID
            /// </summary>
            /// <param name="UserID"> 要設定為... </param>
            public bool SetMetaDataUserID(string UserID)
            {
                try
                {
                    // Same write-then-cache pattern as SetUserlabel. Both this method and
                    // SetMetaDataUserIDByHTTP store the id in cameraInfo.userid, so the cache does
                    // not record which route set it.
                    bool result = DockSshCommand.setMetaDataUserID(cameraInfo.uuid, UserID);
                    if (result)
                    {
                        cameraInfo.userid = UserID;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
            }

            public bool SetMetaDataUserIDByHTTP(string UserID)
            {
                try
                {
                    // Sends the id through the HTTP variant of the DockSshCommand helper. Apart
                    // from that the flow matches SetMetaDataUserID.
                    bool result = DockSshCommand.setMetaDataUserIDByHTTP(cameraInfo.uuid, UserID);
                    if (result)
                    {
                        cameraInfo.userid = UserID;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
            }


            /// <summary>
            /// 設定分類標記
            /// </summary>
            /// <param name="Category"> 要設定為... </param>
            public bool SetMetaDataCategory(string Category)
            {
                try
                {
                    bool result = DockSshCommand.setMetaDataCategory(cameraInfo.uuid, Category);
                    if (result)
                    {
                        cameraInfo.category = Category;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }

            }

            /// <summary>
            /// 設定同步錄影組別
            /// </summary>
            /// <param name="Group"> 要設定為第幾組 </param>
            public bool SetTeamSyncGroup(int Group)
            {
                try
                {
                    // The group number is sent as given. What range is accepted is up to the
                    // device, and the cache takes the value only on success.
                    bool result = DockSshCommand.setTeamSyncGroup(cameraInfo.uuid, Group);
                    if (result)
                    {
                        cameraInfo.TEAMSYNC_GROUP = Group;
                    }
                    return result;
                }
                catch
                {
                    return false;
                }

            }


            /// <summary>
            /// 設定相機的備份狀況
            /// </summary>
            /// <param name="value">
            /// 0：支援安全抽取
            /// 1：相機備份成功
            /// 2：相機備份失敗
            /// 3：相機備份停止
            /// 4：相機備份成功，但有警告須處理
            /// 5：相機備份失敗，但警告訊息已被清空
            /// </param>
            public bool SetBackupStatus(DPBClass.BackupStatus value)
            {
                // This has no try/catch and no cache update, unlike the getters. Exceptions from
                // DockSshCommand reach the caller, and cameraInfo.backupStatus stays as last read.
                return DockSshCommand.setbackupstatus(cameraInfo.uuid, value);
            }

            /// <summary>
            /// 設定日期與時間
            /// </summary>
            /// <param name="datetime"> 要設定為... </param>
            public bool SetDateTime(DateTime? datetime)
            {
                // A null datetime is forwarded unchanged. Any exception propagates because there
                // is no try/catch.
                return DockSshCommand.setDateTime(cameraInfo.uuid, datetime);
            }

            /// <summary>
            /// 設定日期與時間(共 17 時區)
            /// </summary>
            /// <param name="datetime">要設定為...</param>
            /// <param name="timeZone">選擇時區</param>
            /// <returns></returns>
            public bool SetDateTime(DateTime? datetime, DPBClass.TIME_ZONE timeZone)
            {
                // This overload also sends a time zone, whereas SetTimeZone goes through the
                // settings object instead.
                return DockSshCommand.setDateTime(cameraInfo.uuid, datetime, timeZone);
            }



            /// <summary>
            /// 搜索相機
            /// </summary>
            public bool FindDevice()
            {
                // FindDevice and FindDeviceByHTTP return the helper's result directly. Exceptions
                // are not caught here.
                return DockSshCommand.findDevice(cameraInfo.uuid);
            }

            public bool FindDeviceByHTTP()
            {
                return DockSshCommand.findDeviceByHTTP(cameraInfo.uuid);
            }


            /// <summary>
            /// 將相機重新啟動
            /// </summary>
            public bool Reboot()
            {
                try
                {
                    // Exceptions are turned into false, so a reboot that throws and one the device
                    // rejects look the same.
                    bool result = DockSshCommand.reboot(cameraInfo.uuid);
                    if (result)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
                
            }

            /// <summary>
            /// 回復原廠設定
            /// </summary>
            /// <param name="isCompleteFormat">
            /// 是否執行完全的初始化。
            /// true : 是 (預設為真)。
            /// false : 不是。
            /// </param>
            public bool ResetToFactory(bool isCompleteFormat = true)
            {
                try
                {
                    // The reboot is attempted only after resetAll succeeds, and the final result
                    // is the reboot's result.
                    bool result = DockSshCommand.resetAll(cameraInfo.uuid, isCompleteFormat);
                    if (result)
                    {
                        // Blocks the calling thread for 20000 ms (20 seconds) between the reset
                        // and the reboot, so a call takes at least that long on success. Avoid
                        // calling it from a UI thread.
                        System.Threading.Thread.Sleep(20000);
                        result = DockSshCommand.reboot(cameraInfo.uuid);
                        if (result)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            ///  確認密碼
            /// </summary>
            /// <param name="Password"> 相機密碼 </param>
            public bool ConfirmPassword(string Password)
            {
                DPD6N info = new DPD6N();
                Camera dockedCamera = new Camera();
                // Device info must load first. If TryGetDPBInfo fails, the method returns false
                // without ever sending the password.
                if (!DockSshCommand.TryGetDPBInfo(cameraInfo.uuid, out info, out dockedCamera))
                {
                    return false;
                }
                return DockSshCommand.confirmPassword(cameraInfo.uuid, Password, info, dockedCamera, null, null);
            }

            /// <summary>
            ///  更改相機密碼
            /// </summary>
            /// <param name="OriginalPassword"> 原本設定的密碼 </param>
            /// <param name="NewPassword"> 要設定為... </param>
            public bool ChangePassword(string OriginalPassword, string NewPassword)
            {
                return DockSshCommand.changePassword(cameraInfo.uuid, OriginalPassword, NewPassword);
            }

            /// <summary>
            /// 開啟相機密碼
            /// </summary>
            /// <param name="NewPassword"> 要設定為... </param>
            public bool TurnPasswordOn(string NewPassword)
            {
                try
                {
                    // A camera that is already locked is refused here. A new password on a locked
                    // camera goes through ChangePassword instead.
                    if (cameraInfo.islock)
                    {
                        return false;
                    }

                    DPD6N info = new DPD6N();
                    Camera dockedCamera = new Camera();
                    // The result of the info lookup is ignored here. turnPasswordOn gets whatever
                    // info and dockedCamera came back, even on failure.
                    DockSshCommand.TryGetDPBInfo(cameraInfo.uuid, out info, out dockedCamera);
                    // The cached islock flag is not changed by this method. It only reports the
                    // device result, and any exception becomes false.
                    bool result = DockSshCommand.turnPasswordOn(cameraInfo.uuid, NewPassword, info, dockedCamera);
                    if (result)
                    {
                        return true;
                    }
                    return false;
                }
                catch 
                {
                    return false;
                }
               
            }

            /// <summary>
            /// 關閉相機密碼
            /// </summary>
            /// <param name="OriginalPassword"> 原本設定的密碼 </param>
            public bool TurnPasswordOff(string OriginalPassword)
            {
                try
                {
                    // Only a locked camera can have its password turned off. An unlocked one
                    // returns false at once.
                    if (!cameraInfo.islock)
                    {
                        return false;
                    }
                    DPD6N info = new DPD6N();
                    Camera dockedCamera = new Camera();
                    // As in TurnPasswordOn, the success of the info lookup is not checked before
                    // turnPasswordOff runs.
                    DockSshCommand.TryGetDPBInfo(cameraInfo.uuid, out info, out dockedCamera);
                    bool result = DockSshCommand.turnPasswordOff(cameraInfo.uuid, OriginalPassword, info, dockedCamera, null);
                    if (result)
                    {
                        return true;
                    }
                    return false;
                }
                catch 
                {

                    return false;
                }
                
            }


            /// <summary>
            /// 韌體更新(開放 App/Lib 使用 Zip 時)
            /// </summary>
            /// <param name="sourcePath">韌體路徑</param>
            /// <param name="Password">相機密碼</param>
            public bool UpgradeFWByZip(string sourcePath, string Password = null)
            {
                // The zip is decompressed before the lock check, so a locked camera with no usable
                // password still has its zip processed and then returns false.
                if (DockSshCommand.DecompressFWZipWithPwd(cameraInfo.uuid, sourcePath))
                {
                    if (!cameraInfo.islock)
                    {
                        // An unlocked camera upgrades with a null password, and this two-argument
                        // call takes no source path after decompression.
                        return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, (string)null);
                    }
                    else if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                    {
                        // A locked camera needs a password that is not null, empty or
                        // whitespace-only. For example, "   " fails the IsNullOrWhiteSpace check
                        // and the method returns false without upgrading.
                        return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, Password);
                    }
                }
                return false;
            }

            /// <summary>
            ///  韌體更新
            /// </summary>
            /// <param name="sourcePath"> 韌體路徑 </param>
            /// <param name="Password"> 相機密碼 </param>
            public bool FirmwareUpgrade(string sourcePath, string Password = null)
            {
                // The lock gate is the same as in UpgradeFWByZip. Unlocked sends a null password,
                // and locked requires a non-blank password or returns false.
                if (!cameraInfo.islock)
                {
                    return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, sourcePath, (string)null);
                }
                else if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                {
                    return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, sourcePath, Password);
                }

                return false;
            }

            /// <summary>
            /// 韌體更新
            /// </summary>
            /// <param name="sourceArray">韌體的 Byte[]</param>
            /// <param name="Password">相機密碼</param>
            public bool FirmwareUpgrade(byte[] sourceArray, string Password = null)
            {
                // This byte[] overload uses the same lock and password rules as the path overload.
                // Only the firmware source differs.
                if (!cameraInfo.islock)
                {
                    return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, sourceArray, (string)null);
                }
                else if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                {
                    return DockSshCommand.firmwareUpgrade(cameraInfo.uuid, sourceArray, Password);
                }

                return false;
            }

            /// <summary>
            /// 重設相機設定
            /// </summary>
            /// <param name="Password"> 相機密碼 </param>
            public bool ResetCameraSettings(string Password = null)
            {
                // Unlocked path: reset, then reboot. A failed reset returns false without a
                // reboot, and a successful reset returns the reboot result.
                if (!cameraInfo.islock)
                {
                    if (DockSshCommand.reset(cameraInfo.uuid))
                    {
                        return DockSshCommand.reboot(cameraInfo.uuid);
                    }
                }
                else
                {
                    // Locked path: the password must be non-blank and confirmed by the device
                    // before the reset, and the result of the info lookup is ignored.
                    if (!string.IsNullOrEmpty(Password) && !string.IsNullOrWhiteSpace(Password))
                    {
                        DPD6N info = new DPD6N();
                        Camera dockedCamera = new Camera();
                        DockSshCommand.TryGetDPBInfo(cameraInfo.uuid, out info, out dockedCamera);
                        if (DockSshCommand.confirmPassword(cameraInfo.uuid, Password, info, dockedCamera, null, null))
                        {
                            if (DockSshCommand.reset(cameraInfo.uuid))
                            {
                                return DockSshCommand.reboot(cameraInfo.uuid);
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// 格式化 (有密碼的話，可以輸入密碼) 
            /// </summary>
            /// <param name="Password"> 相機密碼 </param>
            /// <param name="isCompleteFormat">
            /// 是否執行完全的初始化。
            /// true : 是 (預設為真)。
            /// false : 不是。
            /// </param>
            public bool FormatDisk(string Password = null, bool isCompleteFormat = true)
            {
                if (!cameraInfo.islock)
                {
                    // Format is followed by a fixed 20000 ms blocking wait and then a reboot. The
                    // method returns the reboot result, or false if the format fails.
                    if (DockSshCommand.format(cameraInfo.uuid, isCompleteFormat))
                    {
                        System.Threading.Thread.Sleep(20000);
                        return DockSshCommand.reboot(cameraInfo.uuid);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Password) || !string.IsNullOrWhiteSpace(Password))
                    {
                        // The password is confirmed on the device before formatting. As in
                        // ResetCameraSettings, the info lookup result is not checked.
                        DPD6N info = new DPD6N();
                        Camera dockedCamera = new Camera();
                        DockSshCommand.TryGetDPBInfo(cameraInfo.uuid, out info, out dockedCamera);
                        if (DockSshCommand.confirmPassword(cameraInfo.uuid, Password, info, dockedCamera, null, null))
                        {
                            if (DockSshCommand.format(cameraInfo.uuid, isCompleteFormat))
                            {
                                // The same 20-second blocking pause as the unlocked path, before
                                // the reboot.
                                System.Threading.Thread.Sleep(20000);
                                return DockSshCommand.reboot(cameraInfo.uuid);
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// 於相機解鎖狀態下恢復磁區顯示
            /// </summary>
            /// <param name="Password">相機密碼</param>
            public bool SetDiskVisible(string Password, bool writeable = true)
            {
                // Sends showStorage with true to make the storage visible. Neither this method nor
                // SetDiskHidden checks islock locally, and the password is passed to the device as
                // given.
                bool result = DockSshCommand.showStorage(cameraInfo.uuid, Password, true);
                return result;
            }

            /// <summary>
            /// 隱藏磁區
            /// </summary>
            /// <param name="Password"> 相機密碼 </param>
            public bool SetDiskHidden(string Password)
            {
                // The same call as SetDiskVisible but with false, which hides the storage.
                return DockSshCommand.showStorage(cameraInfo.uuid, Password, false);
            }

            /// <summary>
            /// 要求相機傳送設定
            /// </summary>
            public bool GetSettings(DPBClass.EnumSettings cmdName)
            {
                // Requests one setting group by enum through the shared CameraSettings object.
                // Every Set method below forwards the same way and returns its bool unchanged.
                return settings.GetSettings(cmdName);
            }

            /// <summary>
            /// 影片解析度
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetResolution(DPBClass.RESOLUTION value)
            {
                // Only forwards. Validation, the device command and any cache update happen inside
                // CameraSettings.
                return settings.SetResolution(value);
            }

            /// <summary>
            /// 影片長度
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetVideoLength(DPBClass.VIDEOLENGTH value)
            {
                return settings.SetVideoLength(value);
            }

            /// <summary>
            /// 預錄時間
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetBufferVideoLength(DPBClass.BUFFERLENGTH value)
            {
                return settings.SetBufferVideoLength(value);
            }

            /// <summary>
            /// 循環錄影
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetLoopRecord(DPBClass.IsEnableStatement value)
            {
                // IsEnableStatement is the on/off type used by every toggle setting here.
                return settings.SetLoopRecord(value);
            }

            /// <summary>
            ///　影片時間戳記
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetVideoStamp(DPBClass.IsEnableStatement value)
            {
                return settings.SetVideoStamp(value);
            }

            /// <summary>
            /// 浮水印
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetWaterMark(DPBClass.IsEnableStatement value)
            {
                return settings.SetWaterMark(value);
            }

            /// <summary>
            /// 電子影像穩定器
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetEIS(DPBClass.IsEnableStatement value)
            {
                // EIS feeds isSupportSpecialMode, which reads settings.EIS from the same object
                // this call goes through.
                return settings.SetEIS(value);
            }

            /// <summary>
            /// 時間格式
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetTimeFormat(DPBClass.TIMEFORMAT value)
            {
                return settings.SetTimeFormat(value);
            }

            /// <summary>
            /// 日期格式
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetDateFormat(DPBClass.DATEFORMAT value)
            {
                return settings.SetDateFormat(value);
            }

            /// <summary>
            /// 麥克風
            /// </summary>
            /// <param name="value">要設定為...</param>
            // 參數 false 是關閉；true 是開啟。
            public bool SetMicrophone(DPBClass.IsEnableStatement value)
            {
                return settings.SetMicrophone(value);
            }

            /// <summary>
            /// 光源頻率
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetLightFrequency(DPBClass.LIGHTFREQ value)
            {
                return settings.SetLightFrequency(value);
            }

            /// <summary>
            /// 夜視系統
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetIRStatus(DPBClass.IRSWITCH value)
            {
                return settings.SetIRStatus(value);
            }

            /// <summary>
            /// 相機蜂鳴器
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetBuzzerStatus(DPBClass.IsEnableStatement value)
            {
                return settings.SetBuzzerStatus(value);
            }

            /// <summary>
            /// 相機震動
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetVibratorStatus(DPBClass.IsEnableStatement value)
            {
                return settings.SetVibratorStatus(value);
            }

            /// <summary>
            /// 狀態顯示燈號
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetLEDStatus(DPBClass.IsEnableStatement value)
            {
                return settings.SetLEDStatus(value);
            }

            /// <summary>
            /// 隱藏模式
            /// </summary>
            /// <param name="value">要設定為...</param>
            // false 是關閉；true 是開啟。
            public bool SetStealthMode(DPBClass.IsEnableStatement value)
            {
                return settings.SetStealthMode(value);
            }

            /// <summary>
            /// 預設錄影模式
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetDefaultRecordingMode(DPBClass.RECORDINGMODE value)
            {
                return settings.SetDefaultRecordingMode(value);
            }

            /// <summary>
            /// 啟用/關閉 相機重設功能按鈕
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetResetFunctionButton(DPBClass.IsEnableStatement value)
            {
                return settings.SetResetFunctionButton(value);
            }

            /// <summary>
            /// 語音錄音
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetVoiceRecording(DPBClass.IsEnableStatement value)
            {
                return settings.SetVoiceRecording(value);
            }

            /// <summary>
            /// 語音錄音之取樣率
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetVoiceRecordingSR(DPBClass.VOICE_SAMPLERATE value)
            {
                return settings.SetVoiceRecordingSR(value);
            }

            /// <summary>
            /// 開啟/關閉 影像翻轉功能
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetImageFilp(DPBClass.IsEnableStatement value)
            {
                return settings.SetImageFilp(value);
            }

            /// <summary>
            /// 空間加速 G 點感測偵測器
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetGyroStatus(DPBClass.GYROSTATUS value)
            {
                // Gyro status takes its own enum rather than an on/off toggle, and is forwarded
                // unchanged.
                return settings.SetGyroStatus( value);
            }


            /// <summary>
            /// WIFI 頻段
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetWiFiFreqBands(DPBClass.WIFI_FREQBANDS value)
            {
                return settings.SetWiFiFreqBands(value);
            }

            /// <summary>
            /// 時區
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetTimeZone(DPBClass.TIME_ZONE value)
            {
                // Sets only the time zone through settings. To set the date and time together with
                // a time zone, use SetDateTime(datetime, timeZone).
                return settings.SetTimeZone(value);
            }

            /// <summary>
            /// 同步錄影
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetTeamSync(DPBClass.IsEnableStatement value)
            {
                return settings.SetTeamSync(value);
            }

            /// <summary>
            /// 設備觸發觸發主機關閉
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetBLETriggerHost(DPBClass.IsEnableStatement value)
            {
                // Forwarded to the settings object like the other toggles, with no local state
                // change.
                return settings.SetBLETriggerHost(value);
            }
            
            /// <summary>
            /// 影片檔案格式
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetFileFormat(DPBClass.FILEFORMAT value)
            {
                // Only forwards the file format enum. The bool comes straight from CameraSettings.
                return settings.SetFileFormat(value);

            }

            /// <summary>
            /// 預錄音訊
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetBufferAudioStatus(DPBClass.IsEnableStatement value)
            {
                return settings.SetBufferAudioStatus(value);

            }

            /// <summary>
            /// GPS 定位
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetGPSStatus(DPBClass.IsEnableStatement value)
            {
                // GPS and Bluetooth toggles follow the same forward-only pattern.
                return settings.SetGPSStatus(value);
            }

            /// <summary>
            /// 藍牙
            /// </summary>
            /// <param name="value">要設定為...</param>
            public bool SetBlueToothStatus(DPBClass.IsEnableStatement value)
            {
                return settings.SetBlueToothStatus(value);
            }

            /// <summary>
            /// isSupportSpecialMode reads settings.AUTOMODE from the same settings object this call
            /// goes through.
            /// </summary>
            public bool SetAutoMode(DPBClass.IsEnableStatement value)
            {
                return settings.SetAutoMode(value);
            }

            /// <summary>
            /// isSupportSpecialMode also reads settings.POWERSAVING, and a non-negative value alone
            /// makes it true.
            /// </summary>
            public bool SetPowerSaving(DPBClass.IsEnableStatement value)
            {
                return settings.SetPowerSaving(value);
            }
        }    
    }
}
