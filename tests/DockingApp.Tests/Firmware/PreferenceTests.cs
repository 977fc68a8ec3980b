using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace DockingApp.Tests.Firmware
{
    /// <summary>
    /// Preferences: the pages' handlers (WPF) make these Common_Function and global_var calls; the
    /// tests make the same calls and then read the values back the way the MainWindow constructor
    /// does at start-up (MainWindow.xaml.cs:41-51, WPF as well).
    /// </summary>
    [Collection(ProgramState.Name)]
    public class PreferenceTests : IDisposable
    {
        private const string TaskName = "DockingAppStartupTest";   // the handler (Preference.xaml.cs:161) passes the program's own name
        private readonly Common.Common_Function common = new Common.Common_Function();
        private readonly SavedRegistryValues savedApp = new SavedRegistryValues(ProgramState.AppKey,
            "UserLanguage", "AutoBackUp", "BackupAndFormat", "DataEncrypt", "BackupFolderType", "BackupPath",
            "AutoSyncTime", "DefaultPassword", "Words", "PlateDetect", "RunAtStartup");
        private readonly SavedRegistryValues savedRun = new SavedRegistryValues(ProgramState.RunKey, TaskName);
        private readonly CultureInfo savedUiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo savedResourceCulture = ResourceCulture;
        private readonly string savedLanguage = global_var.UserLanguage;

        // Resources and Constants_ are internal to the exe. Under Mono an InternalsVisibleTo check
        // on DockingApp.exe aborts the runtime (it loads the exe's WPF assembly attribute), so the
        // tests reach them by reflection.
        private static readonly PropertyInfo ResourceCultureProperty =
            typeof(CulturesHelper).Assembly.GetType("DockingApp.Resources.Resources").GetProperty("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        private static CultureInfo ResourceCulture => (CultureInfo)ResourceCultureProperty.GetValue(null);

        /// <summary>The registry value name the start-up code reads: the Constants_ field of that name.</summary>
        private static string StartupName(string constant) =>
            (string)typeof(CulturesHelper).Assembly.GetType("DockingApp.Constants_").GetField(constant).GetValue(null);

        public void Dispose()
        {
            savedApp.Dispose();
            savedRun.Dispose();
            Thread.CurrentThread.CurrentUICulture = savedUiCulture;
            ResourceCultureProperty.SetValue(null, savedResourceCulture);
            global_var.UserLanguage = savedLanguage;
        }

        /// <summary>
        /// Language (Preference/NewPreference LangSelectedIndex setter): the choice is stored as
        /// UserLanguage and ChangeCulture switches the culture the Resources strings are read in.
        /// Only the neutral Resources.resx exists (no satellite assembly), so a German lookup falls
        /// back to the neutral strings embedded in the exe. Under Mono the Resources properties
        /// themselves can't be read: ResourceManager reads the exe's assembly attributes, one of
        /// which is a WPF type (AssemblyAssociatedContentFile), so the neutral set is read directly.
        /// </summary>
        [Fact]
        public void LanguageChoiceIsStoredAndSwitchesTheResourceCulture()
        {
            global_var.UserLanguage = "de-DE";
            common.setRegistryValue("UserLanguage", "de-DE");
            CulturesHelper.ChangeCulture(new CultureInfo("de-DE"));

            Assert.Equal("de-DE", ResourceCulture.Name);
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            Assembly exe = typeof(CulturesHelper).Assembly;
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(exe.Location), "de", "DockingApp.resources.dll")));
            using (var neutral = new ResourceSet(exe.GetManifestResourceStream("DockingApp.Resources.Resources.resources")))
                Assert.Equal("Version:", neutral.GetString("strVersion"));

            // Start-up: MainWindow.xaml.cs:50-51.
            Assert.Equal("de-DE", common.getRegistryValue(StartupName("UserLanguage")).ToString());
        }

        /// <summary>
        /// Run at startup (Preference startupToggle_Checked/Unchecked; NewPreference StartupBtn_Checked
        /// calls setRegistryStartup/reomveRegistryStartup directly, which regStartupTask uses): on
        /// writes RunAtStartup 1 and a Run value that starts the exe, off writes 0 and removes it.
        /// </summary>
        [Fact]
        public void RunAtStartupAddsAndRemovesTheRunValue()
        {
            string exe = typeof(FirmwareManager).Assembly.Location;

            common.setRegistryValue("RunAtStartup", 1);
            common.regStartupTask(TaskName, TaskName, TaskName, exe, true);
            Assert.Equal("1", common.getRegistryValue("RunAtStartup").ToString());
            Assert.Equal("\"" + exe + "\"", RunValue());

            common.setRegistryValue("RunAtStartup", 0);
            common.regStartupTask(TaskName, TaskName, TaskName, exe, false);
            Assert.Equal("0", common.getRegistryValue("RunAtStartup").ToString());
            Assert.Null(RunValue());
        }

        private static object RunValue()
        {
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(ProgramState.RunKey))
                return run?.GetValue(TaskName);
        }

        /// <summary>
        /// Backup and device preferences as PreferenceBackup (autobackup_BntClick, backupAndFormat_BntClick,
        /// encrypt_BntClick, BackupFolder_Checked, pathChangeBtn_Click), PreferenceDevice
        /// (synctime_BntClick, BtnDefaultPWD_Click) and Preference (plateDetectToggle_Checked) write
        /// them (ints 0/1, a bool, strings, under their literal names) are read back by the start-up
        /// code (Constants_ names, "1" tests, bool.Parse) as the values chosen.
        /// </summary>
        [Fact]
        public void PreferencesAsThePagesWriteThemAreReadBackAtStartUp()
        {
            common.setRegistryValue("AutoBackUp", 0);
            common.setRegistryValue("BackupAndFormat", 1);
            common.setRegistryValue("DataEncrypt", 1);
            common.setRegistryValue("BackupFolderType", 1);
            common.setRegistryValue("BackupPath", @"D:\Camera Videos\Backup");
            common.setRegistryValue("AutoSyncTime", 1);
            common.setRegistryValue("DefaultPassword", 1);
            common.setRegistryValue("PlateDetect", true);

            // MainWindow.xaml.cs:41-49.
            Assert.False(common.getRegistryValue(StartupName("AutoBackUp")).ToString() == "1");
            Assert.True(common.getRegistryValue(StartupName("BackupAndFormat")).ToString() == "1");
            Assert.True(common.getRegistryValue(StartupName("DataEncrypt")).ToString() == "1");
            Assert.True(common.getRegistryValue(StartupName("AutoSyncTime")).ToString() == "1");
            Assert.True(common.getRegistryValue(StartupName("UseDefaultPwd")).ToString() == "1");
            Assert.True(bool.Parse(common.getRegistryValue(StartupName("PlateDetect")).ToString()));
            // "0" names backup folders by uuid (USBCamera.cs:559); the page stored 1, the label.
            Assert.Equal("1", common.getRegistryValue(StartupName("BackupFolderType")).ToString());
            Assert.Equal(@"D:\Camera Videos\Backup", common.getRegistryValue(StartupName("BackUpPath")).ToString());
        }

        /// <summary>
        /// Default camera password (PreferenceDevice BtnPwdSave_Click): stored as DeviceMgt.Encrypt's
        /// hex text under Words, never as typed, and Decrypt gives the typed password back.
        /// </summary>
        [Fact]
        public void DefaultCameraPasswordIsStoredEncodedAndDecodesBack()
        {
            common.setRegistryValue("Words", DeviceMgt.Encrypt("Cam-2468"));

            string stored = common.getRegistryValue(StartupName("Password")).ToString();
            Assert.NotEqual("Cam-2468", stored);
            Assert.Matches("^([0-9A-F]{2})+$", stored);
            Assert.Equal("Cam-2468", DeviceMgt.Decrypt(stored));
        }
    }
}
