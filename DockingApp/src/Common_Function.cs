using Microsoft.Win32;

namespace Common
{
    /// <summary>
    /// Preferences of the program, kept as values under HKCU\Software\DockingApp, and its start with
    /// Windows through HKCU\...\Run.
    /// </summary>
    public class Common_Function
    {
        private const string AppKey = @"Software\DockingApp";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>Null when the value is not set.</summary>
        public object getRegistryValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AppKey))
            {
                return key?.GetValue(name);
            }
        }

        /// <summary>An int is stored as a DWORD, any other value as its text.</summary>
        public void setRegistryValue(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AppKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Starts exePath at logon (register) or stops doing so. It uses the same HKCU Run value as
        /// setRegistryStartup, named taskName; description and author are not stored.
        /// </summary>
        public void regStartupTask(string taskName, string description, string author, string exePath, bool register)
        {
            if (register)
                setRegistryStartup(taskName, exePath);
            else
                reomveRegistryStartup(taskName);
        }

        public void setRegistryStartup(string app, string path)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(app, "\"" + path + "\"");
            }
        }

        public void reomveRegistryStartup(string app)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                key?.DeleteValue(app, false);
            }
        }
    }
}
