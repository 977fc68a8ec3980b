/*
 * Wraps a native USB library's vendor commands into typed reads and writes for a device that is
 * identified by an int handle. Every Get or Set helper repeats one pattern: check the connection,
 * connect if needed, allocate an unmanaged buffer with Marshal.AllocHGlobal, run one vendor
 * command, copy between the buffer and a managed array, and free the buffer on each return path.
 * Integer settings go through GetNOVAState and SetNOVAState as arrays of 50 ints. Strings go
 * through GetNOVAData, GetNOVALongData or NewGetNOVAData and are then decoded from several
 * length-prefixed or NUL-terminated layouts. No state is kept between calls; the handle passed in
 * is the only link.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DriveProBody
{
    /// <summary>
    /// The class has no access modifier, so it is internal to this assembly, and every member is
    /// static.
    /// </summary>
    class NvUSBcmd
    {
        /// <summary>
        /// The DLL is loaded on the first call to any of these entry points, so a missing file
        /// surfaces as DllNotFoundException at that call rather than at startup.
        /// </summary>
        [DllImport("NvUSB_x64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NvUSB_GetFirstAvailableDevice();

        [DllImport("NvUSB_x64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NvUSB_ConnectIsAvailable(int iDevice);

        [DllImport("NvUSB_x64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NvUSB_ConnectToDevice(int iDevice);

        /// <summary>
        /// The wrappers pass an unmanaged buffer they allocated, plus a byte count for nBytes. They
        /// treat a false return as failure and copy nothing back on that path.
        /// </summary>
        [DllImport("NvUSB_x64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NvUSB_VenderCmd_GetData(int iDevice, byte iCmd, IntPtr pData, uint nBytes);

        [DllImport("NvUSB_x64.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NvUSB_VenderCmd_SetData(int iDevice, byte iCmd, IntPtr pData, uint nBytes);

        /// <summary>
        /// Yields true when the handle is already connected or when a single connect attempt
        /// succeeds. Every transfer helper below repeats this same check.
        /// </summary>
        public static bool isNovaDevice(int DeviceHandle)
        {
            bool flag = false;
            int tmpHandle = DeviceHandle;
            // The assignment inside the condition keeps the first result, so NvUSB_ConnectToDevice
            // runs only when the availability check returns false.
            if (!(flag = NvUSB_ConnectIsAvailable(tmpHandle)))
            {
                flag = NvUSB_ConnectToDevice(tmpHandle);
            }

            return flag;
        }

        public static bool SetNOVAState(int DeviceHandle, byte state, int[] data)
        {
            int tmpHandle = DeviceHandle;
            // Each int takes 4 bytes, so a 50-int array gives a 200-byte buffer and a 200-byte
            // write.
            IntPtr buffer = Marshal.AllocHGlobal(data.Length * 4);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                // Marshal.Copy above lays the ints out in the process's native byte order, and
                // those raw bytes are what the device receives. The buffer is freed before either
                // return.
                if (NvUSB_VenderCmd_SetData(tmpHandle, state, buffer, (uint)(data.Length * 4)))
                {
                    Marshal.FreeHGlobal(buffer);
                    return true;
                }
            }
            Marshal.FreeHGlobal(buffer);
            return false;
        }

        /// <summary>
        /// This is the byte-array form of SetNOVAState: both the buffer size and the transfer
        /// length equal data.Length, and no terminator is added here.
        /// </summary>
        public static bool SetNOVAData(int DeviceHandle, byte state, byte[] data)
        {
            int tmpHandle = DeviceHandle;
            IntPtr buffer = Marshal.AllocHGlobal(data.Length);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                if (NvUSB_VenderCmd_SetData(tmpHandle, state, buffer, (uint)data.Length))
                {
                    Marshal.FreeHGlobal(buffer);
                    return true;
                }
            }
            Marshal.FreeHGlobal(buffer);
            return false;
        }

        /// <summary>
        /// Reads a single 4-byte value. Only 4 bytes are requested and only data[0] is filled,
        /// although the buffer is sized for the whole array. The other elements keep whatever the
        /// caller put in them.
        /// </summary>
        public static bool GetNOVAState(int DeviceHandle, byte state, ref int[] data)
        {
            int tmpHandle = DeviceHandle;
            IntPtr buffer = Marshal.AllocHGlobal(data.Length * 4);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                if (!NvUSB_VenderCmd_GetData(tmpHandle, state, buffer, 4))
                {
                    Marshal.FreeHGlobal(buffer);
                    return false;
                }
            }
            else
            {
                Marshal.FreeHGlobal(buffer);
                return false;
            }
            // Copying happens only on the success path; on failure, data is left exactly as it was
            // passed in.
            Marshal.Copy(buffer, data, 0, 1);
            Marshal.FreeHGlobal(buffer);
            return true;
        }

        /// <summary>
        /// Clears data first, so after a failed read the caller sees zeros rather than stale bytes.
        /// A successful read fills all data.Length bytes.
        /// </summary>
        public static bool GetNOVAData(int DeviceHandle, byte state, ref byte[] data)
        {
            int tmpHandle = DeviceHandle;
            IntPtr buffer = Marshal.AllocHGlobal(data.Length);
            Array.Clear(data, 0, data.Length);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                if (!NvUSB_VenderCmd_GetData(tmpHandle, state, buffer, (uint)data.Length))
                {
                    Marshal.FreeHGlobal(buffer);
                    return false;
                }
            }
            else
            {
                Marshal.FreeHGlobal(buffer);
                return false;
            }
            Marshal.Copy(buffer, data, 0, data.Length);
            Marshal.FreeHGlobal(buffer);
            return true;
        }

        /// <summary>
        /// Always reads 128 bytes whatever data.Length is, so data needs at least 128 elements for
        /// the copy at the end.
        /// </summary>
        public static bool GetNOVALongData(int DeviceHandle, byte state, ref byte[] data)
        {
            int tmpHandle = DeviceHandle;
            IntPtr buffer = Marshal.AllocHGlobal(128);
            Array.Clear(data, 0, data.Length);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                if (!NvUSB_VenderCmd_GetData(tmpHandle, state, buffer, 128))
                {
                    Marshal.FreeHGlobal(buffer);
                    return false;
                }
            }
            else
            {
                Marshal.FreeHGlobal(buffer);
                return false;
            }
            Marshal.Copy(buffer, data, 0, 128);
            Marshal.FreeHGlobal(buffer);
            return true;
        }

        /// <summary>
        /// Reads up to 255 bytes, decodes them as UTF-8 and cuts at the first NUL. A first byte
        /// equal to the length of the text after it is treated as a raw length prefix and dropped.
        /// For bytes 3,'a','b','c',0, length is 4 and 4-1 equals 3, so the result is "abc". For
        /// 'x','y',0, 2-1 is not 120, so the result is "xy".
        /// </summary>
        public static bool GetDevice_ByteDataToString(int DeviceHandle, byte state, out string OutputString)
        {
            byte cmd = state;
            byte[] iCMD = new byte[255];
            Array.Clear(iCMD, 0, iCMD.Length);
            if (GetNOVAData(DeviceHandle, cmd, ref iCMD))
            {
                string getString;
                string sCheck = System.Text.Encoding.UTF8.GetString(iCMD);
                // Relies on the reply holding a NUL within the 255 bytes. Without one, IndexOf
                // gives -1 and Substring throws ArgumentOutOfRangeException to the caller.
                int length = sCheck.IndexOf('\0');
                if (length - 1 != iCMD[0])
                {
                    getString = sCheck.Substring(0, length);
                }
                else
                {
                    getString = sCheck.Substring(1, length - 1);
                }
                OutputString = getString;
                return true;
            }
            else
            {
                OutputString = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Always reads 200 bytes whatever data.Length is, and unlike GetNOVAData it does not clear
        /// data first; data needs at least 200 elements.
        /// </summary>
        public static bool NewGetNOVAData(int DeviceHandle, byte state, ref byte[] data)
        {
            int tmpHandle = DeviceHandle;

            // The version string may be followed by zeros, so 200 bytes are read.
            IntPtr buffer = Marshal.AllocHGlobal(200);
            bool isDeviceConnecting = false;
            if (!(isDeviceConnecting = NvUSB_ConnectIsAvailable(tmpHandle)))
                isDeviceConnecting = NvUSB_ConnectToDevice(tmpHandle);
            if (isDeviceConnecting)
            {
                if (!NvUSB_VenderCmd_GetData(tmpHandle, state, buffer, 200))
                {
                    Marshal.FreeHGlobal(buffer);
                    return false;
                }
            }
            else
            {
                Marshal.FreeHGlobal(buffer);
                return false;
            }
            Marshal.Copy(buffer, data, 0, 200);
            Marshal.FreeHGlobal(buffer);
            return true;
        }

        /// <summary>
        /// Treats data[0] as an ASCII digit giving the text length, then decodes that many ASCII
        /// bytes after it: '5' (53) gives 53-48 = 5 bytes from index 1. A null array, a first byte
        /// below '0', or a count past the array end all throw. Each of these lands in the catch and
        /// yields an empty string.
        /// </summary>
        public static string DataToString(byte[] data)
        {
            try
            {
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                string getString = "";
                getString = ascii.GetString(data, 1, data[0] - 48);
                return getString;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads one int setting and returns -1 both on failure and for any value outside 0 to 15,
        /// so a reply of 16 also gives -1. iVal starts at 0, so a failed read is caught by
        /// isSuccess, not by the range test.
        /// </summary>
        public static int GetByteDataFromDevice(int DeviceHandle, byte cmd)
        {
            int[] iVal = new int[50];
            byte[] iCMD = new byte[50];
            iVal[0] = (int)0;
            iVal[1] = (int)0x0;
            bool isSuccess = GetNOVAState(DeviceHandle, cmd, ref iVal);
            if (iVal[0] < 0x0 || iVal[0] >= 16 || !isSuccess)
            {
                return -1;
            }
            else
                return iVal[0];
        }

        /// <summary>
        /// Works the same way as GetByteDataFromDevice but accepts 0 to 999. A group such as 250
        /// passes through, while 1000 or a negative value gives -1.
        /// </summary>
        public static int GetWirelessGroupFromDevice(int DeviceHandle, byte cmd)
        {
            int[] iVal = new int[50];
            byte[] iCMD = new byte[50];
            iVal[0] = (int)0;
            iVal[1] = (int)0x0;
            bool isSuccess = GetNOVAState(DeviceHandle, cmd, ref iVal);
            if (iVal[0] < 0x0 || iVal[0] >= 1000 || !isSuccess)
            {
                return -1;
            }
            else
                return iVal[0];
        }

        /// <summary>
        /// Sends value as the first of 50 ints, with the other 49 left at zero, so each write is
        /// 200 bytes. The unchecked cast keeps only the low byte of cmd, so 0x1FF sends command
        /// 0xFF.
        /// </summary>
        public static bool SetDataToDevice(int DeviceHandle, int cmd, int value)
        {
            int[] iVal = new int[50];
            byte[] iCMD = new byte[50];

            iVal[0] = value;
            iVal[1] = (int)0x0;
            return SetNOVAState(DeviceHandle, (byte)cmd, iVal);
        }

        /// <summary>
        /// Decodes a hex-text reply. Two characters give the length in UTF-16 code units, followed
        /// by four hex digits per code unit, high byte first.
        /// </summary>
        public static bool NewGetDevice_ByteDataToString(int DeviceHandle, byte Cmd, out string getString)
        {
            byte cmd = Cmd;
            byte[] iCMD = new byte[255];
            if (!NewGetNOVAData(DeviceHandle, cmd, ref iCMD))
            {
                getString = string.Empty;
                return false;
            }
            else
            {
                // Each length character maps '0'-'9' to 0-9 and 'a'-'g' to 10-16. Anything else,
                // including uppercase letters, becomes 0.
                if (iCMD[0] >= 0x30 && iCMD[0] <= 0x39)
                    iCMD[0] = (byte)(iCMD[0] - 0x30);
                else if (iCMD[0] >= 0x61 && iCMD[0] <= 0x67)
                    iCMD[0] = (byte)(iCMD[0] - 0x57);
                else
                    iCMD[0] = 0x00;

                if (iCMD[1] >= 0x61 && iCMD[1] <= 0x67)
                    iCMD[1] = (byte)(iCMD[1] - 0x57);
                else if (iCMD[1] >= 0x30 && iCMD[1] <= 0x39)
                    iCMD[1] = (byte)(iCMD[1] - 0x30);
                else
                    iCMD[1] = 0x00;

                string strTmp = "";
                // Example: "1a" gives 1*16 + 10 = 26 units, which needs 104 hex characters
                // starting at index 2. A length above 32 becomes 0 and yields an empty string,
                // which also keeps the 2 + 32*4 = 130 bytes read within the 200 fetched.
                int strLen = (int)iCMD[0] * 16 + iCMD[1];
                if (strLen > 32) strLen = 0;
                int i = 0;
                strTmp = System.Text.Encoding.UTF8.GetString(iCMD, 2, strLen * 4);

                byte[] iCMD2 = new byte[strLen * 2];
                // A group such as "0041" splits into high byte 0x00 and low byte 0x41, which are
                // stored low byte first because Encoding.Unicode is little-endian; the result is
                // 'A'. A non-hex character makes Convert.ToByte throw FormatException to the
                // caller.
                for (int k = 0; k < strLen * 4; k += 4)
                {
                    iCMD2[i + 1] = Convert.ToByte(strTmp.Substring(k, 2), 16);
                    iCMD2[i] = Convert.ToByte(strTmp.Substring(k + 2, 2), 16);
                    i += 2;
                }
                string nameStr = System.Text.Encoding.Unicode.GetString(iCMD2);
                getString = nameStr;

                return true;
            }
        }

        /// <summary>
        /// Sends the UTF-8 bytes of str as they are, with no length prefix and no terminating zero,
        /// so "é" goes out as the two bytes 0xC3 0xA9.
        /// </summary>
        public static bool SetDevice_StringToByteData(int DeviceHandle, string str, byte Cmd)
        {
            byte cmd = Cmd;
            char[] oArr = new char[200];
            byte[] data = new byte[150];
            int iNum = str.Length;
            data = System.Text.Encoding.UTF8.GetBytes(str);
            return SetNOVAData(DeviceHandle, cmd, data);
        }

        /// <summary>
        /// Sends one byte per char followed by a trailing 0, so "AB" becomes 0x41 0x42 0x00.
        /// Convert.ToByte throws OverflowException for any char above 255, so only text in that
        /// range can be sent this way.
        /// </summary>
        public static bool NewSetDevice_StringToByteData(int DeviceHandle, string str, byte Cmd)
        {
            byte cmd = Cmd;
            char[] oArr = new char[200];
            int iNum = str.Length;
            oArr = str.ToArray<char>();
            byte[] data = new byte[oArr.Length + 1];
            for (int i = 0; i < oArr.Length; i++)
            {
                data[i] = Convert.ToByte(oArr[i]);
            }
            data[oArr.Length] = 0x00;
            return SetNOVAData(DeviceHandle, cmd, data);
        }

        /// <summary>
        /// Decodes a UTF-8 reply that may start with a decimal length of two digits, one digit, or
        /// none.
        /// </summary>
        public static bool GetDevice_UTF8StringWithLength(int DeviceHandle, byte Cmd, out string OutputString)
        {
            byte cmd = Cmd;
            byte[] iCMD = new byte[255];
            Array.Clear(iCMD, 0, iCMD.Length);
            string getString = string.Empty;
            if (GetNOVAData(DeviceHandle, cmd, ref iCMD))
            {
                string sCheck = System.Text.Encoding.UTF8.GetString(iCMD);
                int length = sCheck.IndexOf('\0');
                // An empty reply, with its NUL at index 0, is fetched again through the 128-byte
                // read in GetDevice_ByteDataToLongString.
                if (length == 0)
                {
                    return GetDevice_ByteDataToLongString(DeviceHandle, Cmd, out OutputString);
                }
                else
                {
                    int num = 2;
                    bool result = true;
                    // Tries a two-digit prefix first, then one digit, using the FormatException
                    // from int.Parse to step down. "05hello" parses "05"; "5hello" fails on "5h"
                    // and falls back to "5".
                    try
                    {
                        int.Parse(sCheck.Substring(0, 2));
                    }
                    catch (FormatException)
                    {
                        num = 1;
                        result = false;
                        try
                        {
                            result = true;
                            int.Parse(sCheck.Substring(0, 1));
                        }
                        catch (FormatException)
                        {
                            num = 0;
                            result = false;
                        }
                    }
                    if (result)
                    {
                        // The prefix is dropped only when it matches the text length up to the
                        // NUL. For "05hello", length is 7 and 7-2 = 5, giving "hello". In case 2 a
                        // mismatch still tries the one-digit reading, so "23a" (length 3, 3-1 = 2)
                        // gives "3a". Otherwise the whole text up to the NUL is returned.
                        switch (num)
                        {
                            case 2:
                                if (length - 2 == int.Parse(sCheck.Substring(0, 2)))
                                {
                                    getString = sCheck.Substring(2, length - 2);
                                }
                                else if (length - 1 == int.Parse(sCheck.Substring(0, 1)))
                                {
                                    getString = sCheck.Substring(1, length - 1);
                                }
                                else
                                {
                                    getString = sCheck.Substring(0, length);
                                }
                                break;
                            case 1:
                                if (length - 1 == int.Parse(sCheck.Substring(0, 1)))
                                {
                                    getString = sCheck.Substring(1, length - 1);
                                }
                                else
                                {
                                    getString = sCheck.Substring(0, length);
                                }
                                break;
                            case 0:
                            default:
                                getString = sCheck.Substring(0, length);
                                break;
                        }
                    }
                    else
                    {
                        OutputString = sCheck.Substring(0, length);
                        return true;
                    }
                    OutputString = getString;
                    return true;
                }
            }
            else
            {
                OutputString = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Applies the same prefix rule as GetDevice_ByteDataToString to a 128-byte read, but
        /// ignores the result of GetNOVALongData. A failed read leaves iCMD all zeros, so length is
        /// 0, 0-1 differs from iCMD[0], and the method returns true with an empty string. Only an
        /// exception, such as there being no NUL in the 128 bytes, gives false.
        /// </summary>
        public static bool GetDevice_ByteDataToLongString(int DeviceHandle, byte state, out string OutputString)
        {
            try
            {
                byte cmd = state;
                byte[] iCMD = new byte[128];
                Array.Clear(iCMD, 0, iCMD.Length);
                GetNOVALongData(DeviceHandle, cmd, ref iCMD);
                string getString;
                string sCheck = System.Text.Encoding.UTF8.GetString(iCMD);
                int length = sCheck.IndexOf('\0');
                if (length - 1 != iCMD[0])
                {
                    getString = sCheck.Substring(0, length);
                }
                else
                {
                    getString = sCheck.Substring(1, length - 1);
                }
                OutputString = getString;
                return true;
            }
            catch
            {
                OutputString = string.Empty;
                return false;
            }

        }
    }
}
