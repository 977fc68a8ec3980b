/*
 * Keeps locally cached firmware archives and their version records in step with a remote service,
 * and checks an archive before it is used. State is static and shared: ModelFWDataDic maps each
 * camera model to its recorded version and checksum, and is mirrored to download\ini.json.
 * GetAWSIniData loads that file and adds any camera models that are missing. When a record is
 * missing or incomplete, it calls AWSdataDownloadConfirm, which asks the service for each model's
 * version and link, downloads archives whose MD5 differs, rewrites ini.json and refreshes
 * ReleaseNote.json. IsCompressFileGood later compares an archive's MD5 with the recorded checksum
 * and tests its password, and the version helpers decide whether an update is newer.
 */
using Ionic.Zip;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using DriveProBody;
using Sentry;

namespace DockingApp
{
    public class FirmwareManager
    {
        private DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };

        /// <summary>
        /// Maps firmware-table model names to the library's model names. Only DPB30 differs (it
        /// maps to DPB30A); the other seven entries map to themselves.
        /// </summary>
        public static Dictionary<string, string> dicFwTableToDllModelName = new Dictionary<string, string>()
        {
            {  "DPB30","DPB30A"      },
            {  "DPB60A","DPB60A"     },
            {  "DB5031","DB5031"     },
            {  "DB5032","DB5032"     },
            {  "DB5033","DB5033"     },
            {  "DB5051","DB5051"     },
            {  "DB5052","DB5052"     },
            {  "DB5060","DB5060"     },
        };
        /// <summary>
        /// This is the exact inverse of dicFwTableToDllModelName, so mapping one of these eight
        /// names there and back returns it unchanged.
        /// </summary>
        public static Dictionary<string, string> dicDllModelNameToFwTable = new Dictionary<string, string>()
        {
            {  "DPB30A","DPB30" },
            {  "DPB60A","DPB60A"     },
            {  "DB5031","DB5031"     },
            {  "DB5032","DB5032"     },
            {  "DB5033","DB5033"     },
            {  "DB5051","DB5051"     },
            {  "DB5052","DB5052"     },
            {  "DB5060","DB5060"     },
        };

        /// <summary>
        /// Request and reply shapes for the firmware service, serialized with Json.NET; the
        /// lower-case property names become the JSON field names as they stand.
        /// </summary>
        public class AWSData
        {
            public class Request {
                /// <summary>
                /// A private field, so Json.NET leaves it out; its value reaches the JSON only
                /// through tag.
                /// </summary>
                private string TagType = AWSData.TAGtype.Firmware;
                public string action {
                    get; set;
                }
                public string path {
                    get; set;
                }
                public string tag
                {
                    get
                    {
                        return TagType;
                    }
                    // Any value other than windows_x64 is stored as the firmware tag, including
                    // null, "firmware" or an unknown tag. Because the match is case-sensitive,
                    // "WINDOWS_X64" also yields "firmware".
                    set
                    {
                        switch (value)
                        {
                            case "windows_x64":
                                {
                                    TagType = AWSData.TAGtype.Windows;
                                    break;
                                }
                            case "firmware":
                            default:
                                {
                                    TagType = AWSData.TAGtype.Firmware;
                                    break;
                                }
                        }
                    }
                }
                /// <summary>
                /// Constant getter, so every serialized request carries category "DPB".
                /// </summary>
                public string category
                {
                    get
                    {
                        return "DPB";
                    }
                }
                public string target {
                    get; set;
                }
                public string lang { get; set; }                
            }

            public class Response {
                public string code {
                    get; set;
                }
                /// <summary>
                /// Starts as an empty Result, so a reply whose JSON has no result field still has a
                /// non-null result.
                /// </summary>
                public Result result {
                    get; set;
                } = new Result();
                
                public class Result
                {
                    public string path
                    {
                        get; set;
                    }
                    public string url
                    {
                        get; set;
                    }
                    public string version
                    {
                        get; set;
                    }
                    public string target
                    {
                        get; set;
                    }
                    public string checksum
                    {
                        get; set;
                    }
                    public string releasenote
                    {
                        get; set;
                    }
                    
                }
            }

            /// <summary>
            /// The two tag strings Request.tag recognizes; it maps any other input to Firmware.
            /// </summary>
            public class TAGtype
            {
                public static string Windows = "windows_x64";
                public static string Firmware = "firmware";
            }

        }

