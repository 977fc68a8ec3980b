using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DriveProBody.AlraTia;
using Xunit;

namespace DriveProBody.Tests.Dock
{
    /// <summary>The dock tests share one fake dock (stubs/dock/run.sh), so they never run at the same time.</summary>
    [CollectionDefinition(Name)]
    public sealed class DockCollection
    {
        public const string Name = "Dock";
    }

    /// <summary>A test that needs the dock stand-in; skipped when the tests don't run inside stubs/dock/run.sh.</summary>
    public sealed class DockFactAttribute : FactAttribute
    {
        public DockFactAttribute()
        {
            if (string.IsNullOrEmpty(DockStandIn.Root))
                Skip = "the dock stand-in isn't running (run the tests through stubs/dock/run.sh)";
        }
    }

    /// <summary>Reaches the fake dock run.sh starts: its state files and its reset.</summary>
    internal static class DockStandIn
    {
        public const string IP = "127.0.0.1";
        public const string Uuid = "5C0A6D10F0E1B2A3";
        public const string ZipPassword = "ZIP_PASSWORD_PLACEHOLDER";   // the literal in DockSshCommand.DecompressFWZipWithPwd

        public static string Root => Environment.GetEnvironmentVariable("DOCK_STANDIN_ROOT");

        static DockStandIn()
        {
            new DPBClass();   // builds the model command tables
        }

        internal static void Run(string file, params string[] args)
        {
            var psi = new ProcessStartInfo(file, string.Join(" ", args.Select(a => "'" + a.Replace("'", "'\\''") + "'")))
            { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, file + " failed: " + err);
            }
        }

        public static string DockPath(string rel) => Path.Combine(Root, rel);
        public static string ReadDock(string rel) => File.Exists(DockPath(rel)) ? File.ReadAllText(DockPath(rel)) : null;
        public static string ReadCam(string item) => ReadDock("var/dock/cams/" + Uuid + "/" + item);

        /// <summary>Changes the docked camera's own state (as if done on the camera) and lets the dock report it.</summary>
        public static void WriteCam(string item, string value)
        {
            File.WriteAllText(DockPath("var/dock/cams/" + Uuid + "/" + item), value);
            Run("/bin/sh", DockPath("opt/dock/mkinfo"), Root);
        }

        /// <summary>
        /// Puts the fake dock back to its first state (optionally with a camera password set, which
        /// locks the camera's storage), connects to it if not yet connected and refreshes the dock
        /// as the program's poll does. readSettings makes the refresh read every camera setting again.
        /// </summary>
        public static DPD6N Fresh(string cameraPassword = null, bool readSettings = false)
        {
            Run("/bin/sh", Environment.GetEnvironmentVariable("DOCK_STANDIN_RESET"));
            if (cameraPassword != null) WriteCam("pw", cameraPassword);
            if (AlraTia.AlraTia.DPD6Ns.All(d => d.DockInfo.DockingIP != IP))
                Assert.True(AlraTia.AlraTia.Connect(IP));
            DPD6N dock = TheDock();
            if (readSettings)
                foreach (var c in dock.DPBs) c.needUpdate = true;
            AlraTia.AlraTia.RefreshDPD6Ns(IP);
            Assert.Equal(Uuid, Cam().UUID);
            return dock;
        }

        public static DPD6N TheDock() => AlraTia.AlraTia.DPD6Ns.Single(d => d.DockInfo.DockingIP == IP);

        /// <summary>The camera in port 0 as the library holds it now (jobs that reboot the camera replace it).</summary>
        public static Camera Cam() => TheDock().DPBs[0];

        /// <summary>
        /// The dock's firmware share \\127.0.0.1\fw\ is the dock's /tmp/DPBFW. Under Mono the share
        /// path is a relative name, so an entry of that literal name in the working directory
        /// stands for the share.
        /// </summary>
        public static string MapFwShare()
        {
            string link = Path.Combine(Environment.CurrentDirectory, @"\\" + IP + @"\fw\");
            Run("/bin/ln", "-sfn", DockPath("tmp/DPBFW"), link);
            return link;
        }

        public static void UnmapFwShare() => File.Delete(Path.Combine(Environment.CurrentDirectory, @"\\" + IP + @"\fw\"));
    }
}
