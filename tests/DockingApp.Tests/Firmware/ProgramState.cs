using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DockingApp.Tests.Firmware
{
    /// <summary>
    /// Tests that change the program's shared state: registry values under HKCU\Software\DockingApp
    /// and HKCU\...\Run, global_var, FirmwareManager's statics, the culture, and the files the
    /// program keeps next to its exe (FirmwareManager.AppPath). They run one at a time, apart from
    /// the other tests.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ProgramState
    {
        public const string Name = "Program state (registry, global_var, app folder)";
        public const string AppKey = @"Software\DockingApp";
        public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The name the program gives a file under its folder, e.g. @"\download\ini.json". Under Mono
        /// the backslashes are literal characters, so this is one file name in AppPath's folder.
        /// </summary>
        public static string AppFile(string windowsTail) => FirmwareManager.AppPath + windowsTail;

        public static string NewTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>Keeps registry values as they were before a test and puts them back afterwards.</summary>
    internal sealed class SavedRegistryValues : IDisposable
    {
        private readonly string key;
        private readonly Dictionary<string, object> saved = new Dictionary<string, object>();

        public SavedRegistryValues(string key, params string[] names)
        {
            this.key = key;
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                foreach (string name in names)
                    saved[name] = k?.GetValue(name);
        }

        public void Dispose()
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                foreach (var value in saved)
                {
                    if (value.Value == null)
                        k.DeleteValue(value.Key, false);
                    else
                        k.SetValue(value.Key, value.Value);
                }
        }
    }
}