        /// <summary>
        /// Version and checksum recorded for one model. Both default to empty, and an empty value
        /// in either one marks the record as incomplete in GetAWSIniData and
        /// AWSdataDownloadConfirm.
        /// </summary>
        public class VersionInfo
        {
            public string version { get; set; } = string.Empty;
            public string checksum { get; set; } = string.Empty;

            public VersionInfo()
            {
            }

            public VersionInfo(string version, string checksum)
            {
                this.version = version;
                this.checksum = checksum;
            }
        }

        /// <summary>
        /// iniData is the object written to ini.json, and its device map is replaced by
        /// ModelFWDataDic before each write. ModelFWDataDic is the live per-model record that the
        /// other methods read and update.
        /// </summary>
        public static IniData iniData = new IniData();
        public static ReleaseNoteIniContent releaseNoteIniContent = new ReleaseNoteIniContent();
        public static Dictionary<string, VersionInfo> ModelFWDataDic = new Dictionary<string, VersionInfo>();
        public static VersionInfo WebToolBoxInfo = new VersionInfo();
        /// <summary>
        /// Directory of the executing assembly; every cached file path is built as AppPath +
        /// \download\ + name.
        /// </summary>
        public static string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        public static string curUID = string.Empty;
        public static string curDiskLetter = string.Empty;
        public static string curInstanceID = string.Empty;
        public static string binPassword = "ZIP_PASSWORD_PLACEHOLDER";   // the same archive password the library unpacks with
        /// <summary>
        /// Shape of ini.json: a device object keyed by camera model. A file without that object
        /// deserializes with device null, which makes the ToDictionary call in GetAWSIniData throw
        /// and leaves an empty map.
        /// </summary>
        public class IniData
        {
            public Dictionary<string, VersionInfo> device { get; set; }
        }

        public class FirmwareReleaseNoteInfo
        {
            public string version { get; set; } = string.Empty;
            public string date { get; set; } = string.Empty;
            public Dictionary<string, List<string>> note { get; set; }

        }

        /// <summary>
        /// Shape of ReleaseNote.json: a DriveProBody object mapping each key to a list of release
        /// notes, where each note maps a string key to a list of lines.
        /// </summary>
        public class ReleaseNoteIniContent
        {
            public Dictionary<string, List<FirmwareReleaseNoteInfo>> DriveProBody { get; set; } = new Dictionary<string, List<FirmwareReleaseNoteInfo>>();
            
        }

