/*
 * Copies recordings from a device's mounted drive into a per-device folder under the backup path
 * and records each copied file in a SQLite DATA table. ThreadBackupInit runs first for a device.
 * It registers the device in the shared macAddressToDeviceInfo dictionary, builds the source
 * folders from the product model, stores the file lists in the ThreadProcessData and appends the
 * MAC address to global_var.deviceWaitingList. ThreadBackup then waits for the device to reach the
 * head of that list and copies event, video, photo and audio files, in that order, through
 * DoBackupFiles and Copy. Stop2Backup cancels a running copy or drops a queued device. Status,
 * counters and progress live on the dictionary entries, which are changed in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sentry;
using Microsoft.AppCenter.Crashes;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using TSMetaLib;

namespace DockingApp.BackUpProc
{
	/// <summary>
	/// Every member is static, so paths, locks, the database object and device state are shared by
	/// all devices and threads using the class.
	/// </summary>
	public class Backup_Thread
	{
		/// <summary>
		/// Win32 error codes. DoBackupFiles compares them with the low 16 bits of an exception's
		/// HResult to choose the failure status.
		/// </summary>
		private const int ERROR_HANDLE_DISK_FULL = 39;
		private const int ERROR_DISK_FULL = 112;
		private const int ERROR_DESPATH_NOT_EXIST = 433;

		/// <summary>
		/// Root folder names on the device drive for each model family. The _EMR roots hold event
		/// recordings in a VIDEO subfolder.
		/// </summary>
		const string DPB10_ROOT = "DPB10" ;
		const string DPB20_ROOT = "DPB20" ;
		const string DPB52_ROOT = "DPB52" ;

		const string DPB30_ROOT = "DPB30";
		const string DPB40_ROOT = "DPB40";
		const string DPB60_ROOT = "DPB60";
		const string DPB70_ROOT = "DPB70";
		const string DPB10_EMR_ROOT = "DPB10_EMR";
		const string DPB20_EMR_ROOT = "DPB20_EMR";
		const string DPB52_EMR_ROOT = "DPB52_EMR";

		/// <summary>
		/// Subfolder names under a model root. Destination subfolders are named by the FileType
		/// values instead, through ToString().
		/// </summary>
		const string GALVONIA_MOVIE_FOLDER = "VIDEO";
		const string BACKUP_EVENT_FOLDER = "EVENT";
		const string GALVONIA_PHOTO_FOLDER = "PHOTO";
		const string GALVONIA_AUDIO_FOLDER = "AUDIO";
		const string GALVONIA_EMR_FOLDER = "EVENT";

		/// <summary>
		/// Passed both to the DatabaseStructure constructor and to every SQLite call on DB.
		/// </summary>
		public const string DB_FILE_NAME = "data.db";

		/// <summary>
		/// Shared by all devices. ThreadBackupInit reassigns it on every call, and
		/// CheckFolderandGetFileList and DoBackupFiles build paths from whatever value it holds at
		/// that moment.
		/// </summary>
		static string DESTINATION_ROOT = global_var.BackupPath;

		/// <summary>
		/// Guards adding and removing dictionary entries in RemoveDeviceInfo and ThreadBackupInit.
		/// </summary>
		private static object lockerForDeviceDic = new object();
		/// <summary>
		/// Guards global_var.deviceWaitingList in every method here that reads or changes it.
		/// </summary>
		private static object lockerForDeviceList = new object();
		/// <summary>
		/// Serializes the SELECT and INSERT commands sent through DB.
		/// </summary>
		public static object lockerForSqliteCmd = new object();
		
		/// <summary>
		/// Replaced with a new instance on each ThreadBackup call.
		/// </summary>
		private static DatabaseStructure DB = null;

		/// <summary>
		/// Per-device backup state keyed by MAC address. A device has one entry from
		/// ThreadBackupInit until RemoveDeviceInfo.
		/// </summary>
		public static SortedDictionary<string, BackUp_DeviceInfo> macAddressToDeviceInfo = 
			new SortedDictionary<string, BackUp_DeviceInfo>();

		/// <summary>
		/// Kinds of source file. Each value's ToString() names the destination subfolder, for
		/// example VIDEO gives ...\&lt;folder&gt;\VIDEO, and it labels console output.
		/// </summary>
		private enum FileType
		{
			VIDEO,
			EVENT,
			PHOTO,
			AUDIO
		}

		/// <summary>
		/// Returns false when the address has no entry. Removing the entry lets ThreadBackupInit
		/// register the device again, because that method returns BackUpProc_None while an entry
		/// exists.
		/// </summary>
		public static bool RemoveDeviceInfo(string macAddress)
		{
			lock (lockerForDeviceDic)
			{
				if (macAddressToDeviceInfo.ContainsKey(macAddress))
				{
					macAddressToDeviceInfo.Remove(macAddress);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Acts according to the device's current status and reports the resulting status through
		/// currentStatus. Returns false when the address is unknown or its status is already
		/// BackUpProc_Err, since Err is then what remains in currentStatus.
		/// </summary>
		public static bool Stop2Backup(string macAddress, out BackupProcStatus currentStatus)
		{
			currentStatus = BackupProcStatus.BackUpProc_Err;

			if (macAddressToDeviceInfo.TryGetValue(macAddress, out BackUp_DeviceInfo temp))
			{
				switch (temp.Status)
				{
					// A running copy is not ended here. The status becomes WaitStop and Cancel is
					// called. Copy and DoBackupFiles check cancellationTokenSource and set Stop
					// themselves once a cancellation is requested.
					case BackupProcStatus.BackUpProc_DoWork:
						temp.Status = BackupProcStatus.BackUpProc_WaitStop;
						temp.Cancel();
						currentStatus = BackupProcStatus.BackUpProc_WaitStop;
						break;

					// No copy is running in these states, so the device leaves the waiting list
					// and is marked stopped at once. A later ThreadBackup call for it that is not
					// at the head of the list then returns BackupThreadStop.
					case BackupProcStatus.BackUpProc_NotEnoughSpace:
					case BackupProcStatus.BackUpProc_FileNotFound:
					case BackupProcStatus.BackUpProc_DirectoryNotFound:
					case BackupProcStatus.BackUpProc_DestinationNotFound:
					case BackupProcStatus.BackUpProc_Wait:
						lock (lockerForDeviceList)
						{
							if (global_var.deviceWaitingList.Contains(macAddress))
							{
								global_var.deviceWaitingList.Remove(macAddress);
							}
						}
						temp.Status = BackupProcStatus.BackUpProc_Stop;
						currentStatus = BackupProcStatus.BackUpProc_Stop;
						break;

					// Any other status is reported unchanged and nothing is done.
					default:
						currentStatus = temp.Status;
						break;
				}
			}
			
			if (currentStatus == BackupProcStatus.BackUpProc_Err)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Copies in 1 MB chunks and checks the device's cancellation request before each write. It
		/// returns true once the whole file is written. On cancellation it closes both streams,
		/// deletes the partial destination file and returns false. Exceptions from opening, reading
		/// or writing reach the caller after the finally block closes the streams.
		/// </summary>
		public static bool Copy(string inputFilePath, string outputFilePath, BackUp_DeviceInfo deviceInfo)
		{
			int bufferSize = 1024 * 1024;  //Defind max buffer size 1MB
			// OpenOrCreate keeps an existing file's bytes. SetLength below cuts or extends the
			// file to the source length, so no old data is left past the new end.
			FileStream fsOut = new FileStream(outputFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
			FileStream fsInput = null;
			try
			{
				fsInput = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read);
				fsOut.SetLength(fsInput.Length);
				int bytesRead = -1;
				byte[] bytes = new byte[bufferSize];
				// Read returns 0 at end of file. For example, a 2.5 MB file takes reads of 1 MB, 1
				// MB and 0.5 MB, and a fourth read returns 0.
				while ((bytesRead = fsInput.Read(bytes, 0, bufferSize)) > 0)
				{
					if (deviceInfo.cancellationTokenSource.IsCancellationRequested)
					{
						fsInput.Close();
						fsOut.Close();
						File.Delete(outputFilePath);
						return false;
					}
					fsOut.Write(bytes, 0, bytesRead);
				}
				fsInput.Close();
				fsOut.Close();
				return true;
			}
			finally
			{
				// Closing again after the explicit Close calls has no effect. This path matters
				// when opening, reading or writing throws.
				if (fsInput != null)
				{
					fsInput.Close();
				}
				fsOut.Close();
			}
		}

		/// <summary>
		/// Prepares one device's backup. Returns BackUpProc_None if the device is already
		/// registered, BackUpProc_Wait once files are queued, BackUpProc_NoFile when no files are
		/// found, and BackUpProc_Err for an unlisted product code or a failure while adding up
		/// sizes. A model missing from dicProductName leaves every path empty and so gives
		/// BackUpProc_NoFile. The entry added here stays in place on every return.
		/// </summary>
		public static BackupProcStatus ThreadBackupInit(string Modelname, ref ThreadProcessData threadProcessData)
		{
			string diskPath = threadProcessData.GetDiskDriveName();
			string macAddress = threadProcessData.GetMacAddress();

			// The check and the insert share one lock, so two calls for the same address cannot
			// both register it.
			lock (lockerForDeviceDic)
			{
				if (macAddressToDeviceInfo.ContainsKey(macAddress))
				{
					// Setup already ran for this address, so nothing is reset or queued again.
					return BackupProcStatus.BackUpProc_None;
				}
				else
				{
					BackUp_DeviceInfo tempNew = new BackUp_DeviceInfo();
					macAddressToDeviceInfo[macAddress] = tempNew;
				}
			}

			// Paths stay empty for folders a model lacks. Directory.Exists is false for an empty
			// string, so those folders add no files and no size.
			string VIDEO_FOLDER_PATH = "";
			string EVENT_FOLDER_PATH = "";
			string PHOTO_FOLDER_PATH = "";
			string AUDIO_FOLDER_PATH = "";
			string GALVONIA_ROOT = "";
			string GALVONIA_EMR_ROOT = "";

			// Each product code chooses a root folder and, for models that have one, a separate
			// event root.
			if (DriveProBody.Constants.dicProductName.TryGetValue(Modelname, out string productName))
			{
				switch (productName)
				{
					case "DPB10A":
					case "DPB10B":
						GALVONIA_ROOT = DPB10_ROOT;
						GALVONIA_EMR_ROOT = DPB10_EMR_ROOT;
						break;

					// DPB10C has no event root. Its event files come from the EVENT folder under
					// the main root, set below.
					case "DPB10C":
						GALVONIA_ROOT = DPB10_ROOT;
						GALVONIA_EMR_ROOT = "";
						break;
												
					case "DPB20A":
						GALVONIA_ROOT = DPB20_ROOT;
						GALVONIA_EMR_ROOT = DPB20_EMR_ROOT;
						break;

					case "DPB52A":
						GALVONIA_ROOT = DPB52_ROOT;
						GALVONIA_EMR_ROOT = DPB52_EMR_ROOT;
						break;

					case "DPB30A":
						GALVONIA_ROOT = DPB30_ROOT;
						GALVONIA_EMR_ROOT = "";
						break;

					case "DPB40A":
						GALVONIA_ROOT = DPB40_ROOT;
						GALVONIA_EMR_ROOT = "";
						break;

					case "DPB60A":
						GALVONIA_ROOT = DPB60_ROOT;
						GALVONIA_EMR_ROOT = "";
						break;

					case "DPB70A":
						GALVONIA_ROOT = DPB70_ROOT;
						GALVONIA_EMR_ROOT = "";
						break;

					// A product code not listed here is an error. A model missing from
					// dicProductName is handled differently: it falls through with empty roots.
					default:
						return BackupProcStatus.BackUpProc_Err;
				}
			}

			// Roots that are only whitespace are treated as absent. For example, drive E: with
			// DPB20A gives E:\DPB20\VIDEO.
			if ((!string.IsNullOrEmpty(GALVONIA_ROOT) && !string.IsNullOrWhiteSpace(GALVONIA_ROOT)))
			{
				VIDEO_FOLDER_PATH = diskPath + "\\" + GALVONIA_ROOT + "\\" + GALVONIA_MOVIE_FOLDER;
				PHOTO_FOLDER_PATH = diskPath + "\\" + GALVONIA_ROOT + "\\" + GALVONIA_PHOTO_FOLDER;
				AUDIO_FOLDER_PATH = diskPath + "\\" + GALVONIA_ROOT + "\\" + GALVONIA_AUDIO_FOLDER;

				if (productName == "DPB10C")
				{
					EVENT_FOLDER_PATH = diskPath + "\\" + GALVONIA_ROOT + "\\" + BACKUP_EVENT_FOLDER;
				}

			}

			// For models with an EMR root, event files are read from that root's VIDEO folder, for
			// example E:\DPB20_EMR\VIDEO.
			if ((!string.IsNullOrEmpty(GALVONIA_EMR_ROOT) && !string.IsNullOrWhiteSpace(GALVONIA_EMR_ROOT)))
			{
				EVENT_FOLDER_PATH = diskPath + "\\" + GALVONIA_EMR_ROOT + "\\" + GALVONIA_MOVIE_FOLDER;
			}
			
			var user = Environment.UserName;
			// Re-read from settings on every call. With DataEncrypt set, each Windows user gets a
			// subfolder, for example <backup path>\<user>.
			DESTINATION_ROOT = global_var.BackupPath;

			if (global_var.DataEncrypt)
			{
				DESTINATION_ROOT = DESTINATION_ROOT + "\\" + user;
			}
			
			// Only a newly created root is EFS-encrypted; an existing folder is left as it is. A
			// failure here is reported to App Center and Sentry, and setup continues.
			if (!Directory.Exists(DESTINATION_ROOT))
			{
				try
				{
					Directory.CreateDirectory(DESTINATION_ROOT);
					if (global_var.DataEncrypt)
					{
						File.Encrypt(DESTINATION_ROOT); //EFS Encryption
					}
				}
				catch (Exception ex)
				{
					string errorMessage = "EFS Encryption fail!\n" + ex.Message;
					Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

					SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
					{
						byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
						scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
					}, SentryLevel.Info);
				}
			}

			// Each call also creates the matching destination subfolder and stores its list in
			// threadProcessData for ThreadBackup. A missing source folder gives an empty array.
			string[] srcFileCollection  = CheckFolderandGetFileList(VIDEO_FOLDER_PATH, FileType.VIDEO, ref threadProcessData);
			string[] srcEmrFileCollection = CheckFolderandGetFileList(EVENT_FOLDER_PATH, FileType.EVENT, ref threadProcessData);
			string[] srcPhotoCollection = CheckFolderandGetFileList(PHOTO_FOLDER_PATH, FileType.PHOTO, ref threadProcessData);
			string[] srcAudioCollection = CheckFolderandGetFileList(AUDIO_FOLDER_PATH, FileType.AUDIO, ref threadProcessData);

			if (macAddressToDeviceInfo.TryGetValue(macAddress, out BackUp_DeviceInfo dic))
			{
				try
				{
					// A file in any category queues the device. TotalCapacity adds up the sizes of
					// the source folders that exist. For example, 300 MB of video plus 20 MB of
					// photos gives 320 MB, which DoBackupFiles divides by to get Progress.
					if (srcFileCollection.Length + srcEmrFileCollection.Length + srcPhotoCollection.Length + srcAudioCollection.Length != 0)
					{
						dic.TotalFile = srcFileCollection.Length + srcEmrFileCollection.Length + srcPhotoCollection.Length + srcAudioCollection.Length;
						dic.CompleteFileNum = 0;
						dic.Status = BackupProcStatus.BackUpProc_Wait;
						dic.CompleteCapacity = 0;
						dic.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadWaitLine;

						if (Directory.Exists(VIDEO_FOLDER_PATH))
						{
							dic.TotalCapacity = GetFolderSize(VIDEO_FOLDER_PATH);
						}

						if (Directory.Exists(EVENT_FOLDER_PATH))
						{
							dic.TotalCapacity += GetFolderSize(EVENT_FOLDER_PATH);
						}

						if (Directory.Exists(PHOTO_FOLDER_PATH))
						{
							dic.TotalCapacity += GetFolderSize(PHOTO_FOLDER_PATH);
						}

						if (Directory.Exists(AUDIO_FOLDER_PATH))
						{
							dic.TotalCapacity += GetFolderSize(AUDIO_FOLDER_PATH);
						}

						// Appending under the list lock sets this device's turn, since
						// ThreadBackup only starts copying for the address at index 0.
						lock (lockerForDeviceList)
						{
							global_var.deviceWaitingList.Add(macAddress);
						}
						return BackupProcStatus.BackUpProc_Wait;
					}
					else
					{
						// With no files the device is marked complete at once and never enters the
						// waiting list.
						dic.TotalFile = srcFileCollection.Length + srcEmrFileCollection.Length + srcPhotoCollection.Length;
						dic.CompleteFileNum = 0;
						dic.Status = BackupProcStatus.BackUpProc_NoFile;
						dic.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadCmplete;
						return BackupProcStatus.BackUpProc_NoFile;
					}
				}
				catch (Exception ex)
				{
					// Errors while adding up sizes, such as a failing FileSystemObject call, are
					// reported and end setup with BackUpProc_Err before the device is queued.
					string errorMessage = "Backup process status error!\n" + ex.Message;
					Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

					SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
					{
						scope.Level = SentryLevel.Warning;
						byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
						scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
					}, SentryLevel.Info);
					return BackupProcStatus.BackUpProc_Err;
				}
			}
			else //KeyNotFound
			{
				return BackupProcStatus.BackUpProc_Err;
			}
		}

		/// <summary>
		/// Lists the backup candidates in one source folder and creates DESTINATION_ROOT\&lt;folder
		/// name&gt;\&lt;TYPE&gt;. Video and event lists search subfolders and keep names ending in
		/// .MOV or .MP4; this EndsWith check is case-sensitive. Photo and audio lists read only the
		/// top folder for *.jpg and *.wav. Hidden files are left out of every list. Any exception,
		/// including one from creating the destination, gives an empty array, and threadProcessData
		/// is then not updated for that type.
		/// </summary>
		private static string[] CheckFolderandGetFileList(string pathFromDPB, FileType type , ref ThreadProcessData threadProcessData)
		{
			string[] srcFileCollection = new string[0];
			if (Directory.Exists(pathFromDPB))
			{
				string pathToPC = DESTINATION_ROOT + "\\" + threadProcessData.GetFolderName() + "\\" + type.ToString();

				try
				{
					Directory.CreateDirectory(pathToPC);

					switch (type)
					{
						case FileType.VIDEO:
							srcFileCollection = Directory.GetFiles(pathFromDPB, "*.*", SearchOption.AllDirectories)
							.Where(x => x.EndsWith(".MOV") || x.EndsWith(".MP4"))
							.Where(x => (new FileInfo(x).Attributes & FileAttributes.Hidden) == 0).ToArray();
							threadProcessData.SetVideoFileCollection(srcFileCollection);
							break;

						case FileType.EVENT:
							srcFileCollection = Directory.GetFiles(pathFromDPB, "*.*", SearchOption.AllDirectories)
							.Where(x => x.EndsWith(".MOV") || x.EndsWith(".MP4"))
							.Where(x => (new FileInfo(x).Attributes & FileAttributes.Hidden) == 0).ToArray();
							threadProcessData.SetVideoEMRFileCollection(srcFileCollection);
							break;

						case FileType.PHOTO:
							srcFileCollection = Directory.GetFiles(pathFromDPB, "*.jpg")
							.Where(x => (new FileInfo(x).Attributes & FileAttributes.Hidden) == 0).ToArray();
							threadProcessData.SetPhotoFileCollection(srcFileCollection);
							break;

						case FileType.AUDIO:
							srcFileCollection = Directory.GetFiles(pathFromDPB, "*.wav")
							.Where(x => (new FileInfo(x).Attributes & FileAttributes.Hidden) == 0).ToArray();
							threadProcessData.SetAudioFileCollection(srcFileCollection);
							break;

						default:
							break;
					}
				}
				catch (Exception)
				{
					srcFileCollection = new string[0];
				}
			}
			return srcFileCollection;
		}

		/// <summary>
		/// Thread-pool entry point for one device. An empty waiting list returns BackupThreadError.
		/// When the device is not at the head of the list, it returns WaitLine while the status is
		/// Wait or DoWork and Stop once Stop2Backup has stopped it; any other status goes on to
		/// copying. The first category that fails returns its status, and finishing all four marks
		/// the device complete.
		/// </summary>
		public static BackupThreadPoolStatus ThreadBackup(Object param)
		{
			ThreadProcessData processData = (ThreadProcessData)param;
			string macAddress = processData.GetMacAddress();

			// Replaces the shared DB, so every running DoBackupFiles uses whichever instance was
			// assigned last.
			DB = new DatabaseStructure(DB_FILE_NAME);

			lock (lockerForDeviceList)
			{
				if (global_var.deviceWaitingList.Count == 0)
				{
					return BackupThreadPoolStatus.BackupThreadError;
				}

				if (macAddressToDeviceInfo.TryGetValue(macAddress, out BackUp_DeviceInfo deviceInfo))
				{
					// Index 0 is the next device to copy. Removing it lets the next device's
					// ThreadBackup call start.
					if (global_var.deviceWaitingList[0] == macAddress)
					{
						deviceInfo.Status = BackupProcStatus.BackUpProc_DoWork;
						global_var.deviceWaitingList.Remove(macAddress);
					}
					else
					{
						switch (deviceInfo.Status)
						{
							case BackupProcStatus.BackUpProc_Wait:
							case BackupProcStatus.BackUpProc_DoWork:
								deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadWaitLine;
								return BackupThreadPoolStatus.BackupThreadWaitLine;
							case BackupProcStatus.BackUpProc_Stop:
								deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
								return BackupThreadPoolStatus.BackupThreadStop;
							default:
								break;
						}
					}
				}
				else //KeyNotFound
				{
					return BackupThreadPoolStatus.BackupThreadError;
				}
			}
			// These are the arrays stored by CheckFolderandGetFileList during ThreadBackupInit.
			string[] srcFileCollection = processData.GetVideoFileCollection();
			string[] srcEmrFileCollection = processData.GetVideoEMRFileCollection();
			string[] srcPhotoCollection = processData.GetPhotoFileCollection();
			string[] srcAudioCollection = processData.GetAudioFileCollection();

			// Event files are copied before video, photo and audio.
			if (!DoBackupFiles(srcEmrFileCollection, processData, FileType.EVENT ,out BackupThreadPoolStatus backupStaus))
			{
				return backupStaus;
			}

			if (!DoBackupFiles(srcFileCollection, processData, FileType.VIDEO, out backupStaus))
			{
				return backupStaus;
			}

			if (!DoBackupFiles(srcPhotoCollection, processData, FileType.PHOTO, out backupStaus))
			{
				return backupStaus;
			}

			if (!DoBackupFiles(srcAudioCollection, processData, FileType.AUDIO, out backupStaus))
			{
				return backupStaus;
			}
			
			// The entry is looked up again because RemoveDeviceInfo may have dropped it while
			// copying.
			if (macAddressToDeviceInfo.TryGetValue(macAddress, out BackUp_DeviceInfo backupDeviceInfo))
			{
				backupDeviceInfo.Status = BackupProcStatus.BackUpProc_Cmplt;
				backupDeviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadCmplete;
				return BackupThreadPoolStatus.BackupThreadCmplete;
			}
			else
			{
				return BackupThreadPoolStatus.BackupThreadError;
			}
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a SQL string literal. For example, it's
		/// becomes it''s, and null becomes an empty string.
		/// </summary>
		private static string EscapeSqlText(object value)
		{
			return value == null ? string.Empty : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// Copies one category and records each copy. If the destination exists and bExist is set
		/// by the DATA query for this camera and URL, the file is counted as done without copying.
		/// Otherwise it is copied, counted, hashed and inserted. Each kind of failure sets its own
		/// device status and returns false. An empty collection returns true at once with
		/// BackupThreadNone.
		/// </summary>
		private static bool DoBackupFiles(string[] fileColletion, ThreadProcessData threadProcessData, FileType fileType, out BackupThreadPoolStatus backupStaus)
		{		
			string macAddress = threadProcessData.GetMacAddress();
			string funcName = "[" + fileType.ToString() + "] ";

			foreach (string item in fileColletion)
			{
				if (macAddressToDeviceInfo.TryGetValue(macAddress, out BackUp_DeviceInfo backupDeviceInfo))
				{
					// Checked before each file; Copy checks again before each chunk it writes.
					if (backupDeviceInfo.cancellationTokenSource.IsCancellationRequested)
					{
						backupDeviceInfo.Status = BackupProcStatus.BackUpProc_Stop;
						backupDeviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
						backupStaus = BackupThreadPoolStatus.BackupThreadStop;
						return false;
					}

					try
					{
						FileInfo fileInfo = new FileInfo(item);
						// File name without extension, stored in the FileName column. For example,
						// 0001.MP4 gives 0001.
						string fileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);

						// Subfolders are flattened. A file from any depth lands in
						// ...\<TYPE>\<name>, so two source files with the same name map to the
						// same destination.
						string destinationFullName = DESTINATION_ROOT + "\\" + threadProcessData.GetFolderName() + "\\" + fileType.ToString() + "\\" + fileInfo.Name;

						string fileNameInPc = string.IsNullOrEmpty(Path.GetFileName(destinationFullName)) ? string.Empty : Path.GetFileName(destinationFullName);
						bool bExist = false;

						// The database is queried only when the destination file exists. A file
						// that has no DATA row, or a row whose file is gone, leads to a new copy.
						if (File.Exists(destinationFullName))
						{
							lock (lockerForSqliteCmd)
							{
								string sqliteCmd = "SELECT COUNT(*) FROM DATA WHERE camera IS '" + EscapeSqlText(macAddress) + "' AND URL IS '" + EscapeSqlText(destinationFullName) + "';";
								bExist = DB.SQLiteCmdResult(DB_FILE_NAME, sqliteCmd);
							}
						}

						if (bExist)
						{
							backupDeviceInfo.FileName = fileNameInPc;
							backupDeviceInfo.CompleteFileNum += 1;
							backupDeviceInfo.CompleteCapacity += fileInfo.Length;
							// Progress is CompleteCapacity as a whole percentage of TotalCapacity.
							// For example, 160 MB of 320 MB gives 50.
							backupDeviceInfo.Progress = backupDeviceInfo.CompleteCapacity * 100 / backupDeviceInfo.TotalCapacity;

							Console.WriteLine($"{funcName}" + backupDeviceInfo.CompleteFileNum.ToString() + " : " + macAddress + " File Exist, item = " + item);
						}
						else
						{
							try
							{
								Console.WriteLine("{0} destinationFullName = {1} begins" ,funcName, destinationFullName);
								backupDeviceInfo.FileName = Path.GetFileName(destinationFullName);

								// Taken before copying and stored as UploadDate in yyyy/MM/dd
								// HH:mm:ss form.
								DateTime backUpDate = DateTime.Now;

								// A false return means cancellation: the partial file is already
								// deleted, and the device is marked stopped here.
								if (!Copy(fileInfo.FullName, destinationFullName, backupDeviceInfo))
								{
									backupDeviceInfo.Status = BackupProcStatus.BackUpProc_Stop;
									backupDeviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
									backupStaus = BackupThreadPoolStatus.BackupThreadStop;
									return false;
								}

								// The counters advance as soon as the copy finishes, before
								// metadata, hashing and the insert.
								backupDeviceInfo.CompleteFileNum += 1;
								backupDeviceInfo.CompleteCapacity += fileInfo.Length;
								backupDeviceInfo.Progress = backupDeviceInfo.CompleteCapacity * 100 / backupDeviceInfo.TotalCapacity;

								Console.WriteLine($"{funcName} Progress = {backupDeviceInfo.Progress}");
								Console.WriteLine($"{funcName} destinationFullName = {destinationFullName} ends");
								
								// Metadata is parsed from the source file on the device. Its
								// AgentID, GPS and Category values fill the row.
								TSMetaData tsMetaData = new TSMetaData();
								tsMetaData.ParseMetaData(fileInfo.FullName);
								// Also reads the source file. computeSHA2 returns an empty string
								// on failure, and that value is stored.
								string sha2 = computeSHA2(fileInfo.FullName);

								lock (lockerForSqliteCmd)
								{
									Console.WriteLine($"{funcName} destinationFullName = {destinationFullName} database begins");

									// Description and Retention are inserted empty. CreateDate is
									// the source file's creation time.
									string sqliteCmd = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
										"VALUES ('" + EscapeSqlText(fileName) + "', '" + EscapeSqlText(macAddress) + "', '" + EscapeSqlText(tsMetaData.AgentID) + "', '" + EscapeSqlText(tsMetaData.GPSLatitude) + "', '" + EscapeSqlText(tsMetaData.GPSLongitude) + "', '" + backUpDate.ToString("yyyy/MM/dd HH:mm:ss") + "', '" + EscapeSqlText(destinationFullName) + "', '" + EscapeSqlText(tsMetaData.Category) + "', '', '', '" + EscapeSqlText(sha2) + "', '" + fileInfo.CreationTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ";

									DB.SQLiteCmdExecution(DB_FILE_NAME, sqliteCmd);

									Console.WriteLine($"{funcName} destinationFullName = {destinationFullName} database ends");
								}
							}
							catch (System.IO.DirectoryNotFoundException ex)
							{
								// A missing directory, a missing file, a full disk and a missing
								// destination each set their own status, and Stop2Backup can stop
								// a device in any of them. ThreadPoolStatus is left unchanged on
								// these paths.
								string errorMessage = $"Backup {fileType.ToString()} == DirectoryNotFoundException. : \n" + ex.Message;
								Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

								SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
								{
									scope.Level = SentryLevel.Warning;
									byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
									scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
								}, SentryLevel.Info);

								backupDeviceInfo.Status = BackupProcStatus.BackUpProc_DirectoryNotFound;
								backupStaus = BackupThreadPoolStatus.BackupThreadStop;
								return false;
							}
							catch (System.IO.FileNotFoundException ex)
							{
								string errorMessage = $"Backup {fileType.ToString()} == FileNotFoundException. : \n" + ex.Message;
								Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

								SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
								{
									scope.Level = SentryLevel.Warning;
									byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
									scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
								}, SentryLevel.Info);

								backupDeviceInfo.Status = BackupProcStatus.BackUpProc_FileNotFound;
								backupStaus = BackupThreadPoolStatus.BackupThreadStop;
								return false;
							}
							catch (Exception ex)
							{
								// For I/O exceptions, the low 16 bits of HResult hold the Win32
								// error code. For example, 0x80070070 masks to 0x70, which is 112.
								if ((ex.HResult & 0x0000FFFF) == ERROR_HANDLE_DISK_FULL || (ex.HResult & 0x0000FFFF) == ERROR_DISK_FULL)
								{
									string errorMessage = $"Backup {fileType.ToString()} == Not enough space. : \n" + ex.Message;
									Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

									SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
									{
										scope.Level = SentryLevel.Warning;
										byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
										scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
									}, SentryLevel.Info);

									backupDeviceInfo.Status = BackupProcStatus.BackUpProc_NotEnoughSpace;
									backupStaus = BackupThreadPoolStatus.BackupThreadStop;
									return false;
								}
								else if ((ex.HResult & 0x0000FFFF) == ERROR_DESPATH_NOT_EXIST)
								{
									string errorMessage = $"Backup {fileType.ToString()} == Destination not found : \n" + ex.Message;
									Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

									backupDeviceInfo.Status = BackupProcStatus.BackUpProc_DestinationNotFound;
									backupStaus = BackupThreadPoolStatus.BackupThreadStop;
									return false;
								}
								else
								{
									// Any other exception counts the file and recomputes Progress
									// without adding its size, then stops the device with an
									// error.
									backupDeviceInfo.CompleteFileNum += 1;
									backupDeviceInfo.Progress = backupDeviceInfo.CompleteCapacity * 100 / backupDeviceInfo.TotalCapacity;
									Console.WriteLine("{0}  {1} Exist ThreadPoolCallback",funcName, ex.GetType().Name);

									string errorMessage = "Backup video. IOException (copy video).\n" + ex.Message;
									Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

									backupDeviceInfo.Status = BackupProcStatus.BackUpProc_Err;
									backupStaus = BackupThreadPoolStatus.BackupThreadError;
									return false;
								}
							}
						}
					}
					catch (Exception ex1)
					{
						// The file can't be checked or recorded, so the device stops with an error.
						Console.WriteLine("{0}  FileInfo Exception : {1}" , funcName, ex1.Message);
						backupDeviceInfo.Status = BackupProcStatus.BackUpProc_Err;
						backupStaus = BackupThreadPoolStatus.BackupThreadError;
						return false;
					}
				}

				// The entry is written back only while it is still registered. If RemoveDeviceInfo
				// dropped the device during the copy, the category ends with BackupThreadError.
				if (macAddressToDeviceInfo.ContainsKey(macAddress))
				{
					macAddressToDeviceInfo[macAddress] = backupDeviceInfo;
				}
				else //KeyNotFound
				{
					Console.WriteLine("{0}  Exist ThreadPoolCallback KeyNotFound : {1}", funcName, macAddress);
					backupStaus = BackupThreadPoolStatus.BackupThreadError;
					return false;
				}
			}
			backupStaus = BackupThreadPoolStatus.BackupThreadNone;
			return true;
		}

		/// <summary>
		/// Returns the byte total of a folder and everything beneath it.
		/// </summary>
		private static long GetFolderSize(string folder)
		{
			// Folder size comes from the COM FileSystemObject, whose Size covers the folder and
			// all its subfolders. Mono has no COM activation: there the same total is summed file by file.
			if (Type.GetType("Mono.Runtime") != null)
				return new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
			// Activation uses the ProgID and late-bound InvokeMember calls, so no COM interop
			// assembly is referenced.
			Type FSO = Type.GetTypeFromProgID("Scripting.FileSystemObject");
			object FSOObject = Activator.CreateInstance(FSO);
			object objFolder = FSO.InvokeMember("GetFolder", BindingFlags.InvokeMethod, null, FSOObject, new object[] { folder });
			// Size comes back as a COM number; Convert.ToInt64 turns it into a long.
			long size = Convert.ToInt64(FSO.InvokeMember("Size", BindingFlags.GetProperty, null, objFolder, null));
			Marshal.ReleaseComObject(FSOObject);
			return size;
		}

		/// <summary>
		/// Returns a file's SHA-256 as 64 uppercase hex characters. For example, bytes 0xAB 0x01
		/// become AB01 once the dashes from BitConverter.ToString are removed. On any error it
		/// writes to the console, reports to App Center and Sentry, and returns an empty string.
		/// </summary>
		public static string computeSHA2(string filePath)
		{
			string currentExeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			SHA256 sh = SHA256.Create(); // Initialize

			try
			{
				FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				fs.Position = 0;
				string str = BitConverter.ToString(sh.ComputeHash(fs)).Replace("-", string.Empty);
				fs.Close();

				return str; // put it into text
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message.ToString());

				string errorMessage = "computeSHA2 Fail.\n" + ex.Message;
				Crashes.TrackError(ex, properties: null, Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

				SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
				{
					scope.Level = SentryLevel.Warning;
					byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
					scope.AddAttachment(new MemoryStream(bytes), "Info.txt", AttachmentType.Default, null);
				}, SentryLevel.Info);
			}
			return string.Empty;
		}
	}
}
