/*
 * Holds the state for one USB storage disk: its drive letter, controller and physical-drive
 * location, identifiers, drive details, firmware details and status flags. Instances sort by
 * instance ID with the same rules as Device_macUID, so a sorted list keeps disks without an
 * instance ID at the end. clear() returns most fields to a blank state.
 */
using System;
using System.IO;

namespace DockingApp
{
    public class DiskDriver_Parameter : IComparable
    {
		public string diskLetter;               // 硬碟符號		
		public string diskControllerName;	    // USB控制器名稱
        public string diskControllerPort;       // USB控制器位置
        public string diskPhysicalDrive;        // USB位置 PHYSICALDRIVE
        public string diskInstanceID;			// USB_Instance_ID
        public DriveInfo diskDrvCapacity;       // USB硬碟資料
        public string ModelName;                // Model Name		
		public bool isDeviceEncryption;			// 設備端是否有對資料加密
		public bool isReady;					// 磁碟可使用狀態
		public bool isLockStatus;				// 防拔鎖是否有解鎖
		public bool isNeedBackup;				// 設備資料是否已備份
		public bool isFormatBlock;				// 磁碟禁止使用
		public int DeviceActCmd;                // USB查詢設備，供內部使用
		public string UID;						// 取得磁碟管理系統的UID
		public string FWVersion;				// 取得FW版本
		public string UserLabel;				// 取得USB的硬碟標籤
        public string DeviceInfo_Name;	        // 取得設備相關資訊(給其他程式參考用)
		public string password;                 // 使用者密碼
		public int Usb_Insert_RetryCnt;			// 磁碟管理程式初始化時，USB磁碟尚未初始化問題。
		public bool isOldFirmware;				// USB的FW是否為舊版
		public uint clusterSize;                // Cluster size
		public bool isSupportRussian;			// Support Russian language or not
		public bool isBindingSW;				// Check whether current device is bound with other software
		public bool isCustomizedFW;			    // 是否為特別客製化的機型
		public int intVendorCmd;				// 內部相機確認命令
		public bool isReset;					// 重置
		public bool isFormat;					// 格式化

        /// <summary>
        /// Null or empty IDs go last: comparing "X" with "" returns -1, and two empty IDs return 0.
        /// Any other pair falls through to culture-sensitive string comparison.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            DiskDriver_Parameter driver = (DiskDriver_Parameter)obj;
            if (string.IsNullOrEmpty(driver.diskInstanceID) && string.IsNullOrEmpty(this.diskInstanceID)) { return 0; }
            if (string.IsNullOrEmpty(this.diskInstanceID)) { return 1; }
            else if (string.IsNullOrEmpty(driver.diskInstanceID)) { return -1; }
            return this.diskInstanceID.CompareTo(driver.diskInstanceID);   
        }

		/// <summary>
		/// 清除Struct 內容.
		/// </summary>
		public void clear()
        {
            // Fields not assigned below are password, isOldFirmware, clusterSize,
            // isSupportRussian, isReset and isFormat. They keep their earlier values across a
            // clear().
            diskLetter = "";
            diskControllerName = "";
            diskControllerPort = "";
            diskPhysicalDrive = "";
            diskInstanceID = "";
            // The drive details are set to null rather than emptied, so any read after clear()
            // needs a null check.
            diskDrvCapacity = null;
            ModelName = "";
            isDeviceEncryption = false;
            isReady = false;
            isFormatBlock = false;
            isNeedBackup = false;
            // The lock flag resets to true, not false, so a cleared entry counts as locked until
            // something sets it otherwise.
            isLockStatus = true;
            // -1 is the cleared value of the query command, which keeps it apart from zero or any
            // positive command value.
            DeviceActCmd = -1;
            FWVersion = "";
            UID = "";
            UserLabel = "";
            DeviceInfo_Name = "";
            Usb_Insert_RetryCnt = 0;
            isBindingSW = false;
            isCustomizedFW = false;
            intVendorCmd = 0;
		}
	}
}
