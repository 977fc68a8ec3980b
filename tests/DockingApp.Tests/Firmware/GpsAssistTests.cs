using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FirmwareServiceStandIn;
using Xunit;

namespace DockingApp.Tests.Firmware
{
    /// <summary>
    /// GPS assistance downloads (GPSAssistNow) from the stand-in service on 127.0.0.1, reached through
    /// the registry values AssistNowUrl and EPODataUrl. The program keeps the sets in
    /// AppPath + @"\download\AssistNow\SYSTEM" and AppPath + @"\download\EPOdata\SYSTEM\EPO". Under
    /// Mono each of those is one folder in AppPath's folder with backslashes in its name; the
    /// AssistNow files, named storePath + @"\OFF_...", are files beside it (backslashes again), while
    /// the EPO files, named storeEPOPath + "//EPO_GPS_3_N.DAT", land inside the EPO folder.
    /// </summary>
    [Collection(ProgramState.Name)]
    public class GpsAssistTests : IDisposable
    {
        private const string AssistNowFolder = @"\download\AssistNow\SYSTEM";
        private const string EpoFolder = @"\download\EPOdata\SYSTEM\EPO";
        private static readonly byte[] Header = { 0xB5, 0x62, 0x13, 0x20 };

        private readonly string serviceFolder = ProgramState.NewTempFolder();
        private readonly SavedRegistryValues savedRegistry = new SavedRegistryValues(ProgramState.AppKey, "AssistNowUrl", "EPODataUrl");
        private readonly bool savedNetwork = global_var.NetWorkStatus;
        private readonly List<string> written = new List<string>();
        private readonly FirmwareService service;

        public GpsAssistTests()
        {
            service = new FirmwareService(serviceFolder);
            var common = new Common.Common_Function();
            common.setRegistryValue("AssistNowUrl", service.BaseUrl.TrimEnd('/'));
            common.setRegistryValue("EPODataUrl", service.BaseUrl);
            global_var.Gtracker = new GoogleTracker();
        }

        public void Dispose()
        {
            service.Dispose();
            savedRegistry.Dispose();
            global_var.NetWorkStatus = savedNetwork;
            foreach (string file in written)
                File.Delete(file);
            foreach (string folder in new[] { AssistNowFolder, EpoFolder })
                if (Directory.Exists(ProgramState.AppFile(folder)))
                    Directory.Delete(ProgramState.AppFile(folder), true);
            Directory.Delete(serviceFolder, true);
        }

        /// <summary>An AssistNow record: the header, then the day (yy, MM, dd) at bytes 10-12.</summary>
        private static byte[] Record(byte year, byte month, byte day, byte fill)
        {
            return Header.Concat(Enumerable.Repeat(fill, 6)).Concat(new[] { year, month, day }).Concat(Enumerable.Repeat(fill, 7)).ToArray();
        }

        /// <summary>
        /// gpsAssistUpdate (called by copyAssistFilesToDPB when a camera is plugged in) fetches the
        /// AssistNow data and splits it: bytes before the first record go to OFF_ALM.ubx, the records
        /// to one OFF_ANO_yyMMdd.ubx per day, each day's records in download order. With the network
        /// down it asks nothing and writes nothing.
        /// </summary>
        [Fact]
        public async Task AssistNowDataIsFetchedAndSplitIntoAlmanacAndDayFiles()
        {
            byte[] almanac = { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] day1a = Record(27, 1, 17, 0xA1), day2 = Record(27, 1, 18, 0xB2), day1b = Record(27, 1, 17, 0xC3);
            File.WriteAllBytes(Path.Combine(serviceFolder, "GetOfflineData.ashx"), almanac.Concat(day1a).Concat(day2).Concat(day1b).ToArray());
            string almanacFile = ProgramState.AppFile(AssistNowFolder + @"\OFF_ALM.ubx");
            string day1File = ProgramState.AppFile(AssistNowFolder + @"\OFF_ANO_270117.ubx");
            string day2File = ProgramState.AppFile(AssistNowFolder + @"\OFF_ANO_270118.ubx");
            written.AddRange(new[] { almanacFile, day1File, day2File });

            global_var.NetWorkStatus = false;
            Assert.False(await GPSAssistNow.gpsAssistUpdate());
            Assert.Empty(service.Requests);
            Assert.False(File.Exists(almanacFile));

            global_var.NetWorkStatus = true;
            Assert.True(await GPSAssistNow.gpsAssistUpdate());

            Assert.Equal(new[] { "GET /GetOfflineData.ashx" }, service.Requests);
            Assert.Equal(almanac, File.ReadAllBytes(almanacFile));
            Assert.Equal(day1a.Concat(day1b).ToArray(), File.ReadAllBytes(day1File));
            Assert.Equal(day2, File.ReadAllBytes(day2File));
        }

        /// <summary>
        /// gpsEPOdataUpdate fetches EPO_GPS_3_1..10.DAT into the EPO folder and the set then counts as
        /// current; when a file is missing on the host the download stops there, the old set is gone,
        /// and the partial set does not count as current.
        /// </summary>
        [Fact]
        public async Task EpoDataIsFetchedAsTenFilesAndAMissingFileStopsTheSet()
        {
            Directory.CreateDirectory(Path.Combine(serviceFolder, "EPO"));
            for (int i = 1; i <= 10; i++)
                File.WriteAllText(Path.Combine(serviceFolder, "EPO", "EPO_GPS_3_" + i + ".DAT"), "EPO part " + i);
            string folder = ProgramState.AppFile(EpoFolder);
            global_var.NetWorkStatus = true;

            Assert.True(await GPSAssistNow.gpsEPOdataUpdate());

            for (int i = 1; i <= 10; i++)
                Assert.Equal("EPO part " + i, File.ReadAllText(folder + "//EPO_GPS_3_" + i + ".DAT"));
            Assert.True(GPSAssistNow.checkEPODataUpToDate());

            File.Delete(Path.Combine(serviceFolder, "EPO", "EPO_GPS_3_5.DAT"));
            service.Requests.Clear();

            Assert.False(await GPSAssistNow.gpsEPOdataUpdate());

            Assert.Equal(Enumerable.Range(1, 5).Select(i => "GET /EPO/EPO_GPS_3_" + i + ".DAT"), service.Requests);
            Assert.Equal(4, Directory.GetFiles(folder, "EPO_GPS_3*.DAT").Length);
            Assert.False(GPSAssistNow.checkEPODataUpToDate());
        }
    }
}
