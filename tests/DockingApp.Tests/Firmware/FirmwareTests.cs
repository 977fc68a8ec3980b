using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DriveProBody.Tests.Dock;
using FirmwareServiceStandIn;
using Xunit;

namespace DockingApp.Tests.Firmware
{
    /// <summary>
    /// Firmware check and download (FirmwareManager) against the stand-in service on 127.0.0.1,
    /// reached through the registry value FirmwareServiceUrl. The program keeps its downloads under
    /// AppPath + @"\download\"; under Mono those are files in AppPath's folder whose names begin with
    /// "\download\" (ProgramState.AppFile).
    /// </summary>
    [Collection(ProgramState.Name)]
    public class FirmwareTests : IDisposable
    {
        private const string Model = "DB5031";          // zip name FWDB5031.zip (DPBCommand.dicFWZipFileName)
        private static readonly string[] DownloadFiles = { @"\download\FWDB5031.zip", @"\download\FWDPB60A.zip", @"\download\ini.json", @"\download\ReleaseNote.json" };

        private readonly string serviceFolder = ProgramState.NewTempFolder();
        private readonly SavedRegistryValues savedRegistry = new SavedRegistryValues(ProgramState.AppKey, "FirmwareServiceUrl");
        private readonly bool savedNetwork = global_var.NetWorkStatus;
        private readonly FirmwareService service;

        public FirmwareTests()
        {
            // The service holds a firmware zip locked with the program's archive password, the
            // release notes and the version list.
            MakeZip(Path.Combine(serviceFolder, "FWDB5031.zip"), FirmwareManager.binPassword, "firmware image 1.4.0");
            File.WriteAllText(Path.Combine(serviceFolder, "ReleaseNote.json"),
                "{\"DriveProBody\":{\"DB5031\":[{\"version\":\"1.4.0\",\"date\":\"2026/11/02\",\"note\":{\"en-US\":[\"Longer battery life\"]}}]}}");
            File.WriteAllText(Path.Combine(serviceFolder, "versions.json"),
                "{\"DB5031\":{\"version\":\"1.4.0\",\"file\":\"FWDB5031.zip\"},\"releasenote\":{\"version\":\"1\",\"file\":\"ReleaseNote.json\"}}");
            service = new FirmwareService(serviceFolder);

            new Common.Common_Function().setRegistryValue("FirmwareServiceUrl", service.BaseUrl + "v1/api/");
            global_var.NetWorkStatus = true;   // the private test network has only loopback
            global_var.islite = false;
            DeleteDownloads();
            FirmwareManager.CameraModelList.Clear();
            FirmwareManager.ModelFWDataDic = new Dictionary<string, FirmwareManager.VersionInfo>();
        }

        public void Dispose()
        {
            service.Dispose();
            savedRegistry.Dispose();
            global_var.NetWorkStatus = savedNetwork;
            DeleteDownloads();
            FirmwareManager.CameraModelList.Clear();
            FirmwareManager.ModelFWDataDic = new Dictionary<string, FirmwareManager.VersionInfo>();
            Directory.Delete(serviceFolder, true);
        }

