/*
 * Shows the running application's version and decides whether the software-upgrade reminder flag
 * is on. The constructor stores the version and checksum strings it is given, formats the assembly
 * version, then runs the comparison. isSWNeedUpgrade can be called again with new strings; empty
 * arguments fall back to the stored pair.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DockingApp.Pages.Titlelink
{
    public partial class About : UserControl
    {
        /// <summary>
        /// Version text built by getAppVersion; the comparison reads it, so getAppVersion must run
        /// first.
        /// </summary>
        private string curToolVer;
        private string webToolBoxVersion = "";
        private string webToolBoxCheckSum = "";

        public About(string webToolBoxVersion, string webToolBoxCheckSum)
        {
            InitializeComponent();
            this.webToolBoxVersion = webToolBoxVersion;
            this.webToolBoxCheckSum = webToolBoxCheckSum;
            getAppVersion();
            isSWNeedUpgrade(webToolBoxVersion, webToolBoxCheckSum);
        }
        private void getAppVersion()
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string[] vNum = version.ToString().Split('.');
            if (vNum[2] != "0")
            {
                curToolVer = String.Join(".", vNum[0], vNum[1], vNum[2]);
            }
            else
                curToolVer = String.Join(".", vNum[0], vNum[1]);
            versionText.Text = global_var.islite ? curToolVer + " (Lite)" : curToolVer;
        }
        public void isSWNeedUpgrade(string webToolBoxVersion, string webToolBoxCheckSum)
        {
            bool isUpgrade = false;
            // If either argument is empty, the stored pair is used; otherwise the new pair
            // replaces it for later calls.
            if (webToolBoxVersion == "" || webToolBoxCheckSum == "")
            {
                webToolBoxVersion = this.webToolBoxVersion;
                webToolBoxCheckSum = this.webToolBoxCheckSum;
            }
            else
            {
                this.webToolBoxVersion = webToolBoxVersion;
                this.webToolBoxCheckSum = webToolBoxCheckSum;
            }

            // An empty version or checksum means no upgrade, and so does an exact text match.
            if (webToolBoxVersion == "" || webToolBoxCheckSum == "")
                isUpgrade = false;
            else if (curToolVer != webToolBoxVersion)
            {
                // Version text must hold only digits and dots, or Parse throws. A two-part version
                // gets ".0" added, dots are removed and three-digit results are scaled: "2.1.5"
                // becomes 215, then 2150.
                int cv = Int32.Parse((curToolVer.Count(c => c == '.') == 1 ? curToolVer + ".0" : curToolVer).Replace(".",string.Empty));
                if (cv < 1000)
                    cv *= 10;
                int wv = Int32.Parse((webToolBoxVersion.Count(c => c == '.') == 1 ? webToolBoxVersion + ".0" : webToolBoxVersion).Replace(".", string.Empty));
                if (wv < 1000)
                    wv *= 10;
                // For example, "2.1" becomes 2100 and "2.2" becomes 2200; 2200 > 2100 turns the
                // reminder on.
                if (wv > cv) 
                
                    isUpgrade = true;
                
                else
                    isUpgrade = false;
             }
            else
                isUpgrade = false;

            // The global flag is set in both directions, so a later call can turn the reminder
            // off.
            if (isUpgrade)
                global_var.SWUpgradeReminderIsShow = true;
            else
                global_var.SWUpgradeReminderIsShow = false;
        }

        private void StatementLabe_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.About, TrackingClasses.Action.About_License, null, null);
            // Opens the HTML statement file in the executable's folder through the shell's default
            // handler for that file type.
            var curDir = System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf("\\"));
            var fullPath = curDir + "\\" + "StatementText_DPBSecureAppWin.html";
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { FileName = fullPath });
        }
    }
}
