/*
 * The constructor fills the time-zone list and shows the dock's cached DockInfo, and Loaded then
 * reads the clock and NTP servers from the dock and redraws. Each button handler checks its input
 * on the UI thread, passes the dock call to RunBusy, redraws with ShowDockInfo and reports through
 * ShowResult; firmware upgrade and reboot ask through Confirm first. The dock and the owning panel
 * are held for the dialog's lifetime, and a null dock leaves the form disabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DriveProBody.AlraTia;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using R = DockingApp.Resources.Resources;

namespace DockingApp.Pages.DockingConnect
{
    /// <summary>
    /// Content of the dock settings dialog (DeviceInfoPanel.DockSettings_Click). Shows the dock's
    /// DockInfo and offers the dock's own setters: host name, clock/time zone, NTP, firmware and
    /// reboot. Every dock call runs over SSH, so it runs off the UI thread while the form is
    /// disabled; the result is shown in a MsgDialog.
    /// </summary>
    public partial class DockingInfoTab : UserControl
    {
        /// <summary>
        /// May be null; the grid is then disabled, and Loaded and ShowDockInfo return early.
        /// </summary>
        private readonly DPD6N dock;
        /// <summary>
        /// Gets the new DockName after a successful host name change.
        /// </summary>
        private readonly DeviceInfoPanel panel;

        public DockingInfoTab(DPD6N dock, DeviceInfoPanel panel)
        {
            InitializeComponent();
            this.dock = dock;
            this.panel = panel;

            // The combo index equals the index into timeZoneList; both setters and
            // SyncTimeBtn_Click use it that way, so the items must stay in list order.
            foreach (string zone in DPD6N.timeZoneList)
                TimeZoneCombo.Items.Add(zone);
            // Both time buttons act on the zone chosen here, so they wait for a choice.
            TimeZoneBtn.IsEnabled = false;
            SyncTimeBtn.IsEnabled = false;
            TimeZoneCombo.SelectionChanged += (s, e) =>
            {
                // SelectedIndex is -1 when the selection is cleared, which disables both buttons
                // again.
                TimeZoneBtn.IsEnabled = TimeZoneCombo.SelectedIndex >= 0;
                SyncTimeBtn.IsEnabled = TimeZoneCombo.SelectedIndex >= 0;
            };

            // Shows the cached info at once; Loaded replaces it with fresh values.
            ShowDockInfo();
            if (dock == null)
                DockInfoGrid.IsEnabled = false;
        }

        /// <summary>
        /// Reads the dock's clock and NTP servers once the dialog is shown.
        /// </summary>
        private async void DockingInfoTab_Loaded(object sender, RoutedEventArgs e)
        {
            if (dock == null)
                return;

            // Passed by ref, so GetNTPServer can replace the list; the null check below covers a
            // null result.
            List<string> servers = new List<string>();
            // The result is ignored; if either read fails, the form keeps the cached values and no
            // dialog is shown.
            await RunBusy(() =>
            {
                dock.RefreshDockDateTime();
                dock.GetNTPServer(ref servers);
                return true;
            });
            ShowDockInfo();
            // Carriage returns are stripped after joining, e.g. ["a\r", "b"] becomes "a, b".
            NTPServerText.Text = servers == null ? "" : string.Join(", ", servers).Replace("\r", "");
        }

        private void ShowDockInfo()
        {
            if (dock == null)
                return;

            DockInfo info = dock.DockInfo;
            HostNameText.Text = info.DockHostName ?? "";
            IPText.Text = info.DockingIP ?? "";
            MacText.Text = info.DockingMACAddress ?? "";
            FWVerText.Text = info.DockingVersion ?? "";
            // A default DateTime means the clock has not been read, so the field is left blank.
            DateTimeText.Text = info.DockingDateTime == default(DateTime) ? "" : info.DockingDateTime.ToString("yyyy/MM/dd HH:mm:ss");
            TimeZoneText.Text = info.DockingTimeZone == null ? "" : info.DockingTimeZone.DisplayName;
            AutoNTPCheck.IsChecked = info.DockingAutoNTP;
        }

        private async void HostNameBtn_Click(object sender, RoutedEventArgs e)
        {
            string newName = HostNameText.Text.Trim();
            // An empty or over-long name is ignored without a message.
            if (newName.Length == 0 || newName.Length > DPD6N.HostName_MaxLength)
                return;

            bool ok = await RunBusy(() => dock.SetDockingHostName(newName));
            // The panel's name changes only when the dock accepted it.
            if (ok)
                panel.DockName = newName;
            ShowDockInfo();
            ShowResult(ok, R.str_ChangeHostName);
        }

        private async void TimeZoneBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = TimeZoneCombo.SelectedIndex;
            if (index < 0)
                return;

            bool ok = await RunBusy(() => dock.SetDockingTimeZone(index));
            ShowDockInfo();
            ShowResult(ok, R.strTimeZone);
        }

        /// <summary>
        /// Sets the selected time zone and the dock clock to the current time in that zone; does
        /// nothing while no zone is selected.
        /// </summary>
        private async void SyncTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = TimeZoneCombo.SelectedIndex;
            if (index < 0)
                return;

            // Entries start with the zone offset, e.g. "UTC+08:00 Asia/Taipei".
            TimeSpan offset;
            // Substring(3, 6) takes the sign and offset, e.g. "UTC-05:30 ..." gives "-05:30";
            // Substring(1) parses "05:30" as 5 h 30 min, which the sign then negates. Text that
            // does not parse gives offset zero, so UTC time is sent.
            string offsetText = DPD6N.timeZoneList[index].Substring(3, 6);
            if (!TimeSpan.TryParseExact(offsetText.Substring(1), @"hh\:mm", CultureInfo.InvariantCulture, out offset))
                offset = TimeSpan.Zero;
            if (offsetText.StartsWith("-"))
                offset = offset.Negate();
            // E.g. 02:00 UTC with +08:00 gives "yyyy-MM-dd 10:00:00"; the invariant culture fixes
            // the digits and separators.
            string dateTime = DateTime.UtcNow.Add(offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            bool ok = await RunBusy(() =>
            {
                bool result = dock.SetDockingTimeAndZone(index, dateTime);
                // The refresh runs in the same worker call so that ShowDockInfo shows the new
                // clock; an exception here also reports failure even if the set succeeded.
                dock.RefreshDockDateTime();
                return result;
            });
            ShowDockInfo();
            ShowResult(ok, R.strSyncPCTime);
        }

        private async void AutoNTPBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, and null counts as off.
            bool isAutoNTP = AutoNTPCheck.IsChecked == true;
            bool ok = await RunBusy(() => dock.SetDockingAutoNTP(isAutoNTP));
            // The form is not redrawn, so the checkbox keeps the user's choice even when the call
            // fails.
            ShowResult(ok, R.Sync_time_with_Str_NTP_Server);
        }

        private async void FWUpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Filter = "Firmware (*.img)|*.img|All files (*.*)|*.*",
                Multiselect = false
            };
            if (fileDialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // The warning comes only after a file was chosen, so cancelling the file dialog asks
            // nothing.
            if (!Confirm(R.msgDPD6NKeepPower))
                return;

            string path = fileDialog.FileName;
            bool ok = await RunBusy(() => dock.DockingFirmwareUpgrade(path));
            ShowDockInfo();
            ShowResult(ok, R.strUpgrade);
        }

        /// <summary>
        /// After the reboot the dock is offline until the next reconnect, so the dialog closes.
        /// </summary>
        private async void RebootBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!Confirm(R.str_Ask_Restart_Docking))
                return;

            // The reboot result is ignored, and an exception is swallowed by RunBusy, so the
            // dialog closes either way.
            await RunBusy(() =>
            {
                dock.Reboot();
                return true;
            });
            // GetWindow gives null when the control is not inside a window.
            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Runs a dock call on a worker thread; the form is disabled and the ring shown meanwhile.
        /// An exception counts as failure.
        /// </summary>
        private async Task<bool> RunBusy(Func<bool> work)
        {
            // Set on the UI thread before the work starts, so no second click gets through while a
            // call runs.
            DockInfoGrid.IsEnabled = false;
            BusyRing.Visibility = Visibility.Visible;
            BusyRing.IsActive = true;
            try
            {
                return await Task.Run(() =>
                {
                    try
                    {
                        // Exceptions are caught on the worker, so the awaited task never faults
                        // and callers see only false.
                        return work();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        return false;
                    }
                });
            }
            finally
            {
                // The await resumes on the UI thread, so the finally block can touch the controls;
                // it runs even when work failed.
                BusyRing.IsActive = false;
                BusyRing.Visibility = Visibility.Collapsed;
                DockInfoGrid.IsEnabled = true;
            }
        }

        private Style PawStyle()
        {
            // If PawButton is not found, BasedOn is null and the button keeps its default style.
            return new Style(typeof(Button), TryFindResource("PawButton") as Style);
        }

        private void ShowResult(bool ok, string text)
        {
            NewTools.MsgDialog msg = new NewTools.MsgDialog();
            msg.setResultIcon(ok);
            msg.MsgText.Text = text;

            ModernDialog dialog = new ModernDialog()
            {
                Title = ok ? R.strSuccess : R.strFail,
                Content = msg,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Window.GetWindow(this)
            };
            // ShowDialog blocks until this button or the window's own close ends the dialog.
            Button btnConfirm = new Button() { Content = R.strConfirm, Style = PawStyle() };
            btnConfirm.Click += (s, e) => dialog.Close();
            dialog.Buttons = new Button[] { btnConfirm };
            dialog.ShowDialog();
        }

        private bool Confirm(string text)
        {
            NewTools.MsgDialog msg = new NewTools.MsgDialog();
            msg.MsgText.Text = text;

            ModernDialog dialog = new ModernDialog()
            {
                Title = R.strWarning,
                Content = msg,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Window.GetWindow(this)
            };
            Button btnConfirm = new Button() { Content = R.strConfirm, Style = PawStyle() };
            Button btnCancel = new Button() { Content = R.strCancel, Style = PawStyle() };
            // Setting DialogResult closes the modal dialog; closing it another way leaves no true
            // result, so Confirm returns false.
            btnConfirm.Click += (s, e) => dialog.DialogResult = true;
            btnCancel.Click += (s, e) => dialog.DialogResult = false;
            dialog.Buttons = new Button[] { btnConfirm, btnCancel };
            return dialog.ShowDialog() == true;
        }
    }
}
