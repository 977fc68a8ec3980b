/*
 * Keeps a WPF panel of docking stations in step with two lists: the connected docks in
 * AlraTia.DPD6Ns and the configured docks in Helper.dockingList. CheckDockingStatus is hooked to a
 * Helper update event. On each run it draws a live panel for each connected dock, a demo
 * placeholder for each configured dock that is not connected, and removes panels whose dock is
 * gone. For each live dock it then starts a worker thread that refreshes the six port views in
 * ShowDPBDevice. Panels and port controls are found by registered names: "P" plus the IP without
 * dots for a dock, and "PortInfo_n" or "Init_n" for a port. Worker threads change controls only
 * through Dispatcher.Invoke. A separate dialog flow lets the user discover docks over mDNS and add
 * one to the saved list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using System.Threading.Tasks;
using System.Linq;
using DriveProBody.AlraTia;
using System.Data.SQLite;
using DockingApp.Pages.DockingConnect;
using DockingApp.BackUpProc;
using System.Data.Common;
using System.Xml.Linq;
using DockingApp.Resources;
using Microsoft.Win32;
using DockingApp.Pages.NewTools;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Contexts;

namespace DockingApp
{
    public partial class Status : UserControl
    {
        /// <summary>
        /// Combo-box item for a dock found over mDNS. ToString returns the IP, so the device list
        /// in the add dialog shows bare IP addresses.
        /// </summary>
        private class DockInfo
        {
            public string HostName { get; set; }
            public string IPAddr { get; set; }
            public string MacAddr { get; set; }
            /// <summary>
            /// True when Helper.dockingList already holds an entry with this IP; the add dialog
            /// then shows the connected tag and keeps Add disabled.
            /// </summary>
            public Boolean isLoaded { get; set; }
            public override string ToString()
            {
                return IPAddr;
            }
        }
        /// <summary>
        /// True only while ShowCardErrorDialog is waiting on FormatDisk and for the one-second
        /// delay after it.
        /// </summary>
        private bool isFormating = false;
        /// <summary>
        /// Docks that currently have a panel, matched by DockingIP, either live or demo. For live
        /// entries, DPBuuids keeps the last camera uuid seen on each port, so ShowDPBDevice can
        /// tell when a camera arrived or left.
        /// </summary>
        List<MyDocking> currentDPD6NList = new List<MyDocking>();
        private Dictionary<string, Object> lock_dock = new Dictionary<string, Object>();
        /// <summary>
        /// Reassigned to the Helper.dockingList reference on every status check, so it refers to
        /// the same list rather than a copy.
        /// </summary>
        List<DockingInfoTable> totalDocking = new List<DockingInfoTable>();


        public Status()
        {
            InitializeComponent();
            Helper helper = new Helper();
            // The handler is attached to this local Helper instance's UpdateStatusEvent;
            // CheckDockingStatus runs whenever that event is raised.
            helper.UpdateStatusEvent += new Helper.UpdateStatusEventHandler(CheckDockingStatus);
        }

        //Common function
        private string GetStorageInfo(double freeSpaceInGB, uint remainingSeconds)
        {
            string StrHour = "";
            string StrMin = "";
            string ResultStr = "";
            // Splits the seconds into whole hours and leftover minutes; leftover seconds are
            // dropped. For example, 3725 s gives 1 h and 2 min.
            uint hours = remainingSeconds / 3600;
            uint min = (remainingSeconds % 3600) / 60;
            // Pads single-digit values to two digits, so 1 h 2 min is shown as "01" and "02".
            // Hours of 100 or more are shown with all their digits.
            if (hours < 10)
            {
                StrHour = "0" + hours.ToString();
            }
            else
            {
                StrHour = hours.ToString();
            }

            if (min < 10)
            {
                StrMin = "0" + min.ToString();
            }
            else
            {
                StrMin = min.ToString();
            }

            // Builds "free (hh mm)" from localized unit words. For example, 12.5 GB and 3725 s
            // give "12.5 GB Free (01h 02m)" with the resource strings in place of the unit words;
            // "0.##" keeps at most two decimals and drops trailing zeros.
            ResultStr = freeSpaceInGB.ToString("0.##") + " " + DockingApp.Resources.Resources.strGB + " " + DockingApp.Resources.Resources.strFree + " (" + StrHour + DockingApp.Resources.Resources.strHour + " " + StrMin + DockingApp.Resources.Resources.strMin + ")";
            return ResultStr;
        }

        private string GetLastBackupDate(string UID)
        {
            // Lite mode has no backup table, so the date is always an empty string there.
            if (global_var.islite)
            {
                return "";
            }
            else
            {
                string result = "";
                DatabaseStructure _dbStruct = new DatabaseStructure(global_var.DB_Name);
                // The UID is quoted with its single quotes doubled, so a quote inside it stays
                // part of the string literal. A null UID is treated as empty.
                string backuSql = "select LastBackupDate from " + global_var.BACKUP_TABLE + " where UID='" + (UID ?? "").Replace("'", "''") + "';";
                SQLiteDataReader result1 = _dbStruct.SQLiteCmdResultData(global_var.DB_Name, backuSql);
                // If more than one row matches, the last row read wins. If none match, the result
                // stays "".
                while (result1.Read())
                {
                    result = result1["LastBackupDate"].ToString();
                }
                result1.Close();
                return result;
            }
        }
        /// <summary>
        /// Builds a Confirm/Cancel message dialog without showing it. The caller calls ShowDialog
        /// and gets true for Confirm and false for Cancel.
        /// </summary>
        private ModernDialog modernDialog(string text, string title)
        {
            ModernDialog dialog = new ModernDialog();
            MsgDialog msg = new MsgDialog { };
            Button ButtonOK = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button ButtonCan = new Button { Content = DockingApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };

            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Buttons = new Button[] { ButtonOK, ButtonCan };
            dialog.Title = title;
            dialog.Content = msg;
            msg.MsgText.Text = text;

            ButtonCan.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = false;
                dialog.Close();
            };

            ButtonOK.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = true;
                dialog.Close();
            };

            return dialog;
        }

        //
        // Layout
        //
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            // Clears the language-changed flag on the next layout pass.
            if (Pages.Preference.Preference.isLangChangedForDriveInfo == true)
            {
                Pages.Preference.Preference.isLangChangedForDriveInfo = false;
            }
        }
       

        //
        // Docker
        //
        private async Task<List<DockInfo>> FindDockOnDNS()
        {
            // Must finish before mDNS_List is read, because the enumeration fills that shared
            // list.
            await ServiceFinder.EnumerateAllServicesFromAllHosts();

            List<DockInfo> dockList = new List<DockInfo>();
            foreach (var mdns in ServiceFinder.mDNS_List)
            {

                // Keeps only services whose TXT records, joined into one string, contain "DPD6N".
                if (String.Join(", ", mdns.Txt).IndexOf("DPD6N") >= 0)
                {
                    DockInfo dock = new DockInfo();
                    // Entries without an IP address are not offered in the list.
                    if (!String.IsNullOrEmpty(mdns.IPAddress))
                    {
                        dock.IPAddr = mdns.IPAddress;
                        dock.HostName = mdns.Hostname;
                        dockList.Add(dock);
                    }

                    // Marks docks whose IP is already saved, so the add dialog can refuse to add
                    // them again.
                    if (Helper.dockingList.Any(docking => docking.IP == dock.IPAddr))
                    {
                        dock.isLoaded = true;
                    }
                }
            }
            return dockList;
        }

        private void DockRefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // The search controls are disabled only while ConnectAllDockingStations runs.
            DockerSearchStack.IsEnabled = false;
            // With this flag set, the next CheckDockingStatus clears every panel and returns. The
            // run after that rebuilds the panels from the current lists.
            global_var.resetAllDockingList = true;
            Helper.ConnectAllDockingStations();
            DockerSearchStack.IsEnabled = true;
        }

        /// <summary>
        /// Add-dock dialog. It fills the device list from mDNS, lets the user pick an unsaved dock,
        /// connects to it and saves the dock list. The OK handler sets setSuccess, and the code
        /// after ShowDialog reads it to decide whether to show the error dialog.
        /// </summary>
        private async void DockAddBtn_Click(object sender, RoutedEventArgs e)
        {
            DockerSearchStack.IsEnabled = false;
            ModernDialog dialog = new ModernDialog();
            Pages.DockingConnect.AddDockingContent content = new Pages.DockingConnect.AddDockingContent();
            // The mDNS scan is awaited before the dialog opens, so the list is filled when it
            // first appears.
            var docklist = await FindDockOnDNS();
            foreach (DockInfo dock in docklist)
            {
                content.DeviceComboBox.Items.Add(dock);
            }

            dialog.Title = DockingApp.Resources.Resources.strAddNewDocking;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Content = content;
            System.Windows.Controls.Button btn_OK = new System.Windows.Controls.Button { Content = DockingApp.Resources.Resources.str_Add, Style = new Style(typeof(System.Windows.Controls.Button), FindResource("PawButton") as Style) };
            System.Windows.Controls.Button btn_Cancel = new System.Windows.Controls.Button { Content = DockingApp.Resources.Resources.strCancel, Style = new Style(typeof(System.Windows.Controls.Button), FindResource("PawButton") as Style) };
            btn_OK.IsEnabled = false;
            content.DeviceComboBox.SelectionChanged += new SelectionChangedEventHandler(delegate (object ss, SelectionChangedEventArgs ee)
            {
                // Index -1 means nothing is selected, which happens when the refresh button clears
                // the list. The detail fields are blanked and Add stays disabled.
                if (content.DeviceComboBox.SelectedIndex < 0)
                {
                    btn_OK.IsEnabled = false;
                    content.IPAddrText.Text = "";
                    content.HostNameText.Text = "";
                    content.MACAddrText.Text = "";
                    content.ConnectedTagText.Visibility = Visibility.Collapsed;
                    return;
                }

                DockInfo dockinfo = content.DeviceComboBox.SelectedItem as DockInfo;
                content.IPAddrText.Text = dockinfo.IPAddr;
                // The host name field always shows the fixed text "Docking Station" rather than
                // the mDNS host name.
                content.HostNameText.Text = "Docking Station";
                content.MACAddrText.Text = DeviceMgt.FindMacAddress(dockinfo.IPAddr);
                content.ConnectedTagText.Visibility = dockinfo.isLoaded ? Visibility.Visible : Visibility.Collapsed;
                // Add is enabled only for a dock that is not already in Helper.dockingList.
                btn_OK.IsEnabled = !dockinfo.isLoaded;
            });
            // Rescans mDNS with every control disabled. Add stays disabled afterwards until a new
            // selection raises SelectionChanged.
            content.mDNSRefreshBtn.Click += new RoutedEventHandler(async delegate (object ss, RoutedEventArgs ee)
            {
                content.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                content.DeviceComboBox.SelectedIndex = -1;
                content.DeviceComboBox.Items.Clear();
                docklist = await FindDockOnDNS();
                foreach (DockInfo dock in docklist)
                {
                    content.DeviceComboBox.Items.Add(dock);
                }

                content.IsEnabled = true;
                btn_Cancel.IsEnabled = true;
            });
            // Captured by the OK handler and read after ShowDialog returns. It stays false if the
            // dialog closes without a connect attempt.
            Boolean setSuccess = false;

            btn_OK.Click += new RoutedEventHandler(async delegate (object ss, RoutedEventArgs ee)
            {
                content.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                DockInfo dockinfo = content.DeviceComboBox.SelectedItem as DockInfo;
                if (dockinfo != null)
                {

                    content.progressBar.Visibility = Visibility.Visible;
                    // The connect call runs on the UI thread. setSuccess records whether it
                    // worked.
                    setSuccess = DriveProBody.AlraTia.AlraTia.Connect(dockinfo.IPAddr);
                    if (setSuccess == true)
                    {
                        // A dock is added only once per IP. Its fields come from the DPD6N entry
                        // that the connect call made available for that IP.
                        if (Helper.dockingList.Any(docking => docking.IP == dockinfo.IPAddr) == false)
                        {

                            DriveProBody.AlraTia.DPD6N dPD6N = DriveProBody.AlraTia.AlraTia.DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == dockinfo.IPAddr);
                            Helper.dockingList.Add(new DockingInfoTable
                            {
                                IP = dPD6N.DockInfo.DockingIP,

                                HostName = dPD6N.DockInfo.DockHostName,

                                MacAddress = dPD6N.DockInfo.DockingMACAddress,

                                FirmwareVer = dPD6N.DockInfo.DockingVersion
                            }) ;
                        }

                        // Waits five seconds, then sets the reset flag, so the next status check
                        // clears the panels and the one after redraws them with the new dock.
                        await Task.Delay(5000);
                        global_var.resetAllDockingList = true;
                    }
                    Console.WriteLine(DriveProBody.AlraTia.AlraTia.DPD6Ns);
                    // The dialog returns true after any connect attempt, even a failed one; the
                    // failure is reported afterwards from setSuccess.
                    dialog.DialogResult = true;
                    content.progressBar.Visibility = Visibility.Hidden;
                }
                else
                {
                    dialog.DialogResult = false;
                }
                dialog.Close();
            });

            btn_Cancel.Click += new RoutedEventHandler(delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = false;
                dialog.Close();
            });

            dialog.Buttons = new System.Windows.Controls.Button[] { btn_OK, btn_Cancel };
            // True means a connect was tried. A failed connect shows an error dialog, but the dock
            // list is saved to file either way.
            if (dialog.ShowDialog() == true)
            {
                if (setSuccess == false)
                {
                    ModernDialog state = GeneralDialog.ShowStateDialog(DockingApp.Resources.Resources.strErr, GeneralDialog.ResultStatus.Fail, "");
                    state.ShowDialog();
                }

                Helper.SaveDockingListToFile(global_var.DockingListFile);
            }
            DockerSearchStack.IsEnabled = true;

        }

        #region "Docking Device Loaded"
        /// <summary>
        /// Shared by all instances. ShowDPBDevice sets it when a port's camera uuid changes, raises
        /// the Refresh flags of the tool pages when it is set, and then clears it.
        /// </summary>
        private static bool bUpdateUI = false;

        private static Object checkDockingObject = new object();
        /// <summary>
        /// Syncs the panels with the dock lists in a fixed order: handle a pending reset, add new
        /// live docks, start the port refresh for each live dock, remove panels whose dock is gone,
        /// then add demo placeholders for configured docks with no panel. Exceptions are caught
        /// here, so a failure ends the pass quietly.
        /// </summary>
        public void CheckDockingStatus()
        {
            // No update happens while the settings view is shown.
            if (global_var.settingIsShow == true)
            {
                return;
            }

            // Waits up to three seconds for the lock. The finally block releases it only when it
            // was actually acquired.
            bool objLock = Monitor.TryEnter(checkDockingObject, 3000);
            try
            {

                if(global_var.resetAllDockingList==true)
                {
                    global_var.resetAllDockingList = false;
                    // Iterates over a copy because the list is cleared right after. The method
                    // returns without redrawing, so the panels come back on the next call.
                    foreach (MyDocking dpd6n in currentDPD6NList.ToList())
                    {
                        RemoveDocking(dpd6n);
                    }
                    currentDPD6NList.Clear();
                    Dispatcher.Invoke(() =>
                    {

                        DeviceInfoPanel.Children.Clear();
                    });
                    return;
                }

                totalDocking = Helper.dockingList;


                List<DriveProBody.AlraTia.DPD6N> waitDPD6N = DriveProBody.AlraTia.AlraTia.DPD6Ns.ToList();
                // Sorted by host name, so docks new in this pass are added to the panel in
                // host-name order. Panels already shown keep their place.
                waitDPD6N.Sort((x, y) => x.DockInfo.DockHostName.CompareTo(y.DockInfo.DockHostName));

                foreach (var docking in waitDPD6N)
                {
                    MyDocking currentDocking = currentDPD6NList.FirstOrDefault(dpd6n => dpd6n.DockingIP == docking.DockInfo.DockingIP);

                    if (currentDocking == null)
                    {
                        currentDocking = new MyDocking();
                        currentDocking.DockingIP = docking.DockInfo.DockingIP;
                        // Seeds the stored uuid for each port from the current camera, so
                        // ShowDPBDevice does not count cameras already present as changes.
                        for (int i = 0; i < docking.DPBs.Length; i++)
                        {
                            currentDocking.DPBuuids[i] = docking.DPBs[i].cameraInfo.uuid;
                        }
                        currentDPD6NList.Add(currentDocking);
                        DrawDocking(docking);
                    }
                    else if (currentDocking.isDemo == true)
                    {
                        RemoveDocking(currentDocking);
                        currentDPD6NList.Remove(currentDocking);
                        currentDocking = null;
                    }
                }
                // Runs only after all new panels are drawn, so ShowDPBDevice can find each dock's
                // panel by name.
                foreach (var docking in waitDPD6N)
                {

                    var currentDocking = currentDPD6NList.FirstOrDefault(dpd6n => dpd6n.DockingIP == docking.DockInfo.DockingIP);
                    if (currentDocking != null)
                    {
                        CheckDPBStatus(docking);
                    }


                }


                List<MyDocking> removeList = new List<MyDocking>();
                //remove all currentDPD6NList, removed IP not in waitDPD6N
                if (currentDPD6NList.Count != 0)
                {
                    foreach (MyDocking currentDocking in currentDPD6NList.ToList())
                    {

                        if (currentDocking.isDemo == false)
                        {
                            // A live entry is dropped when its IP is no longer in the connected
                            // snapshot.
                            if (!waitDPD6N.Any(deivce => deivce.DockInfo.DockingIP == currentDocking.DockingIP))
                            {
                                RemoveDocking(currentDocking);
                                removeList.Add(currentDocking);
                            }
                        }
                        else
                        {
                            // A demo entry is dropped only when its IP is no longer in the
                            // configured list.
                            if (!totalDocking.Any(deivce => deivce.IP == currentDocking.DockingIP))
                            {
                                RemoveDocking(currentDocking);
                                removeList.Add(currentDocking);
                            }

                        }

                        
                    }
                }
                // Entries are taken off the tracked list after the scan, once their panels are
                // gone.
                foreach (MyDocking currentDocking in removeList)
                {
                    currentDPD6NList.Remove(currentDocking);
                }

                // Draw the docking if docking infor not in waiting queue
                foreach (var docking in totalDocking.ToList())
                {
                    if (!currentDPD6NList.Any(dpd6n => dpd6n.DockingIP == docking.IP))
                    {
                        MyDocking dpd6n = new MyDocking { isDemo = true, DockingIP = docking.IP, HostName = "" };
                        currentDPD6NList.Add(dpd6n);
                        DrawDemoDocking(dpd6n);
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (objLock)
                    Monitor.Exit(checkDockingObject);
            }

        }

        public void DrawDocking(Object sender)
        {
            String IP;
            DriveProBody.AlraTia.DPD6N docking;
            String DeviceName;

            try
            {
                docking = (DriveProBody.AlraTia.DPD6N)sender;
                IP = docking.DockInfo.DockingIP;

                DeviceName = "P" + docking.DockInfo.DockingIP.Replace(".", "");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DeviceInfoPanel DeviceInfoPanel = new DeviceInfoPanel();

                    DeviceInfoPanel.Dock = docking;
                    DeviceInfoPanel.DockIP = IP;
                    DeviceInfoPanel.DockName = docking.DockInfo.DockHostName;
                    DeviceInfoPanel.SetDemo = false;

                    this.DeviceInfoPanel.Children.Add(DeviceInfoPanel);

                    // Any earlier registration under this name is removed first, because
                    // RegisterName does not accept a name that is already registered. FindName
                    // then returns the new panel.
                    if (this.DeviceInfoPanel.FindName(DeviceName) != null)
                    {
                        this.DeviceInfoPanel.UnregisterName(DeviceName);
                    }

                    this.DeviceInfoPanel.RegisterName(DeviceName, DeviceInfoPanel);
                });


            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Same as DrawDocking, but for a configured dock with no connection. Dock is null, the
        /// name is the empty host name, and SetDemo is true.
        /// </summary>
        public void DrawDemoDocking(Object sender)
        {
            MyDocking docking;
            String DeviceName;

            try
            {
                docking = (MyDocking)sender;

                DeviceName = "P" + docking.DockingIP.Replace(".", "");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DeviceInfoPanel DeviceInfoPanel = new DeviceInfoPanel();

                    DeviceInfoPanel.Dock = null;
                    DeviceInfoPanel.DockIP = docking.DockingIP;
                    DeviceInfoPanel.DockName = docking.HostName;
                    DeviceInfoPanel.SetDemo = true;

                    this.DeviceInfoPanel.Children.Add(DeviceInfoPanel);

                    if (this.DeviceInfoPanel.FindName(DeviceName) != null)
                    {
                        this.DeviceInfoPanel.UnregisterName(DeviceName);
                    }

                    this.DeviceInfoPanel.RegisterName(DeviceName, DeviceInfoPanel);
                });

            }
            catch (Exception ex)
            {
            }


        }

        /// <summary>
        /// Looks up the dock's panel by its registered name. If it finds one, it removes the panel
        /// from the stack and frees the name. If none is registered, it does nothing.
        /// </summary>
        public void RemoveDocking(Object sender)
        {
            MyDocking docking;
            String DeviceName;

            try
            {
                docking = (MyDocking)sender;

                DeviceName = "P" + docking.DockingIP.Replace(".", "");

                Application.Current.Dispatcher.Invoke(() =>
                {

                    DeviceInfoPanel DeviceInfoPanel = this.DeviceInfoPanel.FindName(DeviceName) as DeviceInfoPanel;
                    if (DeviceInfoPanel == null)
                    {
                        return;
                    }

                    this.DeviceInfoPanel.Children.Remove(DeviceInfoPanel);

                    if (this.DeviceInfoPanel.FindName(DeviceName) != null)
                    {
                        this.DeviceInfoPanel.UnregisterName(DeviceName);
                    }

                });

            }
            catch (Exception ex)
            {
            }


        }
        /// <summary>
        /// Shows one camera in a dock's port slot. It finds the dock panel, then the "PortInfo_n"
        /// control inside it, sets the camera and dock IP, and redraws. A missing panel or port
        /// control ends the call quietly.
        /// </summary>
        public void DrawDPB(DriveProBody.AlraTia.DPD6N docking, DriveProBody.AlraTia.Camera dpbInfo, int portIndex)
        {
            string DeviceName;
            try
            {
                DeviceName = "P" + docking.DockInfo.DockingIP.Replace(".", "");

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DeviceInfoPanel DeviceInfoPanel = this.DeviceInfoPanel.FindName(DeviceName) as DeviceInfoPanel;


                    if (DeviceInfoPanel == null)
                    {

                        return;
                    }

                    DeviceInfo DeviceInfo = DeviceInfoPanel.FindName("PortInfo_" + portIndex.ToString()) as DeviceInfo;
                    if (DeviceInfo == null)
                    {
                        return;
                    }
                    DeviceInfo.Camera = dpbInfo;
                    DeviceInfo.IPAddress = docking.DockInfo.DockingIP;
                    DeviceInfo.RefreshUI();
                });


            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Empties a port slot by swapping its DeviceInfo for a new, hidden one under the same
        /// "PortInfo_n" name. Later DrawDPB calls then find a blank control for the next camera.
        /// </summary>
        public void RemoveDPB(DriveProBody.AlraTia.DPD6N docking, String DPBuuid, int portIndex)
        {
            String DeviceName;
            int port;
            string IPAddress;
            try
            {
                DeviceName = "P" + docking.DockInfo.DockingIP.Replace(".", "");
                IPAddress = docking.DockInfo.DockingIP;
                port = portIndex;

                Application.Current.Dispatcher.Invoke(() =>
                {

                    DeviceInfoPanel DeviceInfoPanel = this.DeviceInfoPanel.FindName(DeviceName) as DeviceInfoPanel;

                    if (DeviceInfoPanel == null)
                    {
                        return;
                    }

                    Grid PanelPort = DeviceInfoPanel.FindName("Port_" + port.ToString()) as Grid;
                    if (PanelPort == null)
                    {
                        return;
                    }

                    DeviceInfo DeviceInfo = PanelPort.FindName("PortInfo_" + port.ToString()) as DeviceInfo;
                    if (DeviceInfo != null)
                    {
                        // An empty UUID means the slot already holds a blank control, so nothing
                        // is replaced.
                        if (String.IsNullOrEmpty(DeviceInfo.UUID) == true)
                        {
                            Console.WriteLine("{0} Alreay removed", IPAddress);
                            return;
                        }

                        PanelPort.Children.Remove(DeviceInfo);
                        PanelPort.UnregisterName("PortInfo_" + port.ToString());
                    }

                    // If no "PortInfo_n" control was found, a blank one is still created, so the
                    // slot always ends up with one.
                    DeviceInfo NewDeviceInfo = new DeviceInfo();
                    NewDeviceInfo.Visibility = Visibility.Collapsed;
                    NewDeviceInfo.Name = "PortInfo_" + port.ToString();
                    PanelPort.Children.Add(NewDeviceInfo);
                    PanelPort.RegisterName("PortInfo_" + port.ToString(), NewDeviceInfo);

                });
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs ShowDPBDevice on a background thread, so CheckDockingStatus goes on without waiting
        /// for the dispatcher work for each port.
        /// </summary>
        public void CheckDPBStatus(Object sender)
        {
            DriveProBody.AlraTia.DPD6N docking = (DriveProBody.AlraTia.DPD6N)sender;


            new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;
                ShowDPBDevice(docking);
            }).Start();


        }

        public void CheckDPBMountStatus(Object sender)
        {
            DriveProBody.AlraTia.DPD6N docking = (DriveProBody.AlraTia.DPD6N)sender;


            new Thread(() =>
            {
                for (int i = 0; i < 6; i++)
                {
                    bool bStatus = false;
                    docking.PortStatus.TryGetValue("Port_" + i.ToString(), out bStatus);
                }
            }).Start();


        }

        /// <summary>
        /// Refreshes the six port views of one live dock. On the UI thread it shows, for each port,
        /// the camera, a loading view or a no-device view. Then, off the UI thread, it clears the
        /// slots of ports reported as off. If any port's camera changed, it sets the Refresh flags
        /// of the settings and tool pages.
        /// </summary>
        public void ShowDPBDevice(Object sender)
        {
            DriveProBody.AlraTia.DPD6N docking;
            string DeviceName;
            MyDocking currentDocking;
            try
            {
                docking = (DriveProBody.AlraTia.DPD6N)sender;

                DeviceName = "P" + docking.DockInfo.DockingIP.Replace(".", "");
                // A dock removed from the tracked list since the thread started has nothing to
                // refresh.
                currentDocking = currentDPD6NList.FirstOrDefault(x => x.DockingIP == docking.DockInfo.DockingIP);
                if (currentDocking == null)
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DeviceInfoPanel DeviceInfoPanel = this.DeviceInfoPanel.FindName(DeviceName) as DeviceInfoPanel;

                    if (DeviceInfoPanel == null)
                    {
                        return;
                    }

                    
                    DeviceInfoPanel.DPBUpgrade.IsEnabled = true;
                    for (int index = 0; index < docking.DPBs.Length; index++)
                    {
                        DriveProBody.AlraTia.Camera dpb = docking.DPBs[index];
                        // The for-loop variable is copied because a lambda captures the variable
                        // itself; the thread started below needs this iteration's port number.
                        int portIndex = index;

                        Boolean bStatus = false;
                        // Docks at firmware 1.5.1 or newer report per-port status. For older
                        // docks, each port counts as on and only the camera uuid decides.
                        if (SupportPortStatus(docking))
                        {
                            bStatus = docking.PortStatus["Port_" + index.ToString()];
                        }
                        else
                        {
                            bStatus = true;
                        }
                        // A camera model not seen before is added to the firmware model list, and
                        // the firmware data is fetched again.
                        if ((string.IsNullOrEmpty(dpb.cameraInfo.uuid) == false) && FirmwareManager.CameraModelList.Contains(dpb.Model) == false)
                        {
                            FirmwareManager.CameraModelList.Add(dpb.Model);
                            FirmwareManager.GetAWSIniData();
                        }
                        DeviceInfoInit DeviceInfoInit = DeviceInfoPanel.FindName("Init_" + index.ToString()) as DeviceInfoInit;
                        DeviceInfo DeviceInfo = DeviceInfoPanel.FindName("PortInfo_" + index.ToString()) as DeviceInfo;

                        // A camera with a uuid on a port that is on is shown only once its
                        // settings (dicSettings) are loaded. Until then the slot shows the loading
                        // view.
                        if ((string.IsNullOrEmpty(dpb.cameraInfo.uuid) == false) && (bStatus == true))
                        {
                            if (dpb.dicSettings != null)
                            {
                                // DrawDPB calls Dispatcher.Invoke. Because this code is already
                                // running on the UI thread, that call is queued until this loop
                                // ends.
                                new Thread(() =>
                                {
                                    Thread.CurrentThread.IsBackground = true;
                                    DrawDPB(docking, dpb, portIndex);
                                }).Start();


                                // A uuid that differs from the stored one means the camera on this
                                // port changed, so the stored uuid is updated and the tool pages
                                // are marked for refresh.
                                if (currentDocking.DPBuuids[index] != dpb.cameraInfo.uuid)
                                {
                                    currentDocking.DPBuuids[index] = dpb.cameraInfo.uuid;
                                    bUpdateUI = true;
                                }



                                Thread.Sleep(10);


                                DeviceInfoInit.Visibility = Visibility.Collapsed;
                                DeviceInfo.Visibility = Visibility.Visible;


                            }
                            else
                            {
                                DeviceInfoInit.Visibility = Visibility.Visible;
                                DeviceInfoInit.NoDevice.Visibility = Visibility.Collapsed;
                                DeviceInfoInit.LoadDevice.Visibility = Visibility.Visible;
                                DeviceInfo.Visibility = Visibility.Collapsed;


                            }



                        }
                        else
                        {
                            // No camera uuid, or the port is off: the slot shows the no-device
                            // view.
                            DeviceInfoInit.Visibility = Visibility.Visible;
                            DeviceInfoInit.NoDevice.Visibility = Visibility.Visible;
                            DeviceInfoInit.LoadDevice.Visibility = Visibility.Collapsed;
                            DeviceInfo.Visibility = Visibility.Collapsed;


                        }
                    }
                });

                // This loop runs on the worker thread after the UI update above has finished.
                if (currentDocking != null)
                {
                    for (int index = 0; index < currentDocking.DPBuuids.Length; index++)
                    {
                        bool bStatus = false;
                        if (SupportPortStatus(docking))
                        {
                            // A port counts as off only on docks that report port status. On older
                            // firmware this loop never clears a slot.
                            bStatus = !docking.PortStatus["Port_" + index.ToString()];
                        }
                        else
                        {
                            bStatus = false;
                        }

                        if (bStatus == true)
                        {

                            // A stored uuid while the port now has no camera means a camera left,
                            // so the tool pages are marked for refresh.
                            if (string.IsNullOrEmpty(currentDocking.DPBuuids[index]) == false && string.IsNullOrEmpty(docking.DPBs[index].cameraInfo.uuid))
                            {

                                bUpdateUI = true;
                            }
                            // Copies of the uuid and index for the RemoveDPB thread, so it gets
                            // this iteration's values. The stored uuid is cleared right after.
                            String removeDPBuuid = currentDocking.DPBuuids[index];
                            int removeIndex = index;
                            new Thread(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                RemoveDPB(docking, removeDPBuuid, removeIndex);

                            }).Start();
                            currentDocking.DPBuuids[index] = "";
                            Thread.Sleep(10);
                        }
                    }
                }

                if (bUpdateUI)
                {
                    NewSettings.Refresh = true;
                    NewTools.Refresh = true;
                    WebCamTool.Refresh = true;
                }
                bUpdateUI = false;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// True when the dock firmware is 1.5.1 or newer. Both versions are turned into numbers by
        /// caculateVer. For example, "v1.6.0" gives 10600, which is at least 10501, so the result
        /// is true. A version that fails to parse counts as 0, which gives false.
        /// </summary>
        private bool SupportPortStatus(DriveProBody.AlraTia.DPD6N docking)
        {
            string current_version = "1.5.1";
            string version = docking.DockInfo.DockingVersion.Replace("v", "");
            if (String.IsNullOrEmpty(current_version) || String.IsNullOrEmpty(version))
            {
                return false;
            }
            int software_ver = caculateVer(version);
            int current_ver = caculateVer(current_version);
            if (software_ver == 0 || current_ver == 0)
            {
                return false;
            }
            if (software_ver >= current_ver)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Turns "major.minor.patch" into major*10000 + minor*100 + patch. Anything from the first
        /// underscore on is dropped first, so "1.5.1_beta" gives 10501. A string without two dots,
        /// or with a part that is not a number, makes Substring or Parse throw, and the result is
        /// 0.
        /// </summary>
        private int caculateVer(string version)
        {
            int ver = 0;
            if (version.Contains("_"))
            {
                version = version.Substring(0, version.IndexOf("_"));
            }
            string s_num = version;
            int sIndex = 0;
            int eIndex = version.IndexOf(".");
            try
            {
                s_num = version.Substring(sIndex, eIndex - sIndex);
                ver = int.Parse(s_num) * 10000;
                sIndex = eIndex + 1;
                eIndex = version.IndexOf(".", eIndex + 1);
                s_num = version.Substring(sIndex, eIndex - sIndex);
                ver += int.Parse(s_num) * 100;
                s_num = version.Substring(eIndex + 1);
                ver += int.Parse(s_num);
            }
            catch (Exception ex)
            {
                ver = 0;
            }
            return ver;
        }

        /// <summary>
        /// Offers to format the storage of a camera that reports a storage error. OK hides both
        /// buttons and runs FormatDisk on a task, followed by a one-second pause. On success only a
        /// Finish button is left, and it closes the dialog with true. On failure the message
        /// changes to the fail text.
        /// </summary>
        private void ShowCardErrorDialog(USBCamera.DPBInfo dpbInfo)
        {
            ModernDialog dialog = new ModernDialog();
            MsgDialog msg = new MsgDialog { };
            Button btn_OK = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button btn_Cancel = new Button { Content = DockingApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button btn_Finish = new Button { Content = DockingApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = DockingApp.Resources.Resources.strFmtDevice;
            dialog.Content = msg;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            msg.MsgText.Text = dpbInfo.camera.productname + " (" + dpbInfo.camera.uuid + ")\n" + DockingApp.Resources.Resources.strStorageError + "\r\n\r\n";
            msg.MsgText.Text += DockingApp.Resources.Resources.Msg_Reset_Query + "\r\n" + DockingApp.Resources.Resources.Msg_BackupCont_Query;
            btn_Cancel.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = false;
                dialog.Close();
            };
            btn_Finish.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = true;
                dialog.Close();
            };
            btn_OK.Click += async delegate (object ss, RoutedEventArgs ee)
            {
                int formatResult = 0;

                btn_OK.Visibility = Visibility.Hidden;
                btn_Cancel.Visibility = Visibility.Hidden;


                msg.waitingButton_Click();
                this.isFormating = true;
                msg.MsgText.Text = DockingApp.Resources.Resources.Msg_Wait;
                // FormatDisk runs on a pool thread, so the dialog stays responsive while the
                // format runs.
                if (await Task.Factory.StartNew(() => dpbInfo.camera.FormatDisk(null, true)))
                {
                    formatResult = 1;
                }
                else
                {
                    formatResult = -1;
                }
                await Task.Delay(1000);
                this.isFormating = false;

                if (formatResult > 0)    //Success
                {
                    msg.MsgText.Text = DockingApp.Resources.Resources.strSuccess;
                    msg.finishButton_Click();
                    dialog.Buttons = new Button[] { btn_Finish };
                }
                else if (formatResult < 0)    //Error
                {
                    msg.MsgText.Text = DockingApp.Resources.Resources.strFail;
                }
            };

            dialog.ShowDialog();
        }
        #endregion
        /// <summary>
        /// Event handler signature that takes a sender and EventArgs.
        /// </summary>
        public delegate void UpdateDPBEventHandler(Object sender, EventArgs e);

        /// <summary>
        /// Reports an exception to two services. App Center Crashes gets the exception with its
        /// message attached as Info.txt. Sentry gets the message with the same text attached as
        /// Info.txt. A null message is attached as "Unknown error".
        /// </summary>
        private static void HandleException(Exception ex)
        {

            // Create a labeled string attachment.
            string errorMessage = ex.Message ?? "Unknown error";
            Microsoft.AppCenter.Crashes.ErrorAttachmentLog[] attachments = {
            Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
        };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
            Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope =>
            {
                configureScope.Level = Sentry.SentryLevel.Warning;
                var bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                configureScope.AddAttachment(bytes, "Info.txt");
            }, Sentry.SentryLevel.Info);
        }
    }
}
