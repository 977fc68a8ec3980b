/*
 * Sends shell commands over SSH to a DPD6N dock to read and edit its configuration files. It also
 * drives the Camera devices attached to the dock through the dock's commandSender program. Many
 * calls choose one of two routes: the dock's persistent sshClient when isSshClientLive reports it
 * connected, or a short-lived SshClient built from docking.connectionInfo under
 * docking.lockobject. Device operations look up a numeric command for the camera's model and
 * version with DPBClass.TryGetDeviceCmd and pass it with the UUID, a device path, an RWmethod
 * number and a data string. The reply is judged by its {success, output} array and by text such as
 * the echoed UUID or "receive data N". Results go into shared objects: DockInfo, Camera.cameraInfo
 * and the AlraTia.DPD6Ns list. Operations that make a device drop off and return blank its Camera
 * entry and then poll FindDPB until the device reappears.
 */
using Ionic.Zip;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DriveProBody.AlraTia
{
    /// <summary>
    /// Every member is static and the class keeps no fields of its own. All state it reads or
    /// changes lives in the DPD6N and Camera objects passed in, or in AlraTia.DPD6Ns.
    /// </summary>
    class DockSshCommand
    {
        /// <summary>
        /// The numeric value of each member is what reaches commandSender as its method argument,
        /// by declaration order. read_state is 0, read_string is 1, write_state is 2 and
        /// write_string is 3, so reordering the members would change the protocol.
        /// </summary>
        public enum RWmethod
        {
            read_state = 0,     // 讀
            read_string, // R String
            write_state,      // 寫
            write_string,  // W String
        };

        /// <summary>
        /// Reads /home/config_table.txt as one comma-separated record and stores field 0 as the
        /// server host name and field 3 as the server IP. Returns false when the reply has too few
        /// fields or anything throws, and leaves DockInfo untouched in that case.
        /// </summary>
        public static bool getDockServerIP(DPD6N docking)
        {
            try
            {
                string cmd = "cat /home/config_table.txt";
                string outputString = "";

                // This two-way choice repeats through the class. A connected persistent client is
                // used directly and without the lock. Otherwise lockobject serialises a one-off
                // connection that sendCmdLine opens and disposes around this single command.
                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                string[] tmp = outputString.Split(',');

                if (tmp.Length >= 3)
                {
                    string temp = tmp[3].Replace("\n", "");
                    temp = temp.Replace("\t", "");
                    docking.DockInfo.ConnectServerIP = temp;
                    docking.DockInfo.ConnectServerHostName = tmp[0].ToString();

                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] getDockServerIP Exception  : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the hostname line from /etc/config/system and stores the text after the last
        /// "option hostname " as DockInfo.DockHostName. An empty reply stores a fixed fallback name
        /// instead. The method returns true unless parsing throws, so callers such as
        /// setDockingHostName compare the stored name rather than trust the return value.
        /// </summary>
        public static bool getDockName(DPD6N docking)
        {
            try
            {
                string ip = docking.DockInfo.DockingIP;
                string dockName = "";
                string outputString = "";
                string cmd = "";

                if (isSshClientLive(docking.sshClient))
                {
                    cmd = "cat /etc/config/system | grep hostname";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        cmd = "cat /etc/config/system | grep hostname";
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }
                if (!String.IsNullOrEmpty(outputString) || !String.IsNullOrWhiteSpace(outputString))
                {
                    string temp = String.Join("", outputString);
                    
                    temp = temp.Replace("\n", "");
                    temp = temp.Replace("\t", "");
                    string key = "option hostname ";
                    // Example: "\toption hostname Dock-A\n" loses its tab and newline, and
                    // LastIndexOf finds the key, so the name becomes "Dock-A". Anything after the
                    // name on the same line, such as quotes, is kept as part of the name.
                    dockName = temp.Substring(temp.LastIndexOf(key) + key.Length);
                }
                else
                {
                    dockName = "DPD6N-e";
                }

                Debug.WriteLine("[AlraTia] Get Dock Name IP :" + ip + ", result : " + outputString + ", dockName : " + dockName);
                docking.DockInfo.DockHostName = dockName;

                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] getDockName Exception  : " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Treats a null client, a disconnected client or a property read that throws all as "not
        /// live". This lets callers fall back to the locked one-off connection without their own
        /// null checks.
        /// </summary>
        internal static bool isSshClientLive(SshClient sshclient)
        {
            try
            {
                if (sshclient == null)
                    return false;
                return sshclient.IsConnected;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites every "option hostname" line in /etc/config/system with sed. Unlike the readers
        /// above, it always uses the locked one-off connection, even when the persistent client is
        /// up. Its result is only whether the command ran without stderr output. setDockingHostName
        /// confirms the change by reading the name back.
        /// </summary>
        internal static bool setDockName(DPD6N docking, string newDockName)
        {
            try
            {
                string outputString = "";

                // The name is escaped for two layers. Backslash, slash and ampersand are escaped
                // so sed treats them literally in the replacement. A single quote becomes '\'' so
                // the shell's single-quoted script stays closed around it. Example: a/b&c becomes
                // a\/b\&c, and x'y becomes x'\''y. A null name is treated as empty.
                string safeDockName = (newDockName ?? "").Replace("\\", "\\\\").Replace("/", "\\/").Replace("&", "\\&").Replace("'", "'\\''");
                string cmd = "sed -i 's/option hostname.*/option hostname " + safeDockName + "/g' /etc/config/system";

                bool IsOK;

                lock (docking.lockobject)
                {
                    IsOK = sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                }

                // The half-second pause runs after the lock is released and before the caller goes
                // on. setDockingHostName calls getDockName right after this returns.
                Thread.Sleep(500);

                return IsOK;
            }
            catch
            {
                return false;
            }

        }

        public static bool getIPConfig(DPD6N docking)
        {
            try
            {
                string[] ipConfig = new string[4];
                int index = 0;

                for (int i = 10; i <= 13; i++)
                {
                    string outputString = "";
                    string cmd = "awk 'NR==" + i.ToString() + " {print $3}' /etc/config/network";
                    if (isSshClientLive(docking.sshClient))
                    {
                        sendCmdLine(docking.sshClient, cmd, ref outputString);
                    }
                    else
                    {
                        lock (docking.lockobject)
                        {
                            sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                        }
                    }
                    ipConfig[index] = (outputString.Replace("'", "")).Replace("\n", "");
                    Debug.WriteLine(ipConfig[index]);
                    index++;
                }

                // The compare is case-insensitive. When the protocol value is dhcp, only
                // UseStaticIP changes and the stored mask and gateway keep whatever they held
                // before. Any other value, including an empty one, is taken as static and copies
                // entries 2 and 3 into DockingMask and DockingGateway.
                if (String.Compare(ipConfig[0].ToLower().ToString(),"dhcp",true) == 0)
                {
                    docking.DockInfo.UseStaticIP = false;
                }
                else
                {
                    docking.DockInfo.UseStaticIP = true;
                    docking.DockInfo.DockingMask = ipConfig[2];
                    docking.DockInfo.DockingGateway = ipConfig[3];

                }

                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// Greps /home/start.sh for any of three words and marks ControlCenterSupported true when
        /// grep prints anything. Returns true whenever no exception escapes, so the flag itself is
        /// the answer.
        /// </summary>
        public static bool getControlCenterSupport(DPD6N docking)
        {
            try
            {

                string outputString = "";
                // The \| inside the single-quoted pattern is basic-regex alternation for grep. A
                // line matching any one of the three words produces output.
                string cmd = "cat /home/start.sh | grep 'nfr\\|testnas\\|controlcenter'";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                // An empty reply covers both "no match" and "command failed". When grep finds
                // nothing it prints nothing, and when stderr has text senderCommandline hands back
                // an empty string. Both cases mark the feature unsupported.
                if (outputString == "")
                {
                    docking.DockInfo.ControlCenterSupported = false;
                }
                else
                {
                    docking.DockInfo.ControlCenterSupported = true;

                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads /home/fw and stores the reply without its first character as DockingVersion. An
        /// empty reply makes Substring(1) throw, so the method returns false and leaves the old
        /// version in place.
        /// </summary>
        public static bool getDockVersion(DPD6N docking)
        {

            try
            {
                string outputString = "";
                string cmd = "cat /home/fw";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }
                docking.DockInfo.DockingVersion = outputString.Substring(1);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the text after the first '=' on the Password= line of /home/docking_setting.txt,
        /// hashes its ASCII bytes with MD5 and stores the digest as 32 uppercase hex characters.
        /// Without an '=' the index throws and the method returns false. A value that itself
        /// contains '=' is cut at that character.
        /// </summary>
        public static bool getDockPassword(DPD6N docking)
        {
            try
            {
                string outputString = "";
                string cmd = "cat /home/docking_setting.txt | grep Password=";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                outputString = outputString.Replace("\n", "");

                string Password = outputString.Split('=')[1];

                using (MD5 md5 = MD5.Create())
                {
                    byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(Password);

                    byte[] hashBytes = md5.ComputeHash(inputBytes);

                    StringBuilder sb = new StringBuilder();
                    // Each of the 16 digest bytes becomes two uppercase hex digits, so the byte
                    // 0x0A appends "0A" and the result is always 32 characters long.
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        sb.Append(hashBytes[i].ToString("X2"));
                    }

                    string encryptedPassword = sb.ToString();


                    docking.DockInfo.DockingEncryptedPassword = encryptedPassword;

                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads eth0's address from sysfs, drops the newline and upper-cases it, so
        /// aa:bb:cc:dd:ee:ff is stored as AA:BB:CC:DD:EE:FF.
        /// </summary>
        public static bool getDockMACAddress(DPD6N docking)
        {
            try
            {
                string outputString = "";
                string cmd = "cat /sys/class/net/eth0/address";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                docking.DockInfo.DockingMACAddress = outputString.Replace("\n", "").ToUpper();
                return true;
            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Runs date on the dock and parses the text into DockInfo.DockingDateTime. A reply that
        /// does not parse leaves the old value in place, yet the method still returns true. Only a
        /// failure outside the inner try returns false.
        /// </summary>
        public static bool getDockDateTime(DPD6N docking)
        {
            try
            {
                string outputString = "";
                string cmd = "date";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                string format = "ddd MMM d HH:mm:ss yyyy";
                CultureInfo newCulture = CultureInfo.InvariantCulture;

                // 解析日期时间
                try
                {
                    string[] result = outputString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    // The expected reply has six tokens: weekday, month, day, time, zone name and
                    // year. Take(4) plus Skip(5) drops the zone token, which ParseExact cannot
                    // read, and joins the rest for the format string. RemoveEmptyEntries collapses
                    // the double space that date prints before a single-digit day, and the single
                    // d in the format accepts one or two digits.
                    if (result.Length == 6)
                    {
                        string combinedDateTime = string.Join(" ", result.Take(4).Concat(result.Skip(5))).Replace("\n", "");
                        docking.DockInfo.DockingDateTime = DateTime.ParseExact(combinedDateTime, format, newCulture);
                        Console.WriteLine("轉換後的日期時間: " + docking.DockInfo.DockingDateTime.ToString());
                    }
                    else
                    {
                        Console.WriteLine("日期時間格式不正確");
                    }
                }
                catch (FormatException)
                {
                    Console.WriteLine("日期時間格式不正確");
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the dock's timezone value, turns it into a UTC offset and stores the first Windows
        /// time zone whose base offset matches. When nothing matches, DockingTimeZone keeps its
        /// previous value. Any exception sets it to UTC and returns false.
        /// </summary>
        public static bool getDockTimeZone(DPD6N docking)
        {
            try
            {
                string outputString = "";

                string cmd = "cat /etc/config/system | grep timezone";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }
                // The value is the last space-separated token of the grep line. Example: "option
                // timezone +08:00\n" gives "+08:00" after Trim removes the newline.
                string[] temp = outputString.Split(' ');

                string timezone = temp.Last().Trim();

                TimeSpan utcOffset = ParseUtcOffset(timezone);
                var timeZones = TimeZoneInfo.GetSystemTimeZones();
                // Only BaseUtcOffset is compared, so the first zone in GetSystemTimeZones order
                // that shares the offset wins. Daylight-saving rules and the dock's zone name play
                // no part in the choice.
                foreach (TimeZoneInfo timeZone in timeZones)
                {
                    if (timeZone.BaseUtcOffset == utcOffset)
                    {
                        Console.WriteLine("ID: " + timeZone.Id + ", Display Name: " + timeZone.DisplayName);

                        docking.DockInfo.DockingTimeZone = timeZone;
                        break;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                docking.DockInfo.DockingTimeZone = TimeZoneInfo.Utc;
                return false;
            }
        }
        /// <summary>
        /// Removes "UTC" and "GMT", then reads a signed hours or hours:minutes offset. Example:
        /// +05:30 splits into "+05" and "30" and gives 5 h 30 m, and +8 gives 8 h. Text without a
        /// leading sign, such as an empty string, gives zero. A non-numeric part makes int.Parse
        /// throw, and getDockTimeZone catches that and falls back to UTC.
        /// </summary>
        static TimeSpan ParseUtcOffset(string timezone)
        {
            // 移除 "UTC", "GMT" 和空格
            string sanitized = timezone.Replace("UTC", "").Trim();
            sanitized = sanitized.Replace("GMT", "").Trim();

            // 判斷偏移量的正負號和處理
            if (sanitized.StartsWith("+") || sanitized.StartsWith("-"))
            {
                string[] parts = sanitized.Split(':');
                if (parts.Length == 2)
                {
                    int hours = int.Parse(parts[0]);
                    int minutes = int.Parse(parts[1]);
                    return new TimeSpan(hours, minutes, 0);
                }
                else if (parts.Length == 1)
                {
                    int hours = int.Parse(parts[0]);
                    int minutes = 0;
                    return new TimeSpan(hours, minutes, 0);
                }
            }

            // 如果沒有符號或格式不正確，返回默認的 TimeSpan.Zero
            return new TimeSpan(0, 0, 0);
        }

        /// <summary>
        /// Stores true in DockingAutoNTP when the text after the first '=' on the
        /// DockingSyncTimeWithNTP line contains a 1 anywhere. This lets it read back the "=1 " form
        /// that setDockAutoNTP writes, trailing space included. With no matching line, temp[1]
        /// throws and the method returns false.
        /// </summary>
        public static bool getDockAutoNTP(DPD6N docking)
        {
            try
            {
                string outputString = "";
                string cmd = "cat /home/date_time_setting.txt | grep DockingSyncTimeWithNTP";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                var temp = outputString.Split('=');

                docking.DockInfo.DockingAutoNTP = ((temp[1].Contains("1")) ? true : false);

                return true;

            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// ServerIP is replaced with a fresh list before anything runs. A failure part-way through
        /// therefore leaves the caller with only the entries gathered so far, and the method
        /// returns false.
        /// </summary>
        public static bool getNTPServer(DPD6N docking, ref List<string> ServerIP)
        {
            try
            {
                string outputString = "";
                ServerIP = new List<string>();
                string cmd = "cat /home/date_time_setting.txt | grep NTPServer";


                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }


                // Each reply line that mentions NTPServer adds the text between its first and
                // second '='. Several NTPServer lines therefore give several entries in file
                // order.
                var temp = outputString.Split('\n');
                foreach (var item in temp)
                {
                    if (item.Contains("NTPServer"))
                    {
                        ServerIP.Add(item.Split('=')[1]);
                    }

                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the NTP flag into /home/date_time_setting.txt and restarts the system service.
        /// The command results are not checked, so the method returns true unless something throws.
        /// </summary>
        public static bool setDockAutoNTP(DPD6N docking, bool isAutoNTP)
        {
            try
            {
                string outputString = "";
                int onoff = isAutoNTP ? 1 : 0;
                if (isSshClientLive(docking.sshClient))
                {
                    // The sed c command replaces the whole line that contains
                    // DockingSyncTimeWithNTP with the new key=value text. For isAutoNTP true this
                    // writes "DockingSyncTimeWithNTP=1 " with a trailing space, which
                    // getDockAutoNTP's Contains check tolerates.
                    string cmd = "sed -i '/DockingSyncTimeWithNTP/c\\\\DockingSyncTimeWithNTP=" + onoff.ToString() + " ' /home/date_time_setting.txt";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    // The restart reruns the dock's system init script after the file edit. It
                    // reuses outputString, so only the restart's output remains in it.
                    cmd = "/etc/init.d/system restart";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        // The fallback client starts unconnected. The first sendCmdLine(SshClient)
                        // call connects it, the second reuses that connection, and the using block
                        // disconnects and disposes it while the lock is still held.
                        using (var sshClient = new SshClient(docking.connectionInfo))
                        {
                            string cmd = "sed -i '/DockingSyncTimeWithNTP/c\\\\DockingSyncTimeWithNTP=" + onoff.ToString() + " ' /home/date_time_setting.txt";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "/etc/init.d/system restart";
                            sendCmdLine(sshClient, cmd, ref outputString);
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// Applies a zone chosen by index from DPD6N.timeZoneList and then sets the clock. It edits
        /// zonename and timezone in /etc/config/system, records the index in date_time_setting.txt,
        /// restarts the system service, sets the date and writes it to the hardware clock. Command
        /// results are not checked, so the method returns true unless something throws, including
        /// an index outside the list.
        /// </summary>
        public static bool setDockTimeAndTimeZone(DPD6N docking, int timeZoneIndex, string datetime)
        {
            try
            {
                string outputString = "";

                // The entry is split at its first space only. Example: "UTC+01:00 Paris, France"
                // gives timezone "+01:00", and the part before the first comma of "Paris, France"
                // gives city "Paris". An entry with no space leaves city empty.
                string[] zoneset = DPD6N.timeZoneList[timeZoneIndex].Split(new char[] { ' ' }, 2);

                string timezone = zoneset[0].Replace("UTC", "");
                string cityCountry = zoneset.Length > 1 ? zoneset[1] : "";
                string[] parts = cityCountry.Split(',');
                string city = parts[0].Trim();

                string cmd;
                
                if (isSshClientLive(docking.sshClient))
                {
                    // These sed scripts use | as the delimiter, so a slash in the city or offset
                    // needs no escaping. Each whole "option ... " line is replaced by the new
                    // value.
                    cmd = "sed -i 's|option zonename .*|option zonename " + city + "|g' /etc/config/system";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "sed -i 's|option timezone .*|option timezone " + timezone + "|g' /etc/config/system";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "sed -i '/TimeZone/c\\\\TimeZone=" + timeZoneIndex.ToString() + " ' /home/date_time_setting.txt";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "/etc/init.d/system restart";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    //所有平台時區統一再restart後才set
                    cmd = "date -s " + QuoteShellArgument(datetime);
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    // hwclock -w copies the system time just set into the hardware clock so it
                    // survives a reboot. It has to follow date -s, or the old time would be saved.
                    cmd = "hwclock -w";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    // This is the same sequence over a dedicated connection held for all six
                    // commands. The lock covers the whole sequence, so no other locked caller can
                    // interleave between the edits and the restart.
                    lock (docking.lockobject)
                    {
                        using (var sshClient = new SshClient(docking.connectionInfo))
                        {
                            cmd = "sed -i 's|option zonename .*|option zonename " + city + "|g' /etc/config/system";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "sed -i 's|option timezone .*|option timezone " + timezone + "|g' /etc/config/system";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "sed -i '/TimeZone/c\\\\TimeZone=" + timeZoneIndex.ToString() + " ' /home/date_time_setting.txt";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "/etc/init.d/system restart";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            //所有平台時區統一再restart後才set
                            cmd = "date -s " + QuoteShellArgument(datetime);
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "hwclock -w";
                            sendCmdLine(sshClient, cmd, ref outputString);
                        }
                    }
                }


                return true;
            }
            catch
            {

                return false;
            }

        }

        /// <summary>
        /// Performs the zone part of setDockTimeAndTimeZone without date -s. hwclock -w still runs
        /// after the restart, so the dock's current system time is written back to the hardware
        /// clock.
        /// </summary>
        public static bool setDockTimeZone(DPD6N docking, int timeZoneIndex)
        {
            try
            {
                string outputString = "";

                string[] zoneset = DPD6N.timeZoneList[timeZoneIndex].Split(new char[] { ' ' }, 2);

                string timezone = zoneset[0].Replace("UTC", "");
                string cityCountry = zoneset.Length > 1 ? zoneset[1] : "";
                string[] parts = cityCountry.Split(',');
                string city = parts[0].Trim();

                string cmd;
                if (isSshClientLive(docking.sshClient))
                {
                    cmd = "sed -i 's|option zonename .*|option zonename " + city + "|g' /etc/config/system";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "sed -i 's|option timezone .*|option timezone " + timezone + "|g' /etc/config/system";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "sed -i '/TimeZone/c\\\\TimeZone=" + timeZoneIndex.ToString() + " ' /home/date_time_setting.txt";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "/etc/init.d/system restart";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);

                    cmd = "hwclock -w";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        using (var sshClient = new SshClient(docking.connectionInfo))
                        {
                            cmd = "sed -i 's|option zonename .*|option zonename " + city + "|g' /etc/config/system";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "sed -i 's|option timezone .*|option timezone " + timezone + "|g' /etc/config/system";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "sed -i '/TimeZone/c\\\\TimeZone=" + timeZoneIndex.ToString() + " ' /home/date_time_setting.txt";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "/etc/init.d/system restart";
                            sendCmdLine(sshClient, cmd, ref outputString);

                            cmd = "hwclock -w";
                            sendCmdLine(sshClient, cmd, ref outputString);
                        }
                    }
                }


                return true;
            }
            catch
            {

                return false;
            }


        }

        /// <summary>
        /// Returns the raw text of device_info.json from the dock. A failed read, an exception or a
        /// blank reply gives an empty string. Parsing the JSON is left to the caller.
        /// </summary>
        public static string getDeviceInfo(DPD6N docking)
        {
            try
            {
                string outputString = "";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, "cat /home/admin/device_info.json", ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, "cat /home/admin/device_info.json", ref outputString);
                    }
                }


                if (!String.IsNullOrEmpty(outputString) || !String.IsNullOrWhiteSpace(outputString))
                {
                }
                else
                {

                    outputString = String.Empty;
                }
                return outputString;
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Same pattern as getDeviceInfo for device_port.json. An empty string means no data,
        /// whether the command failed or the file was empty.
        /// </summary>
        public static string getDevicePort(DPD6N docking)
        {
            try
            {
                string outputString = "";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, "cat /home/admin/device_port.json", ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, "cat /home/admin/device_port.json", ref outputString);
                    }
                }


                if (!String.IsNullOrEmpty(outputString) || !String.IsNullOrWhiteSpace(outputString))
                {
                }
                else
                {

                    outputString = String.Empty;
                }
                return outputString;
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Same pattern for device_settings.json. This overload takes a dock and returns text,
        /// while the overload below reads one setting from a device by UUID.
        /// </summary>
        public static string getDeviceSettings(DPD6N docking)
        {
            try
            {
                string outputString = "";

                if (isSshClientLive(docking.sshClient))
                {
                    sendCmdLine(docking.sshClient, "cat /home/admin/device_settings.json", ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        sendCmdLine(docking.connectionInfo, "cat /home/admin/device_settings.json", ref outputString);
                    }
                }

                if (!String.IsNullOrEmpty(outputString) || !String.IsNullOrWhiteSpace(outputString))
                {
                }
                else
                {

                    outputString = String.Empty;
                }
                return outputString;
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads one numeric setting from the device with the given UUID. The command name is
        /// "DPB_" plus the enum member's name, so a member X needs a DPB_X entry for the device's
        /// model and version. An unsupported setting returns false without sending anything.
        /// </summary>
        public static bool getDeviceSettings(string UUID, DPBClass.EnumSettings item, ref int param)
        {
            DPD6N docking = new DPD6N();
            Camera dpb = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpb))
            {
                return false;
            }


            try
            {
                int cmd;
                string cmdname = "DPB_" + item.ToString();

                if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, cmdname, out cmd))
                {
                    // This read goes through a fresh connection built from connectionInfo, using
                    // the device's genericPath and "0" as data.
                    object[] ret = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_state, cmd, "0");
                    if (!((bool)ret[0]))
                    {
                        return false;
                    }
                    // ParseResponse pulls the value out of commandSender's reply. A non-numeric
                    // value makes int.Parse throw, so the method returns false and param stays
                    // unchanged.
                    param = int.Parse(AlraTia.ParseResponse(ret[1].ToString()));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] getDeviceSettings Exception  : " + ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the device clock as one string. It tries, in order, a separate date and time pair,
        /// then a combined command, then a combined string command, and uses the first one the
        /// model and version support. If none is supported, it returns true and outputString keeps
        /// the value the caller passed in.
        /// </summary>
        public static bool getDateTime(string UUID, ref string outputString)
        {
            DPD6N docking = new DPD6N();
            Camera dpb = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpb))
            {
                return false;
            }

            try
            {
                int cmd = 0;
                if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, "DPB_SYNCDATE", out cmd))
                {
                    string YYYYMMDD = String.Empty;
                    string HHMMSS = String.Empty;

                    object[] retValue = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_state, cmd, "0");
                    if (!((bool)retValue[0])) return false;

                    YYYYMMDD = AlraTia.ParseResponse(retValue[1].ToString());

                    if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, "DPB_SYNCTIME", out cmd))
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_string, cmd, "0");
                        if (!((bool)retValue[0])) return false;

                        HHMMSS = AlraTia.ParseResponse(retValue[1].ToString());
                        // Both parsed replies lose their first character before being joined, date
                        // first and then time, so the result reads date digits followed by time
                        // digits.
                        outputString = YYYYMMDD.Substring(1, YYYYMMDD.Length - 1)
                                        + HHMMSS.Substring(1, HHMMSS.Length - 1);
                    }
                }
                else if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, "DPB_SYNC_DATETIME", out cmd))
                {
                    object[] retValue = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_string, cmd, "0");
                    if (!((bool)retValue[0])) return false;

                    outputString = AlraTia.ParseResponse(retValue[1].ToString());
                    // The combined reply loses its first two characters instead of one.
                    outputString = outputString.Substring(2, outputString.Length - 2);
                }
                else if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, "DPB_SYNC_DATETIME_STRING", out cmd))
                {
                    object[] retValue = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_string, cmd, "0");
                    if (!((bool)retValue[0])) return false;

                    // The string variant's parsed reply is returned as it stands, with no
                    // characters trimmed.
                    outputString = AlraTia.ParseResponse(retValue[1].ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] getDeviceSettings Exception  : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads reserved space and video size with one command whose parsed reply is two numbers
        /// joined by '-'. It returns true only when both parse.
        /// </summary>
        public static bool getReservedSpace_VideoSize(string UUID, ref double reservedSpace, ref double videoSize)
        {
            DPD6N docking = new DPD6N();
            Camera dpb = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpb))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdname = "DPB_RESERVEDSPACE_VIDEOSIZE";

                if (DPBClass.TryGetDeviceCmd(dpb.cameraInfo.model, dpb.cameraInfo.version, cmdname, out cmd))
                {
                    string outStr = string.Empty;
                    object[] retValues = sender(docking.connectionInfo, UUID, dpb.cameraInfo.genericPath, (int)RWmethod.read_state, cmd, "0");
                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }

                    outStr = AlraTia.ParseResponse(retValues[1].ToString());

                    // Example: "128.5-4" gives reservedSpace 128.5 and videoSize 4. A reply with
                    // no dash or with extra dashes returns false, and the ref values may already
                    // hold a partly parsed result.
                    string[] retArray = outStr.Split(new char[] { '-' });
                    if ((retArray.Length == 2)
                        && double.TryParse(retArray[0], out reservedSpace)
                        && double.TryParse(retArray[1], out videoSize))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] getDeviceSettings Exception  : " + ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Maps a disk path to the name the dock's commandSender expects by scanning lsscsi -g. It
        /// always uses the locked one-off connection and returns an empty string when no line
        /// mentions the path.
        /// </summary>
        public static string getRealPathName(DPD6N docking, string diskPath)
        {

            string outputString = "";
            string cmd = "lsscsi -g";

            lock (docking.lockobject)
            {
                sendCmdLine(docking.connectionInfo, cmd, ref outputString);
            }


            if (outputString.Contains(diskPath))
            {
                string[] temp = outputString.Split('\n');
                foreach (var t in temp)
                {
                    if (t.Contains(diskPath))
                    {
                        // The first matching line's text after its last '/' is taken. lsscsi -g
                        // ends each line with the generic /dev/sgN node, so a line ending in
                        // "/dev/sdb   /dev/sg1" gives "sg1". Trailing spaces stay, which is why
                        // findDeviceByHTTP trims the result.
                        string[] realPath = t.Split('/');
                        return realPath[realPath.Length - 1];

                    }

                }
            }

            return "";
        }

        /// <summary>
        /// Finds where the device's disk is mounted on the dock and stores it in
        /// cameraInfo.mountPath. Returns false when findmnt shows no line for it.
        /// </summary>
        public static bool getMountPath(DPD6N docking, Camera dpb)
        {
            string outputString = "";
            string cmd = "findmnt -lo source,target | grep /dev/" + dpb.cameraInfo.diskPath;
            if (isSshClientLive(docking.sshClient))
            {
                sendCmdLine(docking.sshClient, cmd, ref outputString);
            }
            else
            {
                lock (docking.lockobject)
                {
                    sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                }
            }
            if (outputString.Contains(dpb.cameraInfo.diskPath))
            {
                string[] temp = outputString.Split('\n');
                foreach (var t in temp)
                {
                    if (t.Contains(dpb.cameraInfo.diskPath))
                    {
                        // The first matching line's second column is the mount target. Example:
                        // "/dev/sdb1 /mnt/sdb1" stores /mnt/sdb1. A line with only one column
                        // stores an empty path but still returns true.
                        string[] mountPath = t.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        dpb.cameraInfo.mountPath = (mountPath.Length > 1)? mountPath[1]: string.Empty;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs one command line on an already connected client and wraps the outcome as {bool
        /// success, string stdout}. Every path fills both slots, so callers can cast obj[0] and
        /// call obj[1].ToString() without null checks.
        /// </summary>
        private static object[] senderCommandline(SshClient sshClient, string line)
        {
            bool result = false;
            var outputString = string.Empty;
            var obj = new object[2];

            try
            {
                SshCommand temp = sshClient.CreateCommand(line);
                

                // The command is given 20 seconds. A slower command makes Execute throw, and the
                // catch turns that into {false, ""}, so long operations such as reboots report
                // failure here.
                temp.CommandTimeout = TimeSpan.FromSeconds(20);

                temp.Execute();

                // The literal line "_quite;" and blank lines are answered with {false, ""} no
                // matter what the command printed.
                if (line.Equals("_quite;"))
                {
                    obj[0] = false;
                    obj[1] = outputString;
                    return obj;
                }

                if (string.IsNullOrWhiteSpace(line))
                {
                    obj[0] = false;
                    obj[1] = outputString;
                    return obj;
                }

                // Any text on stderr counts as failure, even when the command's exit status was
                // zero, and stdout is then discarded. Callers that search the output for a marker
                // therefore get an empty string and a false result whenever something prints a
                // warning.
                if (!String.IsNullOrWhiteSpace(temp.Error))
                {
                    Debug.WriteLine("[AlraTia] senderCommandline fail : " + temp.Error);
                    result = false;
                }
                else
                {
                    outputString = temp.Result;
                    result = true;
                }

                obj[0] = result;
                obj[1] = outputString;

                return obj;
            }

            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] senderCommandline fail : " + ex.Message);

                obj[0] = false;
                obj[1] = outputString;


                return obj;

            }
            finally
            {
                Debug.WriteLine("[AlraTia] senderCommandline SshClient end");

            }

        }

        /// <summary>
        /// Sends one commandSender request over a client the caller owns and keeps connected. It
        /// returns {false, ""} for a null client or when AlraTia.IsDockingConnect says the dock is
        /// not reachable. In that second case it first calls AlraTia.DisConnect for the host.
        /// </summary>
        public static object[] sender(SshClient sshClient, string UUID, string devPath, int method, int cmd, string data)
        {
            var returnString = string.Empty;
            var obj = new object[2];
            Debug.WriteLine("[AlraTia] sender UUID:{0} ", UUID);
            if (sshClient == null || sshClient.ConnectionInfo == null)
            {
                Debug.WriteLine("[AlraTia] sshClient is null ");

                obj[0] = false;
                obj[1] = returnString;
                return obj;
            }

            try
            {
                if (!AlraTia.IsDockingConnect(sshClient))
                {
                    AlraTia.DisConnect(sshClient.ConnectionInfo.Host);
                    Debug.WriteLine("[AlraTia] Can not connect " + sshClient.ConnectionInfo.Host);
                    obj[0] = false;
                    obj[1] = returnString;
                    return obj;
                }
                // The line changes into /home and runs commandSender with five arguments. Example:
                // UUID U1, devPath sg1, method 0 (read_state), cmd 42 and data "0" give: cd /home
                // /; ./commandSender 'U1' 'sg1' 0 42 '0'. Text arguments go through
                // QuoteShellWords, so embedded whitespace splits them into extra arguments, and
                // empty data adds none.
                string cmdline = "cd /home /; ./commandSender "
                        + QuoteShellWords(UUID) + " "
                        + QuoteShellWords(devPath) + " "
                        + method.ToString() + " "
                        + cmd.ToString() + " "
                        + QuoteShellWords(data);

                Debug.WriteLine("[AlraTia] Sender IP:{0} UUID:{1} devPath:{2} CMD:{3}",
                                sshClient.ConnectionInfo.Host,
                                UUID,
                                devPath,
                                cmd);


                obj = senderCommandline(sshClient, cmdline);

                return obj;
            }
            catch (ObjectDisposedException ex)
            {
                Debug.WriteLine("[AlraTia]  sender ObjectDisposedException Message:{0}", ex.Message);

                obj[0] = false;
                obj[1] = returnString;
                return obj;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] sender Exception Message:{0}", ex.Message);

                obj[0] = false;
                obj[1] = returnString;
                return obj;
            }
            finally
            {
                Debug.WriteLine("[AlraTia] sender SshClient end");

            }
        }

        /// <summary>
        /// Same request as the overload above, but over a connection that lives only for this call.
        /// Callers wrap it in docking.lockobject when they want it serialised with the dock's other
        /// locked work.
        /// </summary>
        public static object[] sender(ConnectionInfo conInfo, string UUID, string devPath, int method, int cmd, string data)
        {
            var returnString = string.Empty;

            var obj = new object[2];
            using (var sshClient = new SshClient(conInfo))
            {
                if (sshClient == null)
                {
                    obj[0] = false;
                    obj[1] = returnString;
                    return obj;
                }

                try
                {
                    // A freshly built client is never connected, so this always connects. A failed
                    // connect throws into the catch and returns {false, ""}.
                    if (!sshClient.IsConnected)
                    {
                        sshClient.Connect();
                    }

                    string cmdline = "cd /home /; ./commandSender "
                            + QuoteShellWords(UUID) + " "
                            + QuoteShellWords(devPath) + " "
                            + method.ToString() + " "
                            + cmd.ToString() + " "
                            + QuoteShellWords(data);

                    Debug.WriteLine("[AlraTia] Sender IP:{0} UUID:{1} devPath:{2} CMD:{3}",
                                    sshClient.ConnectionInfo.Host,
                                    UUID,
                                    devPath,
                                    cmd);


                    obj = senderCommandline(sshClient, cmdline);


                    return obj;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("[AlraTia]" + ex.Message);

                    obj[0] = false;
                    obj[1] = returnString;


                    return obj;
                }
                finally
                {
                    Debug.WriteLine("[AlraTia] sender ConnectionInfo end");
                }
            }
        }

        /// <summary>
        /// Runs a plain shell command over a connection opened and disposed inside this call. It
        /// reports senderCommandline's success flag. result receives stdout, which is an empty
        /// string when the command failed, so callers see "" rather than the caller's previous
        /// value.
        /// </summary>
        private static bool sendCmdLine(ConnectionInfo conInfo, string cmdline, ref string result)
        {
            bool bState = false;

            using (var sshClient = new SshClient(conInfo))
            {
                try
                {
                    if (!sshClient.IsConnected)
                    {
                        sshClient.Connect();
                    }


                    // Any exception from Connect returns false before result is touched, so in
                    // that case result keeps what the caller passed in.
                    object[] obj = senderCommandline(sshClient, cmdline);
                    bState = (bool)obj[0];
                    result = obj[1].ToString();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("[AlraTia] sendCmdLine cmdline : ", cmdline);
                    Debug.WriteLine("[AlraTia] sendCmdLine Exception : " + ex.Message);
                    return false;
                }
            }
            return bState;
        }

        /// <summary>
        /// Runs a command on a client the caller owns. It connects it if needed but never disposes
        /// it, which lets callers chain several commands over one connection inside their own using
        /// block.
        /// </summary>
        private static bool sendCmdLine(SshClient sshClient, string cmdline, ref string result)
        {
            bool bState = false;
            try
            {
                if (!sshClient.IsConnected)
                {
                    sshClient.Connect();
                }
                object[] obj = senderCommandline(sshClient, cmdline);
                bState = (bool)obj[0];
                result = obj[1].ToString();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] " + ex.Message);
                return false;
            }

            return bState;
        }

        /// <summary>
        /// Finds the dock whose DockingIP exactly equals the given string and takes the first match
        /// in AlraTia.DPD6Ns order. Returns false with docking null when none matches.
        /// </summary>
        internal static bool TryGetDockingInfo(string dockingIP, out DPD6N docking)
        {

            docking = null;

            docking = AlraTia.DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == dockingIP);

            if (docking != null)
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Scans every dock in AlraTia.DPD6Ns and returns the first Camera whose uuid matches,
        /// along with its dock. A dock whose DPBs cannot be searched, such as one with a null list
        /// or a null cameraInfo, throws inside the try and is skipped.
        /// </summary>
        internal static bool TryGetDPBInfo(string UUID, out DPD6N docking, out Camera dpbInfo)
        {
            docking = null;
            dpbInfo = null;

            foreach (var d in AlraTia.DPD6Ns)
            {
                try
                {
                    dpbInfo = d.DPBs.FirstOrDefault(dpb => dpb.cameraInfo.uuid == UUID);

                    if (dpbInfo != null)
                    {
                        docking = d;
                        return true;
                    }
                    else
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Blocks until the device with the given UUID is listed with its settings loaded, or until
        /// the timeout passes. Each round forces a refresh of the named dock. It returns false at
        /// once if the dock itself is no longer listed.
        /// </summary>
        internal static bool FindDPB(string UUID, string dockingIP, int timeoutInMilliseconds)
        {

            // The deadline starts before the first half-second sleep, and it is only checked at
            // the top of each round. A round already running when the deadline passes still
            // finishes, including its refresh.
            TimeSpan ts = TimeSpan.FromMilliseconds(timeoutInMilliseconds);
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(ts);

            //need to wait for Timer refresh , then I can find DPB , else for loop will be quick

            Thread.Sleep(500);
            while (true)
            {

                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                Thread.Sleep(500);
                Debug.WriteLine("[AlraTia] Finding... DPB @@@@@@@ : " + UUID);
                Debug.WriteLine(DateTime.Now.ToString("[AlraTia] hh.mm.ss.ffffff"));
                DPD6N docking = AlraTia.DPD6Ns.FirstOrDefault(x => x.DockInfo.DockingIP == dockingIP);

                if (docking == null) return false;

                // The dock's periodic refresh is cancelled, a direct refresh runs, and the old
                // token source is disposed and replaced. Whatever later uses
                // periodicRefreshTokenSource gets a fresh, uncancelled source.
                if (docking.periodicRefreshTokenSource != null)
                    docking.periodicRefreshTokenSource.Cancel();
                AlraTia.RefreshDPD6Ns(dockingIP);
                docking.periodicRefreshTokenSource.Dispose();
                docking.periodicRefreshTokenSource = new CancellationTokenSource();

                Camera found = new Camera();
                foreach (var d in AlraTia.DPD6Ns)
                {
                    try
                    {
                        // A matching UUID alone is not enough. dicSettings must also be non-null,
                        // so a blank Camera placed by reboot or turnPasswordOn cannot count as
                        // found before the refresh has rebuilt the entry.
                        found = d.DPBs.FirstOrDefault(dpb => (dpb.cameraInfo.uuid == UUID) && (dpb.dicSettings != null));

                        if (found != null)
                        {
                            Debug.WriteLine("[AlraTia] Found DPB @@@@@@@ : " + UUID);
                            return true;

                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of FindDPB. It refreshes the dock every half second and returns true once no
        /// dock lists the UUID, or false if the timeout passes first. It does not touch the
        /// periodic refresh token.
        /// </summary>
        internal static bool RemoveDPB(string UUID, string dockingIP, int timeoutInMilliseconds)
        {
            bool bFind = false;
            TimeSpan ts = TimeSpan.FromMilliseconds(timeoutInMilliseconds);
            CancellationTokenSource cts = new CancellationTokenSource();

            cts.CancelAfter(ts);

            //need to wait for Timer refresh , then I can find DPB , else for loop will be quick

            Thread.Sleep(500);

            while (true)
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                Thread.Sleep(500);
                Debug.WriteLine("[AlraTia] Removing... DPB @@@@@@@ : " + UUID);
                Debug.WriteLine(DateTime.Now.ToString("hh.mm.ss.ffffff"));

                AlraTia.RefreshDPD6Ns(dockingIP);

                Camera found = new Camera();
                foreach (var d in AlraTia.DPD6Ns)
                {
                    try
                    {
                        found = d.DPBs.FirstOrDefault(dpb => dpb.cameraInfo.uuid == UUID);

                        if (found != null)
                        {
                            bFind = true;
                            break;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }

                // bFind is set when any dock still lists the device, and it is reset at the end of
                // each round so the next refresh is judged on its own.
                if (!bFind)
                {
                    Debug.WriteLine("[AlraTia] Removed DPB @@@@@@@ : " + UUID);
                    break;
                }
                else
                    bFind = false;
            }
            return true;
        }

        /// <summary>
        /// Reads the lock state. The reply must contain the UUID to count as valid. "receive data
        /// 0" means unlocked; any other valid reply means locked. The result is also written to
        /// cameraInfo.islock. Returns true only for unlocked; false when locked, when the command
        /// is not supported or the reply is unrecognised.
        /// </summary>
        internal static bool checkDiskUnlockStatus(string UUID, DPD6N docking, Camera dpbInfo, string realPathOnDock, SshClient sshClient = null)
        {
            int cmd;
            bool diskStatus = false;

            string cmdlock = "DPB_LOCKABLE";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {
                object[] obj = new object[2];
                // A caller-supplied live client is used without the lock. Otherwise the query goes
                // through a fresh locked connection. The data argument is empty, so commandSender
                // receives only four arguments.
                if (isSshClientLive(sshClient))
                {
                    obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                    }
                }

                if ((obj[1].ToString()).Contains(UUID))
                {
                    if ((obj[1].ToString()).Contains("receive data 0"))
                    {
                        diskStatus = true;
                        dpbInfo.cameraInfo.islock = false;
                    }
                    else
                    {
                        diskStatus = false;
                        dpbInfo.cameraInfo.islock = true;
                    }
                }

            }

            return diskStatus;
        }

        /// <summary>
        /// Reads the device's hidden-storage state and records the opposite as visibility. A reply
        /// containing "receive data 1" means hidden, so it returns false. Any other reply that
        /// echoes the UUID means visible and returns true. cameraInfo.diskStatus is updated to
        /// match. A reply without the UUID, or an unsupported command, leaves diskStatus alone and
        /// returns false.
        /// </summary>
        internal static bool checkDiskStatusVisible(string UUID, DPD6N docking, Camera dpbInfo, string realPathOnDock, SshClient sshClient = null)
        {

            int cmd;
            bool diskVisibleStatus = false;

            string cmdlock = "DPB_HIDDENSTORAGE";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {

                object[] obj = new object[2];
                if (isSshClientLive(sshClient))
                {
                    obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                    }
                }


                if ((obj[1].ToString()).Contains(UUID))
                {
                    if ((obj[1].ToString()).Contains("receive data 1"))
                    {
                        diskVisibleStatus = false;
                        dpbInfo.cameraInfo.diskStatus = false;
                    }
                    else
                    {
                        diskVisibleStatus = true;
                        dpbInfo.cameraInfo.diskStatus = true;
                    }
                }

            }

            return diskVisibleStatus;
        }

        /// <summary>
        /// Decides whether the device now counts as hidden, without changing cameraInfo. It returns
        /// true for a "receive data 1" reply, and also for any other UUID-bearing reply from a
        /// DPB60 model or from a DPB30 model above firmware 1.7.9. A reply that lacks the UUID
        /// returns false, which the firmware upgrade loops read as "try the next sg node".
        /// </summary>
        internal static bool checkDiskStatusHidden(string UUID, DPD6N docking, Camera dpbInfo, string realPathOnDock, SshClient sshClient = null)
        {

            int cmd;
            bool isDiskHidden = false;

            string cmdlock = "DPB_HIDDENSTORAGE";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {

                object[] obj = new object[2];
                if (isSshClientLive(sshClient))
                {
                    obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                    }
                }

                if ((obj[1].ToString()).Contains(UUID))
                {
                    Debug.WriteLine("checkDiskStatusHidden obj[1].ToString() : " + obj[1].ToString());
                    if ((obj[1].ToString()).Contains("receive data 1"))
                    {
                        isDiskHidden = true;

                    }
                    else
                    {
                        // isNewerFirmware("1.7.9", version) is true when the device's version
                        // number is above 179. Example: version 1.8.0 gives 180 > 179, so it
                        // counts as hidden. Version 1.7.9 does not.
                        if (dpbInfo.cameraInfo.model.Contains("DPB30") && isNewerFirmware("1.7.9", dpbInfo.cameraInfo.version))
                        {
                            isDiskHidden = true;
                        }
                        else if (dpbInfo.cameraInfo.model.Contains("DPB60"))
                        {
                            isDiskHidden = true;
                        }
                        else
                        {
                            isDiskHidden = false;
                        }
                    }
                    return isDiskHidden;

                }

            }

            return isDiskHidden;

        }

        internal static bool isNewerFirmware(string deviceFWVer, string serverFWVer)
        {
            // Joins the first three dot-separated parts into one integer and returns true when the
            // first argument is lower than the second. Example: ("1.7.9", "1.8.0") compares 179
            // with 180 and returns true. Fewer than three parts make the index throw, and
            // non-numeric parts make int.Parse throw.
            string[] deviceVer = deviceFWVer.Split('.');
            string[] serverVer = serverFWVer.Split('.');

            // Convert the version strings to integers
            int deviceVersion = int.Parse(deviceVer[0] + deviceVer[1] + deviceVer[2]);
            int serverVersion = int.Parse(serverVer[0] + serverVer[1] + serverVer[2]);


            // Compare the versions
            if ((deviceVersion) < (serverVersion))
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Checks a password against the device in three steps: a write of empty data on the
        /// password-check command, a write of the password on the same command, then a read of the
        /// result command. The method returns true only when that read echoes the UUID and contains
        /// "receive data 1". An empty password, or a model without either command, returns false.
        /// </summary>
        internal static bool confirmPassword(string UUID, string Password, DPD6N docking, Camera dpbInfo, string realPathOnDock = null, SshClient sshClient = null)
        {
            int cmd;
            bool bresult = false;
            int Length = Password.Length;

            if (Length <= 0) return false;

            string cmdlock = "DPB_SET_PWDCHECK";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {
                // The half-second pauses keep the three requests apart. Every call to this method
                // therefore costs at least a second and a half before the final read.
                Thread.Sleep(500);
                
                // A null device path is resolved through lsscsi, which always goes over the locked
                // one-off connection even when a live client was passed in.
                if (realPathOnDock == null)
                {
                    realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);
                }

                object[] obj = new object[2];

                if (isSshClientLive(sshClient))
                {
                    // The empty data string adds no fifth argument through QuoteShellWords, so
                    // this first write reaches commandSender with only four arguments.
                    obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, "");
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, "");
                    }
                }

                Thread.Sleep(500);
                if (isSshClientLive(sshClient))
                {
                    // The password is split on whitespace by QuoteShellWords before sending. A
                    // password containing spaces therefore arrives as several separate quoted
                    // arguments.
                    obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, Password);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, Password);
                    }
                }

                Thread.Sleep(500);
                string cmdresult = "DPB_GET_PWDCHECK";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdresult, out cmd))
                {
                    if (isSshClientLive(sshClient))
                    {
                        obj = sender(sshClient, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                    }
                    else
                    {
                        lock (docking.lockobject)
                        {
                            obj = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                        }
                    }

                    // The result of the two writes is not checked. Only this read decides the
                    // outcome, and a read that failed yields an empty reply, which returns false.
                    if ((obj[1].ToString()).Contains(UUID))
                    {
                        if ((obj[1].ToString()).Contains("receive data 1"))
                        {
                            bresult = true;
                        }
                        else
                        {
                            bresult = false;
                        }
                    }
                }


            }


            Debug.WriteLine("confirmPassword UUID : {0} result : {1} ", UUID, bresult);
            return bresult;
        }

        /// <summary>
        /// Changes a device password. It needs a new password of at least eight characters and a
        /// confirmed original. It then writes the new one with DPB_SET_PASSWORD and, where the
        /// model has it, again with DPB_LOCK_CARD. It confirms the new password and finally reboots
        /// the device and waits for it to return.
        /// </summary>
        public static bool changePassword(string UUID, string OriginalPassword, string NewPassword)
        {
            int Length = NewPassword.Length;
            if (Length < 8)
            {
                return false;
            }

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            // The device path is resolved once and reused for both password checks and both
            // writes. These calls do not look it up again after the device changes state.
            string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

            bool bresult = true;
            bresult &= confirmPassword(UUID, OriginalPassword, docking, dpbInfo, realPathOnDock);

            if (!bresult)
            {
                return false;
            }

            string cmdset = "DPB_SET_PASSWORD";

            int cmd = -1;

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdset, out cmd))
            {
                object[] retValue = new object[2];
                lock (docking.lockobject)
                {
                    retValue = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, NewPassword);
                }

                if ((bool)retValue[0])
                {

                    // DPB_LOCK_CARD is optional. A model without it goes straight to confirming
                    // the new password, while a model that has it must accept the second write or
                    // the method returns false.
                    cmdset = "DPB_LOCK_CARD";

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdset, out cmd))
                    {

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, NewPassword);
                        }

                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }

                    }

                }
                else
                    return false;
            }
            else
                return false;

            bresult &= confirmPassword(UUID, NewPassword, docking, dpbInfo, realPathOnDock);

            if (!bresult)
            {
                return bresult;
            }

            Console.WriteLine("CheckPassword UUID : {0} result : {1} ", UUID, bresult);

            // reboot blanks the device's Camera entry and waits up to four minutes for FindDPB, so
            // a successful change blocks for the whole reappearance.
            bresult &= reboot(UUID);

            return bresult;
        }

        /// <summary>
        /// Turns password protection on. It writes the new password with DPB_LOCKABLE, waits for
        /// the device to drop off and return, and then confirms that the password is accepted.
        /// Passwords shorter than eight characters and models without DPB_LOCKABLE return false.
        /// </summary>
        public static bool turnPasswordOn(string UUID, string NewPassword, DPD6N docking, Camera dpbInfo)
        {
            int Length = NewPassword.Length;
            if (Length < 8)
            {
                return false;
            }

            bool result = true;
            int cmd;
            string cmdlock = "DPB_LOCKABLE";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {
                string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

                object[] retValues = new object[2];
                lock (docking.lockobject)
                {
                    retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, NewPassword);
                }

                if (!((bool)retValues[0]))
                {
                    return false;
                }

                // FindIndex runs on a copy made by ToList, and the index is then used to write
                // into docking.DPBs itself. The list must not change between the two steps, or a
                // different entry is overwritten.
                int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
                if (index == -1)
                {
                    return false;
                }

                // A blank Camera has no matching UUID or settings, so FindDPB cannot succeed until
                // a refresh has rebuilt the entry from the device.
                docking.DPBs[index] = new Camera();

                Thread.Sleep(10000);

                try
                {
                    int timeoutInMilliseconds = 240000;
                    // FindDPB runs on its own thread, and this thread waits up to the same 240 s
                    // with Join. result becomes false if FindDPB reports a timeout or if Join
                    // gives up first. The lambda still writes into result if it finishes later.
                    Thread thread = new Thread(() =>
                    {
                        result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
                    });
                    thread.Start();
                    result &= thread.Join(timeoutInMilliseconds);
                }
                catch
                {
                    return false;
                }

                Thread.Sleep(1000);

                // dpbInfo is the Camera fetched before the entry was blanked, so its model,
                // version and diskPath, not a refreshed copy, choose the commands here.
                result &= confirmPassword(UUID, NewPassword, docking, dpbInfo, realPathOnDock);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Turns password protection off. It confirms the original password, writes it with
        /// DPB_LOCKABLE, waits for the device to drop off and return, and then requires it to read
        /// back as unlocked and visible. Passwords shorter than eight characters return false
        /// before anything is sent.
        /// </summary>
        internal static bool turnPasswordOff(string UUID, string OriginalPassword, DPD6N docking, Camera dpbInfo, string realPathOnDock = null)
        {
            int Length = OriginalPassword.Length;
            if (Length < 8)
            {
                return false;
            }

            bool result = true;

            if (realPathOnDock == null)
            {
                realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);
            }

            result &= confirmPassword(UUID, OriginalPassword, docking, dpbInfo, realPathOnDock);

            if (!result)
            {
                return false;
            }

            int cmd;
            string cmdlock = "DPB_LOCKABLE";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {
                object[] retValues = new object[2];
                lock (docking.lockobject)
                {
                    retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_string, cmd, OriginalPassword);
                }

                if (!((bool)retValues[0]))
                {
                    return false;
                }

                int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
                if (index == -1)
                {
                    return false;
                }

                docking.DPBs[index] = new Camera();

                Thread.Sleep(10000);

                try
                {
                    int timeoutInMilliseconds = 240000;
                    Thread thread = new Thread(() =>
                    {
                        result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
                    });
                    thread.Start();
                    result &= thread.Join(timeoutInMilliseconds);
                }
                catch
                {
                    return false;
                }

                Thread.Sleep(1000);

                // Both checks also write islock and diskStatus into the caller's dpbInfo. The
                // method succeeds only when the device reports "receive data 0" for the lock and
                // anything but "receive data 1" for hidden storage.
                result &= checkDiskUnlockStatus(UUID, docking, dpbInfo, realPathOnDock);
                result &= checkDiskStatusVisible(UUID, docking, dpbInfo, realPathOnDock);

                Debug.WriteLine("Check Visible  UUID : {0} result : {1} ", UUID, result);
            }
            else
            {
                result = false;
            }

            return result;
        }


        #region private method
        /// <summary>
        /// Polls the format command until the device reports completion or a time limit passes. If
        /// the model has no DPB_FORMAT_1 command, nothing is polled and the method returns true.
        /// </summary>
        internal static bool checkFormatStatus(string UUID, DPD6N docking, Camera dpbInfo, string realPathOnDock)
        {
            int cmd;
            bool result = true;
            string cmdlock = "DPB_FORMAT_1";

            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
            {
                TimeSpan ts = TimeSpan.FromSeconds(60);
                // The polling loop runs on a pool thread and cancels itself after 60 s. Each round
                // sleeps half a second and sends one locked read, and each read may itself take up
                // to 20 s.
                Task thisTask = Task.Run(() =>
                {
                    CancellationTokenSource cts = new CancellationTokenSource();
                    cts.CancelAfter(ts);
                    while (true)
                    {
                        if (cts.IsCancellationRequested)
                        {
                            result = false;
                            return;
                        }


                        Debug.WriteLine("checkformatstatus UUID : {0} ", UUID);
                        Thread.Sleep(500);

                        object[] ret = new object[2];
                        lock (docking.lockobject)
                        {
                            ret = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.read_state, cmd, "");
                        }

                        if ((bool)ret[0])
                        {
                            Debug.WriteLine(ret[1].ToString());

                            // "receive data 3" is the only reply this loop accepts as done. Failed
                            // reads and other states simply repeat the poll.
                            if (ret[1].ToString().Contains("receive data 3"))
                            {
                                cts.Cancel();
                                result = true;
                                return;
                            }
                        }
                    }
                });

                // The caller waits up to 120 s, twice the loop's own limit, so the loop's 60 s
                // cancel normally ends the wait first and sets result false itself.
                ts = TimeSpan.FromSeconds(120);

                if (!thisTask.Wait(ts))
                {
                    thisTask.Dispose();
                    result = false;
                }


            }

            return result;
        }

        /// <summary>
        /// Writes the bytes to the path, creating the file or truncating an existing one. Any I/O
        /// failure, including an unreachable network share, is logged and returned as false rather
        /// than thrown.
        /// </summary>
        internal static bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("[AlraTia] Exception caught in process - fileName: {0} byteArray : {1}", fileName, byteArray));
                Debug.WriteLine("[AlraTia] Exception caught in process: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Copies a local file to the dock's fw share under the given file name. It returns true
        /// whenever the source file could be read, because the bool from ByteArrayToFile is not
        /// looked at here. firmwareUpgrade then checks for the file on the dock with
        /// checkFileExist.
        /// </summary>
        internal static bool CopyFwToDocking(string binFile, string dockingIP, string sourcefile)
        {
            string MappingPath = @"\\" + dockingIP + @"\fw\" + binFile;
            try
            {
                var fileByteArray = File.ReadAllBytes(sourcefile);

                ByteArrayToFile(MappingPath, fileByteArray);

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Unpacks a password-protected firmware zip into a temporary folder and copies each
        /// extracted file to the dock's fw share. A file is skipped when an identical one is
        /// already there. Returns false if the UUID is unknown or any step throws.
        /// </summary>
        internal static bool DecompressFWZipWithPwd(string UUID, string sourcepath)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }


            string password = "ZIP_PASSWORD_PLACEHOLDER";

            string destPath = $@"\\{docking.DockInfo.DockingIP}\fw\";

            // A GUID in the folder name keeps simultaneous calls from sharing or deleting each
            // other's extraction folder.
            string tempFolder = Path.Combine(Path.GetTempPath(), "temp_" + Guid.NewGuid().ToString());
            // The dock's lock is held for the whole extract-and-copy. Other callers that take
            // lockobject for this dock's SSH commands wait until the files are on the share.
            lock (docking.lockobject)
            {
                try
                {
                    // 創建臨時資料夾
                    Directory.CreateDirectory(tempFolder);

                    // 解壓縮備份檔到臨時資料夾
                    ExtractZipFiles(sourcepath, password, tempFolder);

                    // 檢查解壓縮後的文件，確認需要複製的文件
                    foreach (string extractedFile in Directory.GetFiles(tempFolder))
                    {
                        // Directory.GetFiles lists only the top level of the temporary folder.
                        // Files extracted into subfolders are not copied.
                        string destFile = Path.Combine(destPath, Path.GetFileName(extractedFile));
                        if (ShouldCopyFile(extractedFile, destFile))
                        {
                            File.Copy(extractedFile, destFile, true);
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("[AlraTia] DecompressFWZipWithPwd Exception: " + ex.Message);
                    return false;
                }
                finally
                {
                    // 清理臨時檔案夾
                    try
                    {
                        if (Directory.Exists(tempFolder))
                        {
                            // The finally block runs after either return. The temporary folder is
                            // removed on success and on failure, and a cleanup error is only
                            // logged.
                            Directory.Delete(tempFolder, true);
                        }
                    }
                    catch (Exception cleanupEx)
                    {
                        Debug.WriteLine("[AlraTia] Temp folder cleanup failed: " + cleanupEx.Message);
                    }
                }
            }
        }

        // 解壓縮備份檔到臨時目錄
        private static void ExtractZipFiles(string sourcepath, string password, string tempFolder)
        {
            // DotNetZip applies the password to every entry on extraction and overwrites files
            // with the same name in the target folder without asking.
            using (var zip = ZipFile.Read(sourcepath))
            {
                zip.Password = password;
                zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                zip.ExtractAll(tempFolder);  // 解壓到臨時資料夾
            }
        }

        // 檢查文件是否需要複製
        private static bool ShouldCopyFile(string sourceFile, string destFile)
        {
            // 如果目標文件不存在，直接複製
            if (!File.Exists(destFile))
            {
                Debug.WriteLine("[AlraTia] File " + Path.GetFileName(sourceFile) + " does not exist, copying directly.");
                return true;
            }

            // 開始檢查文件是否不同
            return CheckFilesDiffer(sourceFile, destFile);
        }

        // 檢查文件是否不同
        private static bool CheckFilesDiffer(string sourceFile, string destFile)
        {
            // Sizes are compared first because that is cheap. Two files of equal size are then
            // read in full and their MD5 digests compared. The method returns true, meaning copy,
            // when either differs.
            FileInfo sourceInfo = new FileInfo(sourceFile);
            FileInfo destInfo = new FileInfo(destFile);

            // 比較文件大小
            if (sourceInfo.Length != destInfo.Length)
            {
                Debug.WriteLine("[AlraTia] File " + Path.GetFileName(sourceFile) + " size differs, overwriting.");
                return true;
            }

            // 比較MD5雜湊值
            string sourceMD5 = ComputeFileMD5(sourceFile);
            string destMD5 = ComputeFileMD5(destFile);
            if (!sourceMD5.Equals(destMD5, StringComparison.OrdinalIgnoreCase))
            {
                Debug.WriteLine("[AlraTia] File " + Path.GetFileName(sourceFile) + " MD5 differs, overwriting.");
                return true;
            }

            Debug.WriteLine("[AlraTia] File " + Path.GetFileName(sourceFile) + " already exists with same MD5, skipping copy.");
            return false;
        }

        // 計算文件的MD5值
        private static string ComputeFileMD5(string filename)
        {
            // Streams the file through MD5 and returns 32 uppercase hex characters. Any error
            // while opening or reading returns an empty string instead of throwing.
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        byte[] hash = md5.ComputeHash(stream);
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < hash.Length; i++)
                        {
                            sb.Append(hash[i].ToString("X2"));
                        }
                        return sb.ToString();
                    }
                }
            }
            catch
            {
                // 出現錯誤時返回空字串
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps the value in single quotes for sh and turns each embedded quote into '\'' so it
        /// closes, escapes and reopens the quoting. Example: it's becomes 'it'\''s'. null becomes
        /// ''.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Splits on spaces, tabs and line breaks, drops empty pieces and quotes each word
        /// separately. Example: "a  b" becomes 'a' 'b'. An empty or all-whitespace value becomes an
        /// empty string, so that argument disappears from the command line rather than arriving as
        /// ''.
        /// </summary>
        private static string QuoteShellWords(string value)
        {
            string[] words = (value ?? "").Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", words.Select(w => QuoteShellArgument(w)));
        }

        /// <summary>
        /// Runs ls on the quoted path over the locked one-off connection. The file counts as
        /// present when the output contains the path text. A missing file sends its message to
        /// stderr, so the output is empty and the method returns false.
        /// </summary>
        internal static bool checkFileExist(DPD6N docking, string file)
        {
            string cmd = "ls " + QuoteShellArgument(file);
            string result = "";

            lock (docking.lockobject)
            {
                sendCmdLine(docking.connectionInfo, cmd, ref result);
            }

            bool ret = result.Contains(file);
            if (ret)
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// A failed dir (its "No such file or directory" goes to stderr) or that text on stdout
        /// means the folder is missing.
        /// </summary>
        internal static bool CheckFolderExist(SshClient sshClient, string folder)
        {
            string cmd = "dir " + QuoteShellArgument(folder);
            string result = "";

            bool ret = !sendCmdLine(sshClient, cmd, ref result) || result.Contains("No such file or directory");

            if (ret)
            {
                return false;
            }
            else
                return true;
        }

        internal static bool CheckMountSuccess(SshClient sshClient, string diskPath)
        {
            // Runs lsblk over the caller's client. The device counts as mounted when the output
            // contains "mnt/" followed by the disk path, which makes this a substring test.
            // Example: disk path sdb matches the /mnt/sdb1 mount point that mountDPB creates.
            string cmd = "lsblk";
            string result = "";

            sendCmdLine(sshClient, cmd, ref result);

            //lsblk輸出內容為mnt/sg0將路徑與/dev/sg0完整比較會較完善,略為簡化...
            bool ret = result.Contains("mnt/" + diskPath);

            if (!ret)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Copies a firmware file from /tmp/DPBFW on the dock onto the device's mount point.
        /// Success needs the command to run cleanly and its output to contain "success". The mount
        /// point comes from cameraInfo.mountPath and is used as is.
        /// </summary>
        internal static bool CopyFwToDPB(DPD6N docking, Camera dpbInfo, string binFile, SshClient sshClient = null)
        {
            try
            {
                bool bResult;
                string outputString = "";

                // The subshell prints a success line only when cp succeeds, and "Copy failed"
                // otherwise. An error from cp itself also writes to stderr, which makes
                // senderCommandline report failure before the text is checked.
                string cmd = $"(cp {QuoteShellArgument("/tmp/DPBFW/" + binFile)} {dpbInfo.cameraInfo.mountPath} && echo \"File copied successfully\") || echo \"Copy failed\"";

                Debug.WriteLine("[AlraTia] CopyFwToDPB : " + cmd);

                if (isSshClientLive(sshClient))
                {
                    bResult = sendCmdLine(sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        bResult = sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                if (bResult && outputString.Contains("success"))
                {
                    return true;
                }

            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Mounts the first partition of the device's disk at a matching folder under /mnt.
        /// Example: diskPath sdb runs mount /dev/sdb1 /mnt/sdb1. It returns true only when the
        /// command printed nothing to stderr.
        /// </summary>
        internal static bool mountDPB(DPD6N docking, Camera dpbInfo, SshClient sshClient = null)
        {
            try
            {
                string realPathOnDock = dpbInfo.cameraInfo.diskPath;
                bool isOK = false;
                
                string outputString = "";
                string cmd = "mount /dev/" + realPathOnDock + "1" + " /mnt/" + realPathOnDock + "1";

                if (isSshClientLive(sshClient))
                {
                    isOK = sendCmdLine(sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        isOK = sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                if (isOK)
                {
                    return true;
                }

            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Lazily unmounts the /mnt folder that mountPath's pattern creates. With -l the mount is
        /// detached at once even if files are still open, so the following upgrade steps do not
        /// wait on busy handles.
        /// </summary>
        internal static bool unmountDPB(DPD6N docking, Camera dpbInfo, SshClient sshClient = null)
        {
            try
            {
                string realPathOnDock = dpbInfo.cameraInfo.diskPath;
                bool isOK = false;

                string outputString = "";
                
                string cmd = "umount -l /mnt/" + realPathOnDock + "1";

                if (isSshClientLive(sshClient))
                {
                    isOK = sendCmdLine(sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        isOK = sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }

                if (isOK)
                {
                    return true;
                }

            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Sends the firmware-upgrade command with data "1" to the device at the given path,
        /// resolving the path through lsscsi when it is null. It returns the send result only when
        /// the reply echoes the device's UUID. Any other reply, or a missing command, returns
        /// false.
        /// </summary>
        internal static bool UpgradeDeviceOnDocking(DPD6N docking, Camera dpbInfo, string realPathOnDock, SshClient sshClient = null)
        {
            try
            {
                int cmd;
                bool result;
                string cmdlock = "DPB_FW_UPGRADE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {
                    object[] retValues = new object[2];

                    if (realPathOnDock == null)
                    {
                        realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);
                    }

                    if (isSshClientLive(sshClient))
                    {
                        retValues = sender(sshClient, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }
                    else {
                        lock (docking.lockobject)
                        {
                            retValues = sender(docking.connectionInfo, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                        }
                    }

                    result = (bool)retValues[0];

                    // A reply without the UUID comes from a path that does not lead to this
                    // device. The hide loops in firmwareUpgrade rely on that to move on to the
                    // next sg node.
                    if (((retValues[1].ToString()).Contains(dpbInfo.cameraInfo.uuid)))
                    {
                        Debug.WriteLine(string.Format("[AlraTia] upgrade = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff")));
                        return result;
                    }

                }

            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Confirms the password and then sends DPB_UNLOCK_READONLY with data "0". It returns true
        /// only when the send succeeds and the reply echoes the UUID. Without a live client, the
        /// send uses a fresh connection.
        /// </summary>
        internal static bool UnlockDPB(DPD6N docking, Camera dpbInfo, string password, string realPathOnDock, SshClient sshClient = null)
        {
            bool bReadWrite = confirmPassword(dpbInfo.cameraInfo.uuid, password, docking, dpbInfo, realPathOnDock, sshClient);
            if (bReadWrite)
            {
                int cmd;

                string cmdLock = "DPB_UNLOCK_READONLY";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdLock, out cmd))
                {

                    object[] retValues = new object[2];
                    if (isSshClientLive(sshClient))
                    {
                        retValues = sender(sshClient, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "0");
                    }
                    else {
                        retValues = sender(docking.connectionInfo, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "0");
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }

                    if ((retValues[1].ToString()).Contains(dpbInfo.cameraInfo.uuid))
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Confirms the password and then sets hidden storage with data "1". Success needs both the
        /// UUID and "set data result 1" in the reply. A failed send yields an empty reply and
        /// therefore false.
        /// </summary>
        internal static bool HideDPB(DPD6N docking, Camera dpbInfo, string password, string realPathOnDock, SshClient sshClient = null)
        {

            bool bReadWrite = confirmPassword(dpbInfo.cameraInfo.uuid, password, docking, dpbInfo, realPathOnDock, sshClient);

            if (bReadWrite)
            {
                int cmd;

                string cmdLock = "DPB_HIDDENSTORAGE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdLock, out cmd))
                {

                    object[] retValues = new object[2];
                    if (isSshClientLive(sshClient))
                    {
                        retValues = sender(sshClient, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }
                    else{
                        retValues = sender(docking.connectionInfo, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }

                    if (((retValues[1].ToString()).Contains(dpbInfo.cameraInfo.uuid)))
                    {
                        if (((retValues[1].ToString()).Contains("set data result 1")))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Confirms the password and then writes hidden storage as "0" for visible or "1" for
        /// hidden. Both the password check and the write use the device's genericPath rather than a
        /// path resolved through lsscsi.
        /// </summary>
        internal static bool SetDPBVisible(DPD6N docking, Camera dpbInfo, string password, bool isVisible, SshClient sshClient = null)
        {
            string realPathOnDock = dpbInfo.cameraInfo.genericPath;
            bool bReadWrite = confirmPassword(dpbInfo.cameraInfo.uuid, password, docking, dpbInfo, realPathOnDock, sshClient);

            if (bReadWrite)
            {
                int cmd;

                string cmdLock = "DPB_HIDDENSTORAGE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdLock, out cmd))
                {

                    object[] retValues = new object[2];
                    string data = "1";
                    if (isVisible) data = "0";

                    if (isSshClientLive(sshClient))
                    {
                        retValues = sender(sshClient, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, data);
                    }
                    else {
                        retValues = sender(docking.connectionInfo, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, data);
                    }

                    if (((retValues[1].ToString()).Contains(dpbInfo.cameraInfo.uuid)))
                    {
                        if (((retValues[1].ToString()).Contains("set data result 1")))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks the device up by UUID, resolves its path and confirms the password through the
        /// dock's persistent client when it is live. It then sends DPB_UNLOCK_READONLY with data
        /// "1". Success needs the send to succeed and the UUID to be echoed, and exceptions are
        /// logged and return false.
        /// </summary>
        internal static bool unLockReadOnly(string UUID, string password)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            bool bReadWrite = false;
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }
            try
            {
                string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);
                bReadWrite = confirmPassword(dpbInfo.cameraInfo.uuid, password, docking, dpbInfo, realPathOnDock, docking.sshClient);

                if (bReadWrite)
                {
                    int cmd;

                    string cmdLock = "DPB_UNLOCK_READONLY";

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdLock, out cmd))
                    {

                        object[] retValues = new object[2];
                        if (isSshClientLive(docking.sshClient))
                        {
                            retValues = sender(docking.sshClient, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                        }
                        else
                        {
                            retValues = sender(docking.connectionInfo, dpbInfo.cameraInfo.uuid, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                        }

                        if ((bool)retValues[0] == false)
                        {
                            return false;
                        }

                        if (((retValues[1].ToString()).Contains(dpbInfo.cameraInfo.uuid)))
                        {
                            return true;
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                Debug.WriteLine("[AlraTia] Exception caught in process: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Runs sysupgrade on the image that dockingFirmwareUpgrade placed in /tmp/DPBFW, over a
        /// one-off connection taken without the lock. A session cut short by the dock restarting or
        /// by the 20 s command limit is reported as false.
        /// </summary>
        internal static bool UpgradeDockingFW(DPD6N docking)
        {
            string outputString = "";
            string cmd = "/sbin/sysupgrade /tmp/DPBFW/install.img";

            bool bstatus = sendCmdLine(docking.connectionInfo, cmd, ref outputString);

            if (bstatus)
            {
                return true;
            }
            else
                return false;
            
        }
        
        /// <summary>
        /// Waits until the dock answers a ping and also accepts an SSH ls, checking every half
        /// second until the timeout. Any exception, such as a ping failure on an invalid address,
        /// ends the wait with false.
        /// </summary>
        internal static bool FindDocking(DPD6N docking, int timeoutInMilliseconds)
        {

            TimeSpan ts = TimeSpan.FromMilliseconds(timeoutInMilliseconds);
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(ts);

            Thread.Sleep(500);
            while (true)
            {

                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                Thread.Sleep(500);
                Debug.WriteLine("Finding... Docking @@@@@@@ : " + docking.DockInfo.DockingIP);
                Debug.WriteLine(DateTime.Now.ToString("hh.mm.ss.ffffff"));

                try
                {
                    Ping ping = new Ping();
                    // Each ping waits at most 300 ms, and one round costs about a second including
                    // the sleep. The SSH check runs only after a successful ping.
                    PingReply reply = ping.Send(docking.DockInfo.DockingIP, 300);
                    
                    if (reply.Status == IPStatus.Success)
                    {
                        string outputString = "";
                        // The SSH round trip proves the shell service is back, not just the
                        // network stack, before the dock is reported found.
                        if (sendCmdLine(docking.connectionInfo, "ls", ref outputString))
                        {
                            Debug.WriteLine("Found Docking @@@@@@@ : " + docking.DockInfo.DockingIP);
                            break;
                        }

                    }



                }
                catch
                {
                    return false;
                }


            }

            return true;
        }
        #endregion private

        #region public method

        #region Dock level
        /// <summary>
        /// Sends reboot -f to the dock. The command's own result is ignored because a forced reboot
        /// can drop the session, so the method returns true unless an exception escapes.
        /// </summary>
        public static bool dockingReboot(DPD6N docking)
        {
            try
            {
                string outputString = "";
                if (isSshClientLive(docking.sshClient))
                {
                    string cmd = "reboot -f";
                    sendCmdLine(docking.sshClient, cmd, ref outputString);
                }
                else
                {
                    lock (docking.lockobject)
                    {
                        string cmd = "reboot -f";
                        sendCmdLine(docking.connectionInfo, cmd, ref outputString);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }



        }

        /// <summary>
        /// Upgrades the dock's own firmware. It writes install.img to the dock's fw share, starts
        /// sysupgrade on a background thread, and then waits for the dock to come back. It returns
        /// false if the dock is unknown, the file cannot be written, or the dock does not return
        /// within the wait.
        /// </summary>
        public static bool dockingFirmwareUpgrade(string dockingIP, string sourcePath)
        {
            DPD6N docking = new DPD6N();

            if (!TryGetDockingInfo(dockingIP, out docking))
            {
                return false;
            }

            try
            {
                bool result = true;

                string MappingPath = @"\\" + dockingIP + @"\fw\install.img";

                var fileByteArray = File.ReadAllBytes(sourcePath);

                if (!ByteArrayToFile(MappingPath, fileByteArray))
                {
                    return false;
                }

                Thread upgradeThread = new Thread(() =>
                {
                    UpgradeDockingFW(docking);
                });
                upgradeThread.Start();
                // Join gives the upgrade thread five seconds and then moves on whether or not it
                // finished. The thread keeps running, and its result is never read.
                upgradeThread.Join(5000);

                // The fixed 20 s wait comes before polling starts, so FindDocking's 90 s budget is
                // spent after the dock has had time to go down.
                Thread.Sleep(20000);

                int timeoutInMilliseconds = 90000;

                // The same Join-with-timeout pattern as FindDPB. result ends true only if
                // FindDocking succeeds within 90 s and the thread finishes inside that time.
                Thread thread = new Thread(() =>
                {
                    result &= FindDocking(docking, timeoutInMilliseconds);
                });
                thread.Start();
                result &= thread.Join(timeoutInMilliseconds);
                return result;
            }
            catch
            {
                
            }

            return false;
        }

        /// <summary>
        /// Sets the dock's host name and confirms it. Names longer than DPD6N.HostName_MaxLength
        /// are rejected before anything is sent. After the sed edit, the name is read back with
        /// getDockName and must equal the requested one exactly.
        /// </summary>
        public static bool setDockingHostName(string dockingIP, string newHostName)
        {
            DPD6N docking = new DPD6N();
            if (!TryGetDockingInfo(dockingIP, out docking))
            {
                return false;
            }

            try
            {

                if (newHostName.Length > DPD6N.HostName_MaxLength)
                {
                    return false;
                }

                bool ret = setDockName(docking, newHostName);

                if (!ret)
                {
                    return false;
                }

                ret = getDockName(docking);

                if (!ret)
                {
                    return false;
                }

                // The compare is exact and case-sensitive. A name that sed alters, or that
                // getDockName reads back with extra characters, is reported as a failure even
                // though the file changed.
                if (newHostName == docking.DockInfo.DockHostName)
                {
                    return true;

                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Applies a listed zone and a clock time to the dock. After a successful write, it rereads
        /// the zone into DockInfo, and that reread's own result is ignored.
        /// </summary>
        public static bool setDockingTimeAndZone(string dockingIP, int timeZoneIndex, string datetime)
        {
            DPD6N docking = new DPD6N();
            if (!TryGetDockingInfo(dockingIP, out docking))
            {
                return false;
            }

            try
            {
                bool ret = setDockTimeAndTimeZone(docking, timeZoneIndex, datetime);

                if (ret)
                {
                    getDockTimeZone(docking);
                }
                return ret;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", datetime, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Applies only the listed zone, then rereads it into DockInfo. The return value is that of
        /// setDockTimeZone alone.
        /// </summary>
        public static bool setDockingTimeZone(string dockingIP, int timeZoneIndex)
        {
            DPD6N docking = new DPD6N();
            if (!TryGetDockingInfo(dockingIP, out docking))
            {
                return false;
            }

            try
            {
                bool ret = setDockTimeZone(docking, timeZoneIndex);

                if (ret)
                {
                    getDockTimeZone(docking);
                }
                return ret;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[AlraTia] sshclient IP = {0} connect fail Message = {1}", dockingIP, ex.Message);
                return false;
            }
        }
        #endregion dock level

        #region device level
        /// <summary>
        /// Writes the device's user label. Labels longer than Constants.DPB_UserLabel_MaxLength are
        /// rejected first. Then the first command the model supports is used, tried in order: UTF-8
        /// label, Unicode label, plain label. Later variants are not tried once one is found, even
        /// if its send fails.
        /// </summary>
        public static bool setUserlabel(string UUID, string userlabel)
        {
            if (userlabel.Length > Constants.DPB_UserLabel_MaxLength) return false;

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))                             
            {                
                return false;
            }
            
            try
            {
                int cmd;
                 string[] sfCmdLabels  = new string[]{"DPB_UTF8_USERLABEL", "DPB_UNICODE_USERLABEL", "DPB_USERLABEL"};
                bool bUseCmd = false;
                foreach(var sfCmd in sfCmdLabels)
                {
                    
                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, sfCmd, out cmd))
                    {
                        bUseCmd = true;
                        object[] retValue = new object[2];
                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, userlabel);
                        }
                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        return true;
                    }
                }
                if (!bUseCmd)
                {
                    return false;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Writes the metadata user ID with write_string over a locked one-off connection. It
        /// returns false when the UUID is unknown, the model lacks DPB_META_USERID, or the send
        /// fails.
        /// </summary>
        public static bool setMetaDataUserID(string UUID, string UserID)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_META_USERID", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, UserID);
                    }
                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }

            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Sends the same user-ID write as setMetaDataUserID through the dock's CGI on port 81
        /// instead of SSH. Arguments are joined with '&amp;'. It uses cameraInfo.diskPath where the
        /// SSH version uses genericPath, and it holds the dock's lock during the HTTP round trip.
        /// </summary>
        public static bool setMetaDataUserIDByHTTP(string UUID, string UserID)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_META_USERID", out cmd))
                {
                    lock (docking.lockobject)
                    {
                        DateTime tempNow = System.DateTime.Now;

                        string cmdline = "http://"
                             + docking.DockInfo.DockingIP
                             + ":81/cgi-bin/docking.cgi?commandSender="
                             + UUID + "&"
                             + dpbInfo.cameraInfo.diskPath + "&"
                             + ((int)RWmethod.write_string).ToString() + "&"
                             + cmd.ToString() + "&"
                             + UserID;

                        // An empty UserID leaves the URL ending in '&', which is trimmed. Example:
                        // ...&3&42& becomes ...&3&42, with 3 being write_string.
                        if (cmdline.ToCharArray()[cmdline.Length - 1] == '&')
                        {
                            cmdline = cmdline.Substring(0, cmdline.Length - 1);
                        }

                        WebRequest request = WebRequest.Create(cmdline);

                        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                        {
                            using (Stream dataStream = response.GetResponseStream())
                            {

                                var timeSpan = DateTime.Now - tempNow;
                                var receiveTime = timeSpan.TotalMilliseconds.ToString();

                                StreamReader reader = new StreamReader(dataStream, Encoding.UTF8);

                                string fileText = reader.ReadToEnd();

                                // Any '1' anywhere in the response body counts as success, so the
                                // body's exact format is not checked.
                                if (fileText.Contains("1"))
                                {
                                    return true;
                                }

                                return false;

                            }
                        }

                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Writes the metadata category string with write_string. It follows the same lookup, lock
        /// and result rules as setMetaDataUserID.
        /// </summary>
        public static bool setMetaDataCategory(string UUID, string Category)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_META_CATEGORY", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, Category);
                    }
                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Writes the team-sync group number as decimal text with write_state. Values above 999 are
        /// rejected before the device is looked up. Nothing here limits negative values.
        /// </summary>
        public static bool setTeamSyncGroup(string UUID, int Group)
        {

            if (Group > 999) return false;

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_TEAMSYNC_GROUP", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_state, cmd, Group.ToString());
                    }

                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Writes the backup status with write_state. value.ToString() sends the enum member's
        /// name, not its number, so the device receives text such as the member name.
        /// </summary>
        public static bool setbackupstatus(string UUID, DPBClass.BackupStatus value)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_STATUS", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_state, cmd, value.ToString());
                    }

                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        #endregion

        #region setting Get Set method

        /// <summary>
        /// Sets the device clock from the given time, or from the PC's local time when none is
        /// given. It uses the first supported of three schemes: separate date and time writes, one
        /// combined write, or one combined string write. It returns false when none is supported.
        /// </summary>
        public static bool setDateTime(string UUID, DateTime? datetime)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                //"YYYYMMDD"
                DateTime now = DateTime.Now;
                if (datetime.HasValue)
                {
                    now = datetime.Value;
                }

                // Both parts are zero-padded fixed-width digits, so 9:05:07 gives HHMMSS 090507
                // and YYYYMMDD is always eight digits.
                string YYYYMMDD = now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2");
                string HHMMSS = now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2");

                int cmd;
                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNCDATE", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, YYYYMMDD);
                    }
                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNCTIME", out cmd))
                    {
                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, HHMMSS);
                        }

                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        return true;
                    }
                }
                else
                {

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNC_DATETIME", out cmd))
                    {
                        // The combined value contains a space. QuoteShellWords splits it, so
                        // commandSender receives the date and the time as two separate arguments.
                        // This overload sends it with write_state.
                        string temp = YYYYMMDD + " " + HHMMSS;

                        object[] retValue = new object[2];

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_state, cmd, temp);
                        }

                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        return true;
                    }
                    else if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNC_DATETIME_STRING", out cmd))
                    {
                        // PadLeft(6) leaves both parts unchanged because they are already 8 and 6
                        // characters long, so the timestamp is the 14 digits run together.
                        var timeStamp = $"{YYYYMMDD.PadLeft(6, '0')}{HHMMSS.PadLeft(6, '0')}";

                        object[] retValue = new object[2];

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_state, cmd, timeStamp);
                        }
                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }

                        return true;
                    }


                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// The same clock-setting steps as the overload above, plus the device's time zone. This
        /// overload sends the combined values with write_string. The zone is applied only on the
        /// string-timestamp path, and only for models that have DPB_TIME_ZONE.
        /// </summary>
        public static bool setDateTime(string UUID, DateTime? datetime, DPBClass.TIME_ZONE timeZone)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                //"YYYYMMDD"
                DateTime now = DateTime.Now;
                if (datetime.HasValue)
                {
                    now = datetime.Value;
                }

                string YYYYMMDD = now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2");
                string HHMMSS = now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2");

                int cmd;
                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNCDATE", out cmd))
                {
                    object[] retValue = new object[2];
                    lock (docking.lockobject)
                    {
                        retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, YYYYMMDD);
                    }

                    if (!((bool)retValue[0]))
                    {
                        return false;
                    }

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNCTIME", out cmd))
                    {

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, HHMMSS);
                        }

                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        return true;
                    }
                }
                else
                {

                    if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNC_DATETIME", out cmd))
                    {
                        string temp = YYYYMMDD + " " + HHMMSS;

                        object[] retValue = new object[2];

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, temp);
                        }

                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        return true;
                    }
                    else if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_SYNC_DATETIME_STRING", out cmd))
                    {
                        var timeStamp = $"{YYYYMMDD.PadLeft(6, '0')}{HHMMSS.PadLeft(6, '0')}";

                        object[] retValue = new object[2];

                        lock (docking.lockobject)
                        {
                            retValue = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_string, cmd, timeStamp);
                        }
                        if (!((bool)retValue[0]))
                        {
                            return false;
                        }
                        else
                        {
                            // On the string-timestamp path, models with a time-zone command return
                            // the result of settings.SetTimeZone. Models without it return true
                            // after the time write alone.
                            if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, "DPB_TIME_ZONE", out cmd))
                            {
                                return dpbInfo.settings.SetTimeZone(timeZone);
                            }
                            return true;

                        }
                    }


                }
            }
            catch
            {

            }

            return false;
        }
        #endregion

        #region control method

        /// <summary>
        /// Sends the find-device command with data "1" to the device's path resolved through
        /// lsscsi. It returns only whether the send succeeded, without looking at the reply text.
        /// </summary>
        public static bool findDevice(string UUID)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdlock = "DPB_FINDDEVICE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {
                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

                    object[] retValues = new object[2];
                    lock (docking.lockobject)
                    {
                        retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// HTTP version of findDevice through the dock's CGI on port 81. The resolved path is
        /// trimmed because getRealPathName can return trailing spaces that would end up in the URL.
        /// Any '1' in the response body counts as success.
        /// </summary>
        public static bool findDeviceByHTTP(string UUID)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdlock = "DPB_FINDDEVICE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {

                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath).Trim();

                    string cmdline = "http://"
                            + docking.DockInfo.DockingIP
                            + ":81/cgi-bin/docking.cgi?commandSender="
                            + UUID + "&"
                            + realPathOnDock + "&"
                        + ((int)RWmethod.write_state).ToString() + "&"
                        + cmd.ToString() + "&1";

                    WebRequest counterrequest = WebRequest.Create(cmdline);
                    using (HttpWebResponse resp = (HttpWebResponse)counterrequest.GetResponse())
                    {
                        using (Stream resStream = resp.GetResponseStream())
                        {
                            StreamReader reader = new StreamReader(resStream, Encoding.UTF8);
                            string fileText = reader.ReadToEnd();
                            if (fileText.Contains("1"))
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reboots the device with DPB_REBOOT and data "1". It then blanks the device's Camera
        /// entry, waits five seconds and waits up to 240 s for FindDPB. It returns false if the
        /// send fails or the device is not listed on its dock.
        /// </summary>
        public static bool reboot(string UUID)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                bool result = true;                

                int cmd;
                string cmdlock = "DPB_REBOOT";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {

                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);


                    object[] retValues = new object[2];
                    lock (docking.lockobject)
                    {
                        retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }

                    int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
                    if (index == -1)
                    {
                        return false;
                    }

                    docking.DPBs[index] = new Camera();

                    Thread.Sleep(5000);

                    int timeoutInMilliseconds = 240000;

                    Thread thread = new Thread(() =>
                    {
                        result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
                    });
                    thread.Start();
                    result &= thread.Join(timeoutInMilliseconds);
                    return result;
                }

            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Sends DPB_RESETALL, blanks the device's entry, waits for formatting to finish and for
        /// the device to reappear. For the two named models, if the device was locked before the
        /// reset, it also turns the password off.
        /// </summary>
        public static bool resetAll(string UUID, bool isCompleteFormat=true)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                bool result = true;

                int cmd;
                string cmdlock = "DPB_RESETALL";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {

                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);


                    object[] retValues = new object[2];
                    // The flag is inverted: isCompleteFormat true sends "0" and false sends "1".
                    // The same mapping is used in format.
                    string isCmf = "1";
                    if (isCompleteFormat) isCmf = "0";
                    lock (docking.lockobject)
                    {
                        retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_state, cmd, isCmf);
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }

                    int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
                    if (index == -1)
                    {
                        return false;
                    }

                    docking.DPBs[index] = new Camera();

                    Thread.Sleep(5000);

                    // checkFormatStatus uses the old dpbInfo and path while the entry is blanked.
                    // Its polling must end, successfully or by timeout, before FindDPB starts
                    // waiting.
                    result &= checkFormatStatus(UUID, docking, dpbInfo, realPathOnDock);

                    int timeoutInMilliseconds = 240000;
                    Thread thread = new Thread(() =>
                    {
                        result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
                    });
                    thread.Start();
                    result &= thread.Join(timeoutInMilliseconds);

                    // The model names are compared exactly. Other models, including variants of
                    // these names, skip the password step.
                    switch(dpbInfo.cameraInfo.model)
                    {
                        case  "DPB30A":
                            if (result)
                            {
                                //password did not reset , there is a bug
                                //so I need to unlock DPB30 disk after reset all
                                if (dpbInfo.cameraInfo.islock)
                                {
                                    Thread.Sleep(3000);
                                    // Passes a fixed eight-character string as the original
                                    // password, which meets turnPasswordOff's minimum length.
                                    // islock is the value held in the pre-reset dpbInfo.
                                    result &= turnPasswordOff(UUID, "12345678", docking, dpbInfo, realPathOnDock);
                                }
                            }
                            break;
                        case "DPB60A":
                            if (result)
                            {
                                if (dpbInfo.cameraInfo.islock)
                                {
                                    Thread.Sleep(3000);
                                    result &= turnPasswordOff(UUID, "12345678", docking, dpbInfo, realPathOnDock);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    return result;
                }

            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Upgrades a device's firmware from a local file. It copies the file to the dock, makes
        /// the device visible if it is hidden, copies the file onto the device and unmounts it.
        /// Locked devices are then hidden and scanned before the upgrade command is sent. Finally
        /// it waits for the device to return.
        /// </summary>
        public static bool firmwareUpgrade(string UUID, string sourcefile,string password)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            // The file name is the text after the last backslash, so C:\fw\a.bin gives a.bin. A
            // path without a backslash uses the whole string.
            int lastIndex = sourcefile.LastIndexOf("\\");
            string binFile = sourcefile.Substring(lastIndex + 1);
            CopyFwToDocking(binFile, docking.DockInfo.DockingIP, sourcefile);

            Thread.Sleep(5000);

            // The file is written to the dock's fw share but checked under /tmp/DPBFW, so this
            // check only passes when the share stores its files there.
            if (!checkFileExist(docking, "/tmp/DPBFW/" + binFile))
            {
                return false;
            }

            Thread.Sleep(500);
            string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

            // diskStatus false is what checkDiskStatusVisible records for hidden storage. Only
            // then is the device unlocked and mounted here. A visible device goes straight to the
            // copy.
            if (!dpbInfo.cameraInfo.diskStatus)
            {
                if (UnlockDPB(docking, dpbInfo, password, realPathOnDock))
                {
                    Thread.Sleep(20000);
                    if (checkDiskStatusVisible(UUID, docking, dpbInfo, realPathOnDock))
                    {
                        mountDPB(docking, dpbInfo,null);
                    }
                    else
                    {
                        return false;
                    }
                        Thread.Sleep(5000);
                }
            }

            
            CopyFwToDPB(docking, dpbInfo, binFile, null);

            Thread.Sleep(5000);

            Thread.Sleep(500);
            // Locked devices take the long path: unmount, then repeatedly hide and scan sg0 to sg9
            // for the node that now answers. Unlocked devices are unmounted and upgraded directly
            // on the path found earlier.
            if (dpbInfo.cameraInfo.islock)
            {
                //使用docking.sshClient會跟GetVideoThumbImage執行緒卡到，因此再個別實體化
                lock (docking.lockobject)
                {
                    using (var sshClient = new SshClient(docking.connectionInfo))
                    {
                        bool bStatus = true;
                        TimeSpan ts = TimeSpan.FromSeconds(90);
                        CancellationTokenSource cts = new CancellationTokenSource();
                        cts.CancelAfter(ts);
                        Debug.WriteLine("Thread ===>  UmountDPB Start == " + UUID);
                        // This client is unconnected. The first sendCmdLine or sender call
                        // connects it, and the calls in this block reuse it until the using block
                        // disposes it.
                        unmountDPB(docking, dpbInfo, sshClient);

                        // The outer loop has 90 s. When it expires before any upgrade command is
                        // accepted, bStatus is still true and the method returns false. After a
                        // successful upgrade, cts is cancelled and bStatus is false, so the next
                        // round breaks out instead.
                        while (true)
                        {
                            bool bCheck = true;
                            if (cts.IsCancellationRequested)
                            {
                                if (bStatus)
                                {
                                    return false;
                                }
                                else
                                {
                                    Debug.WriteLine("Cts timeout == " + UUID);
                                    break;
                                }
                            }

                            Thread.Sleep(500);
                            Debug.WriteLine("HideDPB30 == " + UUID);
                            docking.isBusy = true;
                            // isBusy is raised while hiding and lowered once a hidden node is
                            // found. The hide is repeated each outer round because an upgrade that
                            // was refused starts a new round.
                            HideDPB(docking, dpbInfo, password, realPathOnDock, sshClient);

                            CancellationTokenSource cts2 = new CancellationTokenSource();
                            // Each hide gets only four seconds of scanning before the outer loop
                            // hides again. The firmwareUpgrade overload that takes a byte array
                            // allows 60 s here.
                            cts2.CancelAfter(TimeSpan.FromSeconds(4));
                            Thread.Sleep(500);
                            while (true)
                            {
                                Debug.WriteLine("Check disk hidden");
                                if (cts2.IsCancellationRequested)
                                {
                                    Debug.WriteLine("Cts2 timeout == " + UUID);
                                    break;
                                }

                                Thread.Sleep(500);
                                // The scan rewrites realPathOnDock with each candidate node from
                                // sg0 to sg9. The first node whose reply counts as hidden is kept
                                // for UpgradeDeviceOnDocking.
                                if (bCheck)
                                    for (int inum = 0; inum < 10; inum++)
                                    {
                                        realPathOnDock = "sg" + inum;
                                        if (checkDiskStatusHidden(UUID, docking, dpbInfo, realPathOnDock, sshClient))
                                        {
                                            bCheck = false;
                                            break;
                                        }
                                    }

                                if (!bCheck)
                                {
                                    Debug.WriteLine("GetDiskStatus Result == True " + UUID);
                                    docking.isBusy = false;
                                    // A refused upgrade still breaks the inner loop, and the outer
                                    // loop then hides and scans again until its 90 s run out.
                                    bool upgradeResult = UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, sshClient);
                                    Debug.WriteLine("DPB30 start upgrade == " + UUID + " CMD RESULT : " + upgradeResult);
                                    if (upgradeResult)
                                    {
                                        Debug.WriteLine("Cts2 cancel = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
                                        bStatus = false;
                                        cts.Cancel();
                                    }

                                    break;
                                }
                            }

                        }
                    }
                }

            }
            else
            {
                //無密碼要DismountDPB
                Debug.WriteLine("Thread ===>  UmountDPB Start == " + UUID);
                // No lock is held for this path. unmountDPB and UpgradeDeviceOnDocking each take
                // the dock's lock for their own one-off connections, and the upgrade result is not
                // checked.
                unmountDPB(docking, dpbInfo, null);
                Thread.Sleep(500);
                Debug.WriteLine("Thread ===>  UmountDPB End == " + UUID);
                Thread.Sleep(500);
                Debug.WriteLine("DPB30 start upgrade == " + UUID);
                UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, null);
            }

            bool result = true;
            docking.isBusy = false;
            int timeoutInMilliseconds = 240000;

            // Whatever happened above, success now depends only on FindDPB seeing the device again
            // with settings loaded within 240 s.
            Thread thread = new Thread(() =>
            {
                result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
            });
            thread.Start();
            result &= thread.Join(timeoutInMilliseconds);

            return result;
        }

        public static bool firmwareUpgrade(string UUID, byte[] sourceArray, string password)
        {
            Debug.WriteLine(string.Format("[AlraTia] firmwareUpgrade : {0} start", UUID));
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }
            string srcFileName = "";
            string destFileName = "";
            if (!DPBClass.TryGetDeviceFWZipFileName(dpbInfo.cameraInfo.model, ref srcFileName))
                return false;
            //移動fw檔案上去docking
            destFileName = srcFileName.Substring(0, srcFileName.Length - 4) + ".bin";
            
            // The destination name is the model's firmware zip name with its last four characters
            // replaced, so X.zip becomes X.bin. The bytes are written to that name on the dock's
            // fw share.
            string binFilePath = $"\\\\{docking.DockInfo.DockingIP}\\fw\\{destFileName}";
            try
            {
                // The lock is held only for the file write. A write failure is swallowed by
                // ByteArrayToFile and shows up later as a failed checkFileExist.
                lock (docking.lockobject)
                {
                    Debug.WriteLine(string.Format("[AlraTia] firmwareUpgrade : {0} Copy File to Dock", UUID));
                    ByteArrayToFile(binFilePath, sourceArray);
                }
            }
            catch
            {
                Debug.WriteLine(string.Format("[AlraTia] firmwareUpgrade : {0} Error 1", UUID));
                return false;
            }            

            Thread.Sleep(5000);

            Debug.WriteLine(string.Format("[AlraTia] firmwareUpgrade : {0} Check File", UUID));
            if (!checkFileExist(docking, "/tmp/DPBFW/" + destFileName))
            {
                return false;
            }

            Thread.Sleep(500);
            string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

            lock (docking.lockobject)
            {
                using (var sshClient = new SshClient(docking.connectionInfo))
                {
                    // Unlike the file-path overload, unlocking, mounting, the mount check and the
                    // copy all run over one dedicated client under one hold of the dock's lock.
                    if (!dpbInfo.cameraInfo.diskStatus)
                    {
                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Start to UnlockDPB");
                        if (UnlockDPB(docking, dpbInfo, password, realPathOnDock,sshClient))
                        {
                            Thread.Sleep(20000);

                            if (checkDiskStatusVisible(UUID, docking, dpbInfo, realPathOnDock,sshClient))
                            {
                                mountDPB(docking, dpbInfo, sshClient);
                            }
                            else
                            {
                                return false;
                            }
                                Thread.Sleep(5000);
                        }
                    }

                    // Up to 10 s are spent confirming the mount through lsblk, remounting every
                    // 200 ms until it shows. The copy runs after this loop whether or not the
                    // mount was ever seen.
                    TimeSpan ts = TimeSpan.FromSeconds(10);
                    CancellationTokenSource cts = new CancellationTokenSource();
                    cts.CancelAfter(ts);

                    while (true)
                    {
                        if (CheckMountSuccess(sshClient, dpbInfo.cameraInfo.diskPath))
                        {
                            break;
                        }
                        if (cts.IsCancellationRequested)
                        {
                            break;
                        }
                        // Repeated mount attempts on an already mounted partition only fail and
                        // print to stderr. Their result is ignored, and the next lsblk check
                        // decides.
                        mountDPB(docking, dpbInfo, sshClient);
                        Thread.Sleep(200);
                    }
                    Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Copy File to DPB");
                    CopyFwToDPB(docking, dpbInfo, destFileName, sshClient);


                }
            }
            


            Thread.Sleep(5000);

            Thread.Sleep(500);
            if (dpbInfo.cameraInfo.islock)
            {

                //使用docking.sshClient會跟GetVideoThumbImage執行緒卡到，因此再個別實體化
                lock (docking.lockobject)
                {
                    // The same hide, scan and upgrade loop as the file-path overload, but each
                    // hide gets up to 60 s of scanning instead of 4 s. isBusy is not changed on
                    // this path.
                    using (var sshClient = new SshClient(docking.connectionInfo))
                    {
                        bool bStatus = true;
                        TimeSpan ts = TimeSpan.FromSeconds(90);
                        CancellationTokenSource cts = new CancellationTokenSource();
                        cts.CancelAfter(ts);
                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Unmount DPB start");
                        unmountDPB(docking, dpbInfo, sshClient);

                        while (true)
                        {
                            bool bCheck = true;
                            if (cts.IsCancellationRequested)
                            {
                                if (bStatus)
                                {
                                    return false;
                                }
                                else
                                {
                                    Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Cts TimeOut");
                                    break;
                                }
                            }

                            Thread.Sleep(500);
                            Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} HideDPB30  - realPathOnDock = {realPathOnDock}");
                            HideDPB(docking, dpbInfo, password, realPathOnDock, sshClient);

                            CancellationTokenSource cts2 = new CancellationTokenSource();
                            // Each inner round sends up to ten hidden-state queries, one per sg
                            // node. A long scan window can therefore spend much of the outer 90 s
                            // before another hide is tried.
                            cts2.CancelAfter(TimeSpan.FromSeconds(60));
                            Thread.Sleep(500);
                            while (true)
                            {
                                Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Check Hide");
                                if (cts2.IsCancellationRequested)
                                {
                                    Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Cts2 TimeOut");
                                    break;
                                }

                                Thread.Sleep(500);
                                if (bCheck)
                                    for (int inum = 0; inum < 10; inum++)
                                    {
                                        realPathOnDock = "sg" + inum;
                                        if (checkDiskStatusHidden(UUID, docking, dpbInfo, realPathOnDock, sshClient))
                                        {
                                            bCheck = false;
                                            break;
                                        }
                                    }

                                if (!bCheck)
                                {
                                    bool upgradeResult = UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, sshClient);
                                    Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} start upgrade -- CMD RESUL : {upgradeResult}");
                                    if (upgradeResult)
                                    {
                                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID} Cts2 cancel : {DateTime.Now.ToString("hh.mm.ss.ffffff")}");
                                        bStatus = false;
                                        cts.Cancel();
                                    }

                                    break;
                                }
                            }

                        }
                    }
                }                

            }
            else
            {
                //使用docking.sshClient會跟GetVideoThumbImage執行緒卡到，因此再個別實體化
                //無密碼要DismountDPB
                lock (docking.lockobject)
                {
                    // Unlocked devices are unmounted and upgraded over one dedicated client under
                    // the lock, and the upgrade result is not checked.
                    using (var sshClient = new SshClient(docking.connectionInfo))
                    {
                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID}  UmountDPB Start");
                        unmountDPB(docking, dpbInfo, sshClient);
                        Thread.Sleep(500);
                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID}  UmountDPB End");
                        Thread.Sleep(500);
                        Debug.WriteLine($"[AlraTia] firmwareUpgrade : {UUID}  Start upgrade");
                        UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, sshClient);
                    }
                }
                
            }

            bool result = true;

            int timeoutInMilliseconds = 240000;

            Thread thread = new Thread(() =>
            {
                result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
            });
            thread.Start();
            result &= thread.Join(timeoutInMilliseconds);

            return result;
        }

        /// <summary>
        /// Upgrades a device using a firmware file already present in /tmp/DPBFW on the dock, named
        /// for the device's model. Unlike the other overloads, it fails early when the copy onto
        /// the device fails. It blanks the device's entry before waiting for it to return.
        /// </summary>
        public static bool firmwareUpgrade(string UUID, string password)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }
            string srcFileName = "";
            if (!DPBClass.TryGetDeviceFWbinFileName(dpbInfo.cameraInfo.model, out srcFileName))
                return false;
            // The file must already be on the dock. Nothing in this overload copies it there.
            if (!checkFileExist(docking, "/tmp/DPBFW/" + srcFileName))
            {
                return false;
            }

            Thread.Sleep(500);
            string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

            if (!dpbInfo.cameraInfo.diskStatus)
            {
                if (UnlockDPB(docking, dpbInfo, password, realPathOnDock))
                {
                    Thread.Sleep(20000);

                    if (checkDiskStatusVisible(UUID, docking, dpbInfo, realPathOnDock))
                    {
                        mountDPB(docking, dpbInfo);
                    }
                    else
                    {
                        return false;
                    }
                        Thread.Sleep(5000);
                }
            }

            // The copy uses the dock's persistent client when it is live, and falls back to the
            // locked one-off connection otherwise.
            if (!CopyFwToDPB(docking, dpbInfo, srcFileName, docking.sshClient))
            {                
                return false;
            }

            Thread.Sleep(500);
            if (dpbInfo.cameraInfo.islock)
            {
                //使用docking.sshClient會跟GetVideoThumbImage執行緒卡到，因此再個別實體化
                lock (docking.lockobject)
                {
                    using (var sshClient = new SshClient(docking.connectionInfo))
                    {
                        bool bStatus = true;
                        TimeSpan ts = TimeSpan.FromSeconds(90);
                        CancellationTokenSource cts = new CancellationTokenSource();
                        cts.CancelAfter(ts);
                        Debug.WriteLine("Thread ===>  UmountDPB Start == " + UUID);
                        unmountDPB(docking, dpbInfo, sshClient);

                        while (true)
                        {
                            bool bCheck = true;
                            if (cts.IsCancellationRequested)
                            {
                                if (bStatus)
                                {
                                    return false;
                                }
                                else
                                {
                                    Debug.WriteLine("Cts timeout == " + UUID);
                                    break;
                                }
                            }

                            Thread.Sleep(500);
                            Debug.WriteLine("HideDPB30 == " + UUID);
                            docking.isBusy = true;
                            HideDPB(docking, dpbInfo, password, realPathOnDock, sshClient);

                            CancellationTokenSource cts2 = new CancellationTokenSource();
                            cts2.CancelAfter(TimeSpan.FromSeconds(4));
                            Thread.Sleep(500);
                            while (true)
                            {
                                Debug.WriteLine("Check disk hidden");
                                if (cts2.IsCancellationRequested)
                                {
                                    Debug.WriteLine("Cts2 timeout == " + UUID);
                                    break;
                                }

                                Thread.Sleep(500);
                                if (bCheck)
                                    for (int inum = 0; inum < 10; inum++)
                                    {
                                        realPathOnDock = "sg" + inum;
                                        if (checkDiskStatusHidden(UUID, docking, dpbInfo, realPathOnDock, sshClient))
                                        {
                                            bCheck = false;
                                            break;
                                        }
                                    }

                                if (!bCheck)
                                {
                                    Debug.WriteLine("GetDiskStatus Result == True " + UUID);
                                    docking.isBusy = false;
                                    bool upgradeResult = UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, sshClient);
                                    Debug.WriteLine("DPB30 start upgrade == " + UUID + " CMD RESULT : " + upgradeResult);
                                    if (upgradeResult)
                                    {
                                        Debug.WriteLine("Cts2 cancel = {0}", DateTime.Now.ToString("hh.mm.ss.ffffff"));
                                        bStatus = false;
                                        cts.Cancel();
                                    }

                                    break;
                                }
                            }

                        }
                    }
                }
                
            }
            else
            {
                //無密碼要DismountDPB
                Debug.WriteLine("Thread ===>  UmountDPB Start == " + UUID);
                unmountDPB(docking, dpbInfo, null);
                // This overload waits 2.5 s on each side of the unmount log line, five seconds in
                // all, where the other overloads wait one second.
                Thread.Sleep(2500);
                Debug.WriteLine("Thread ===>  UmountDPB End == " + UUID);
                Thread.Sleep(2500);
                Debug.WriteLine("DPB30 start upgrade == " + UUID);
                UpgradeDeviceOnDocking(docking, dpbInfo, realPathOnDock, null);
            }

            // The entry is blanked only after the upgrade command, so FindDPB waits for the
            // refresh to rebuild it rather than matching the old entry.
            int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
            if (index == -1)
            {
                return false;
            }

            docking.DPBs[index] = new Camera();

            Thread.Sleep(5000);

            bool result = true;

            docking.isBusy = false;

            int timeoutInMilliseconds = 240000;

            Thread thread = new Thread(() =>
            {
                result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
            });
            thread.Start();
            result &= thread.Join(timeoutInMilliseconds);

            return result;
        }


        /// <summary>
        /// Sends DPB_RESET with data "1" and returns whether the send succeeded. It does not wait
        /// for the device to drop off or return.
        /// </summary>
        public static bool reset(string UUID)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdlock = "DPB_RESET";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {

                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);


                    object[] retValues = new object[2];
                    lock (docking.lockobject)
                    {
                        retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_state, cmd, "1");
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }


                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Starts a format with DPB_FORMAT_1 and then polls until the device reports completion or
        /// the polling times out. The method does not blank the entry or wait for FindDPB.
        /// </summary>
        public static bool format(string UUID, bool isCompleteFormat = true)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                bool result = true;

                int cmd;
                string cmdlock = "DPB_FORMAT_1";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdlock, out cmd))
                {

                    string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);


                    object[] retValues = new object[2];
                    // Same inversion as resetAll: a complete format sends "0" and a quick format
                    // sends "1".
                    string isCmf = "1";
                    if (isCompleteFormat) isCmf = "0";
                    lock (docking.lockobject)
                    {
                        retValues = sender(docking.connectionInfo, UUID, realPathOnDock, (int)RWmethod.write_state, cmd, isCmf);
                    }

                    if (!((bool)retValues[0]))
                    {
                        return false;
                    }
                    
                    result &= checkFormatStatus(UUID, docking, dpbInfo, realPathOnDock);

                    return result;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return false;
        }

        /// <summary>
        /// Shows or hides storage, depending on IsVisible, by unlocking or hiding with the
        /// password. It then blanks the entry, waits a fixed minute and waits up to four more
        /// minutes for FindDPB.
        /// </summary>
        public static bool showStorage(string UUID, string Password, bool IsVisible)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            bool result = false;
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                string realPathOnDock = getRealPathName(docking, dpbInfo.cameraInfo.diskPath);

                if (IsVisible)
                {
                    result = UnlockDPB(docking, dpbInfo, Password, realPathOnDock);
                }
                else
                {
                    result = HideDPB(docking, dpbInfo, Password, realPathOnDock);
                }

                if (!result)
                {
                    return false;
                }

                int index = docking.DPBs.ToList().FindIndex(dpb => dpb.cameraInfo.uuid == UUID);
                if (index == -1)
                {
                    return false;
                }


                docking.DPBs[index] = new Camera();

                // The fixed 60 s sleep runs before FindDPB starts its own timer, so a successful
                // call takes at least a minute.
                Thread.Sleep(60000);

                int timeoutInMilliseconds = 240000;
                Thread thread = new Thread(() =>
                {
                    result &= FindDPB(UUID, docking.DockInfo.DockingIP, timeoutInMilliseconds);
                });
                thread.Start();
                result &= thread.Join(timeoutInMilliseconds);

                return result;

            }
            catch
            {

            }

            return result;
        }

        #endregion

        #region Device Settings

        /// <summary>
        /// Turns a TIME_ZONE member name into a signed hours:minutes string from its second and
        /// third '_'-separated parts. Example: a name P_05_30 gives +05:30 and N_03_00 gives
        /// -03:00. The P test runs first, and a name with neither letter returns null.
        /// </summary>
        private static string ParseTimeZone(DPBClass.TIME_ZONE timezone)
        {
            string temp = timezone.ToString();
            if (temp.Contains("P"))
            {
                return "+" + temp.Split('_')[1] + ":" + temp.Split('_')[2];
            }
            else if (temp.Contains("N"))
            {
                return "-" + temp.Split('_')[1] + ":" + temp.Split('_')[2];
            }
            else return null;
        }

        /// <summary>
        /// Writes a device time-zone setting as a +/-hh:mm string. Nothing is sent when the stored
        /// zone is negative (treated as unknown and returns false) or already equals the requested
        /// value (returns true). This send uses a fresh connection without the dock's lock.
        /// </summary>
        public static bool setDeviceTimeZoneSettings(string UUID, DPBClass.EnumSettings item, int value)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdname = "DPB_" + item.ToString();

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdname, out cmd))
                {
                    //get now timezone
                    int curTimeZone = dpbInfo.settings.TIME_ZONE;
                    if (curTimeZone < 0) return false;
                    if (curTimeZone == value) return true;//不需修改

                    // The int goes through ushort before the enum cast, so the value is taken as
                    // an unsigned 16-bit enum value whose name ParseTimeZone then reads.
                    DPBClass.TIME_ZONE timeZone = (DPBClass.TIME_ZONE)((ushort)value);

                    object[] ret = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath,
                        (int)RWmethod.write_string, cmd, ParseTimeZone(timeZone));
                    if (!((bool)ret[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Writes one numeric device setting as decimal text. The current value comes from
        /// Settings' getter for the same name. It returns false when that value is negative and
        /// true without sending when the value is unchanged.
        /// </summary>
        public static bool setDeviceSettings(string UUID, DPBClass.EnumSettings item, int value)
        {
            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdname = "DPB_" + item.ToString();

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdname, out cmd))
                {
                    System.Type type = typeof(Settings);
                    // Reflection finds the property getter named get_ plus the enum member's name.
                    // A setting with no matching int getter throws here, and the catch returns
                    // false.
                    MethodInfo method = type.GetMethod("get_" + item.ToString());

                    int curValue = (int)method.Invoke(dpbInfo.settings, null);
                    if (curValue < 0) return false;
                    if (curValue == value) return true;

                    object[] ret = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.write_state, cmd, value.ToString());
                    if (!((bool)ret[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                
            }
            return false;
        }

        #endregion

        #region setting Get Set method

        /// <summary>
        /// Reads the device's hidden-storage state and returns whether the read succeeded.
        /// </summary>
        public static bool getDiskStatus(string UUID, ref bool diskStatus)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();

            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdname = "DPB_HIDDENSTORAGE";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdname, out cmd))
                {
                    object[] ret = new object[2];
                    lock (docking.lockobject)
                    {
                        ret = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.read_state, cmd, "0");
                    }


                    if (!((bool)ret[0]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the backup state and maps its parsed number to a BackupStatus. diskStatus starts
        /// as None, so a failed lookup or read leaves None with a false result.
        /// </summary>
        public static bool getBackupStatus(string UUID, out DPBClass.BackupStatus diskStatus)
        {

            DPD6N docking = new DPD6N();
            Camera dpbInfo = new Camera();
            diskStatus = DPBClass.BackupStatus.None;
            if (!TryGetDPBInfo(UUID, out docking, out dpbInfo))
            {
                return false;
            }

            try
            {
                int cmd;
                string cmdname = "DPB_STATUS";

                if (DPBClass.TryGetDeviceCmd(dpbInfo.cameraInfo.model, dpbInfo.cameraInfo.version, cmdname, out cmd))
                {
                    object[] ret = new object[2];
                    lock (docking.lockobject)
                    {
                        ret = sender(docking.connectionInfo, UUID, dpbInfo.cameraInfo.genericPath, (int)RWmethod.read_state, cmd, "0");
                    }


                    if (!((bool)ret[0]))
                    {
                        return false;
                    }

                    // 0 to 3 map to None, Copying, Finished and Error. Any other number falls back
                    // to None. A non-numeric reply makes int.Parse throw, so the method returns
                    // false.
                    switch (int.Parse(AlraTia.ParseResponse(ret[1].ToString())))
                    {
                        case 0:
                            diskStatus = DPBClass.BackupStatus.None;
                            break;
                        case 1:
                            diskStatus = DPBClass.BackupStatus.Copying;
                            break;
                        case 2:
                            diskStatus = DPBClass.BackupStatus.Finished;
                            break;
                        case 3:
                            diskStatus = DPBClass.BackupStatus.Error;
                            break;
                        default:
                            diskStatus = DPBClass.BackupStatus.None;
                            break;
                    }                    

                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion


        #endregion
    }
}