        /// <summary>
        /// Models checked by the parameterless GetAWSIniData; being a set, it holds each model
        /// once.
        /// </summary>
        public static HashSet<string> CameraModelList = new HashSet<string>();
        private static string IniJson_FileName = "ini.json";
        /// <summary>
        /// Static fields initialize in declaration order, so AppPath is already set when these
        /// download-folder paths are built.
        /// </summary>
        private static string IniJson_StoreUrl= FirmwareManager.AppPath + @"\download\" + IniJson_FileName;
        private static string ReleaseNote_FileName = "ReleaseNote.json";
        private static string ReleaseNote_StoreUrl = FirmwareManager.AppPath + @"\download\" + ReleaseNote_FileName;
        /// <summary>Base URL of the firmware service: registry value FirmwareServiceUrl (Common_Function), else the default.</summary>
        private static string ServiceUrl => new Common.Common_Function().getRegistryValue("FirmwareServiceUrl") as string ?? "https://api.firmware-service.example/v1/api/";
        /// <summary>
        /// Sets action to getObject on the caller's request, where it stays afterwards, then posts
        /// the request as JSON to generateLink and accepts only code "200". Any failure returns
        /// false with an empty URL, whether a network error, an unparsable reply or a null reply.
        /// </summary>
        public static bool TryGetDownloadUrlfromAWS(AWSData.Request request, out string downloadUrl) { 
            try {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Authorization", "<api-authorization-key>");

                    request.action = "getObject";
                    var model = JsonConvert.SerializeObject(request);
                    var FWBinDataRespond = client.UploadString(ServiceUrl + "generateLink", model);
                    var response = JsonConvert.DeserializeObject< AWSData.Response>(FWBinDataRespond);
                    if(response.code == "200")
                    {
                        downloadUrl = response.result.url;
                        return true;
                    }
                    else
                    {
                        downloadUrl = string.Empty;
                        return false;
                    }               
                }
            }
            catch {
                downloadUrl = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Posts the request to get/version to obtain the target's path, version and checksum.
        /// Response is non-null only when true is returned; any other code or any exception yields
        /// false and null. Action is sent as it currently is, which is null unless set earlier.
        /// </summary>
        public static bool TryGetInfofromAWS(AWSData.Request Request, out AWSData.Response Response)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Authorization", "<api-authorization-key>");

                    var model = JsonConvert.SerializeObject(Request);
                    var getversionRespond = client.UploadString(ServiceUrl + "get/version", model);
                    Response = JsonConvert.DeserializeObject<AWSData.Response>(getversionRespond);
                    if (Response.code == "200")
                    {
                        return true;
                    }
                    else
                    {
                        Response = null;
                        return false;
                    }
                }
            }
            catch {
                Response = null;
                return false;
            }
        }

        /// <summary>
        /// Loads ini.json into ModelFWDataDic and registers each connected camera's model. For
        /// example, if ini.json holds only DB5031 and a DB5060 camera is connected, DB5060 is added
        /// with an empty record and the flag is set. Online, that runs AWSdataDownloadConfirm;
        /// offline, the extended map is written back to ini.json.
        /// </summary>
        public static void GetAWSIniData(List<USBCamera.DPBInfo> CamerasList)
        {
            bool UpdateInifileFlag = false;

            // Reset before reading, so a missing or broken file leaves no records from an earlier
            // load.
            FirmwareManager.iniData = new IniData();

            if (!Directory.Exists(AppPath + @"\download\") && !global_var.islite)
            {
                Directory.CreateDirectory(AppPath + @"\download\");
            }

            if (File.Exists(IniJson_StoreUrl))
            {
                using (StreamReader iniJsonReader = new StreamReader(IniJson_StoreUrl))
                {
                    string jsondata = iniJsonReader.ReadToEnd();
                    try
                    {
                        FirmwareManager.iniData = JsonConvert.DeserializeObject<IniData>(jsondata);
                        // Copies the device map. A file with no device object makes this throw,
                        // and the catch leaves an empty map.
                        ModelFWDataDic = FirmwareManager.iniData.device.ToDictionary(x => x.Key, x => x.Value);
                    }
                    catch (Exception ex)
                    {
                        ModelFWDataDic = new Dictionary<string, VersionInfo>();
                        HandleException(ex);
                    }
                    
                    iniJsonReader.Close();
                }
            }
            else {
                Console.WriteLine("File does not exist : "+ IniJson_StoreUrl);
                ModelFWDataDic = new Dictionary<string, VersionInfo>();
            }

            // Check the model jsondata has all Camera model
            foreach (var camInfo in CamerasList)
            {
                try 
                {
                    // Entries with no camera or no model are skipped instead of being added under
                    // an empty key.
                    string CameraModel = camInfo?.camera?.model;
                    if(string.IsNullOrEmpty(CameraModel))
                    {
                        continue;
                    }
                    VersionInfo tmpVersionInfo;
                    if(!FirmwareManager.ModelFWDataDic.TryGetValue(CameraModel, out tmpVersionInfo)) { 
                        {
                            Console.WriteLine("Add : " + CameraModel);
                            FirmwareManager.ModelFWDataDic.Add(CameraModel, new VersionInfo());
                            UpdateInifileFlag = true;
                        }
                    }
                    else
                    {                        
                        // An existing but incomplete record leaves the map unchanged, yet still
                        // forces a refresh.
                        if (string.IsNullOrEmpty(tmpVersionInfo.version) || string.IsNullOrEmpty(tmpVersionInfo.checksum))
                        {
                            UpdateInifileFlag = true;
                        }                        
                    }
                }
                catch (Exception ex) {
                    HandleException(ex);
                }                
            }

            if (UpdateInifileFlag)
            {
                // Online, AWSdataDownloadConfirm fills the records and writes ini.json itself.
                // Offline, the new empty entries are saved so they persist until a later online
                // check.
                if(global_var.NetWorkStatus)
                {
                    AWSdataDownloadConfirm();
                }
                else
                {
                    try 
                    {
                        FirmwareManager.iniData.device = ModelFWDataDic;

                        var json = JsonConvert.SerializeObject(FirmwareManager.iniData).ToString();
                        File.WriteAllText(IniJson_StoreUrl, json, Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }                    
                }
            }
        }

        /// <summary>
        /// Same steps as the overload above, but the models come from CameraModelList instead of a
        /// list of connected cameras; the two bodies need to change together.
        /// </summary>
        public static void GetAWSIniData()
        {
            bool UpdateInifileFlag = false;

            FirmwareManager.iniData = new IniData();

            if (!Directory.Exists(AppPath + @"\download\") && !global_var.islite)
            {
                Directory.CreateDirectory(AppPath + @"\download\");
            }

            if (File.Exists(IniJson_StoreUrl))
            {
                using (StreamReader iniJsonReader = new StreamReader(IniJson_StoreUrl))
                {
                    string jsondata = iniJsonReader.ReadToEnd();
                    try
                    {
                        FirmwareManager.iniData = JsonConvert.DeserializeObject<IniData>(jsondata);
                        ModelFWDataDic = FirmwareManager.iniData.device.ToDictionary(x => x.Key, x => x.Value);
                    }
                    catch (Exception ex)
                    {
                        ModelFWDataDic = new Dictionary<string, VersionInfo>();
                        HandleException(ex);
                    }
                    
                    iniJsonReader.Close();
                }
            }
            else
            {
                Console.WriteLine("File does not exist : " + IniJson_StoreUrl);
                ModelFWDataDic = new Dictionary<string, VersionInfo>();
            }

            // Check the model jsondata has all Camera model
            foreach (string CameraModel in CameraModelList)
            {
                try
                {
                    if (string.IsNullOrEmpty(CameraModel))
                    {
                        continue;
                    }
                    VersionInfo tmpVersionInfo;
                    if (!FirmwareManager.ModelFWDataDic.TryGetValue(CameraModel, out tmpVersionInfo))
                    {
                        {
                            Console.WriteLine("Add : " + CameraModel);
                            FirmwareManager.ModelFWDataDic.Add(CameraModel, new VersionInfo());
                            UpdateInifileFlag = true;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(tmpVersionInfo.version) || string.IsNullOrEmpty(tmpVersionInfo.checksum))
                        {
                            UpdateInifileFlag = true;
                        }
                    }
                }
                catch (Exception ex) {
                    HandleException(ex);
                }
                
            }

            if (UpdateInifileFlag)
            {
                if (global_var.NetWorkStatus)
                {
                    AWSdataDownloadConfirm();
                }
                else
                {
                    try 
                    {
                        FirmwareManager.iniData.device = ModelFWDataDic;

                        var json = JsonConvert.SerializeObject(FirmwareManager.iniData).ToString();
                        File.WriteAllText(IniJson_StoreUrl, json, Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }                   
                }
            }
        }

        /// <summary>
        /// Checks every model in ModelFWDataDic against the service, then the release note file. It
        /// returns early only when the network is down and the app is not in lite mode, so lite
        /// mode proceeds even offline.
        /// </summary>
        public static void AWSdataDownloadConfirm()
        {
            if(!global_var.NetWorkStatus && !global_var.islite)
            {
                return;
            }

            #region "FW bin"

            if (!Directory.Exists(FirmwareManager.AppPath + @"\download\"))
            {
                Directory.CreateDirectory(FirmwareManager.AppPath + @"\download\");
            }

            bool UpdateIniJson = false;
            string FwTableModel = null;
            // Loops over a copy of the keys because values are replaced inside the loop; changing
            // the dictionary while enumerating its live key collection would throw.
            foreach (string key in ModelFWDataDic.Keys.ToList())
            {
                Console.WriteLine("AWSdataDownloadConfirm, Check model : " + key);
                // Models without a known archive name are skipped; the name returned in
                // FwTableModel becomes the local file name.
                if (DPBClass.TryGetDeviceFWZipFileName(key, ref FwTableModel))
                {
                    #region "creat save Path"

                    string localSavePath = FirmwareManager.AppPath + @"\download\" + FwTableModel;

                    #endregion

                    #region "Get FW bin Download Access URL"

                    AWSData.Request firmwareRequest = new AWSData.Request() { tag = AWSData.TAGtype.Firmware, target = key };
                    // Each model takes two calls: get/version supplies the path, version and
                    // checksum, and that path is then sent to generateLink for the URL.
                    if (TryGetInfofromAWS(firmwareRequest, out var firmwareRes))
                    {
                        firmwareRequest.path = firmwareRes.result.path;
                        if(TryGetDownloadUrlfromAWS(firmwareRequest,out string DownloadUrl))
                        {
                            bool DownloadFlag = true;

                            #region "Check file is exist"

                            if (File.Exists(localSavePath))
                            {
                                // checkMD5 returns upper-case hex, and the comparison with the
                                // service checksum is case-sensitive. An unreadable file hashes to
                                // an empty string, which does not match and so leads to a
                                // download.
                                string local_MD5 = checkMD5(localSavePath);
                                Console.WriteLine("AWSdataDownloadConfirm, local Checksum : " + local_MD5);

                                string web_MD5 = firmwareRes.result.checksum;
                                Console.WriteLine("AWSdataDownloadConfirm, web  Checksum : " + web_MD5);

                                if (local_MD5 == web_MD5)//file exist already has latest version
                                {
                                    DownloadFlag = false;
                                }

                                // Even when the archive is current, the record is refreshed if it
                                // is incomplete or differs from the service. For example, a
                                // recorded version of 1.2.0 with the service reporting 1.3.0 and
                                // the same checksum is replaced.
                                if ( string.IsNullOrEmpty(ModelFWDataDic[key].version) ||
                                     string.IsNullOrEmpty(ModelFWDataDic[key].checksum) ||
                                     ModelFWDataDic[key].checksum != web_MD5 || 
                                     ModelFWDataDic[key].version != firmwareRes.result.version)
                                {
                                    ModelFWDataDic[key] = new VersionInfo() { checksum = firmwareRes.result.checksum, version = firmwareRes.result.version };
                                    UpdateIniJson = true;
                                }
                            }
                            else
                            {
                                Console.WriteLine("AWSdataDownloadConfirm, File does not exist");
                            }

                            #endregion

                            #region "Downlod Web file"
                            // A missing file or a hash mismatch downloads to the same path,
                            // replacing the old archive, and the record is taken from the service
                            // reply.
                            if (DownloadFlag)
                            {
                                Console.WriteLine("AWSdataDownloadConfirm, download URL " + DownloadUrl);
                                DownloadWebFile(DownloadUrl, localSavePath);
                                ModelFWDataDic[key] = new VersionInfo() { checksum = firmwareRes.result.checksum, version = firmwareRes.result.version };
                                UpdateIniJson = true;
                            }
                            #endregion
                        }                           
                    }

                    #endregion
                }
            }

            // ini.json is written once after the loop, and only if some record changed.
            if (UpdateIniJson)
            {
                try
                {
                    FirmwareManager.iniData.device = ModelFWDataDic;

                    var json = JsonConvert.SerializeObject(FirmwareManager.iniData).ToString();
                    File.WriteAllText(IniJson_StoreUrl, json, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }

            #endregion

            #region "Release note web file download"

            Console.WriteLine("Check ReleaseNote ");
            bool DownloadFlag_ReleaseNote = false;

            #region "Get FW bin Download Access URL"
            // The release note is requested as target releasenote with the firmware tag. A
            // download link is requested only when the file is missing or its checksum differs.
            AWSData.Request releasenoteRequest = new AWSData.Request() { tag = AWSData.TAGtype.Firmware, target = "releasenote" };
            if (TryGetInfofromAWS(releasenoteRequest, out var releasenoteRes))
            {
                releasenoteRequest.path = releasenoteRes.result.path;
                #region "Check file is exist"
                if (File.Exists(ReleaseNote_StoreUrl))
                {
                    if (checkMD5(ReleaseNote_StoreUrl) != releasenoteRes.result.checksum)
                    {
                        DownloadFlag_ReleaseNote = true;
                        Console.WriteLine("Start download Releasenote(Checksum not match) : " + releasenoteRes.result.path);
                    }
                }
                else //file does not exist
                {
                    DownloadFlag_ReleaseNote = true;
                    Console.WriteLine("File does not exist : download " + ReleaseNote_StoreUrl);
                }
                #endregion

                #region "Downlod Web file"
                if (DownloadFlag_ReleaseNote)
                {
                    if (TryGetDownloadUrlfromAWS(releasenoteRequest, out string DownloadUrl))
                    {
                        Console.WriteLine("AWSdataDownloadConfirm, Release note download URL " + DownloadUrl);
                        DownloadWebFile(DownloadUrl, ReleaseNote_StoreUrl);
                    }
                }            
                #endregion
            }
            
            #endregion           
            #endregion
        }

        /// <summary>
        /// Loads download\ReleaseNote.json into releaseNoteIniContent; a missing file or invalid
        /// JSON leaves the previous content in place.
        /// </summary>
        public static void ParseReleaseNoteIniData()
        {
            string filename = "ReleaseNote.json";
            string file = AppPath + @"\download\" + filename;
            if (File.Exists(file))
            {
                using (StreamReader FilmwareRleaseNoteFile = new StreamReader(file))
                {
                    string jsondata = FilmwareRleaseNoteFile.ReadToEnd();
                    try 
                    {
                        FirmwareManager.releaseNoteIniContent = JsonConvert.DeserializeObject<ReleaseNoteIniContent>(jsondata);
                    }
                    catch(Exception)
                    {
                        //do nothing
                    }
                    FilmwareRleaseNoteFile.Close();
                        
                }
            }
        }


        /// <summary>
        /// Download errors are reported through HandleException and not rethrown, so callers cannot
        /// tell from the call whether the file was written.
        /// </summary>
        private static void DownloadWebFile(string WebResource, string fileName) {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(WebResource, fileName);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Returns the file's MD5 as 32 upper-case hex digits with the dashes removed; for example,
        /// BitConverter's "0A-1B-..." becomes "0A1B...". Any error, such as a missing or locked
        /// file, returns an empty string.
        /// </summary>
        public static string checkMD5(string filename)
        {
            try
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToUpper();
                    }
                }
            }
            catch {
                return String.Empty;
            }
        }

        /// <summary>
        /// An archive counts as usable only if all four checks pass: the model has an archive name,
        /// the file exists in the download folder, its MD5 equals the checksum recorded in
        /// ModelFWDataDic, and binPassword opens it.
        /// </summary>
        public static bool IsCompressFileGood(USBCamera.DPBInfo dpbInfo)
        {

                string CameraModel = dpbInfo.camera.model;
                string FwTableModel = "";
                if (!DPBClass.TryGetDeviceFWZipFileName(CameraModel, ref FwTableModel))
                {
                    return false;
                }

                string zipFileName = FwTableModel;
                string zipFileURL = FirmwareManager.AppPath + @"\download\" + zipFileName;
                string camera_zipFileURL = dpbInfo.camera.diskletter + ":\\";
                if (!File.Exists(zipFileURL))
                {
                    return false;
                }

                string local_MD5 = checkMD5(zipFileURL);
                if (!FirmwareManager.ModelFWDataDic.TryGetValue(CameraModel, out VersionInfo VersionInfoTmp))
                {
                    return false;
                }

                if (local_MD5 != VersionInfoTmp.checksum)
                {
                    return false;
                }

                if (!Ionic.Zip.ZipFile.CheckZipPassword(zipFileURL, binPassword))
                {
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Same checks for the other camera type. An unknown model gets an empty path from
        /// GetFirmwareZipPath, File.Exists is false for that path, and the method returns false.
        /// </summary>
        public static bool IsCompressFileGood(DriveProBody.AlraTia.Camera dpbInfo)
        {
            string CameraModel = dpbInfo.cameraInfo.model;

            string zipFileURL = GetFirmwareZipPath(CameraModel);

            if (!File.Exists(zipFileURL))
            {
                return false;
            }

            string local_MD5 = checkMD5(zipFileURL);
            if(!FirmwareManager.ModelFWDataDic.TryGetValue(CameraModel,out VersionInfo VersionInfoTmp))
            {
                return false;
            }

            if (local_MD5 != VersionInfoTmp.checksum)
            {
                return false;
            }

            if (!Ionic.Zip.ZipFile.CheckZipPassword(zipFileURL, FirmwareManager.binPassword))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string, not null, when the model has no archive name.
        /// </summary>
        public static string GetFirmwareZipPath(string model)
        {
            string FwTableModel = "";
            if (!DPBClass.TryGetDeviceFWZipFileName(model, ref FwTableModel))
            {
                return String.Empty;
            }

            return FirmwareManager.AppPath + @"\download\" + FwTableModel;
        }

        /// <summary>
        /// Assigns the given attributes to every file and subdirectory below destinationPath,
        /// recursing into each subdirectory. Assignment replaces the existing attributes, so
        /// FileAttributes.Normal clears ReadOnly. The top directory itself is left unchanged, and a
        /// missing path does nothing.
        /// </summary>
        public static void ChangeAuthorities(String destinationPath, FileAttributes fileAttributes)
        {
            if (Directory.Exists(destinationPath))
            {

                DirectoryInfo dirInfo = new DirectoryInfo(destinationPath);

                foreach (FileInfo fileInfo in dirInfo.GetFiles())
                {
                    fileInfo.Attributes = fileAttributes;
                }

                foreach (DirectoryInfo subDir in dirInfo.GetDirectories())
                {
                    subDir.Attributes = fileAttributes;
                    ChangeAuthorities(subDir.FullName, fileAttributes);
                }
            }
        }

        /// <summary>
        /// Packs major.minor.patch into one integer as major*10000 + minor*100 + patch; for
        /// example, "1.5.00" gives 10500 and "2.1.3" gives 20103. An underscore, fewer than three
        /// parts or a non-numeric part gives 0, which callers treat as invalid. Any parts after the
        /// third are ignored.
        /// </summary>
        private static int caculateVer(string version) {
            if (version.Contains("_"))
            {
                return 0;
            }

            int result = 0;
            try
            {
                string[] version_array = version.Split('.');
                if (version_array.Length < 3)
                {
                    return 0;
                }


                int front_digit = 0;
                int mid_digit = 0;
                int bot_digit = 0;

                if(!Int32.TryParse(version_array[0],out front_digit))
                {
                    return 0;
                }

                if (!Int32.TryParse(version_array[1], out mid_digit))
                {
                    return 0;
                }

                if (!Int32.TryParse(version_array[2], out bot_digit))
                {
                    return 0;
                }

                result = front_digit * 10000 + mid_digit * 100 + bot_digit;
            }
            catch (Exception ex)
            {
                result = 0;
                HandleException(ex);
            }
           

            return result;
        }

        public static bool UpdateVersionCompare(string NewVersion, string curVersion)
        {
            if (String.IsNullOrEmpty(NewVersion) || String.IsNullOrEmpty(curVersion))
            {
                return false;
            }

            if (curVersion.Length - curVersion.Replace(".", string.Empty).Length > 2)
            {
                return false;
            }

            int newVer = caculateVer(NewVersion);
            int curVer = caculateVer(curVersion);
            if (newVer == 0 || curVer == 0)
            {
                return false;
            }
            if (newVer > curVer)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Returns false when the camera is null or its info is missing. It also returns false when
        /// a DPB10, DPB20 or DPB52 runs firmware below 1.5.00, 1.2.00 or 1.3.00 respectively, and
        /// an unparsable version counts as 0 and fails. Every other model returns true.
        /// </summary>
        public static bool SupportAllRussianVer(DriveProBody.AlraTia.Camera dpbInfo)
        {
            if (dpbInfo == null)
                return false;
            try
            {
                int MinVersion = 0;
                switch (dpbInfo.cameraInfo.model)
                {
                    case "DPB10":
                        MinVersion = caculateVer("1.5.00");
                        break;
                    case "DPB20":
                        MinVersion = caculateVer("1.2.00");
                        break;
                    case "DPB52":
                        MinVersion = caculateVer("1.3.00");
                        break;
                    default:
                        return true;
                }

                if (caculateVer(dpbInfo.cameraInfo.version) < MinVersion)
                {
                    return false;
                }

                return true;
            }
            catch(Exception ex)
            {
                HandleException(ex);
                return false;
            }

        }

        /// <summary>
        /// App Center receives the exception with its message attached as Info.txt. Sentry receives
        /// a captured message instead of the exception, with the same text attached under the same
        /// file name.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            string errorMessage = ex.Message ?? "Unknown error";

            var attachment = Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(
                errorMessage,
                "Info.txt"
            );

            Crashes.TrackError(
                ex,
                attachments: new[] { attachment }
            );

            SentrySdk.CaptureMessage(
                ex.Message,
                configureScope: scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(
                            data: bytes,
                            fileName: "Info.txt",
                            type: AttachmentType.Default,
                            contentType: null
                    );
                },
                level: SentryLevel.Info
             );
        }
    }
}