        private static void DeleteDownloads()
        {
            foreach (string file in DownloadFiles)
                File.Delete(ProgramState.AppFile(file));
            // The folder the program makes (empty under Mono, where the files sit beside it).
            if (Directory.Exists(ProgramState.AppFile(@"\download\")) && !Directory.EnumerateFileSystemEntries(ProgramState.AppFile(@"\download\")).Any())
                Directory.Delete(ProgramState.AppFile(@"\download\"));
        }

        private static void MakeZip(string path, string password, string content, string entry = "firmware.bin")
        {
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.Password = password;
                zip.AddEntry(entry, System.Text.Encoding.ASCII.GetBytes(content));
                zip.Save(path);
            }
        }

        private static string Md5(string file)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "");
        }

        private static DriveProBody.AlraTia.Camera DockedCamera(string model)
        {
            var camera = new DriveProBody.AlraTia.Camera();
            // The library fills the model when it reads the camera; its setter is internal.
            typeof(DriveProBody.AlraTia.CameraInfo).GetProperty("model").SetValue(camera.cameraInfo, model);
            return camera;
        }

        /// <summary>
        /// A docked camera's model enters CameraModelList (Status.xaml.cs:775-778) and GetAWSIniData
        /// asks the service: get/version finds 1.4.0, newer than the camera's 1.3.0 (the check of
        /// DeviceInfo.xaml.cs:196), generateLink gives the link, the zip lands in download\ and
        /// passes the checksum and archive-password check that precedes an upgrade; the version list
        /// is kept in download\ini.json and read back without network.
        /// </summary>
        [Fact]
        public void VersionCheckFindsNewerFirmwareAndTheDownloadedZipPassesTheUpgradeCheck()
        {
            FirmwareManager.CameraModelList.Add(Model);
            FirmwareManager.GetAWSIniData();

            Assert.True(FirmwareManager.ModelFWDataDic.TryGetValue(Model, out var latest));
            Assert.Equal("1.4.0", latest.version);
            Assert.True(FirmwareManager.UpdateVersionCompare(latest.version, "1.3.0"));

            string zip = ProgramState.AppFile(@"\download\FWDB5031.zip");
            Assert.Equal(FirmwareManager.GetFirmwareZipPath(Model), zip);
            Assert.Equal(File.ReadAllBytes(Path.Combine(serviceFolder, "FWDB5031.zip")), File.ReadAllBytes(zip));
            Assert.Equal(Md5(zip), latest.checksum);
            Assert.True(FirmwareManager.IsCompressFileGood(DockedCamera(Model)));
            Assert.True(File.Exists(ProgramState.AppFile(@"\download\ReleaseNote.json")));
            Assert.Equal(new[]
            {
                "POST /v1/api/get/version", "POST /v1/api/generateLink", "GET /FWDB5031.zip",
                "POST /v1/api/get/version", "POST /v1/api/generateLink", "GET /ReleaseNote.json",
            }, service.Requests);

            global_var.NetWorkStatus = false;
            FirmwareManager.ModelFWDataDic = new Dictionary<string, FirmwareManager.VersionInfo>();
            FirmwareManager.GetAWSIniData();
            Assert.Equal("1.4.0", FirmwareManager.ModelFWDataDic[Model].version);
            Assert.Equal(latest.checksum, FirmwareManager.ModelFWDataDic[Model].checksum);
        }

        /// <summary>
        /// Tools → firmware upgrade (NewFWUpgrade's worker) on the docked camera of the stand-in
        /// dock: the zip the service publishes is downloaded, passes IsCompressFileGood, and the same
        /// zip is unpacked to the dock's share and flashed by UpgradeFWByZip.
        /// </summary>
        [DockFact]
        public void ADownloadedFirmwareZipPassesTheCheckAndUpgradesTheDockedCamera()
        {
            MakeZip(Path.Combine(serviceFolder, "FWDPB60A.zip"), FirmwareManager.binPassword, "version=1.3.07\nimage\n", "FWDPB60A.bin");
            File.WriteAllText(Path.Combine(serviceFolder, "versions.json"), "{\"DPB60A\":{\"version\":\"1.3.07\",\"file\":\"FWDPB60A.zip\"}}");
            DockStandIn.Fresh();
            DockStandIn.MapFwShare();
            try
            {
                DriveProBody.AlraTia.Camera camera = DockStandIn.Cam();
                FirmwareManager.CameraModelList.Add(camera.Model);
                FirmwareManager.GetAWSIniData();
                Assert.True(FirmwareManager.UpdateVersionCompare(FirmwareManager.ModelFWDataDic["DPB60A"].version, camera.Version));

                Assert.True(FirmwareManager.IsCompressFileGood(camera));
                Assert.True(camera.UpgradeFWByZip(FirmwareManager.GetFirmwareZipPath(camera.Model)));

                Assert.Equal("1.3.07", DockStandIn.ReadCam("fw"));
                Assert.Equal("1.3.07", DockStandIn.Cam().Version);
                Assert.False(File.Exists(DockStandIn.DockPath("mnt/sda1/FWDPB60A.bin")));
            }
            finally
            {
                DockStandIn.UnmapFwShare();
                DriveProBody.AlraTia.AlraTia.DisConnect(DockStandIn.IP);
            }
        }

        /// <summary>
        /// At start (MainWindow) the saved list is read first and then checked against the service,
        /// so a firmware published after the last check replaces the saved version and zip.
        /// </summary>
        [Fact]
        public void AtStartANewerFirmwareReplacesTheSavedOne()
        {
            FirmwareManager.CameraModelList.Add(Model);
            FirmwareManager.GetAWSIniData();
            MakeZip(Path.Combine(serviceFolder, "FWDB5031.zip"), FirmwareManager.binPassword, "firmware image 1.5.0");
            File.WriteAllText(Path.Combine(serviceFolder, "versions.json"), "{\"DB5031\":{\"version\":\"1.5.0\",\"file\":\"FWDB5031.zip\"}}");
            FirmwareManager.CameraModelList.Clear();
            FirmwareManager.ModelFWDataDic = new Dictionary<string, FirmwareManager.VersionInfo>();

            FirmwareManager.GetAWSIniData();
            FirmwareManager.AWSdataDownloadConfirm();

            Assert.Equal("1.5.0", FirmwareManager.ModelFWDataDic[Model].version);
            Assert.Equal(Md5(Path.Combine(serviceFolder, "FWDB5031.zip")), Md5(ProgramState.AppFile(@"\download\FWDB5031.zip")));
            Assert.Contains("\"1.5.0\"", File.ReadAllText(ProgramState.AppFile(@"\download\ini.json")));
        }

        /// <summary>A second check downloads nothing when the local files already have the service's checksums.</summary>
        [Fact]
        public void FilesWithTheServicesChecksumAreNotDownloadedAgain()
        {
            FirmwareManager.CameraModelList.Add(Model);
            FirmwareManager.GetAWSIniData();
            service.Requests.Clear();

            FirmwareManager.AWSdataDownloadConfirm();

            Assert.DoesNotContain(service.Requests, r => r.StartsWith("GET "));
            Assert.True(FirmwareManager.IsCompressFileGood(DockedCamera(Model)));
        }

        /// <summary>
        /// A model the service does not know (get/version answers code 404) gets no version and no
        /// zip, so the upgrade check refuses it.
        /// </summary>
        [Fact]
        public void AModelTheServiceDoesNotKnowGetsNoVersionAndNoZip()
        {
            FirmwareManager.CameraModelList.Add("DB5032");
            FirmwareManager.GetAWSIniData();

            Assert.Equal(string.Empty, FirmwareManager.ModelFWDataDic["DB5032"].version);
            Assert.False(File.Exists(ProgramState.AppFile(@"\download\FWDB5032.zip")));
            Assert.DoesNotContain(service.Requests, r => r == "GET /FWDB5032.zip");
            Assert.False(FirmwareManager.IsCompressFileGood(DockedCamera("DB5032")));
        }

        /// <summary>
        /// IsCompressFileGood refuses a zip whose MD5 differs from the checksum the service gave,
        /// and a zip with the right checksum that is not locked with the program's archive password.
        /// </summary>
        [Fact]
        public void UpgradeCheckRefusesAWrongChecksumAndAWrongArchivePassword()
        {
            FirmwareManager.CameraModelList.Add(Model);
            FirmwareManager.GetAWSIniData();
            string zip = ProgramState.AppFile(@"\download\FWDB5031.zip");

            File.AppendAllText(zip, "x");
            Assert.False(FirmwareManager.IsCompressFileGood(DockedCamera(Model)));

            MakeZip(zip, "another password", "firmware image 1.4.0");
            FirmwareManager.ModelFWDataDic[Model] = new FirmwareManager.VersionInfo("1.4.0", Md5(zip));
            Assert.False(FirmwareManager.IsCompressFileGood(DockedCamera(Model)));
        }

        [Fact]
        public void UpdateVersionCompareIsTrueOnlyForANewerPlainVersion()
        {
            Assert.True(FirmwareManager.UpdateVersionCompare("1.10.0", "1.9.5"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.4.0", "1.4.0"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.3.0", "1.4.0"));
            // A customised camera firmware ("1.00.FF8.S": more than two dots) is never offered an update.
            Assert.False(FirmwareManager.UpdateVersionCompare("9.0.0", "1.00.FF8.S"));
            // Versions that are not three numbers are not compared.
            Assert.False(FirmwareManager.UpdateVersionCompare("1.4.0_beta", "1.3.0"));
        }

        /// <summary>
        /// ParseReleaseNoteIniData reads download\ReleaseNote.json into releaseNoteIniContent
        /// (what FirmwareInformation and ReleaseNote show: per model, newest first, notes per
        /// language); a file that is not valid JSON leaves the notes read before.
        /// </summary>
        [Fact]
        public void ReleaseNotesAreParsedPerModelAndABrokenFileKeepsTheLastOnes()
        {
            string file = ProgramState.AppFile(@"\download\ReleaseNote.json");
            File.WriteAllText(file,
                "{\"DriveProBody\":{\"DB5031\":[" +
                "{\"version\":\"1.4.0\",\"date\":\"2026/11/02\",\"note\":{\"en-US\":[\"Longer battery life\",\"New stamp format\"],\"de-DE\":[\"Längere Akkulaufzeit\"]}}," +
                "{\"version\":\"1.3.0\",\"date\":\"2026/05/20\",\"note\":{\"en-US\":[\"First release\"]}}]}}");

            FirmwareManager.ParseReleaseNoteIniData();

            var notes = FirmwareManager.releaseNoteIniContent.DriveProBody[Model];
            Assert.Equal(new[] { "1.4.0", "1.3.0" }, notes.Select(n => n.version));
            Assert.Equal("2026/11/02", notes[0].date);
            Assert.Equal(new[] { "Longer battery life", "New stamp format" }, notes[0].note["en-US"]);
            Assert.Equal(new[] { "Längere Akkulaufzeit" }, notes[0].note["de-DE"]);

            File.WriteAllText(file, "{\"DriveProBody\":{\"DB5031\":[");
            FirmwareManager.ParseReleaseNoteIniData();
            Assert.Same(notes, FirmwareManager.releaseNoteIniContent.DriveProBody[Model]);
        }
    }
}
