/*
 * Keeps two local caches of GPS assistance data beside the application and copies one of them onto
 * a drive. The AssistNow path downloads one blob over HTTP and splits it at every occurrence of a
 * fixed four-byte header. The bytes before the first header go to OFF_ALM.ubx, and the header-led
 * segments, grouped by a three-byte key, go to OFF_ANO_<key>.ubx. The EPO path downloads ten
 * numbered EPO_GPS_3_n.DAT files. The check methods judge freshness from those file names, counts
 * and write times, and the update methods rebuild a cache only while global_var.NetWorkStatus is
 * set. copyAssistFilesToDPB runs the checks, then the updates, then the copy, and most failures
 * are reported to App Center Crashes and Sentry rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.AppCenter.Crashes;
using Sentry;

namespace DockingApp
{

    public class GPSAssistNow
    {
        /// <summary>
        /// Folder of the executing assembly, so both caches sit next to the program whatever the
        /// current working directory is.
        /// </summary>
        static string AppPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// AssistNow cache. gpsAssistUpdate deletes and recreates it, OFF_ALM.ubx and the
        /// OFF_ANO_*.ubx files are written directly into it, and its contents become the drive's
        /// SYSTEM folder.
        /// </summary>
        static string storePath = AppPath + @"\download\AssistNow" + @"\SYSTEM";
        /// <summary>
        /// EPO cache. Its contents, not the EPO folder itself, are copied into the drive's SYSTEM
        /// folder.
        /// </summary>
        static string storeEPOPath = AppPath + @"\download\EPOdata" + @"\SYSTEM\EPO";
        /// <summary>
        /// Number of days ahead that the AssistNow cache must cover for checkUBloxDataUpToDate to
        /// report it as current.
        /// </summary>
        const double dayOffset = 35;
        const double EPOdayOffset = 30;
        /// <summary>Base URL of a download host: the registry value (Common_Function) if set, else the default.</summary>
        static string HostUrl(string registryName, string defaultUrl) => new Common.Common_Function().getRegistryValue(registryName) as string ?? defaultUrl;

        /// <summary>
        /// True only when the AssistNow cache folder exists and holds a .ubx file whose name ends
        /// with the six-digit yyMMdd string of the date 35 days from now. A missing folder, no
        /// match, or an exception all give false.
        /// </summary>
        public static bool checkUBloxDataUpToDate()
        {
             if (Directory.Exists(storePath))
             {
                try
                {

                   // The yyMMdd string has the same six-character shape as the day keys
                   // SaveANOByDay puts into OFF_ANO_<key>.ubx names. A key built from three bytes
                   // that each format as two digits only matches when it equals that date string.
                   string pattern = "*" + DateTime.Now.AddDays(dayOffset).ToString("yyMMdd") + ".ubx";

                   var findDirs = Directory.GetFiles(storePath, pattern, SearchOption.TopDirectoryOnly);

                   // Any single match is enough. OFF_ALM.ubx never matches because its name has no
                   // date digits before the extension.
                   if (findDirs.Length != 0)
                   {
                       return true;
                   }
                }
                catch(Exception ex)
                {
                    {
                       // Reports the failure to the console, to App Center with an Info.txt
                       // attachment, and to Sentry at Warning level with the same text attached.
                       // Control then falls through to return false.
                       Console.WriteLine(ex.Message);
                       string errorMessage = "checkUBloxDataUpToDate exception.\n" + ex.Message;
                       var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                       Crashes.TrackError(ex, null, new[] { attachmentLog });

                        SentrySdk.CaptureMessage(
                            ex.Message,
                            configureScope: scope =>
                            {
                                scope.Level = SentryLevel.Warning;
                                var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                            });
                    }
                   
                }
        
             }
             return false;
        }

        /// <summary>
        /// True only when the EPO folder holds exactly ten EPO_GPS_3*.DAT files and the first one
        /// returned was last written on today's calendar date. Any other case, or an exception,
        /// gives false.
        /// </summary>
        public static bool checkEPODataUpToDate()
        {
            try
            {
                if (Directory.Exists(storeEPOPath))
                {
                    var files = Directory.GetFiles(storeEPOPath, "EPO_GPS_3*.DAT", SearchOption.TopDirectoryOnly);

                    // Ten is the number of files gpsEPOdataUpdate downloads. A partial set of
                    // nine, or any extra matching file, makes the cache count as stale.
                    if (files.Length == 10)
                    { 
                        // Only the first file's write time is checked. A cache written on any
                        // earlier day, even late yesterday, is treated as stale.
                        var FileDate = File.GetLastWriteTime(files[0]);
                        var TodayDate = DateTime.Today.Date;

                        // Both sides are reduced to their Date part, so CompareTo returns 0 for
                        // any two times on the same calendar day.
                        int val = TodayDate.CompareTo(FileDate.Date);

                        if (val == 0) return true;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                {
                    Console.WriteLine(ex.Message);
                    string errorMessage = "checkEPODataUpToDate exception.\n" + ex.Message;
                    var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(ex, null, new[] { attachmentLog });

                    SentrySdk.CaptureMessage(
                        ex.Message,
                        configureScope: scope =>
                        {
                            scope.Level = SentryLevel.Warning;
                            var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                            scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                        });
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the EPO cache from scratch and returns true only when all ten files downloaded.
        /// Without network it returns false and leaves the existing cache untouched.
        /// </summary>
        public static async Task<bool> gpsEPOdataUpdate()
        {
            if (global_var.NetWorkStatus)
            {  
                try
                {
                    if (Directory.Exists(storeEPOPath))
                    {
                        // Removing the whole folder first means no file from an older set can
                        // survive next to new ones. A delete failure is only reported, and the
                        // update continues.
                        Directory.Delete(storeEPOPath, true);
                    }
                }
                catch(Exception ex)
                {
                    {
                       Console.WriteLine(ex.Message);
                       string errorMessage = "Delete EPO folder exception.\n" + ex.Message;
                       var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                       Crashes.TrackError(ex, null, new[] { attachmentLog });

                        SentrySdk.CaptureMessage(
                            ex.Message,
                            configureScope: scope =>
                            {
                                scope.Level = SentryLevel.Warning;
                                var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                            });
                    }
                }
                try
                {
                    if (!Directory.Exists(storeEPOPath))
                    {
                        Directory.CreateDirectory(storeEPOPath);
                    }
                    // await is non blocking
                    return await Task.Factory.StartNew<bool>(() =>
                    {
                        // Runs on a separate task so the blocking WebClient downloads stay off the
                        // caller's thread. An exception thrown inside is rethrown by the await and
                        // lands in the catch below. The host comes from the EPODataUrl registry
                        // value or the default.
                        UriBuilder url = new UriBuilder(HostUrl("EPODataUrl", "https://download.example"));

                        for (int i = 1; i <= 10; i++)
                        {

                            string FileName = string.Format("EPO_GPS_3_{0}.DAT", i);
                            // The same builder is reused and only its path changes per file, for
                            // example EPO plus EPO_GPS_3_1.DAT through EPO_GPS_3_10.DAT.
                            url.Path = System.IO.Path.Combine("EPO", FileName);
                            Uri URLPath = url.Uri;
                            string FilePath = string.Format("{0}//{1}", storeEPOPath, FileName);

                            // Stops at the first failed download. Files already fetched stay on
                            // disk, so the folder holds fewer than ten and checkEPODataUpToDate
                            // keeps reporting stale.
                            if (!DownloadWebFile(URLPath, FilePath))
                            {
                                return false;
                            }

                        }
                        return true;

                    });
                }
                catch (Exception ex)
                {
                    {
                        // This handler covers both the directory creation and any exception
                        // rethrown from the download task, despite its message text.
                        Console.WriteLine(ex.Message);
                        string errorMessage = "CreateDirectory SYSTEM exception.\n" + ex.Message;
                        var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                        Crashes.TrackError(ex, null, new[] { attachmentLog });

                        SentrySdk.CaptureMessage(
                            ex.Message,
                            configureScope: scope =>
                            {
                                scope.Level = SentryLevel.Warning;
                                var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                            });
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the AssistNow cache with freshly downloaded and split data. It returns
        /// ReadFile's result, or false when there is no network or when setup or parsing throws.
        /// </summary>
        public static async Task<bool> gpsAssistUpdate()
        {
                string url = HostUrl("AssistNowUrl", "https://offline-live1.services.u-blox.com") + "/GetOfflineData.ashx?token=YOUR_ASSISTNOW_TOKEN;gnss=gps;alm=gps;period=5;resolution=1";

                if (global_var.NetWorkStatus)
                {
                         // The whole cache is deleted so files for days no longer in the new
                         // download do not linger. A delete failure is only reported, and the
                         // rebuild goes on.
                         try
                         {
                            //delete SYSTEM directory

                            Directory.Delete(storePath, true);
                         }
                         catch(Exception ex)
                         {
                             {
                                Console.WriteLine(ex.Message);
                                string errorMessage = "Delete SYSTEM exception.\n" + ex.Message;
                                var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                                Crashes.TrackError(ex, null, new[] { attachmentLog });

                                SentrySdk.CaptureMessage(
                                    ex.Message,
                                    configureScope: scope =>
                                    {
                                        scope.Level = SentryLevel.Warning;
                                        var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                        scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                                    });
                             }
             
                         }
     
                         try
                         {

                            if (!Directory.Exists(storePath))
                            {
                                 // Must exist before ReadFile runs, because SaveALMFile and
                                 // SaveANOByDay write straight into this folder without creating
                                 // it.
                                 Directory.CreateDirectory(storePath);
                            }

                              // await is non blocking
                            return await Task.Factory.StartNew<bool>(() =>
                            {
                                    // A failed download yields an empty array. ReadFile then finds
                                    // no header and gets an empty segment list, so it returns true
                                    // with nothing written.
                                    return ReadFile(GetOnlineFile(url));
                                });
                         }
                         catch (Exception ex)
                         {
                             {
                                Console.WriteLine(ex.Message);
                                string errorMessage = "CreateDirectory SYSTEM exception.\n" + ex.Message;
                                var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                                Crashes.TrackError(ex, null, new[] { attachmentLog });

                                SentrySdk.CaptureMessage(
                                   ex.Message,
                                   configureScope: scope =>
                                   {
                                        scope.Level = SentryLevel.Warning;
                                        var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                        scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                                 });
                             }
                             return false;
                         }
                    
                }
                return false;
        }

        /// <summary>
        /// Fetches the raw AssistNow blob. Any failure yields an empty array, never null.
        /// </summary>
        private static byte[] GetOnlineFile(string url)
        {
            byte[] content = new byte[0];
            try
            {
                // content is assigned before the tracking call. If tracking throws, the catch
                // still returns the downloaded bytes.
                content = new WebClient().DownloadData(url);
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_AssistNow, "FromWebUrl", null);
                return content;
            }
            catch
            {
                return content;
            }
        }

        /// <summary>
        /// Splits the download into its preamble and header-led segments and saves both. It returns
        /// false when a write fails and true otherwise, including when the input contains no
        /// header.
        /// </summary>
        private static bool ReadFile(byte[] byteArray)
        {
            // Four-byte marker that starts every segment. GetANOIndex, GetANOList and
            // GetANOIndexNext all match this exact sequence.
            byte[] ANOHeader = new byte[] { 0xB5, 0x62, 0x13, 0x20 };
            int FirstANoIdex = GetANOIndex(byteArray, ANOHeader);

            // With no header, no OFF_ALM.ubx is written. With a header at offset 0, an empty
            // OFF_ALM.ubx is written.
            if (FirstANoIdex != -1)
            {
                if (!SaveALMFile(byteArray, FirstANoIdex)) return false;
            }

            //get ANO  list*********
            if (!SaveANOByDay(GetANOList(byteArray, ANOHeader))) return false;

            return true;
        }

        //get ano index
        private static int GetANOIndex(byte[] byteArray, byte[] ANOHeader)
        {
            // Returns the first offset where all four header bytes match, or -1. The i + 3 bound
            // keeps every compared byte in range, so an array shorter than four bytes gives -1.
            int index = -1;

            for (int i = 0; i < byteArray.Length; i++)
            {
                if ((i + 3) < byteArray.Length && byteArray[i] == ANOHeader[0] && byteArray[i + 1] == ANOHeader[1] && byteArray[i + 2] == ANOHeader[2] && byteArray[i + 3] == ANOHeader[3])
                {
                    index = i;
                    break;
                }
            }

            return index;

        }

        /// <summary>
        /// Writes the bytes in [0, anoIndex), everything before the first header, to OFF_ALM.ubx in
        /// the cache, replacing any existing file. It returns false after reporting a write
        /// failure.
        /// </summary>
        private static bool SaveALMFile(byte[] byteArray, int anoIndex)
        {
            List<byte> SaveByteList = new List<byte>();

            for (int i = 0; i < anoIndex; i++)
            {
                SaveByteList.Add(byteArray[i]);

            }

            try
            {
                Directory.CreateDirectory("output");

                File.WriteAllBytes(storePath + @"\OFF_ALM.ubx", SaveByteList.ToArray());

                return true;
            }
            catch (Exception ex)
            {
                {
                    string errorMessage = "Write SYSTEM/OFF_ALM.ubx exception" + "\n" + ex.Message;
                    var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(ex, null, new[] { attachmentLog });

                    SentrySdk.CaptureMessage(
                        ex.Message,
                        configureScope: scope =>
                        {
                            scope.Level = SentryLevel.Warning;
                            var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                            scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                        });
                }
                return false;
            }
        }

        /// <summary>
        /// Cuts the array into segments, each starting at a header and ending just before the next
        /// header or at the array end. For example, headers at 100 and 180 in a 250-byte array give
        /// [100,180) and [180,250), and bytes 0–99 are left out. A header sequence inside a payload
        /// also starts a new segment.
        /// </summary>
        private static List<byte[]> GetANOList(byte[] byteArray, byte[] ANOHeader)
        {
            List<byte> SaveByteList = new List<byte>();
            List<byte[]> anoList = new List<byte[]>();
            for (int i = 0; i < byteArray.Length; i++)
            {

                if ((i + 3) < byteArray.Length)
                {
                    if (byteArray[i] == ANOHeader[0] && byteArray[i + 1] == ANOHeader[1] && byteArray[i + 2] == ANOHeader[2] && byteArray[i + 3] == ANOHeader[3])
                    {

                        // The search starts at i + 1 so the header at i is not found again.
                        int index = GetANOIndexNext(byteArray, ANOHeader, i + 1);
                        // With no later header, the last segment runs to the end of the array.
                        if (index == -1) index = byteArray.Length;


                        // The buffer is shared across segments. ToArray makes a new array for each
                        // list entry, so clearing here does not alter earlier entries.
                        SaveByteList.Clear();

                        for (int j = i; j < index; j++)
                        {
                            SaveByteList.Add(byteArray[j]);
                        }

                        anoList.Add(SaveByteList.ToArray());
                    }
                }
            }

            return anoList;
        }

        /// <summary>
        /// Groups segments by a key built from bytes 10, 11 and 12 and writes one
        /// OFF_ANO_&lt;key&gt;.ubx per distinct key. An empty list writes nothing and returns true.
        /// </summary>
        private static bool SaveANOByDay(List<byte[]> ANOList)
        {

            List<string> dayList = new List<string>();

            foreach (byte[] bytes in ANOList)
            {
                if (bytes.Length >= 1)
                {

                    StringBuilder result = new StringBuilder();

                    // Each byte is formatted with at least two digits, so 7 becomes "07" and 12
                    // stays "12", while 100 or more gives three characters. A segment shorter than
                    // 13 bytes throws here, outside any try, and the exception surfaces in
                    // gpsAssistUpdate's catch.
                    result.Append(string.Format("{0:00}", bytes[10]))
                        .Append(string.Format("{0:00}", bytes[11]))
                        .Append(string.Format("{0:00}", bytes[12]));

                    // Keeps keys distinct and in first-seen order, so each file is written once.
                    if (!dayList.Contains(result.ToString()))
                    {
                        dayList.Add(result.ToString());
                    }
                }


            }
            List<byte> tempList = new List<byte>();
            foreach (string day in dayList)
            {

                // One buffer is reused per key and cleared before each key's segments are
                // collected.
                tempList.Clear();

                foreach (byte[] bytes in ANOList)
                {

                    if (bytes.Length >= 1)
                    {
                        StringBuilder result = new StringBuilder();

                        result.Append(string.Format("{0:00}", bytes[10])).Append(string.Format("{0:00}", bytes[11])).Append(string.Format("{0:00}", bytes[12]));

                        // Matching segments are joined in list order. Segments A (key k1), B (k2)
                        // and C (k1) give a k1 file of A then C, and a k2 file of B alone.
                        if (result.ToString().Equals(day))
                        {
                            for (int i = 0; i < bytes.Length; i++)
                            {
                                tempList.Add(bytes[i]);
                            }
                        }
                    }

                }


                try
                {
                    File.WriteAllBytes(storePath + @"\OFF_ANO_" + day + ".ubx", tempList.ToArray());
                }
                catch (Exception ex)
                {
                    {
                        string errorMessage = "SaveANOByDay exception.\n" + ex.Message;
                        var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                        Crashes.TrackError(ex, null, new[] { attachmentLog });

                        SentrySdk.CaptureMessage(
                            ex.Message,
                            configureScope: scope =>
                            {
                                scope.Level = SentryLevel.Warning;
                                var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                                scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                            });
                    }
                    // The first failed write stops the loop. Files already written for earlier
                    // keys remain in the cache.
                    return false;
                }

            }
            return true;


        }

        /// <summary>
        /// Same search as GetANOIndex but starting at startIndex. It returns the first header
        /// offset at or after that point, or -1.
        /// </summary>
        private static int GetANOIndexNext(byte[] byteArray, byte[] ANOHeader, int startIndex)
        {
            int index = -1;

            for (int i = startIndex; i < byteArray.Length; i++)
            {
                if ((i + 3) < byteArray.Length)
                {
                    if (byteArray[i] == ANOHeader[0] && byteArray[i + 1] == ANOHeader[1] && byteArray[i + 2] == ANOHeader[2] && byteArray[i + 3] == ANOHeader[3])
                    {
                        index = i;
                        break;
                    }

                }

            }

            return index;
        }

        /// <summary>
        /// Chooses which cache copyAssistFilesToDPB puts on the drive.
        /// </summary>
        public enum GPSDataType
        {
            UBloxAssistNow,
            EPOData
        }

        /// <summary>
        /// async void, so callers cannot await it or observe failures. Both caches are refreshed
        /// whatever gpsDataType is, and update results are ignored, so a failed refresh still
        /// copies whatever the chosen cache holds.
        /// </summary>
        public async static void copyAssistFilesToDPB(string diskLetter, GPSDataType gpsDataType)
        {

            if (!checkUBloxDataUpToDate())
            {
                await gpsAssistUpdate();
            }

            if (!checkEPODataUpToDate())
            {
                await gpsEPOdataUpdate();
            }

            // diskLetter is given without a colon, so "E" becomes "E:\".
            string targetSysDir = diskLetter + ":\\";

            try
            {
                //delete SYSTEM directory
                if (Directory.Exists(targetSysDir + @"SYSTEM\"))
                {
                    // Clearing the drive's SYSTEM folder first keeps files from an earlier copy
                    // from mixing with the new ones.
                    Directory.Delete(targetSysDir + @"SYSTEM\", true);
                }
            }
            catch (Exception ex)
            {
                {
                    Console.WriteLine(ex.Message);
                    string errorMessage = "Delete SYSTEM exception.\n" + ex.Message;
                    var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(ex, null, new[] { attachmentLog });

                    SentrySdk.CaptureMessage(
                        ex.Message,
                        configureScope: scope =>
                        {
                            scope.Level = SentryLevel.Warning;
                            var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                            scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                        });
                }
                // Reports status "0" for the failed delete but still goes on to attempt the copy.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_AssistNow, "CopyToDPB", "0");

            }

            try
            {

                if (gpsDataType == GPSDataType.UBloxAssistNow)
                {
                    // The cache folder's own contents become the drive's SYSTEM folder.
                    CopyFilesRecursively(storePath, targetSysDir + @"SYSTEM");
                }
                else if (gpsDataType == GPSDataType.EPOData)
                {
                    // The EPO files land directly in the drive's SYSTEM folder, not in a
                    // SYSTEM\EPO subfolder.
                    CopyFilesRecursively(storeEPOPath, targetSysDir + @"SYSTEM");
                }

                // Status "1" is sent only after the copy returns without throwing.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_AssistNow, "CopyToDPB", "1");

            }
            catch (Exception ex)
            {
                {
                    Console.WriteLine(ex.Message);
                    string errorMessage = "CopyFilesRecursively exception.\n" + ex.Message;
                    var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(ex, null, new[] { attachmentLog });

                    SentrySdk.CaptureMessage(
                        ex.Message,
                        configureScope: scope =>
                        {
                            scope.Level = SentryLevel.Warning;
                            var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                            scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                        });
                }
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_AssistNow, "CopyToDPB", "0");

            }



        }

        /// <summary>
        /// Mirrors sourcePath into targetPath and overwrites files of the same name. Each target
        /// path is made by replacing every occurrence of sourcePath in the source path string. A
        /// missing source throws from GetDirectories, and the caller catches it.
        /// </summary>
        private static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            // check if target directory exist, if not create 
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            //Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }
            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                string aa = newPath.Replace(sourcePath, targetPath);
                File.Copy(newPath, aa, true);
            }
        }

        /// <summary>
        /// Downloads one file to fileName and returns true only when DownloadFile completes. A
        /// failure is reported to App Center and Sentry, though not the console, and gives false.
        /// </summary>
        private static bool DownloadWebFile(Uri uriAddress, string fileName)
        {

            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(uriAddress, fileName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                {
                   string errorMessage = ex.Message;
                   var attachmentLog = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                   Crashes.TrackError(ex, null, new[] { attachmentLog });

                    SentrySdk.CaptureMessage(
                        ex.Message,
                        configureScope: scope =>
                        {
                            scope.Level = SentryLevel.Warning;
                            var contentBytes = Encoding.UTF8.GetBytes(errorMessage);
                            scope.AddAttachment(contentBytes, "Info.txt", AttachmentType.Default);
                        });
                }
            }

            return false;

        }




    }
}
