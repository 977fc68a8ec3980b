/*
 * Device helpers: opening a folder in Explorer, reversible DES encryption of ASCII text to
 * uppercase hex and back, and MAC address lookup for an IP. FindMacAddress pings the IP without
 * checking the reply, runs arp -a in a hidden cmd.exe and passes the output to ParseMacAddress.
 * Only when no line is found does it fall back to FindMacAddressBySSH, which reads eth0's address
 * from the device using global_var.DockingTSPassword. Encrypt and Decrypt round-trip only because
 * they share the same key and IV.
 */
using DockingApp.Utils;
using Renci.SshNet;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;


namespace DockingApp
{
    public class DeviceMgt
    {
       
        public static void OpenFolder(string path)
        {
            
            Process process = new Process();
            process.StartInfo.FileName = "explorer.exe";
            process.StartInfo.Arguments = path;
            process.Start();
        }
       
        /// <summary>
        /// Uses DES with a fixed 8-byte ASCII key and IV, the sizes DES requires, and the
        /// provider's default CBC mode and PKCS7 padding. Output is two uppercase hex digits per
        /// byte: a 5-character input pads to one 8-byte block and gives 16 characters, while an
        /// 8-character input takes two blocks and gives 32. Non-ASCII characters become '?' before
        /// encrypting.
        /// </summary>
        public static string Encrypt(string source)
        {
            string sKey = "CHANGEME";
            string sIV = "CHANGEIV";

            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            byte[] bytesKey = Encoding.ASCII.GetBytes(sKey);
            byte[] bytesIV = Encoding.ASCII.GetBytes(sIV);

            descsp.Key = bytesKey;
            descsp.IV = bytesIV;

            var bytesSource = Encoding.ASCII.GetBytes(source);

            byte[] results = descsp.CreateEncryptor().TransformFinalBlock(bytesSource, 0, bytesSource.Length);
            return BitConverter.ToString(results).Replace("-", string.Empty);
        }

        public static string Decrypt(string encryptPwd)
        {
            string encPwd = encryptPwd;

            string sKey = "CHANGEME";
            string sIV = "CHANGEIV";

            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            byte[] bytesKey = Encoding.ASCII.GetBytes(sKey);
            byte[] bytesIV = Encoding.ASCII.GetBytes(sIV);

            descsp.Key = bytesKey;
            descsp.IV = bytesIV;

            // Each pair of hex digits becomes one byte, and an odd final digit is dropped by the
            // integer division. Non-hex text throws FormatException, and a wrong length or padding
            // fails in TransformFinalBlock.
            byte[] b = new byte[(encPwd.Length / 2)];
            int temp = 0;
            for (int i = 0; i < encPwd.Length / 2; i++)
            {
                b[i] = byte.Parse(encPwd[temp].ToString() + encPwd[temp + 1].ToString(), System.Globalization.NumberStyles.HexNumber);
                temp = temp + 2;
            }
            ICryptoTransform icOut = descsp.CreateDecryptor();
            return System.Text.Encoding.ASCII.GetString(icOut.TransformFinalBlock(b, 0, b.Length));

        }

        public static string FindMacAddress(string ip)
        {
            try
            {
                string result;
                Ping ping = new Ping();
                var pingResult = ping.Send(ip, 3000);

                IPAddress ipAddress;
                // An ip that does not parse leaves the command as plain arp -a, which lists every
                // entry.
                string command = "arp -a " + (IPAddress.TryParse(ip, out ipAddress) ? ipAddress.ToString() : string.Empty);

                var process = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "cmd.exe",
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                };
                process.Start();
                process.StandardInput.WriteLine(command);
                process.StandardInput.Flush();
                // Closing standard input ends the cmd session after its single command, so
                // WaitForExit can return.
                process.StandardInput.Close();
                process.WaitForExit();
                result = process.StandardOutput.ReadToEnd();

                string strMac = ParseMacAddress(result, ip).ToUpper();

                // Only an empty result triggers the SSH fallback; "N/A" from a parse error is
                // returned as it stands.
                if (string.IsNullOrEmpty(strMac))
                {
                    strMac = FindMacAddressBySSH(ip, global_var.DockingTSPassword);
                }

                return strMac;

            }
            catch
            {
                // Any exception, including one from the SSH fallback, yields "N/A".
                return "N/A";
            }
        }

        public static string ParseMacAddress(string result, string ip)
        {
            try
            {
                StringReader sr = new StringReader(result);
                string sline;
                while ((sline = sr.ReadLine()) != null)
                {
                    // A line matches when it contains ip and its first space-separated token also
                    // contains ip. The second token, the physical address column of arp -a, is
                    // returned. When no line matches, the result is an empty string.
                    if (sline.Contains(ip))
                    {
                        string[] strR = sline.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        if (strR[0].Contains(ip))
                        {
                            return strR[1];
                        }
                    }

                }
                return "";
            }
            catch
            {
                return "N/A";
            }
        }

        public static string FindMacAddressBySSH(string IPAddr, string password)
        {
            string cmdResult = "";
            string cmdLine = "cat /sys/class/net/eth0/address";
            SshClient sshClient;

            // A failed connection returns the empty initial result and skips the disconnect. The
            // eth0 address file holds colon-separated hex, so this path returns colons where the
            // arp path returns dashes.
            if (sshCommand.SshClientConnect(IPAddr, out sshClient, password))
            {
                sshCommand.sendCmdLine(IPAddr, cmdLine, ref cmdResult, sshClient);
                cmdResult = cmdResult.Replace("\n", "");
                cmdResult = cmdResult.ToUpper();
            }
            else
            {
                return cmdResult;
            }

            sshClient.Disconnect();
            sshClient.Dispose();
            
            return cmdResult;
        }

    }

}
