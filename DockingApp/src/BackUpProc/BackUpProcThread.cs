using System;
using System.Threading;

namespace DockingApp.BackUpProc
{

    /// <summary>
    /// 백업 트리거
    /// </summary>
    public enum BackupProcStatus : short
    {
        /// <summary>
        /// 드라이브 제거됨
        /// </summary>
        BackUpProc_Unplugged = -7,
        /// <summary>
        /// 복사할 용량이 부족함
        /// </summary>
        BackUpProc_NotEnoughSpace = -6,
        /// <summary>
        /// 파일을 찾을 수 없음
        /// </summary>
        BackUpProc_FileNotFound = -5,
        /// <summary>
        /// 디렉토리를 찾을 수 없음
        /// </summary>
        BackUpProc_DirectoryNotFound = -4,
        /// <summary>
        /// 목적지를 찾을 수 없음
        /// </summary>
        BackUpProc_DestinationNotFound = -3,
        /// <summary>
        /// 파일 없음
        /// </summary>
        BackUpProc_NoFile = -2,
        /// <summary>
        /// 오류 역전파
        /// </summary>
        BackUpProc_Err = -1,
        /// <summary>
        /// 초기 상태, 선언된 상황
        /// </summary>
        BackUpProc_None = 0,
        /// <summary>
        /// 디바이스 감지 상태
        /// </summary>
        BackUpProc_Wait = 2,
        /// <summary>
        /// 백업 진행중인 상태
        /// </summary>
        BackUpProc_DoWork = 3,
        /// <summary>
        /// While Status is this value, the setter drops every assignment except BackUpProc_Stop, so
        /// Stop is the only way out of it.
        /// </summary>
        BackUpProc_WaitStop = 4,
        /// <summary>
        ///  백업 중지 (Dispose 가능)
        /// </summary>
        BackUpProc_Stop = 5,
        /// <summary>
        /// 백업 완료 (Dispose 가능)
        /// </summary>
        BackUpProc_Cmplt = 6,
    }

    public enum BackupThreadPoolStatus : short
    {
        BackupThreadError = -1,
        /// <summary>
        /// This member is 0, so a ThreadPoolStatus never assigned reads as BackupThreadCmplete
        /// rather than BackupThreadNone.
        /// </summary>
        BackupThreadCmplete = 0,
        BackupThreadWaitLine = 1,
        BackupThreadStop = 2,
        BackupThreadNone = 3,
    }



    /// <summary>
    /// BackUpProc에 관한 정의 클래스
    /// </summary>
    public class BackUp_DeviceInfo
    {
        /// <summary>
        /// 백업 프로세스
        /// </summary>
        private BackupProcStatus m_status;
        /// <summary>
        /// 대기 중인 장치의 수
        /// </summary>
        private int m_waitingDevice;
        /// <summary>
        /// 완료된 파일 수
        /// </summary>
        private int m_completeFile;
        /// <summary>
        /// 전체 파일 수
        /// </summary>
        private int m_totalFile;
        /// <summary>
        /// 전체 파일 용량
        /// </summary>
        private long m_totalCapacity { get; set; }
        /// <summary>
        /// 완료된 파일 용량
        /// </summary>
        private long m_completeCapacity { get; set; }
        /// <summary>
        /// 백업 및 작업 스레드 상태
        /// </summary>
        private BackupThreadPoolStatus m_threadpool_status { get; set; }
        /// <summary>
        /// 백업 진행률
        /// </summary>
        private double m_progress { get; set; }
        /// <summary>
        /// 백업을 하고있음
        /// </summary>
        private bool isDoingBackup { get; set; }
        /// <summary>
        /// 진행중인 파일명
        /// </summary>
        private string m_fileName { get; set; }
        private string m_count { get; set; }

        /// <summary>
        /// 처방 이용자
        /// </summary>
        private string m_userName = "";

        /// <summary>
        /// 백업 캔슬용 토큰
        /// </summary>
        public CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();


        /// <summary>
        /// 생성자
        /// </summary>
        public BackUp_DeviceInfo()
        {
            // The constructor does not set ThreadPoolStatus or FileName, so they start as
            // BackupThreadCmplete and null.
            m_status = BackupProcStatus.BackUpProc_None;
            m_waitingDevice = 0;
            m_completeFile = 0;
            m_totalFile = 0;
            m_totalCapacity = 0;
            m_completeCapacity = 0;
            m_progress = 0;
            m_userName = "";
            isDoingBackup = false;
        }

        /// <summary>
        /// 백업 프로세스
        /// </summary>
        public BackupProcStatus Status
        {
            get
            {
                return m_status;
            }
            set
            {
                // 백업 중지 대기중일 경우 중지 외의 상태 변경은 무시
                if (m_status == BackupProcStatus.BackUpProc_WaitStop && value != BackupProcStatus.BackUpProc_Stop)
                {
                    // The dropped write is silent, so a caller that needs to know whether its
                    // value took effect must read Status back.
                    return;
                }
                m_status = value;
            }
        }
        /// <summary>
        /// 대기 중인 장치의 수
        /// </summary>
        public int WaitingDevice
        {
            get
            {
                return m_waitingDevice;
            }
            set
            {
                m_waitingDevice = value;
            }
        }
        /// <summary>
        /// 완료된 파일의 수
        /// </summary>
        public int CompleteFile
        {
            get
            {
                return m_completeFile;
            }
            set
            {
                m_completeFile = value;
            }
        }
        /// <summary>
        /// 전체 파일의 수
        /// </summary>
        public int TotalFile
        {
            get
            {
                return m_totalFile;
            }
            set
            {
                m_totalFile = value;
            }
        }

