using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DriveProBody.AlraTia;
using Xunit;

namespace DockingApp.Tests.Dock
{
    /// <summary>The saved dock list (Helper.cs) that the Status page loads and reconnects at start.</summary>
    [Collection(Firmware.ProgramState.Name)]   // not while another test uses the stand-in dock
    public class SavedDockListTests
    {
        [Fact]
        public void TheSavedDockListIsWrittenReadBackAndItsDocksAreConnected()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            Helper.dockingList = new List<DockingInfoTable> { new DockingInfoTable { IP = "127.0.0.1", HostName = "dock-1", MacAddress = "00:11:22:33:44:55", FirmwareVer = "1.0.0" } };
            Helper.SaveDockingListToFile(file);
            Helper.dockingList = Helper.LoadDockingListFromFile(file);
            File.Delete(file);

            DockingInfoTable dock = Assert.Single(Helper.dockingList);
            Assert.Equal(("127.0.0.1", "dock-1", "00:11:22:33:44:55"), (dock.IP, dock.HostName, dock.MacAddress));
            Assert.Empty(Helper.LoadDockingListFromFile(file));

            // The reconnect needs the stand-in dock (tests run through stubs/dock/run.sh).
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DOCK_STANDIN_ROOT")))
                return;
            Helper.ConnectAllDockingStations();
            try
            {
                Assert.Contains(AlraTia.DPD6Ns, d => d.DockInfo.DockingIP == "127.0.0.1");
            }
            finally
            {
                AlraTia.DisConnect("127.0.0.1");
            }
        }
    }
}
