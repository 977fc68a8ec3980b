/*
 * Reads and writes Windows INI files through the kernel32 private-profile functions (RWIniFile),
 * and runs shell commands on remote devices over SSH.NET connections on port 22 (sshCommand). The
 * profile API returns lists of section names, key names and section lines as NUL-separated buffers
 * in unmanaged memory. The INI methods allocate these buffers, split them into string arrays and
 * free them in finally blocks. Most SSH methods fetch a cached client by IP from
 * global_var.IPAddress2SshClient and reconnect it if needed. They quote string arguments with
 * QuoteShellArg and report success and output in a two-element object array instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Renci.SshNet;
using System.Windows.Forms;


using System.Windows.Controls;

using System.Runtime.CompilerServices;



namespace DockingApp.Utils
{
    /// <summary>
    /// One instance wraps one INI path; every overload that takes inipath uses that argument and
    /// ignores path, so one instance can serve several files.
    /// </summary>
    internal class RWIniFile
    {
        private const string version = "v1.0.0";
        /// <summary>
        /// File used by the overloads without inipath; the parameterless constructor leaves it
        /// null, so set it before calling those.
        /// </summary>
        public string path;
        /// <summary>
        /// Buffer length, in characters, for section-name and key-name lists; the API truncates
        /// longer lists to fit.
        /// </summary>
        public const int MaxSectionSize = 32767;
        /// <summary>
        /// Returns zero on failure, which IniWriteValue checks; a null key deletes the whole
        /// section and a null value deletes just the key.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
        string val, string filePath);
        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI; copies the value or the default into
        /// retVal and returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
        string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Fills the buffer with the section's key=value lines, each ended by a NUL, with a second
        /// NUL at the end; being ANSI, each byte is one character, which is how ReadSection reads
        /// it.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileSection(string section, IntPtr lpReturnedString,
        int nSize, string lpFileName);

        /// <summary>
        /// CharSet.Auto selects the Unicode entry point, so callers size the buffer with
        /// Marshal.SystemDefaultCharSize and decode it with PtrToStringAuto.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileSectionNames(IntPtr lpszReturnBuffer,
                                                               uint nSize,
                                                               string lpFileName);

        /// <summary>
        /// IntPtr overload: with a null key name it writes every key name of the section as a
        /// NUL-separated list, which GetKeyNames and GetKeyValueByNames use.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            IntPtr lpReturnedString,
            uint nSize,
            string lpFileName);

        public RWIniFile(string INIPath)
        {
            path = INIPath;
        }
        public RWIniFile()
        {
          
        }

        /// <summary>
        /// A failed write shows a Windows Forms message box instead of throwing or returning a
        /// status, so callers can't detect it.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            if (WritePrivateProfileString(Section, Key, Value, this.path) == 0)
            {
                System.Windows.Forms.MessageBox.Show(" Write" + path + "failed!! ");
            }
        }

        public void IniWriteValue(string Section, string Key, string Value, string inipath)
        {
            if (WritePrivateProfileString(Section, Key, Value, inipath) == 0)
            {
                System.Windows.Forms.MessageBox.Show(" Write" + inipath + "failed!! ");
            }
        }

        /// <summary>
        /// new StringBuilder(1024 - 1) gives capacity 1023, which is passed as the buffer size. A
        /// missing section or key yields the empty default, and a longer value comes back truncated
        /// to fit.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(1024 - 1);
            GetPrivateProfileString(Section, Key, "", temp, temp.Capacity, this.path);
            return temp.ToString();
        }

        public string IniReadValue(string Section, string Key, string inipath)
        {
            StringBuilder temp = new StringBuilder(1024 - 1);
            GetPrivateProfileString(Section, Key, "", temp, temp.Capacity, inipath);
            return temp.ToString();
        }
        /// <summary>
        /// Read data from a section in the profile.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <returns>The data in the section.</returns>
        public string[] ReadSection(string section)
        {
            StringBuilder result = new StringBuilder();

            // Allocates 256 KB (1024 * 256 bytes) of unmanaged memory, freed in finally even when
            // the call throws.
            IntPtr ptr = Marshal.AllocCoTaskMem(1024 * 256);
            try
            {
                int bytesReturned = GetPrivateProfileSection(section, ptr, 1024 * 256, this.path);
                // Stops one byte short of the count to drop the NUL ending the last line, and
                // widens each byte to a char, so only ASCII text survives unchanged. E.g.
                // a=1\0b=2\0\0 returns 8, the loop copies a=1\0b=2 and Split gives [a=1, b=2]. An
                // empty or missing section gives one empty string.
                for (int i = 0; i < bytesReturned - 1; i++)
                {
                    result.Append((char)Marshal.ReadByte(ptr, i));
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptr);
            }

            return result.ToString().Split('\0');
        }

        /// <summary>
        /// Returns an empty array for length 0; otherwise it reads length-1 characters, dropping
        /// the NUL after the last name, and splits on NUL. E.g. section names A\0B\0\0 give length
        /// 4, the read takes A\0B and the result is [A, B].
        /// </summary>
        private static string[] ConvertNullSeperatedStringToStringArray(IntPtr ptr, int valLength)
        {
            string[] values;
            if (valLength == 0)
            {
                values = new string[0];
            }
            else
            {
                string @string = Marshal.PtrToStringAuto(ptr, valLength - 1);
                values = @string.Split('\0');
            }
            return values;
        }

        /// <summary>
        /// Allocates MaxSectionSize characters of SystemDefaultCharSize bytes each and lets the API
        /// fill it with every section name of inipath. It then splits the list and frees the buffer
        /// in finally; a file with no sections gives an empty array.
        /// </summary>
        public string[] GetSectionNames(string inipath)
        {
            string[] sectionNames;
            int length;
            uint maxBuffer = MaxSectionSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)maxBuffer * Marshal.SystemDefaultCharSize);

            try
            {
                length = RWIniFile.GetPrivateProfileSectionNames(pReturnedString, maxBuffer, inipath);
                sectionNames = ConvertNullSeperatedStringToStringArray(pReturnedString, length);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pReturnedString);
            }
            return sectionNames;
        }

        /// <summary>
        /// Same as GetSectionNames(inipath), but for path.
        /// </summary>
        public string[] GetSectionNames()
        {
            string[] sectionNames;
            int length;
            uint maxBuffer = MaxSectionSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)maxBuffer * Marshal.SystemDefaultCharSize);

            try
            {
                length = RWIniFile.GetPrivateProfileSectionNames(pReturnedString, maxBuffer, this.path);
                sectionNames = ConvertNullSeperatedStringToStringArray(pReturnedString, length);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pReturnedString);
            }
            return sectionNames;
        }

        /// <summary>
        /// A null section is rejected first because the API would then list section names instead
        /// of keys. The null key and default make it return every key name of the section, split
        /// into an array; an empty or missing section gives an empty array.
        /// </summary>
        public string[] GetKeyNames(string sectionName, string inipath)
        {
            if (sectionName == null)
                throw new ArgumentNullException("sectionName");
            string[] keyNames;
            int length;

            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MaxSectionSize * Marshal.SystemDefaultCharSize);

            try
            {
                length = RWIniFile.GetPrivateProfileString(
                        sectionName,
                        null,
                        null,
                        pReturnedString,
                        MaxSectionSize,
                        inipath);

                keyNames = ConvertNullSeperatedStringToStringArray(pReturnedString, length);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pReturnedString);
            }
            return keyNames;
        }

        /// <summary>
        /// Reads the key list the same way, then fetches each value with its own IniReadValue call
        /// on inipath. The result lines up by index with GetKeyNames(sectionName, inipath), and
        /// each value is limited by IniReadValue's buffer.
        /// </summary>
        public string[] GetKeyValueByNames(string sectionName, string inipath)
        {
            if (sectionName == null)
                throw new ArgumentNullException("sectionName");
            string[] values;
            int length;

            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MaxSectionSize * Marshal.SystemDefaultCharSize);

            try
            {
                length = RWIniFile.GetPrivateProfileString(
                        sectionName,
                        null,
                        null,
                        pReturnedString,
                        MaxSectionSize,
                        inipath);

                string[] keysArray = ConvertNullSeperatedStringToStringArray(pReturnedString, length);

                string[] valueArray = new string[keysArray.Length];

                for (int i = 0; i < keysArray.Length; i++)
                {
                    valueArray[i] = IniReadValue(sectionName, keysArray[i], inipath);
                }

                values = valueArray;
            }
            finally
            {
                Marshal.FreeCoTaskMem(pReturnedString);
            }
            return values;
        }

        /// <summary>
        /// Same as GetKeyNames(sectionName, inipath), but for path.
        /// </summary>
        public string[] GetKeyNames(string sectionName)
        {
            if (sectionName == null)
                throw new ArgumentNullException("sectionName");
            string[] keyNames;
            int length;

            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MaxSectionSize * Marshal.SystemDefaultCharSize);

            try
            {
                length = RWIniFile.GetPrivateProfileString(
                        sectionName,
                        null,
                        null,
                        pReturnedString,
                        MaxSectionSize,
                        path);

                keyNames = ConvertNullSeperatedStringToStringArray(pReturnedString, length);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pReturnedString);
            }
            return keyNames;
        }

        /// <summary>
        /// Writing a null key removes the section and all its keys from inipath; a failure shows
        /// the usual message box.
        /// </summary>
        public void ClearSection(string sectionName, string inipath)
        {
            this.IniWriteValue(sectionName, null, null, inipath);
        }
        public void ClearSection(string sectionName)
        {
            this.IniWriteValue(sectionName, null, null);
        }





    }


    public static class sshCommand
    {
        private static System.Object ssh_lock = new System.Object();
        public enum RWmethod
        {
            read_state, read_string, write_state, write_string,
        }

        /// <summary>
        /// Tries a root login on port 22 with the built-in password; if connecting throws, it
        /// returns the result of a new attempt through the next overload with
        /// global_var.DockingTSPassword. On success the caller owns sshClient and releases it with
        /// SshClientDisconnect.
        /// </summary>
        public static Boolean SshClientConnect(string IP, out SshClient sshClient)
        {
            var host = IP;
            var username = "root";
            var password = "<ssh-password>";
            var port = 22;

            var connectionInfo = new ConnectionInfo(host, port, username,
                new PasswordAuthenticationMethod(username, password));

            sshClient = new SshClient(connectionInfo);
            try
            {
                // A freshly built client is never connected, so Connect always runs here.
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }
                return true;
            }
            catch (Exception)
            {
                return SshClientConnect(IP, out sshClient, global_var.DockingTSPassword);
            }

        }

        /// <summary>
        /// On failure the client is disconnected and disposed before false is returned, so the out
        /// value must not be used then.
        /// </summary>
        public static bool SshClientConnect(string IP, out SshClient sshClient, string _password)
        {
            var host = IP;
            var username = "root";
            var port = 22;

            var connectionInfo = new ConnectionInfo(host, port, username,
                new PasswordAuthenticationMethod(username, _password));
            sshClient = new SshClient(connectionInfo);
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }
                return true;
            }
            catch (Exception)
            {
                sshClient.Disconnect();
                sshClient.Dispose();
                return false;
            }

        }

        /// <summary>
        /// Same as above, with a caller-chosen user name.
        /// </summary>
        public static bool SshClientConnect(string IP, out SshClient sshClient, string _username, string _password)
        {
            var host = IP;
            var username = _username;
            var port = 22;

            var connectionInfo = new ConnectionInfo(host, port, username,
                new PasswordAuthenticationMethod(username, _password));
            sshClient = new SshClient(connectionInfo);
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }
                return true;
            }
            catch (Exception)
            {
                sshClient.Disconnect();
                sshClient.Dispose();
                return false;
            }

        }
        /// <summary>
        /// Any exception, including from a null client, gives false instead of propagating.
        /// </summary>
        public static bool SshClientDisconnect(string IP, SshClient sshClient)
        {
            try
            {
                sshClient.Disconnect();
                sshClient.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs commandSender on the device registered under IP in global_var.IPAddress2SshClient,
        /// reconnecting the cached client if it has dropped. Returns [success, output]. It gives
        /// false with an empty string when the IP has no client, the connection or command throws,
        /// or stderr has non-blank text. Otherwise it gives true with stdout.
        /// </summary>
        public static object[] sender(string IP, string UUID, string devPath, int method, int cmd, string data)
        {
            string szResult = string.Empty;
            object[] objArray = new object[2];

            Boolean ResultBoolean = false;
            // 1.To check a dpd with "IP Address" whether needs to establish a ssh connection.
            if (!global_var.IPAddress2SshClient.ContainsKey(IP))
            {
                objArray[0] = false;
                objArray[1] = szResult;

                return objArray;
            }
            SshClient sshClient = global_var.IPAddress2SshClient[IP];

            // 2.To check ssh connection whether is disconnected.
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }

                // 3.Run command with input parameters: UUID, devPath, method, cmd, data
                String sendCmd = "cd /home /; ./commandSender " + QuoteShellArg(UUID) + " " + QuoteShellArg(devPath) + " "
                    + method.ToString() + " " + cmd.ToString() + " " + QuoteShellArg(data);

                // Strings go through QuoteShellArg while method and cmd are inserted as plain
                // integers; e.g. UUID ab, devPath /dev/x, method 1, cmd 2 and data on give
                // ./commandSender 'ab' '/dev/x' 1 2 'on'.
                SshCommand sshCmd = sshClient.RunCommand(sendCmd);
                if (sendCmd.Equals("_quite;")) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                if (String.IsNullOrWhiteSpace(sendCmd)) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                // Non-blank stderr means failure even when stdout has data, and that stdout is
                // then discarded.
                if (!String.IsNullOrWhiteSpace(sshCmd.Error))
                {
                    ResultBoolean = false;
                }
                else
                {
                    szResult = sshCmd.Result;
                    ResultBoolean = true;
                }
                objArray[0] = ResultBoolean;
                objArray[1] = szResult;
                return objArray;
            }
            catch (Exception)
            {
                objArray[0] = false;
                objArray[1] = szResult;
                return objArray;
            }
            finally { }
        }



        /// <summary>
        /// Runs ls on the path over the cached client for IP. It returns true with the listing when
        /// stderr stays blank. It returns false with an empty string when ls reports an error such
        /// as a missing path, the IP has no client, or the call throws.
        /// </summary>
        public static object[] checkFileExists(string IP, string file)
        {
            // key: check whether a file exist
            string szResult = string.Empty;
            object[] objArray = new object[2];

            Boolean ResultBoolean = false;
            // 1.To check a dpd with "IP Address" whether needs to establish a ssh connection.
            if (!global_var.IPAddress2SshClient.ContainsKey(IP))
            {
                objArray[0] = false;
                objArray[1] = szResult;

                return objArray;
            }
            SshClient sshClient = global_var.IPAddress2SshClient[IP];

            // 2.To check ssh connection whether is disconnected.
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }

                String sendCmd = "ls " + QuoteShellArg(file);
                SshCommand sshCmd = sshClient.RunCommand(sendCmd);
                if (sendCmd.Equals("_quite;")) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                if (String.IsNullOrWhiteSpace(sendCmd)) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                if (!String.IsNullOrWhiteSpace(sshCmd.Error))
                {
                    ResultBoolean = false;
                }
                else
                {
                    szResult = sshCmd.Result;
                    ResultBoolean = true;
                }
                objArray[0] = ResultBoolean;
                objArray[1] = szResult;
                return objArray;
            }
            catch (Exception)
            {
                objArray[0] = false;
                objArray[1] = szResult;
                return objArray;
            }
            finally { }
        }


        /// <summary>
        /// Same flow as checkFileExists but with dir, except that on a stderr failure the error
        /// text is returned as the second element.
        /// </summary>
        public static object[] checkFolderExists(string IP, string folder)
        {
            // key: check whether a folder exist
            string szResult = string.Empty;
            object[] objArray = new object[2];

            Boolean ResultBoolean = false;
            // 1.To check a dpd with "IP Address" whether needs to establish a ssh connection.
            if (!global_var.IPAddress2SshClient.ContainsKey(IP))
            {
                objArray[0] = false;
                objArray[1] = szResult;

                return objArray;
            }
            SshClient sshClient = global_var.IPAddress2SshClient[IP];

            // 2.To check ssh connection whether is disconnected.
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }

                String sendCmd = "dir " + QuoteShellArg(folder);
                SshCommand sshCmd = sshClient.RunCommand(sendCmd);
                if (sendCmd.Equals("_quite;")) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                if (String.IsNullOrWhiteSpace(sendCmd)) { objArray[0] = false; objArray[1] = szResult; return objArray; }

                if (!String.IsNullOrWhiteSpace(sshCmd.Error))
                {
                    szResult = sshCmd.Error;
                    ResultBoolean = false;
                }
                else
                {
                    szResult = sshCmd.Result;
                    ResultBoolean = true;
                }
                objArray[0] = ResultBoolean;
                objArray[1] = szResult;
                return objArray;
            }
            catch (Exception)
            {
                objArray[0] = false;
                objArray[1] = szResult;
                return objArray;
            }
            finally { }
        }


        /// <summary>
        /// Single-quotes arg for a POSIX shell and turns each embedded quote into '"'"' (close,
        /// double-quoted quote, reopen), e.g. it's becomes 'it'"'"'s'. Null or empty input gives an
        /// empty string rather than ''.
        /// </summary>
        private static string QuoteShellArg(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return string.Empty;
            }
            return "'" + arg.Replace("'", "'\"'\"'") + "'";
        }

        /// <summary>
        /// Runs cmdline unquoted on the supplied client and returns false when none is given. Blank
        /// stderr means success, with stdout in result; otherwise result gets stderr and false is
        /// returned. If connecting or running throws, result is left as passed in.
        /// </summary>
        public static bool sendCmdLine(string IP, string cmdline, ref string result, SshClient sshClient = null)
        {
            Boolean ResultBoolean = false;

            //check whether contains connection
            if (sshClient == null)
            {
                return false;
            }

            // 2.To check ssh connection whether is disconnected.
            try
            {
                if (sshClient.IsConnected == false)
                {
                    sshClient.Connect();
                }

                String sendCmd = cmdline;
                SshCommand sshCmd = sshClient.RunCommand(sendCmd);
                if (sendCmd.Equals("_quite;")) { return false; }

                if (String.IsNullOrWhiteSpace(sendCmd)) { return false; }

                if (!String.IsNullOrWhiteSpace(sshCmd.Error))
                {
                    result = sshCmd.Error;
                    ResultBoolean = false;
                }
                else
                {
                    result = sshCmd.Result;
                    ResultBoolean = true;
                }

                return ResultBoolean;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

}
