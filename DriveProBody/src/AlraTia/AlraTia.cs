/*
 * Keeps a shared static list of connected docking units, one per docking IP, and fills each unit's
 * dock, port, camera and setting data. Data comes from an HTTP CGI endpoint on port 81 where
 * possible, with SSH commands as the fallback. Connect opens an SSH session, reads dock
 * information and adds the unit to DPD6Ns; DisConnect cancels the unit's refresh token and removes
 * it. The refresh methods reconnect, then read port status, device info, mount paths and
 * per-camera settings in that order, because each step uses what the one before filled in. Once
 * any HTTP read on a unit fails, its isSupportHttp flag stays false and later calls go straight to
 * the SSH fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renci.SshNet;
using System.Diagnostics;

using System.Web.Script.Serialization;

using System.Threading;

using System.Net;
using System.IO;
using System.Text;
using System.Reflection;

using System.Text.RegularExpressions;
using System.Globalization;

using System.Web;

namespace DriveProBody.AlraTia
{
    public class AlraTia
    {
        /// <summary>
        /// Shape of each element of the JSON array returned by the base docking CGI URL. Its
        /// property names are the keys JavaScriptSerializer binds, so renaming one leaves that
        /// field unfilled. GetDockInfoHttp copies it into a DockInfo.
        /// </summary>
        private class DockInfoJsonClass
        {
            public Boolean controlCentersupport { get; set; }
            public string ServerIP { get; set; }
            public string ServerHostName { get; set; }
            public string DockingHostName { get; set; }
            public Boolean staticIp { get; set; }
            public string DockingIp { get; set; }
            public string DockingMask { get; set; }
            public string DockingGateway { get; set; }
            public string DockingVersion { get; set; }
        }
        
        /// <summary>
        /// Entries are matched by DockInfo.DockingIP, and both Connect overloads refuse an IP that
        /// is already listed, so the IP acts as the key. Code that loops over the list works on a
        /// ToList copy, because refresh threads may remove entries while the loop runs.
        /// </summary>
        public static List<DPD6N> DPD6Ns { get; internal set; } //只暴露出 通過 DisConnectAll; function 斷線 List 才會 clear

        /// <summary>
        /// Guards the duplicate check and Add in the bool Connect overload and the Remove in
        /// DisConnect. The lookups in DisConnect, the SSH_Connect overload and both RefreshDPD6Ns
        /// overloads read the list without taking it.
        /// </summary>
        static object dpd6NsLock = new object();

        /// <summary>
        /// Runs before any static member is used, so the first FirstOrDefault on DPD6Ns never sees
        /// a null list.
        /// </summary>
        static AlraTia()
        {
            DPD6Ns = new List<DPD6N>();
        }

        /// <summary>
        /// Loops over a snapshot because DisConnect removes entries from DPD6Ns, and changing a
        /// list inside a foreach over that same list throws. Afterwards a fresh empty list replaces
        /// it, so the list ends empty even if an entry was added while the loop ran.
        /// </summary>
        public static void DisConnectAll()
        {
            foreach (DPD6N dockitem in DPD6Ns.ToList())
            {
                // DisConnect cancels each unit's refresh token, so any background refresh of that
                // unit stops at its next cancellation check.
                DisConnect(dockitem.DockInfo.DockingIP);
            }
            DPD6Ns = new List<DPD6N>();
        }

        //連線準備 踏板幾個底座就幾個 使用Key 為 底座IP
        public static bool Connect(string IP)
        {
            // Checking before any network work avoids opening an SSH session for an IP that is
            // already logged in. The method returns false in that case, the same result as a
            // failed connection.
            lock (dpd6NsLock)
            {
                if (DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == IP) != null)
                { 
                    //已經在底座登入列表裡
                    return false;
                }
            }

            string host = IP;
            string username = "root";
            string password = "<dock-root-password>";
            int port = 22;


            // The same ConnectionInfo is stored on the unit below, so the refresh methods can
            // later build new SshClient instances with this host, port and credentials.
            ConnectionInfo connectionInfo = new ConnectionInfo(host, port, username, new PasswordAuthenticationMethod(username, password));

            using (SshClient sshClient = new SshClient(connectionInfo))
            {
                try
                {
                    // A newly built client is not connected, so Connect always runs here. If it
                    // throws, control goes to the catch block and the method returns false.
                    if (!sshClient.IsConnected)
                    {
                        sshClient.Connect();                        
                    }
                    Debug.WriteLine(string.Format("[AlraTia] sshclient IP = {0} connect finish", IP));
                    // The unit starts with only its DockingIP. A successful GetDockInfoHttp
                    // replaces the whole DockInfo with the parsed values.
                    DPD6N docking = new DPD6N();
                    //Connect 有三個參數需要供給 SSH 指令動作 sshClient 會繼續用到
                    docking.connectionInfo = connectionInfo;
                    docking.DockInfo = new DockInfo() { DockingIP = IP };
                    docking.sshClient = sshClient;

       
                    // HTTP is tried first. On failure the five SSH reads fill the server IP, host
                    // name, IP configuration, control-center support and dock version that the
                    // HTTP reply would otherwise have supplied.
                    if (!GetDockInfoHttp(docking))
                    {
                        //無法以 Http 獲得docking的相關資訊
                        DockSshCommand.getDockServerIP(docking);
                        DockSshCommand.getDockName(docking);
                        DockSshCommand.getIPConfig(docking);
                        DockSshCommand.getControlCenterSupport(docking);
                        DockSshCommand.getDockVersion(docking);
                    }

                    // These reads run on both paths because DockInfoJsonClass carries no password,
                    // MAC address, date/time, time zone or NTP fields.
                    DockSshCommand.getDockPassword(docking);
                    DockSshCommand.getDockMACAddress(docking);
                    DockSshCommand.getDockDateTime(docking);
                    DockSshCommand.getDockTimeZone(docking);
                    DockSshCommand.getDockAutoNTP(docking);
                    // The lock was released during the slow reads above, so another thread may
                    // have connected the same IP meanwhile. Checking again and returning false
                    // keeps one entry per IP; this unit is then dropped.
                    lock (dpd6NsLock)
                    {
                        if (DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == IP) != null)
                        {
                            //已經在底座登入列表裡
                            return false;
                        }
                        DPD6Ns.Add(docking);
                    }

                    return true;
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", IP, ex.Message);
                    sshClient.Disconnect();
                    sshClient.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns an SSH_Connect status instead of a bool. It adds the unit only if the dock's
        /// configured server IP equals serverIP and control-center support is true, and rejects it
        /// otherwise. Unlike the bool overload, it takes no lock and does not read the dock
        /// password.
        /// </summary>
        public static SSH_Connect Connect(string IP, string serverIP)
        {
            // An IP that is already listed gives Online, with no SSH work done.
            if (DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == IP) != null)
            {
                //已經在底座登入列表裡
                return SSH_Connect.Online;
            }

            string host = IP;
            string username = "root";
            string password = "<dock-root-password>";
            int port = 22;


            ConnectionInfo connectionInfo = new ConnectionInfo(host, port, username, new PasswordAuthenticationMethod(username, password));

            using (SshClient sshClient = new SshClient(connectionInfo))
            {
                try
                {
                    if (!sshClient.IsConnected)
                    {
                        sshClient.Connect();
                    }
                    Debug.WriteLine(string.Format("[AlraTia] sshclient IP = {0} connect finish", IP));
                    DPD6N docking = new DPD6N();
                    //Connect 有三個參數需要供給 SSH 指令動作 sshClient 會繼續用到
                    docking.connectionInfo = connectionInfo;
                    docking.DockInfo = new DockInfo() { DockingIP = IP };
                    docking.sshClient = sshClient;

                    // On the HTTP path both checks use the fields just parsed. For example, if the
                    // dock reports a server IP other than serverIP, the result is NotMatchIP and
                    // the unit is not added, even when control-center support is true.
                    if (GetDockInfoHttp(docking))
                    {
                        if (serverIP != docking.DockInfo.ConnectServerIP)
                        {
                            Debug.WriteLine("[AlraTia] =={0}== docking's connect server IP = {1} is not match with this server IP = {2}",docking.DockInfo.DockingIP,docking.DockInfo.ConnectServerIP,serverIP);
                            return SSH_Connect.NotMatchIP;
                        }
                        else if (docking.DockInfo.ControlCenterSupported == false)
                        {
                            Debug.WriteLine("[AlraTia] =={0}== docking's ControlCenterSupported = {1}", docking.DockInfo.DockingIP, docking.DockInfo.ControlCenterSupported);
                            return SSH_Connect.NotControlCenter;
                        }
                    }
                    else
                    {
                        //無法以 Http 獲得docking的相關資訊
                        DockSshCommand.getDockServerIP(docking);
                        if (serverIP != docking.DockInfo.ConnectServerIP)
                        {
                            Debug.WriteLine("[AlraTia] =={0}== docking's connect server IP = {1} is not match with this server IP = {2}", docking.DockInfo.DockingIP, docking.DockInfo.ConnectServerIP, serverIP);
                            return SSH_Connect.NotMatchIP;
                        }

                        DockSshCommand.getControlCenterSupport(docking);
                        if (docking.DockInfo.ControlCenterSupported == false)
                        {
                            Debug.WriteLine("[AlraTia] =={0}== docking's ControlCenterSupported = {1}", docking.DockInfo.DockingIP, docking.DockInfo.ControlCenterSupported);
                            return SSH_Connect.NotControlCenter;
                        }

                        DockSshCommand.getDockName(docking);
                        DockSshCommand.getIPConfig(docking);
                        DockSshCommand.getDockVersion(docking);
                    }

                    // These runtime reads run after either path has accepted the dock; the
                    // password read done by the other overload is not part of this sequence.
                    DockSshCommand.getDockMACAddress(docking);
                    DockSshCommand.getDockDateTime(docking);
                    DockSshCommand.getDockTimeZone(docking);
                    DockSshCommand.getDockAutoNTP(docking);
                    // Adds without dpd6NsLock and without a second duplicate check, so only the
                    // check at the top of the method prevents duplicates here.
                    DPD6Ns.Add(docking);
                    return SSH_Connect.Success;
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", IP, ex.Message);
                    sshClient.Disconnect();
                    sshClient.Dispose();
                    return SSH_Connect.Offline;
                }
            }
        }

        //底座關閉連線 帶入IP key
        public static bool DisConnect(string IP)
        {

            // An IP that is not listed returns false without touching the lock or any token.
            var docking = DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == IP);
            if (docking == null)
            { 
                //已經不在底座登入列表裡
                return false; 
            }

            lock (dpd6NsLock)
            {
                try
                {
                    // Cancelling signals refresh threads that captured this unit's token; it does
                    // not close the SSH client. If Cancel throws, the catch still removes the unit
                    // but reports false.
                    docking.periodicRefreshTokenSource.Cancel();
                    DPD6Ns.Remove(docking);
                    Debug.WriteLine(string.Format("[AlraTia] sshclient IP = {0} disconnect finish", IP));
                    return true;
                }
                catch (System.Exception ex)
                {
                    Debug.WriteLine("[AlraTia] sshclient IP = {0} disconnect fail Message = {1}", IP, ex.Message);
                    DPD6Ns.Remove(docking);
                    return false;
                }
            }
        }

        #region config
        /// <summary>
        /// Reads the device_info query of the port 81 CGI and deserializes it as a list of DPB
        /// entries. These go to UpdateDPBinDock, just as the SSH result does in GetDeviceInfo. Any
        /// exception from the request, the response or the JSON sets isSupportHttp to false, so the
        /// caller falls back to SSH and later refreshes skip HTTP.
        /// </summary>
        private static bool GetDeviceInfoHttp(DPD6N docking)
        {
            if (!docking.isSupportHttp) return false;

            Debug.WriteLine("[AlraTia] GetDeviceInfoHttp ... " + docking.DockInfo.DockingIP);
            string uri = "http://" + docking.DockInfo.DockingIP + ":81/cgi-bin/docking.cgi?device_info";
            try
            {
                // HttpWebRequest.GetResponse throws WebException for error status codes, so only
                // successful bodies reach the parser; errors land in the catch.
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (Stream dataStream = webResponse.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            // Read the content.
                            string responseFromServer = reader.ReadToEnd();

                            JavaScriptSerializer js = new JavaScriptSerializer();
                            List<DPB> myDPBList = js.Deserialize<List<DPB>>(responseFromServer);
                            // A null result, as from a "null" body, becomes an empty list.
                            // UpdateDPBinDock then finds no cameras and resets every port slot.
                            if (myDPBList == null)
                                myDPBList = new List<DPB>();
                            UpdateDPBinDock(docking, myDPBList);
                            docking.isSupportHttp = true;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                docking.isSupportHttp = false;
                return false;
            }
        }


        /// <summary>
        /// Same request pattern as GetDeviceInfoHttp, for the device_settings query; the parsed
        /// list goes to UpdateDPBSettingsinDock.
        /// </summary>
        private static bool GetDeviceSettingsHttp(DPD6N docking)
        {
            if (!docking.isSupportHttp) return false;

            Debug.WriteLine("[AlraTia] GetDeviceSettingsHttp ... " + docking.DockInfo.DockingIP);
            string uri = "http://" + docking.DockInfo.DockingIP + ":81/cgi-bin/docking.cgi?device_settings";
            try
            {
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (Stream dataStream = webResponse.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            // Read the content.
                            string responseFromServer = reader.ReadToEnd();

                            JavaScriptSerializer js = new JavaScriptSerializer();
                            List<DPBSetting> myDPBSettingList = js.Deserialize<List<DPBSetting>>(responseFromServer);
                            if (myDPBSettingList == null)
                                myDPBSettingList = new List<DPBSetting>();
                            UpdateDPBSettingsinDock(docking, myDPBSettingList);
                            docking.isSupportHttp = true;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                docking.isSupportHttp = false;
                return false;
            }
        }
        //設計出來是要看底座 port 狀況。
        private static bool GetDevicePortHttp(DPD6N docking)
        {
            // An empty array still returns true but skips the update, so the caller does not fall
            // back to SSH and the earlier port status is kept.
            if (!docking.isSupportHttp) return false;

            Debug.WriteLine("[AlraTia] GetDevicePortHttp ... " + docking.DockInfo.DockingIP);
            string uri = "http://" + docking.DockInfo.DockingIP + ":81/cgi-bin/docking.cgi?device_port";
            try
            {
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (Stream dataStream = webResponse.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            // Read the content.
                            string responseFromServer = reader.ReadToEnd();

                            JavaScriptSerializer js = new JavaScriptSerializer();
                            List<DPBPort> myPortStatus = js.Deserialize<List<DPBPort>>(responseFromServer);
                            if (myPortStatus == null)
                                myPortStatus = new List<DPBPort>();
                            if (myPortStatus.Count != 0)
                            {
                                UpdatePortStatusinDock(docking, myPortStatus);
                                docking.isSupportHttp = true;
                            }

                            return true;
                        }
                    }
                }
            }
            catch
            {
                docking.isSupportHttp = false;
                return false;
            }
        }

        /// <summary>
        /// 設計出來是要看底座 port 狀況。
        /// </summary>
        /// <param name="docking"></param>
        private static void GetDevicePort(DPD6N docking)
        {
            // SSH fallback for the port status, expecting the same JSON shape as the HTTP reply.
            // Deserialize errors are not caught here and reach the caller.
            string DevicePortString = DockSshCommand.getDevicePort(docking);

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<DPBPort> myPortStatus = js.Deserialize<List<DPBPort>>(DevicePortString);
            if (myPortStatus == null)
                myPortStatus = new List<DPBPort>();
            if (myPortStatus.Count != 0)
                UpdatePortStatusinDock(docking, myPortStatus);
        }

        /// <summary>
        /// Expects two dictionaries. Element 0 holds the active flag for keys Port_0 to Port_5, and
        /// element 1 holds each active port's number label. For example,
        /// [{"Port_2":"1"},{"Port_2":"7"}] sets PortStatus["Port_2"] true and PortNumber[2] to "7",
        /// while "0" would set PortNumber[2] to "2". Any exception, such as a missing element 1,
        /// ends the loop in the empty catch, so the remaining ports keep their old values.
        /// </summary>
        private static void UpdatePortStatusinDock(DPD6N docking, List<DPBPort> myPortStatus)
        {
            //List class檢查 與Dock內部的Status狀態
            //TryGetValue: "Port_" + i.ToString() -->  PortNumber[i];
            try
            {
                if (myPortStatus == null || myPortStatus.Count == 0) return;

                // Exactly six ports are read, so PortNumber must have at least six entries.
                for (int i = 0; i < 6; i++)
                {
                    string value = "";
                    if (myPortStatus[0].TryGetValue("Port_" + i.ToString(), out value))
                    {
                        docking.PortStatus["Port_" + i.ToString()] = (value == "1" ? true : false);
                        // PortNumber is what UpdateDPBinDock matches each camera's usbpost
                        // against, so these labels decide which DPBs slot a camera lands in.
                        docking.PortNumber[i] = (value == "1") ? myPortStatus[1]["Port_" + i.ToString()] : i.ToString();
                    }
                    else
                    {
                        //沒有資料的狀況下
                        docking.PortStatus["Port_" + i.ToString()] = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 以 Http 取得 docking 資訊
        /// </summary>
        /// <param name="docking"></param>
        /// <returns></returns>
        private static bool GetDockInfoHttp(DPD6N docking)
        {
            if (!docking.isSupportHttp) return false;

            Debug.WriteLine("[AlraTia] GetDockInfoHttp ... " + docking.DockInfo.DockingIP);
            // The base URL with no query returns the dock list. Newlines are removed before
            // parsing, and the entry whose DockingIp equals the IP we connected to is chosen.
            string uri = string.Format("http://{0}:81/cgi-bin/docking.cgi", docking.DockInfo.DockingIP);
            try
            {
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (Stream dataStream = webResponse.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            // Read the content.
                            string responseFromServer = reader.ReadToEnd();
                            responseFromServer = responseFromServer.Replace("\n", "");
                            JavaScriptSerializer js = new JavaScriptSerializer();
                            List<DockInfoJsonClass> infoList = js.Deserialize<List<DockInfoJsonClass>>(responseFromServer);
                            // No matching entry is treated as failure, and isSupportHttp is set to
                            // false. A null list makes FirstOrDefault throw, which the catch
                            // handles the same way.
                            var info = infoList.FirstOrDefault(ip => ip.DockingIp == docking.DockInfo.DockingIP);
                            if (info == null)
                            {
                                docking.isSupportHttp = false;
                                return false;
                            }

                            // Replaces DockInfo entirely, so fields not in the JSON go back to
                            // their defaults. Connect calls this before the SSH reads that fill
                            // those fields.
                            docking.DockInfo = new DockInfo()
                            {
                                ControlCenterSupported = info.controlCentersupport,
                                ConnectServerIP = info.ServerIP,
                                ConnectServerHostName = info.ServerHostName,
                                DockHostName = info.DockingHostName,
                                DockingGateway = info.DockingGateway,
                                DockingMask = info.DockingMask,
                                DockingVersion = info.DockingVersion,
                                UseStaticIP = info.staticIp,
                                DockingIP = info.DockingIp,
                            };
                            docking.isSupportHttp = true;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                docking.isSupportHttp = false;
                return false;
            }
        }
        #endregion

        #region Dockingletinfo
        private static void GetDeviceInfo(DPD6N docking)
        {
            // SSH fallback for device info. The reply is parsed the same way as the HTTP one, and
            // parse errors are not caught here.
            string DPBInfoString = DockSshCommand.getDeviceInfo(docking);

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<DPB> myDPBList = js.Deserialize<List<DPB>>(DPBInfoString);
            if (myDPBList == null)
                myDPBList = new List<DPB>();
            UpdateDPBinDock(docking, myDPBList);
        }

        /// <summary>
        /// Puts each reported camera into the slot whose PortNumber label equals its usbpost value.
        /// Entries without usbpost, or with a label that is not in PortNumber, are skipped. Each
        /// key that is present overwrites one field, and absent keys leave the previous value,
        /// except lock. After the loop, any slot whose label was not reported gets a new Camera,
        /// which clears data left from an unplugged camera.
        /// </summary>
        private static void UpdateDPBinDock(DPD6N docking, List<DPB> myDPBList)
        {
            bool hasData = true;
            List<String> portnumberList = new List<string>();
            foreach (DPB dpb in myDPBList)
            {
                hasData = dpb.TryGetValue("usbpost", out string usbpost);

                if (hasData == false)
                    continue;

                // Array.IndexOf returns -1 when the label is absent, and the first index when a
                // label appears twice.
                int port = Array.IndexOf(docking.PortNumber, usbpost);


                if (port < 0)
                    continue;

                portnumberList.Add(usbpost);
                if (dpb.TryGetValue("id", out string idStr))
                    docking.DPBs[port].cameraInfo.uuid = idStr;
                if (dpb.TryGetValue("fw", out string fwStr))
                    docking.DPBs[port].cameraInfo.version = fwStr;
                if (dpb.TryGetValue("sd_path", out string sdpathStr))
                    docking.DPBs[port].cameraInfo.diskPath = sdpathStr;
                if (dpb.TryGetValue("sg_path", out string sgpathStr))
                    docking.DPBs[port].cameraInfo.genericPath = sgpathStr;
                if (dpb.TryGetValue("mount_path", out string mountpathStr))
                {
                    // Only mount paths under /mnt are stored; any other value leaves the previous
                    // mount path in place.
                    if (mountpathStr.StartsWith("/mnt"))
                        docking.DPBs[port].cameraInfo.mountPath = mountpathStr;
                }
                if (dpb.TryGetValue("type", out string typeStr))
                    docking.DPBs[port].cameraInfo.productname = typeStr + "A";

                if (dpb.TryGetValue("pid", out string pidStr))
                    docking.DPBs[port].cameraInfo.model = pidStr;
                
                // ***** workaround when docking ver is v1.10.0 *****
                if (docking.DockInfo.DockingVersion == "v1.10.0")
                {
                    if (docking.DPBs[port].cameraInfo.model == "DPB30A" && calculateVer(docking.DPBs[port].cameraInfo.version) <= 10200)
                    {
                        docking.DPBs[port].cameraInfo.model = "DB5031";
                    }
                }

                // "0" means unlocked with the disk available, "1" locked with the disk available,
                // and "2" locked with the disk unavailable. Any other value leaves both fields
                // unchanged, and a missing key counts as unlocked and available.
                if (dpb.TryGetValue("lock", out string lockStr))
                {
                    if (lockStr == "0")
                    {
                        docking.DPBs[port].cameraInfo.islock = false;
                        docking.DPBs[port].cameraInfo.diskStatus = true;
                    }
                    else if (lockStr == "1")
                    {
                        docking.DPBs[port].cameraInfo.islock = true;
                        docking.DPBs[port].cameraInfo.diskStatus = true;
                    }
                    else if (lockStr == "2")
                    {
                        docking.DPBs[port].cameraInfo.islock = true;
                        docking.DPBs[port].cameraInfo.diskStatus = false;
                    }
                }
                else
                {
                    docking.DPBs[port].cameraInfo.islock = false;
                    docking.DPBs[port].cameraInfo.diskStatus = true;
                }
                if (dpb.TryGetValue("backupstatus", out string backupStr))
                {

                    // "0" and "2" set fixed progress values. "1" converts the fractional
                    // backupprogress to a percentage: "0.456" becomes 45.6, which Convert.ToInt32
                    // rounds to 46 and stores as "46". A missing backupprogress keeps the old
                    // value, and unknown codes change nothing.
                    switch (backupStr)
                    {
                        case "0":
                            {
                                //none
                                docking.DPBs[port].cameraInfo.backupStatus = DPBClass.BackupStatus.None;
                                docking.DPBs[port].cameraInfo.backupprogress = "0";
                                break;
                            }
                        case "1":
                            {
                                //inprocess
                                docking.DPBs[port].cameraInfo.backupStatus = DPBClass.BackupStatus.Copying;
                                if (dpb.TryGetValue("backupprogress", out string backupprogress))
                                    docking.DPBs[port].cameraInfo.backupprogress = Convert.ToInt32(Convert.ToDouble(backupprogress, System.Globalization.CultureInfo.InvariantCulture)*100, System.Globalization.CultureInfo.InvariantCulture).ToString();
                                break;
                            }
                        case "2":
                            {
                                //done
                                docking.DPBs[port].cameraInfo.backupStatus = DPBClass.BackupStatus.Finished;
                                docking.DPBs[port].cameraInfo.backupprogress = "100";
                                break;
                            }
                        default:
                            break;
                    }
                }
                if (dpb.TryGetValue("chargingstatus", out string chargingstatusStr))
                    docking.DPBs[port].cameraInfo.chargingStatus = (chargingstatusStr == "1") ? true : false;
                if (dpb.TryGetValue("batterylevel", out string batterylevelStr))
                    docking.DPBs[port].cameraInfo.batterylevel = batterylevelStr;

                // *****define Command Version*****
                docking.DPBs[port].cameraInfo.cut = DPBCommand.CommandVersion(docking.DPBs[port].cameraInfo.model, docking.DPBs[port].cameraInfo.version);

            }


            // Uses each label's first index, the same rule as the loop above, so with duplicate
            // labels only the first slot is reset.
            foreach (string portname in docking.PortNumber)
            {
                if (!portnumberList.Any(x => x == portname))
                {
                    int port = Array.IndexOf(docking.PortNumber, portname);
                    docking.DPBs[port] = new Camera();
                }
            }
        }

        private static void GetDeviceSettings(DPD6N docking)
        {

            // SSH fallback for the settings list. The result goes to the same
            // UpdateDPBSettingsinDock as the HTTP path, and parse errors are not caught here.
            string DPBSettingString = DockSshCommand.getDeviceSettings(docking);

            JavaScriptSerializer js = new JavaScriptSerializer();
            List<DPBSetting> myDPBSettingList = js.Deserialize<List<DPBSetting>>(DPBSettingString);
            if (myDPBSettingList == null)
                myDPBSettingList = new List<DPBSetting>();

            UpdateDPBSettingsinDock(docking, myDPBSettingList);
        }

        //取得 docking 各 port 的 mount path
        private static void GetDeviceMountPath(DPD6N docking, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            // Asks the dock only for slots that have a UUID and no mount path yet. A camera's path
            // is therefore fetched once, until UpdateDPBinDock resets its slot.
            for (int port = 0; port < docking.DPBs.Length; port++)
            {
                if(docking.DPBs[port] != null && !string.IsNullOrEmpty(docking.DPBs[port].UUID)&& string.IsNullOrEmpty(docking.DPBs[port].MountPath))
                {
                    DockSshCommand.getMountPath(docking, docking.DPBs[port]);
                }
            }
        }

        /// <summary>
        /// For each slot with a uuid and needUpdate set, it finds the command table for the model,
        /// reads the user label and team-sync group, then reads one value for each Settings
        /// property that has a command. Values are stored through the non-public setters, and
        /// capability flags come from which command keys exist. Cancellation sets needUpdate back
        /// so the next refresh retries the slot.
        /// </summary>
        private static void GetDeviceSettingsCmd(DPD6N docking, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            if (cancelToken.IsCancellationRequested)
            {
                Console.WriteLine("Operation cancelled.");
                return; // 終止循環
            }
            string updateModel = "";
            for (int port = 0; port < docking.DPBs.Length; port++)
            {
                if (string.IsNullOrEmpty(docking.DPBs[port].cameraInfo.uuid)) continue;
                if (docking.DPBs[port].needUpdate == false) continue;

                // Clearing the flag before the reads means a slot is read once per request. When
                // no command table matches, the flag stays cleared and the slot is skipped.
                docking.DPBs[port].needUpdate = false;
                //根據 docking['port']['model']比對來決定 size 與指令碼
                updateModel = docking.DPBs[port].cameraInfo.model + "Cmd_" + docking.DPBs[port].cameraInfo.cut;
                Dictionary<string, int> DPBSettingCmd = new Dictionary<string, int>();
                // The key joins model, "Cmd_" and cut; for example, model DPB30A with cut 2 looks
                // up "DPB30ACmd_2".
                if (!DPBCommand.dicCurModelNum.TryGetValue(updateModel, out Dictionary<string, int> CmdDic)) continue;

                object oSW;
                // Each public Settings property name X is linked to command key "DPB_X" and to the
                // non-public setter "set_X", so a property with no matching command or setter is
                // left at -1 or unchanged.
                Type DPBSettingModelSW = typeof(Settings);
                PropertyInfo[] DPBSetting_PropertiesSW = DPBSettingModelSW.GetProperties();
                #region GetUserLabel and GetTeamSyncGroup
                //userlabel first, teamsync secondly
                #region userlabel
                for (int i = 0; i < 3; i++)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        Console.WriteLine("Operation cancelled.");
                        docking.DPBs[port].needUpdate = true;
                        return; // 終止循環
                    }
                    Thread.Sleep(5000);
                    // The label from the last try is kept even if it is empty or too long.
                    docking.DPBs[port].cameraInfo.userlabel = GetDeviceUserLabel(docking, docking.DPBs[port], CmdDic);
                    if (!string.IsNullOrEmpty(docking.DPBs[port].cameraInfo.userlabel) && docking.DPBs[port].cameraInfo.userlabel.Length <= Constants.DPB_UserLabel_MaxLength)
                    {
                        oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, 0, "0");
                        break;
                    }
                }
                #endregion
                #region teamsync
                // GetTeamSync_Group returns 0 when the table has no team-sync command or the reply
                // does not parse.
                docking.DPBs[port].cameraInfo.TEAMSYNC_GROUP = GetTeamSync_Group(docking, docking.DPBs[port], CmdDic);
                #endregion
                #endregion

                foreach (PropertyInfo p in DPBSetting_PropertiesSW)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        Console.WriteLine("Operation cancelled.");
                        docking.DPBs[port].needUpdate = true;
                        return; // 終止循環
                    }
                    // 声明值得字符串
                    string key = p.Name.ToString();
                    // For example, property TIME_ZONE gives "DPB_TIME_ZONE", which takes the time
                    // zone branch below.
                    string value = "DPB_" + key;
                    // val stays -1 when there is no command number or the read fails, and -1 is
                    // stored. This matches the -1 for unknown values that UpdateDPBSettingsinDock
                    // uses.
                    int val = -1;
                    int tmp = -1;
                    if (CmdDic.TryGetValue(value, out tmp)) 
                    {
                        try
                        {
                            switch (value)
                            {
                                case "DPB_TEAMSYNC_GROUP":
                                    {
                                        string cHex = "";
                                        oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, tmp, "0");
                                        if (Convert.ToInt32(((object[])oSW)[0]) > 0 && Convert.ToInt32(((object[])oSW)[0]) <= 16)
                                            cHex = ((object[])oSW)[1].ToString();
                                        // The team-sync value is the token after "res:". An empty
                                        // token makes Convert.ToInt32 throw FormatException, the
                                        // catch logs it, and val stays -1.
                                        val = Convert.ToInt32(ParseResponse(((object[])oSW)[1].ToString()));

                                        break;
                                    }
                                case "DPB_TIME_ZONE":
                                    {
                                        string mstrin_len = "";
                                        oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_string, tmp, "0");
                                        if (Convert.ToInt32(((object[])oSW)[0]) <= 16)
                                            mstrin_len = ((object[])oSW)[1].ToString();
                                        // The time zone is read as a string and turned into the
                                        // TIME_ZONE enum's integer by ParseIntoTIME_ZONE.
                                        val = ParseIntoTIME_ZONE(ParseResponse(((object[])oSW)[1].ToString()));
                                        break;
                                    }
                                default:
                                    Debug.WriteLine("[AlraTia] default cmd{0}, IP:{1} ", tmp, docking.DockInfo.DockingIP);
                                    oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, tmp, "0");
                                    // The value is stored only when the first reply element
                                    // converts to 16 or less; otherwise val stays -1.
                                    if (Convert.ToInt32(((object[])oSW)[0]) <= 16)
                                        val = Convert.ToInt32(ParseResponse(((object[])oSW)[1].ToString()));
                                    break;
                                }
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("[AlraTia] GetDeviceSettingsCmd Error Message: " + e.Message);
                        }
                    }

                    try
                    {
                        // Every property gets an entry, including -1 for ones not read. Add runs
                        // before the setter lookup, so a property with no non-public setter still
                        // gets its entry, and the null setter's exception is only logged.
                        DPBSettingCmd.Add(key, val);
                        MethodInfo mySetter = DPBSettingModelSW.GetMethod("set_" + key, BindingFlags.Instance | BindingFlags.NonPublic);
                        mySetter.Invoke(docking.DPBs[port].settings, new object[] { val });
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("[AlraTia] GetDeviceSettingsCmd Error Message: " + e.Message);
                    }
                }

                // These three flags depend only on whether the table has the command; no device
                // read is made.
                if (CmdDic.TryGetValue("DPB_LOCKABLE", out int temp))
                {
                    docking.DPBs[port].cameraInfo.pwdremoveable = true;
                }
                else
                {
                    docking.DPBs[port].cameraInfo.pwdremoveable = false;
                }

                if (CmdDic.TryGetValue("DPB_RESET", out temp))
                {
                    docking.DPBs[port].cameraInfo.resetable = true;
                }
                else
                {
                    docking.DPBs[port].cameraInfo.resetable = false;
                }

                if (CmdDic.TryGetValue("DPB_WEBCAM", out temp))
                {
                    docking.DPBs[port].cameraInfo.isSupportWebcamMode = true;
                }
                else
                {
                    docking.DPBs[port].cameraInfo.isSupportWebcamMode = false;
                }

                // A break here leaves the port loop, so this slot's dicSettings is not replaced
                // and the later slots are not processed this round.
                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Operation cancelled.");
                    docking.DPBs[port].needUpdate = true;
                    break; // 終止循環
                }
                if (CmdDic.TryGetValue("DPB_SD_CARD_STATUS", out temp))
                {
                    bool isError = false;
                    oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, temp, "0");
                    // A reply that parses as a number greater than zero marks an SD card error; an
                    // unparsable reply leaves the flag false.
                    if ((bool)((object[])oSW)[0])
                    {
                        if (int.TryParse(ParseResponse(((object[])oSW)[1].ToString()), out int num))
                            isError = (num > 0) ? true : false;
                    }
                    docking.DPBs[port].cameraInfo.isSdCardStatusError = isError;
                }

                // Either label command marks label support. Without both, the flag keeps whatever
                // value it had before.
                if (CmdDic.TryGetValue("DPB_UTF8_USERLABEL", out temp))
                {
                    docking.DPBs[port].cameraInfo.isSupportRussian = true;
                }
                else if(CmdDic.TryGetValue("DPB_UNICODE_USERLABEL", out temp))
                {
                    docking.DPBs[port].cameraInfo.isSupportRussian = true;
                }
                // Counts dots by comparing lengths: "2.12.0311.S" is 11 characters, or 8 with the
                // dots removed, so it has 3 dots and counts as customized. The character after the
                // last dot decides binding: "S" sets it, "F" clears it, and anything else leaves
                // it unchanged.
                if (docking.DPBs[port].cameraInfo.version.Length - docking.DPBs[port].cameraInfo.version.Replace(".", string.Empty).Length > 2)
                {
                    //客制化韌體版本
                    //XX.XX.YYYY.S/F
                    docking.DPBs[port].cameraInfo.isCustomizedFW = true;
                    int pos = docking.DPBs[port].cameraInfo.version.LastIndexOf(".");
                    string buildLetter = docking.DPBs[port].cameraInfo.version.Substring(pos + 1, 1).ToString();
                    if (buildLetter == "S")
                    {
                        docking.DPBs[port].cameraInfo.isBindingSW = true;
                    }
                    else if (buildLetter == "F")
                    {
                        docking.DPBs[port].cameraInfo.isBindingSW = false;
                    }
                }

                if (cancelToken.IsCancellationRequested)
                {
                    Console.WriteLine("Operation cancelled.");
                    docking.DPBs[port].needUpdate = true;
                    break; // 終止循環
                }
                // A reply such as "res: 10-20" becomes "10-20", which is split into reserved space
                // 10 and video size 20. Any other shape leaves both values unchanged.
                if (CmdDic.TryGetValue("DPB_RESERVEDSPACE_VIDEOSIZE", out temp))
                {
                    string cHex = "";
                    oSW = DockSshCommand.sender(docking.sshClient, docking.DPBs[port].cameraInfo.uuid, docking.DPBs[port].cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, temp, "0");
                    if ((bool)((object[])oSW)[0])
                        cHex = ParseResponse(((object[])oSW)[1].ToString());
                    string[] mArray = cHex.Split('-');
                    if (mArray.Length == 2 && double.TryParse(mArray[0], out double num1) && double.TryParse(mArray[1], out double num2))
                    {
                        docking.DPBs[port].cameraInfo.RESERVEDSPACE = num1;
                        docking.DPBs[port].cameraInfo.VIDEOSIZE = num2;
                    }
                }
                // Reached only when the slot finishes without a cancellation break, so a cancelled
                // slot keeps its previous dictionary.
                docking.DPBs[port].dicSettings = DPBSettingCmd;
            }


        }

        /// <summary>
        /// The command number is chosen in order of preference: UTF-8, then Unicode, then plain
        /// label. If none exists, TryGetValue leaves temp at 0 and command 0 is sent. The label is
        /// the text after "res:" found by ParseResponse, or empty if there is none.
        /// </summary>
        public static string GetDeviceUserLabel(DPD6N docking, Camera dpbInfo, Dictionary<string, int> CmdDic)
        {
            int temp;
            string cHex = "";
            //userlabel
            if (!CmdDic.TryGetValue("DPB_UTF8_USERLABEL", out temp))
            {
                if (!CmdDic.TryGetValue("DPB_UNICODE_USERLABEL", out temp))
                CmdDic.TryGetValue("DPB_USERLABEL", out temp);
            }
                
            object oSW = DockSshCommand.sender(docking.sshClient, dpbInfo.cameraInfo.uuid, dpbInfo.cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_string, temp, "0");

            if (Convert.ToInt32(((object[])oSW)[0]) <= 16)
                cHex = ((object[])oSW)[1].ToString();
            cHex = ParseResponse(((object[])oSW)[1].ToString());
            return cHex;
        }
        #region twelve month update because there's a issue in teamsync in twelve month version
        /// <summary>
        /// Returns 0 when there is no team-sync command, when the first reply element is above 16,
        /// or when the parsed token is not an integer.
        /// </summary>
        public static int GetTeamSync_Group(DPD6N docking, Camera dpbInfo, Dictionary<string, int> CmdDic)
        {
            int temp;
            int teamsync = 0;
            if (CmdDic.TryGetValue("DPB_TEAMSYNC_GROUP", out temp)) 
            {
                object oSW = DockSshCommand.sender(docking.sshClient, dpbInfo.cameraInfo.uuid, dpbInfo.cameraInfo.genericPath, (int)DockSshCommand.RWmethod.read_state, temp, "0");
                if (Convert.ToInt32(((object[])oSW)[0]) <= 16)
                {
                    if (int.TryParse(ParseResponse(((object[])oSW)[1].ToString()), out int num))
                        teamsync = num;
                }
            }
            return teamsync;
        }
        #endregion
        /// <summary>
        /// Drops the first character (the length prefix), chooses P_ or N_ from the sign, then
        /// takes hours at offsets 1 to 2 and minutes at 4 to 5. For example, "7+08:00" becomes
        /// "+08:00" and then P_08_00. Inputs without minutes, such as "3+08" or "0UTC", make
        /// Substring throw, and the result is the enum's default, 0.
        /// </summary>
        public static int ParseIntoTIME_ZONE(string timezoneStrWithLen)
        {
            //bompay dock=== tmpStr = 3[+08] bombay cam=== tmpStr = 7[+08:00]
            //non bombay dock=== tmpStr =[UTC] non bombay cam=== tmpStr = 0[UTC]
            DPBClass.TIME_ZONE res = default(DPBClass.TIME_ZONE);

            try
            {
                string timezoneStr = timezoneStrWithLen.Substring(1, timezoneStrWithLen.Length - 1);
                // +08:00 to P_08_00
                // -05:45 to N_05_45
                StringBuilder sb = new StringBuilder();
                if (timezoneStr.Contains('+'))
                {
                    sb.Append("P_");
                }
                else
                {
                    sb.Append("N_");
                }
                sb.Append(timezoneStr.Substring(1, 2)).Append('_').Append(timezoneStr.Substring(4, 2));
                res = (DPBClass.TIME_ZONE)Enum.Parse(typeof(DPBClass.TIME_ZONE), sb.ToString());
            }
            catch (Exception e)
            {
                Debug.WriteLine("[AlraTia] ParseResponse Error Message: " + e.Message);
            }

            return (int)res;


        }

        public static string ParseResponse(string responseString)
        {
            try
            {
                // Multiline lets $ match at each line end, and Match returns the first hit. For
                // example, "ok\nres: 42" gives "42". A null input throws ArgumentNullException,
                // which is caught, and the method returns an empty string.
                var responseValue = Regex.Match(responseString, @"res:\s*(\S+)$", RegexOptions.Multiline);

                if (responseValue.Success)
                {
                    return responseValue.Groups[1].Value;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("[AlraTia] ParseResponse Error Message: " + e.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// For each slot with a non-empty uuid, finds the settings entry whose id equals that uuid
        /// and sets every Settings property from the key of the same name: an int value where it
        /// parses, -1 otherwise. It then fills userid, category, label and team-sync group. Slots
        /// without a matching entry keep all their previous values.
        /// </summary>
        private static void UpdateDPBSettingsinDock(DPD6N docking, List<DPBSetting> myDPBSettingList)
        {
            Type DPBsTemp = typeof(Settings);
            PropertyInfo[] dpbs_properties = DPBsTemp.GetProperties();

            foreach (var dpb in docking.DPBs)
            {
                if (dpb.cameraInfo.uuid == "") continue;

                DPBSetting tmpSetting = myDPBSettingList.FirstOrDefault(x => x["id"] == dpb.cameraInfo.uuid);
                if (tmpSetting != null)
                {
                    foreach (PropertyInfo p in dpbs_properties)
                    {
                        try
                        {
                            string key = p.Name.ToString();
                            // When Settings has no non-public setter for a property, Invoke is
                            // called on null and throws. The empty catch swallows it, and the
                            // property keeps its value.
                            MethodInfo mySetter = DPBsTemp.GetMethod("set_" + key, BindingFlags.Instance | BindingFlags.NonPublic);

                            switch (key)
                            {
                                case "BLE_TRIGGER_HOST":
                                // When the upper-case name is absent, the lookup below uses the
                                // alternate key instead: "Teamsync" for TEAMSYNC and
                                // "BLETriggerHost" for BLE_TRIGGER_HOST.
                                case "TEAMSYNC": //'TEAMSYNC' return to device with 'BLETriggerHost' (register name)
                                    if(!tmpSetting.TryGetValue(key, out string getvalue))
                                        key = key == "TEAMSYNC"? "Teamsync":"BLETriggerHost";
                                    break;
                                        
                            }


                            if (tmpSetting.TryGetValue(key, out string value))
                            {
                                int val = -1;
                                // For example, "3" stores 3, while "abc" or a missing key stores
                                // -1.
                                if (int.TryParse(value, out val)) 
                                {
                                    mySetter.Invoke(dpb.settings, new object[] { val });
                                }
                                else 
                                {
                                    mySetter.Invoke(dpb.settings, new object[] { -1 });
                                }
                            }
                            else
                            {
                                mySetter.Invoke(dpb.settings, new object[] { -1 });
                            }
                        }
                        catch
                        {

                        }
                    }
                    if (tmpSetting.TryGetValue("UserID", out string userid))
                    {
                        // ParseJsonString removes a leading length prefix when it matches the rest
                        // of the string, so a value like "5alice" is stored as "alice".
                        dpb.cameraInfo.userid = ParseJsonString(userid);
                    }
                    else
                    {
                        dpb.cameraInfo.userid = "";
                    }
                    if (tmpSetting.TryGetValue("Category", out string category))
                    {
                        dpb.cameraInfo.category = ParseJsonString(category);
                    }
                    else
                    {
                        dpb.cameraInfo.category = "";
                    }
                    if (tmpSetting.TryGetValue("USERLABEL", out string userlabel))
                    {
                        dpb.cameraInfo.userlabel = userlabel;
                    }
                    else
                    {
                        dpb.cameraInfo.userlabel = "";
                    }
                    // TeamsyncNum sets TEAMSYNC_GROUP directly, and -1 marks missing or
                    // non-numeric values.
                    if (tmpSetting.TryGetValue("TeamsyncNum", out string teamsyncnum))
                    {
                        int myTsNumber = -1;
                        if (Int32.TryParse(teamsyncnum, out myTsNumber))
                        {
                            dpb.cameraInfo.TEAMSYNC_GROUP = myTsNumber;
                        }
                        else 
                        {
                            dpb.cameraInfo.TEAMSYNC_GROUP = -1;
                        }
                    }
                    else
                    {
                        dpb.cameraInfo.TEAMSYNC_GROUP = -1;
                    }
                }




            }

        }

        /// <summary>
        /// Removes a leading one- or two-digit length prefix when it equals the number of
        /// characters after it. It tries two digits first and falls back to one. For example,
        /// "05alice" and "5alice" both give "alice", and "12" gives "2" through the one-digit
        /// check. Text not starting with a digit is returned whole, and an empty string or "0"
        /// gives an empty string.
        /// </summary>
        public static string ParseJsonString(string useridStr)
        {
            String res = string.Empty;
            int strlength = useridStr.Length;
            if (strlength == 0)
            {
                return "";
            }
            int cParseMode = 2;
            bool cParse = true;
            if(useridStr.Length == 1)
            {
                if(useridStr == "0")
                {
                    return "";
                }
            }
            try
            {
                // A single character other than "0" makes this two-character Substring throw
                // ArgumentOutOfRangeException, so the outer general catch returns an empty string.
                int num = int.Parse(useridStr.Substring(0, 2));
            }
            catch (FormatException)
            {
                // The first two characters are not a number, for example "5a", so only a one-digit
                // prefix is possible; a non-digit first character gives mode 0 and the whole
                // string.
                cParseMode = 1;
                cParse = false;
                try
                {
                    cParse = true;
                    int num1 = int.Parse(useridStr.Substring(0, 1));
                }
                catch (FormatException)
                {
                    cParseMode = 0;
                    cParse = false;
                }
                catch
                {
                    cParseMode = 0;
                    cParse = false;
                    return "";
                }
            }
            catch
            {
                cParseMode = 0;
                cParse = false;
                return "";
            }
            if (cParse)
            {
                // Mode 2 still tries the one-digit reading when the two-digit length does not
                // match, and returns the whole string when neither does.
                switch (cParseMode)
                {
                    case 2:
                        {
                            if (strlength - 2 == int.Parse(useridStr.Substring(0, 2)))
                            {
                                res = useridStr.Substring(2, strlength - 2);
                            }
                            else if (strlength - 1 == int.Parse(useridStr.Substring(0, 1)))
                            {
                                res = useridStr.Substring(1, strlength - 1);
                            }
                            else
                            {
                                res = useridStr.Substring(0, strlength);
                            }
                            break;
                        }
                    case 1:
                        {
                            if (strlength - 1 == int.Parse(useridStr.Substring(0, 1)))
                            {
                                res = useridStr.Substring(1, strlength - 1);
                            }
                            else
                            {
                                res = useridStr.Substring(0, strlength);
                            }
                            break;
                        }
                    case 0:
                    default:
                        {
                            res = useridStr.Substring(0, strlength);
                            break;
                        }
                }

            }
            else
            {
                res = useridStr.Substring(0, strlength);
            }
            return res;
        }
        #endregion

        #region Dockinglin-and-define
        //查看 底座 SSH 是否在連線狀態，斷線時重新嘗試連接
        public static bool IsDockingConnect(SshClient sshClient)
        {
            // times_TryConnect = 1 allows two reconnect attempts (i = 0 and 1), with
            // ms_TryEquipment milliseconds of sleep after the first failure.
            int times_TryConnect = 1;
            int ms_TryEquipment = 1000;
            bool isSuccess = false;
            DPD6N docking;
            // The unit is found by the client's host through DockSshCommand.TryGetDockingInfo;
            // with no unit or no stored client the method returns false at once.
            DockSshCommand.TryGetDockingInfo(sshClient.ConnectionInfo.Host, out docking);

            if (docking == null || docking.sshClient == null) return isSuccess;

            try
            {
                if (sshClient.IsConnected)
                {
                    Debug.WriteLine(string.Format("[AlraTia] sshclient IP = {0} Test Connect status", docking.DockInfo.DockingIP));
                    // A connected client must also run a trivial command with exit status 0 within
                    // 10 s to count as alive. Any other outcome falls through to the reconnect
                    // loop.
                    SshCommand mySshCMD = sshClient.CreateCommand("echo 'ping'");
                    mySshCMD.CommandTimeout = TimeSpan.FromSeconds(10);
                    mySshCMD.Execute();
                    if (mySshCMD.ExitStatus == 0)
                    {
                        Debug.WriteLine(string.Format("[AlraTia] sshclient IP = {0} Connect test success", docking.DockInfo.DockingIP));
                        return true;//借以證明TCP socket連接通暢
                    }
                }
            }
            catch (ObjectDisposedException e)
            {
                isSuccess = false;
                Debug.WriteLine("[AlraTia] sshclient IP = {0} Dispose, Message = {1}", docking.DockInfo.DockingIP, e.Message);
            }
            catch (Exception e)
            {
                // A failed test command disconnects the client, so the loop below reconnects it.
                sshClient.Disconnect();
                Debug.WriteLine("[AlraTia] sshclient IP = {0} Disconnect, Message = {1}", docking.DockInfo.DockingIP, e.Message);                    
            }


            // On success either attempt returns true. If the last attempt fails, DisConnect
            // removes the unit from DPD6Ns and the method returns false.
            for (int i = 0; i <= times_TryConnect; i++)
            {
                try
                {
                    //重新嘗試連接
                    if (!sshClient.IsConnected)
                    {
                        Debug.WriteLine("[AlraTia] Try Connect");
                        sshClient.Connect();
                        isSuccess = true;
                        break;
                    }
                    else
                    {
                        Debug.WriteLine("[AlraTia] Try Connect Pass");
                        isSuccess = true;
                        break;
                    }

                }
                catch (System.Exception ex)
                {
                    if (i < times_TryConnect)
                    {
                        Thread.Sleep(ms_TryEquipment);
                        Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", docking.DockInfo.DockingIP, ex.Message);
                    }
                    else
                    {
                        Debug.WriteLine("[AlraTia] sshclient Final DisConnect");
                        DisConnect(docking.DockInfo.DockingIP);

                        return isSuccess;
                    }
                }
            }
            return isSuccess;
        }
        #endregion

        #region auto resresh loop
        //持續更新所有 DPD6Ns 的資料，連線失敗的底座由列表中移除
        public static void RefreshDPD6Ns()
        {
            List<DPD6N> collection = DPD6Ns.ToList(); //create collection independent
            foreach (DPD6N docking in collection)
            {
                // isBusy is set inside the new thread, so two quick calls can both start a thread
                // for one unit; ConnectLock then makes them run one after the other.
                if (docking is null || docking.isBusy) continue;
                // The token is captured before the thread starts, so a DisConnect of this unit
                // stops the refresh at its next check.
                System.Threading.CancellationToken cancelToken = docking.periodicRefreshTokenSource.Token;
                new Thread(() =>
                {
                    try
                    {
                        // A background thread does not keep the process running at exit.
                        Thread.CurrentThread.IsBackground = true;

                        docking.isBusy = true;
                        int times_TryConnect = 0;
                        int ms_TryConnect = 2000;
                        bool connect_finish = false;
                        lock (docking.ConnectLock)
                        {
                            using SshClient tmpclient = new SshClient(docking.connectionInfo);

                            // With times_TryConnect 0 there is a single attempt, and its failure
                            // goes straight to the branch that removes the unit.
                            for (int i = 0; i <= times_TryConnect; i++)
                            {
                                try
                                {
                                    tmpclient.Connect();
                                    connect_finish = true;
                                    break;
                                }
                                catch (System.Exception ex)
                                {
                                    if (i < times_TryConnect)
                                    {
                                        Thread.Sleep(ms_TryConnect);
                                        Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", docking.DockInfo.DockingIP, ex.Message);
                                    }
                                    else
                                    {
                                        DisConnect(docking.DockInfo.DockingIP);
                                        return;
                                    }
                                }
                            }

                            if (!connect_finish)
                            {
                                DisConnect(docking.DockInfo.DockingIP);
                                return;
                            }
                            cancelToken.ThrowIfCancellationRequested();
                            // Every read below goes through docking.sshClient, so it must point at
                            // the new client before they run.
                            docking.sshClient = tmpclient;


                            DockSshCommand.getDockDateTime(docking);
                            DockSshCommand.getDockTimeZone(docking);
                            DockSshCommand.getDockAutoNTP(docking);
                            cancelToken.ThrowIfCancellationRequested();

                            // The order matters: the port step sets the PortNumber labels that
                            // device info uses to place cameras, mount path lookups need the UUIDs
                            // from device info, and the settings reads need each camera's uuid and
                            // genericPath.
                            if (!GetDevicePortHttp(docking))
                            {
                                GetDevicePort(docking);
                            }
                            cancelToken.ThrowIfCancellationRequested();

                            if (!GetDeviceInfoHttp(docking))
                            {
                                GetDeviceInfo(docking);
                            }
                            cancelToken.ThrowIfCancellationRequested();

                            GetDeviceMountPath(docking, cancelToken);
                            cancelToken.ThrowIfCancellationRequested();

                            //以 SSH 指令取得設定
                            GetDeviceSettingsCmd(docking, cancelToken);
                        }
                    }

                    #region Exception
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        docking.isBusy = false;
                    }
                    #endregion
                }).Start(); 
            }
        }

        //選單內容更動點選選項群組時  DPD6Ns; reflash data
        //選單內選項頻繁檢索資料時
        public static void RefreshDPD6Ns(string dockingIP)
        {
            // Synchronous refresh of one unit on the calling thread, with no cancellation token
            // and no date/time reads. It sets isBusy without checking it, and waits on ConnectLock
            // while a background refresh holds it. An IP that is not listed does nothing.
            DPD6N docking = DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == dockingIP);

            if (docking != null)
            {
                docking.isBusy = true;
                try
                {
                lock (docking.ConnectLock)
                {
                    using (SshClient tmpclient = new SshClient(docking.connectionInfo))
                    {
                        if (!tmpclient.IsConnected)
                        {
                            try
                            {
                                // A failed connect removes the unit and returns; the finally below
                                // still clears isBusy.
                                tmpclient.Connect();
                            }
                            catch
                            {
                                DisConnect(docking.DockInfo.DockingIP);
                                return;
                            }
                        }

                        docking.sshClient = tmpclient;                        
                        if (!GetDevicePortHttp(docking))
                        {
                            GetDevicePort(docking);
                        }

                        if (!GetDeviceInfoHttp(docking))
                        {
                            GetDeviceInfo(docking);
                        }

                        GetDeviceMountPath(docking);

                        // With the default token, this call does not stop before every slot is
                        // processed. Exceptions from these reads reach the caller after isBusy is
                        // cleared.
                        GetDeviceSettingsCmd(docking);
                    }
                }
                }
                finally
                {
                    docking.isBusy = false;
                }
            }
        }
        #endregion

        //靜態資料 可讀可寫 底座 dockname(docking) 資料類型會有需求的狀況可以更新底座資訊
        public static void RefreshDockingInfo(string dockingIP)
        {
            // Re-reads only the dock-level fields over SSH: server IP, name, IP configuration,
            // control-center support and version. It makes no HTTP attempt and does not take
            // ConnectLock or set isBusy.
            DPD6N docking = DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == dockingIP);
            if (docking != null)
            {
                using (SshClient tmpclient = new SshClient(docking.connectionInfo))
                {
                    if (!tmpclient.IsConnected)
                    {
                        try
                        {
                            tmpclient.Connect();
                        }
                        catch
                        {
                            DisConnect(docking.DockInfo.DockingIP);
                            return;
                        }
                    }
                        
                    docking.sshClient = tmpclient;
                    DockSshCommand.getDockServerIP(docking);
                    DockSshCommand.getDockName(docking);
                    DockSshCommand.getIPConfig(docking);
                    DockSshCommand.getControlCenterSupport(docking);
                    DockSshCommand.getDockVersion(docking);
                }
            }
        }
        /// <summary>
        /// Removes a fourth dotted part or an "_" suffix, then returns major*10000 + minor*100 +
        /// patch. For example, "2.12.0311.S" and "2.12.0311_dev" both become "2.12.0311", giving
        /// 20000+1200+311 = 21511. A non-numeric part such as "AG", or fewer than two dots (the
        /// missing dot makes Substring throw), gives -1.
        /// </summary>
        private static int calculateVer(string version)
        {
            int ver = 0;

            // FW version format: 2.12.0311.S or 50.AG.0114.S
            if (version.Length - version.Replace(".", string.Empty).Length > 2)
            {
                version = version.Substring(0, version.LastIndexOf("."));
            }
            else if (version.Contains("_"))
            {
                // FW version format: 2.12.0311_dev
                version = version.Substring(0, version.LastIndexOf("_"));
            }
            
            string substr = version;
            int beginpos = 0;
            int dotpos = version.IndexOf(".");
            try
            {
                substr = version.Substring(beginpos, dotpos - beginpos);
                ver = int.Parse(substr) * 10000;

                beginpos = dotpos + 1;
                dotpos = version.IndexOf(".", dotpos + 1);
                substr = version.Substring(beginpos, dotpos - beginpos);
                ver += int.Parse(substr) * 100;

                substr = version.Substring(dotpos + 1);
                ver += int.Parse(substr);
            }
            catch
            {
                ver = -1;//Parse error
            }

            return ver;
        }
    }
}