        /// <summary>
        /// 문서/촬영/처방 이용자
        /// </summary>
        public string UserName
        {
            get
            {
                return m_userName;
            }
            set
            {
                m_userName = value;
            }
        }


        /// <summary>
        /// 완료된 파일의 수
        /// </summary>
        public int CompleteFileNum
        {
            // This shares m_completeFile with CompleteFile, so writing either one changes both.
            get
            {
                return m_completeFile;
            }
            set
            {
                m_completeFile = value;
            }
        }
        /// <summary>
        /// 전체 파일 용량
        /// </summary>
        public long TotalCapacity
        {
            get
            {
                return m_totalCapacity;
            }
            set
            {
                m_totalCapacity = value;
            }
        }
        /// <summary>
        /// 완료된 파일 용량
        /// </summary>
        public long CompleteCapacity
        {
            get
            {
                return m_completeCapacity;
            }
            set
            {
                m_completeCapacity = value;
            }
        }
        /// <summary>
        /// 백업 진행률
        /// </summary>
        public double Progress
        {
            get
            {
                return m_progress;
            }
            // The value is stored as given, with no range check and no link to CompleteCapacity or
            // TotalCapacity.
            set
            {
                m_progress = value;
            }
        }
        /// <summary>
        /// 진행중인 파일명
        /// </summary>
        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                m_fileName = value;
            }
        }

        /// <summary>
        /// 백업을 하고있음
        /// </summary>
        public bool IsDoingBackup
        {
            get
            {
                return isDoingBackup;
            }
            set
            {
                isDoingBackup = value;
            }
        }

        /// <summary>
        /// 백업 및 작업 스레드 상태
        /// </summary>
        public BackupThreadPoolStatus ThreadPoolStatus
        {
            get
            {
                return m_threadpool_status;
            }
            set
            {
                m_threadpool_status = value;
            }
        }
        /// <summary>
        /// 작업 객체 종료 요청
        /// </summary>
        public void Cancel()
        {
            // This only signals the token and leaves Status unchanged. The source is created once
            // per instance and never replaced, so once cancelled, every later token read from it
            // stays cancelled.
            cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// 작업 객체 종료
        /// </summary>
        public void Dispose()
        {
            // Calling Cancel after this throws ObjectDisposedException, so dispose only when the
            // status is Stop or Cmplt, as the enum notes say. The class does not implement
            // IDisposable, so a using block cannot call this.
            cancellationTokenSource.Dispose();

        }
    }

    /// <summary>
    /// Per-device input for one backup run: the drive, network address, agent, category, folder and
    /// the video, EMR video, photo and audio file lists.
    /// </summary>
    public class ThreadProcessData
    {
        private string m_diskDriveName;
        private string m_macAddress;
        private string[] m_videoFileCollection;
        private string[] m_videoEMRFileCollection;
        private string[] m_photoFileCollection;
        private string[] m_audioFileCollection;
        private string m_agentID;
        private string m_category;
        private string m_foldername;

        /// <summary>
        /// The file lists start as empty arrays, so they can be enumerated before any setter runs.
        /// The folder name is not set here and stays null until SetFolderName is called.
        /// </summary>
        public ThreadProcessData(string diskDriveName = "", string macAddress = "")
        {
            m_diskDriveName = diskDriveName;
            m_macAddress = macAddress;
            m_agentID = "";
            m_category = "";
            m_videoFileCollection = new string[0];
            m_videoEMRFileCollection = new string[0];
            m_photoFileCollection = new string[0];
            m_audioFileCollection = new string[0];
        }

        public void SetDiskDriveName(string diskDriveName)
        {
            m_diskDriveName = diskDriveName;
        }
        public void SetMacAddress(string macAddress)
        {
            m_macAddress = macAddress;
        }
        public void SetAgentID(string agentID)
        {
            m_agentID = agentID;
        }
        public void SetCategory(string category)
        {
            m_category = category;
        }
        /// <summary>
        /// The setters keep the caller's array reference without copying it. Passing null makes the
        /// matching getter return null.
        /// </summary>
        public void SetVideoFileCollection(string[] videoFileCollection)
        {
            m_videoFileCollection = videoFileCollection;
        }
        public void SetVideoEMRFileCollection(string[] videoEMRFileCollection)
        {
            m_videoEMRFileCollection = videoEMRFileCollection;
        }
        public void SetPhotoFileCollection(string[] photoFileCollection)
        {
            m_photoFileCollection = photoFileCollection;
        }
        /// <summary>
        /// This replaces the audio list.
        /// </summary>
        public void SetAudioFileCollection(string[] audioFileCollection)
        {
            m_audioFileCollection = audioFileCollection;
        }
        public void SetFolderName(string folderName)
        {
            m_foldername = folderName;
        }
        public string GetDiskDriveName()
        {
            return m_diskDriveName;
        }
        public string GetMacAddress()
        {
            return m_macAddress;
        }
        public string GetAgentID()
        {
            return m_agentID;
        }
        public string GetCategory()
        {
            return m_category;
        }
        /// <summary>
        /// The getters return the stored array itself, so element changes made through it are seen
        /// by every holder of the same reference.
        /// </summary>
        public string[] GetVideoFileCollection()
        {
            return m_videoFileCollection;
        }
        public string[] GetVideoEMRFileCollection()
        {
            return m_videoEMRFileCollection;
        }
        public string[] GetPhotoFileCollection()
        {
            return m_photoFileCollection;
        }
        public string[] GetAudioFileCollection()
        {
            return m_audioFileCollection;
        }
        public string GetFolderName()
        {
            return m_foldername;
        }
    }
}
