using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace DriveProBody.Tests.Usb
{
    /// <summary>
    /// All USB-camera tests share the process-wide device cache of DPBClass, the
    /// NVUSB_STANDIN_DIR variable and the "E:\" entry of the working directory, so they run one
    /// at a time in this collection (each class with its own UsbCameraFixture and temp folder).
    /// </summary>
    [CollectionDefinition(Name)]
    public class UsbCameraCollection
    {
        public const string Name = "USB camera (stand-in)";
    }

    /// <summary>
    /// Sets up the stand-in camera (stubs/NvUSB) for one test class: a fresh temp folder named by
    /// NVUSB_STANDIN_DIR with one camera on drive E, and an entry literally named "E:\" in the
    /// working directory pointing at the camera's storage, which is what "E:\..." paths of the
    /// library reach under Mono.
    /// </summary>
    public class UsbCameraFixture : IDisposable
    {
        public const char Drive = 'E';
        public readonly string Root;
        public readonly string CameraDir;
        public readonly string DiskDir;
        private readonly string driveEntry;

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);

        [DllImport("libc")]
        private static extern int unlink(string path);

        [DllImport("libc")]
        private static extern int rename(string oldpath, string newpath);

        public UsbCameraFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "usbcam-" + Guid.NewGuid().ToString("N"));
            CameraDir = Path.Combine(Root, Drive.ToString());
            DiskDir = Path.Combine(CameraDir, "disk");
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("NVUSB_STANDIN_DIR", Root);

            driveEntry = Path.Combine(Directory.GetCurrentDirectory(), Drive + ":\\");
            RemoveDriveEntry();
            if (symlink(DiskDir, driveEntry) != 0)
                throw new IOException("cannot create " + driveEntry + " (errno " + Marshal.GetLastWin32Error() + ")");
        }

        /// <summary>
        /// Unplugs whatever camera was there, lets the library notice, and plugs in a new camera
        /// with its own uuid, the given state and a few media files. Returns the uuid.
        /// </summary>
        public string Plug(IDictionary<string, string> state = null)
        {
            Unplug();
            DPBClass.GetCameras(); // the library drops the unplugged camera from its cache

            var uuid = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            Directory.CreateDirectory(Path.Combine(DiskDir, "VIDEO"));
            Directory.CreateDirectory(Path.Combine(DiskDir, "PHOTO"));
            File.WriteAllText(Path.Combine(DiskDir, "VIDEO", "2024_0101_120000_001.MP4"), "video");
            File.WriteAllText(Path.Combine(DiskDir, "PHOTO", "2024_0101_120100_002.JPG"), "photo");

            var all = new Dictionary<string, string>
            {
                ["model"] = "DPB60A",
                ["version"] = "1.3.2",
                ["uuid"] = uuid,
            };
            if (state != null)
                foreach (var kv in state) all[kv.Key] = kv.Value;
            File.WriteAllLines(StateFile, all.Select(kv => kv.Key + "=" + kv.Value));
            return uuid;
        }

        public void Unplug()
        {
            if (Directory.Exists(CameraDir)) Directory.Delete(CameraDir, true);
        }

        public string StateFile => Path.Combine(CameraDir, "camera.state");

        /// <summary>The camera's state as the stand-in keeps it (text values decoded).</summary>
        public Dictionary<string, string> State()
        {
            var d = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(StateFile))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) d[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return d;
        }

        public string StateValue(string key)
        {
            return State().TryGetValue(key, out var v) ? v : null;
        }

        public int StateInt(string key)
        {
            var v = StateValue(key);
            return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public string StateText(string key)
        {
            var hex = StateValue(key) ?? "";
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>Changes the camera from outside the host (a user pressing its buttons).</summary>
        public void SetState(string key, string value)
        {
            var d = State();
            d[key] = value;
            var tmp = StateFile + ".test";
            File.WriteAllLines(tmp, d.Select(kv => kv.Key + "=" + kv.Value));
            rename(tmp, StateFile);                 // atomic: the camera never reads half a file
        }

        public static string Hex(string text)
        {
            return string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b.ToString("x2")));
        }

        public string[] MediaFiles()
        {
            return Directory.GetFiles(DiskDir, "*", SearchOption.AllDirectories);
        }

        public DPBClass.DPBCamera Camera(string uuid)
        {
            return DPBClass.GetCameras().SingleOrDefault(c => c.uuid == uuid);
        }

        private void RemoveDriveEntry()
        {
            unlink(driveEntry); // the link itself (left over from an aborted run, or ours)
        }

        public void Dispose()
        {
            try { Unplug(); DPBClass.GetCameras(); } catch { }
            try { RemoveDriveEntry(); } catch { }
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
