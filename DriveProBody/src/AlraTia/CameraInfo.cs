/*
 * Holds one camera's identity, status and configuration as plain properties: identifiers, model
 * and firmware strings, battery and backup progress, capability and mode flags, storage sizes and
 * Wi-Fi station settings. Nearly every setter is internal, so values are filled in from inside
 * this assembly while outside callers only read them. passwordErrorCnt is the one property any
 * caller may also write. CameraSettings sends the uuid held here with every command it issues to
 * the device.
 */
using Renci.SshNet;

namespace DriveProBody.AlraTia
{
    public class CameraInfo
    {
        #region private member
        /// <summary>
        /// These three fields back the userid, category and uuid properties and start as empty
        /// strings, so those properties read as "" rather than null before anything is assigned.
        /// The other auto-implemented string properties start as null.
        /// </summary>
        private string UserID = "";
        private string Category = "";
        private string UUID = "";

        /// <summary>
        /// The path properties are internal for both get and set, so code outside this assembly can
        /// neither read nor change them.
        /// </summary>
        internal string mountPath { set; get; }
        internal string diskPath { set; get; }
        internal string genericPath { set; get; }
        #endregion

        #region Public member
        public int passwordErrorCnt { get; set; }

        public int cut { get; internal set; }
        public string uuid { get { return UUID; } internal set { UUID = value; } }
        public string model { get; internal set; }
        public string productname { get; internal set; }
        public string version { get; internal set; }
        public string userlabel { get; internal set; }
        public string userid { get { return UserID; } internal set { UserID = value; } }
        public string category { get { return Category; } internal set { Category = value; } }
        public int TEAMSYNC_GROUP { get; internal set; }
        public bool islock { get; internal set; }
        public bool diskStatus { get; internal set; }               //対応状態
        public bool chargingStatus { get; internal set; }
        public string batterylevel { get; internal set; }
        public string backupprogress { get; internal set; }

        public bool isSdCardStatusError { get; internal set; } = false;
        /// <summary>
        /// Connect動作するかを判別する条件として使用
        /// </summary>
        public bool isSupportWebcamMode { get; internal set; } = false;
        public DPBClass.BackupStatus backupStatus { get; internal set; }
        public bool isWebcamMode { get; internal set; }
        public bool isSwitchingToWebcam { get; internal set; }
        public bool isSupportRussian { get; internal set; } = false;
        public bool isBindingSW { get; internal set; } = false;
        public bool pwdremoveable { get; internal set; }            //パスワード削除の可否
        public bool resetable { get; internal set; }                //リセット可能条件
        public bool isCustomizedFW { get; internal set; } = false;        //サプライヤーFWかの判定
        public bool isOldDPB10 { get; internal set; }               //DPB10 BSP8960web ブートローダ更新が必要か判定
        /// <summary>
        /// RESERVEDSPACE and VIDEOSIZE start at -1, which stays distinct from any real non-negative
        /// size until a value is assigned.
        /// </summary>
        public double RESERVEDSPACE { get; internal set; } = -1;
        public double VIDEOSIZE { get; internal set; } = -1;
        public string STA_HOSTSSID { get; internal set; }           //Wi-Fi接続先SSID
        public string STA_HOSTPWD { get; internal set; }            //Wi-Fi接続先パスワード
        public string STA_STATIC_IPADDR { get; internal set; }      //Wi-Fi接続先IPアドレス
        #endregion
    }
}
