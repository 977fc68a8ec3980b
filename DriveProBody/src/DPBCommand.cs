/*
 * Turns a device model name and firmware version string into a small command-version index, and
 * holds per-model tables of numeric vendor command codes. CommandVersion trims the version string
 * and converts it with calculateVer into major*10000 + minor*100 + patch. It then walks that
 * model's ascending cut-version list in dicCutVersion to find the last cut the firmware has
 * reached. Nested enums give each command name its code for one model and table generation.
 * CreateUSBVendorCmd reflects over the enum names listed in ModelCmd and fills dicCurModelNum with
 * one name-to-code dictionary per enum, plus model-specific extras. All state is static, and
 * dicCurModelNum stays empty until CreateUSBVendorCmd has run.
 */
using System;
using System.Collections.Generic;

namespace DriveProBody
{
    /// <summary>
    /// Every member is static, so all callers share one copy of each table. CreateUSBVendorCmd
    /// finds the nested enums through reflection by the exact strings in ModelCmd. Renaming an enum
    /// without changing its ModelCmd string therefore ends that build when the loop reaches the
    /// renamed entry.
    /// </summary>
    public class DPBCommand
    {
        /// <summary>
        /// Cut-version lists per model, each ascending in the numbers calculateVer gives them.
        /// CommandVersion returns the position of the last entry not above the firmware version, so
        /// inserting an entry shifts the index returned for every later firmware of that model.
        /// Every list starts with 0.0.01 (value 1), which any parsable non-zero version passes, so
        /// a known model with a valid version gets at least index 0. Keys are matched
        /// case-sensitively. Each entry must parse in calculateVer, or CommandVersion returns 0
        /// once its loop reaches that entry.
        /// </summary>
        internal static Dictionary<string, string[]> dicCutVersion = new Dictionary<string, string[]>
        {
            {"DPB10" , new string[] {"0.0.01", "1.4.00", "1.5.00", "1.7.00"} },
            {"DPB20" , new string[] {"0.0.01", "1.2.00", "1.3.99", "1.6.01"} },
            {"DPB52" , new string[] {"0.0.01", "1.3.00", "1.4.01", "1.7.04"} },
            {"DPB30A", new string[] {"0.0.01", "1.0.00", "1.6.00", "1.7.00", "1.10.00", "1.10.01","1.13.0"} }, //1.13.0 include DPB30B
            {"DPB10B", new string[] {"0.0.01", "1.0.0"} },
            {"DPB60A", new string[] {"0.0.01", "1.0.00", "1.1.00","1.1.02", "1.3.0"} }, //1.10.0 include DPB60B
            {"DB5012", new string[] {"0.0.01", "1.0.0", "1.3.2"} },
            {"DB5013", new string[] {"0.0.01"} },
            {"DB5031", new string[] {"0.0.01", "1.1.0","1.3.0"} }, //1.13.0 include DB5034
            {"DB5032", new string[] {"0.0.01", "1.0.2"} },
            {"DB5033", new string[] {"0.0.01", "1.6.1"} },
            {"DB5034", new string[] {"0.0.01"} },
            {"DB5051", new string[] {"0.0.01", "1.1.0" } }, //DB5051 & DB6051
            {"DB5052", new string[] {"0.0.01", "1.0.2" } }, //DB5052 & DB6052
            {"DB5060", new string[] {"0.0.01", "1.4.1" } },
            {"DB5070", new string[] {"0.0.01", "1.0.1" } }, //1.0.1 include DB5070
            {"DB5071", new string[] {"0.0.01"} }
        };


        /// <summary>
        /// This table used to cacluate "Command Version". By compare the "Cut Version", we can get the "Command Version" of each model.
        /// </summary>
        public static int CommandVersion(string model, string version)
        {
            //For Customized Firmware
            if (version.Contains("I0822"))
                return 822;

            //Case-0: Remove the 3rd, Ex: 0.0.31.0
            if (version.Length - version.Replace(".", string.Empty).Length > 2)
            {
                version = version.Substring(0, version.LastIndexOf("."));
            }
            //Case-1: To digital version.
            int VerDigital = DPBCommand.calculateVer(version);
            // calculateVer yields -1 on a parse failure and 0 for an all-zero version such as
            // 0.0.00; both map to 0 here. A valid firmware at the first cut also gets index 0, so
            // the return value alone cannot tell a failure from that index.
            if (VerDigital <= 0) return 0; //Get digital version fail.

            //Case-2: Unknown Model
            if (!DPBCommand.dicCutVersion.TryGetValue(model, out string[] CutVers))
                return 0;

            // A fresh list is built on every call only so FindIndex can be used below. The shared
            // array in dicCutVersion is read but not changed.
            List<string> listCutVer = new List<string>(CutVers);
            // Stays 0 until a cut is reached. Because the first cut of every list is 0.0.01, any
            // positive VerDigital sets it on the first pass of the loop.
            int result = 0;

            //Case-3: Searching
            foreach (string cutver in listCutVer)
            {
                // Each cut string is parsed again on every call. This conversion is what gives the
                // comparison its numeric order: 1.10.00 becomes 11000, above 1.7.00 at 10700,
                // although as text it would sort lower.
                int cutverInt = DPBCommand.calculateVer(cutver);
                // A malformed table entry aborts the whole lookup with 0, throwing away any index
                // already found for earlier entries.
                if (cutverInt <= 0) return 0; //Some Cut Version are incorrect

                // Cuts are compared in list order, and equality counts as reached. The else branch
                // stops at the first cut above the firmware, so each list must stay ascending or
                // later, lower cuts are never checked. Example for DPB10 with firmware 1.5.3
                // (10503): cuts 1, 10400 and 10500 are reached and 10700 is not, so 2 is returned.
                // For DPB20, 1.3.99 (10399) equals its third cut and also gives 2.
                if (VerDigital >= cutverInt)
                {
                    // FindIndex returns the first position holding an equal string, which is the
                    // loop position as long as the list has no repeated entries. A repeated string
                    // would report the earlier index.
                    result = listCutVer.FindIndex(s => s == cutver);
                }
                else
                    return result;
            }
            // Reached when the firmware is at or above every cut, giving the last index. For
            // DPB10, 1.8.0 (10800) passes 1.7.00 (10700) and returns 3.
            return result;
        }


        /// <summary>
        /// Calculate "Cut Version (ex:0.0.1)" to digital version (ex: 101)
        /// </summary>
        public static int calculateVer(string version)
        {
            //Case-0: Remove the 3rd, Ex: 0.0.31.0
            if (version.Length - version.Replace(".", string.Empty).Length > 2)
                version = version.Substring(0, version.LastIndexOf("."));
            //Case-1: Ignore the prefix "_" (Ex:1.0.8_1(BK))
            else if (version.Contains("_"))
                version = version.Substring(0, version.LastIndexOf("_"));


            // By here the string should hold exactly two dots. The underscore cut runs only in the
            // else branch: 1.0.8_1(BK) is cut at its last underscore to 1.0.8 (10008), but a
            // string with three dots and an underscore is cut only at its last dot. A null version
            // throws at the Length call above, outside the try, so it reaches the caller as an
            // exception rather than -1.
            int result = 0;
            string cutVerStr = version;

            //Case-2: Get digital version
            int startIdx = 0;
            // Position of the first dot, or -1 when there is none. A -1 makes the first Substring
            // length negative and throws inside the try, so a dotless string such as 10 yields -1.
            int endIdx = version.IndexOf(".");
            try
            {
                // Major field, everything before the first dot. int.Parse throws on letters, so
                // 1a.0.0 ends in the catch. A leading minus is accepted and makes the total
                // negative, which CommandVersion treats like a failure.
                cutVerStr = version.Substring(startIdx, endIdx - startIdx);
                // Major is weighted 10000, so 1.4.00 contributes 10000 here.
                result = int.Parse(cutVerStr) * 10000;

                startIdx = endIdx + 1;
                // The second dot is searched from just past the first. With only one dot this is
                // -1, the next Substring gets a negative length and throws, so 1.4 yields -1
                // rather than 10400.
                endIdx = version.IndexOf(".", endIdx + 1);
                cutVerStr = version.Substring(startIdx, endIdx - startIdx);
                // Minor field weighted 100: 1.4.00 adds 400, making 10400 so far. Minor and patch
                // must each stay below 100 for the numbers to keep version order; 1.100.0 gives
                // 20000, the same as 2.0.0.
                result += int.Parse(cutVerStr) * 100;

                // Patch is the rest after the second dot, added unweighted: 1.4.00 gives 10400 and
                // 0.0.01 gives 1, since leading zeros do not change the value. An empty rest, as
                // in 1.4., throws and gives -1. So does a rest still holding an underscore:
                // 1.0.8_1_x is cut only to 1.0.8_1, and the patch 8_1 does not parse.
                cutVerStr = version.Substring(endIdx + 1);
                result += int.Parse(cutVerStr);
            }
            catch
            {
                // Every exception from Substring or int.Parse, including overflow of a very long
                // field, becomes -1, so the caller cannot see which step failed.
                result = -1; //Version parsing exception
            }
            // -1 on failure; otherwise the weighted sum, which is non-negative for non-negative
            // fields. 0.0.0 yields 0, which CommandVersion also treats as a failure.
            return result;
        }



        /// <summary>
        /// Supported Device Model of Driver Pro Body
        /// </summary>
        public static string[] SupportedDeviceModel = new string[] {
            "DPB10", "DPB20", "DPB52", "DPB30A", "DPB10B", "DPB60A", "DB5012", "DB5013", "DB5031", "DB5032", "DB5033", "DB5034", "DB5051", "DB5052", "DB5060", "DB5070", "DB5071"
        };


        /// <summary>
        /// Archive name per model, built as FW plus the model key plus .zip for every entry. The 17
        /// keys here match SupportedDeviceModel and dicCutVersion one to one. A model added to one
        /// of these tables needs an entry in each of the others for lookups by the same key to
        /// succeed.
        /// </summary>
        public static Dictionary<string, string> dicFWZipFileName = new Dictionary<string, string>{
            {"DPB10", "FWDPB10.zip"},
            {"DPB20", "FWDPB20.zip"},
            {"DPB52", "FWDPB52.zip"},
            {"DPB30A", "FWDPB30A.zip"},
            {"DPB10B", "FWDPB10B.zip"},
            {"DPB60A", "FWDPB60A.zip"},
            {"DB5012", "FWDB5012.zip"},
            {"DB5013", "FWDB5013.zip"},
            {"DB5031", "FWDB5031.zip"},
            {"DB5032", "FWDB5032.zip"},
            {"DB5033", "FWDB5033.zip"},
            {"DB5034", "FWDB5034.zip"},
            {"DB5051", "FWDB5051.zip"},
            {"DB5052", "FWDB5052.zip"},
            {"DB5060", "FWDB5060.zip"},
            {"DB5070", "FWDB5070.zip"},
            {"DB5071", "FWDB5071.zip"}
        };

        /// <summary>
        /// Image name per model, FW plus the key plus .bin, with one exception: DPB30A maps to
        /// FWDPB30.bin without the trailing A. So for that model the file name cannot be derived
        /// from the key.
        /// </summary>
        public static Dictionary<string, string> dicFWBinFileName = new Dictionary<string, string>{
            {"DPB10", "FWDPB10.bin"},
            {"DPB20", "FWDPB20.bin"},
            {"DPB52", "FWDPB52.bin"},
            {"DPB30A", "FWDPB30.bin"},
            {"DPB10B", "FWDPB10B.bin"},
            {"DPB60A", "FWDPB60A.bin"},
            {"DB5012", "FWDB5012.bin"},
            {"DB5013", "FWDB5013.bin"},
            {"DB5031", "FWDB5031.bin"},
            {"DB5032", "FWDB5032.bin"},
            {"DB5033", "FWDB5033.bin"},
            {"DB5034", "FWDB5034.bin"},
            {"DB5051", "FWDB5051.bin"},
            {"DB5052", "FWDB5052.bin"},
            {"DB5060", "FWDB5060.bin"},
            {"DB5070", "FWDB5070.bin"},
            {"DB5071", "FWDB5071.bin"}
        };


        #region Command Enumuration per Version per Model

        /// <summary>
        /// Smallest DPB10 table, with five commands. Codes in the DPB10, DPB20 and DPB52 families
        /// lie between 1 and 85, the DPB30A tables start at 80, and the later hex tables start at
        /// 0x00. A bare number therefore means something only together with the table it came from.
        /// </summary>
        public enum DPB10Cmd_0
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error for 0.0.0.0/0.0.1.0 (Start from 0.0.2.0), It's "Cut Version" is 1.4.0
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,
            /// <summary>
            /// Only the DPB10 tables name code 8; the DPB20 and DPB52 tables leave it out.
            /// </summary>
            DPB_GetPersonalStamp = 8
        }

        /// <summary>
        /// Adds the storage, password, settings and device-query commands to the DPB10Cmd_0 set,
        /// keeping the same codes for every shared name.
        /// </summary>
        public enum DPB10Cmd_1
        {
            //Ver:1.4.0 Core:1.32.1
            //For FW-Version Error
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error for 0.0.0.0/0.0.1.0 (Start from 0.0.2.0), It's "Cut Version" is 1.4.0
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,
            DPB_GetPersonalStamp = 8,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            /// <summary>
            /// Present here but not in DPB10Cmd_2 or DPB10Cmd_3, which carry DPB_UNICODE_USERLABEL
            /// at 69 instead. A name lookup for DPB_USERLABEL in the dictionaries built from those
            /// later tables finds nothing.
            /// </summary>
            DPB_USERLABEL = 56,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            /// <summary>
            /// The DPB10 tables keep DPB_IRSWITCH at 66; the DPB20 and DPB52 tables have no name
            /// for 66.
            /// </summary>
            DPB_IRSWITCH = 66,
            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68
        }


        /// <summary>
        /// Differs from DPB10Cmd_1 by dropping DPB_USERLABEL, renaming the code 51 entry and adding
        /// the LED, Unicode label, reset and buzzer commands between 65 and 73.
        /// </summary>
        public enum DPB10Cmd_2
        {
            //For FW Version Error
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error for 0.0.0.0/0.0.1.0 (Start from 0.0.2.0), It's "Cut Version" is 1.4.0
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,
            DPB_GetPersonalStamp = 8,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            /// <summary>
            /// Same code as DPB_SET_PWDCHECK in DPB10Cmd_1, under a different name. dicCurModelNum
            /// is keyed by name, and CreateUSBVendorCmd adds no DPB_SET_PWDCHECK key for DPB10. A
            /// search for DPB_SET_PWDCHECK in the DPB10Cmd_2 or DPB10Cmd_3 dictionary therefore
            /// misses.
            /// </summary>
            GET_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,
            DPB_IRSWITCH = 66,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            /// <summary>
            /// Shares 71 with DPB_RESETPWDCHECK. When CreateUSBVendorCmd reads this enum, both
            /// elements for 71 give the same name from ToString. Only one of the two names is
            /// stored, the other pass is logged as a duplicate, and the enum does not fix which
            /// name is kept.
            /// </summary>
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73
        }

        /// <summary>
        /// DPB10Cmd_2 plus the metadata codes 75 and 76 and the voice codes 80 and 81. DPB10 has
        /// four tables here and four cut versions in dicCutVersion.
        /// </summary>
        public enum DPB10Cmd_3
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error for 0.0.0.0/0.0.1.0 (Start from 0.0.2.0), It's "Cut Version" is 1.4.0
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,
            DPB_GetPersonalStamp = 8,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            GET_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,
            DPB_IRSWITCH = 66,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //----
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76,
            /// <summary>
            /// In this family 80 and 81 are voice commands, whereas in the DPB30A tables 80 is
            /// DPB_RESOLUTION and 81 DPB_VIDEOLOOPRECORD. The same number means different commands
            /// per model.
            /// </summary>
            DPB_VOICE_RECORDING = 80,
            DPB_VOICE_SAMPLERATE = 81
        }



        /// <summary>
        /// First DPB20 table. Unlike DPB10, it has no DPB_GetPersonalStamp and no DPB_IRSWITCH, and
        /// it adds DPB_LOCK_CARD at 45. CreateUSBVendorCmd also adds DPB_SET_PASSWORD as 43 and
        /// DPB_FW_UPGRADE as 5 to every DPB20 dictionary.
        /// </summary>
        public enum DPB20Cmd_0
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_USERLABEL = 56,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68
        }


        /// <summary>
        /// Drops DPB_USERLABEL from DPB20Cmd_0 and adds LED at 65, the 69 to 73 commands and the
        /// metadata codes 75 and 76.
        /// </summary>
        public enum DPB20Cmd_1
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            /// <summary>
            /// Same alias of 71 as in the DPB10 tables, with the same result: the dictionary built
            /// from this enum keeps only one of the two names.
            /// </summary>
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //---
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76
        }


        /// <summary>
        /// DPB20Cmd_1 plus watermark at 79, the voice codes 80 and 81, and DPB_LOCKABLE at 82.
        /// </summary>
        public enum DPB20Cmd_2
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,
            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //----
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76,
            DPB_WATERMARK = 79,

            DPB_VOICE_RECORDING = 80,
            DPB_VOICE_SAMPLERATE = 81,

            DPB_LOCKABLE = 82
        }


        /// <summary>
        /// DPB20Cmd_2 plus DPB_BATTERYLEVEL at 85; no other member differs between the two tables.
        /// </summary>
        public enum DPB20Cmd_3
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,
            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //----
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76,
            DPB_WATERMARK = 79,

            DPB_VOICE_RECORDING = 80,
            DPB_VOICE_SAMPLERATE = 81,

            DPB_LOCKABLE = 82,

            DPB_BATTERYLEVEL = 85
        }



        /// <summary>
        /// For Cut Version 0.0.1.0
        /// </summary>
        public enum DPB30ACmd_1
        {
            /// <summary>
            /// DPB30A tables use their own code space, starting at 80 (0x50) with DPB_RESOLUTION,
            /// so the low codes of the DPB10, DPB20 and DPB52 tables have no names here. One
            /// DPB_SYNC_DATETIME code stands where those tables have separate date and time codes.
            /// </summary>
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            /// <summary>
            /// Names without the DPB_ prefix are stored in dicCurModelNum exactly as written, so
            /// lookups must use WaterMark_Width, not a prefixed form.
            /// </summary>
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            WaterMark_Height_second = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,
                       
            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            /// <summary>
            /// Here DPB_CUSTOMIZEDPWDCHECK has its own code, 136, and no alias, unlike the DPB10,
            /// DPB20 and DPB52 tables where it shares 71.
            /// </summary>
            DPB_CUSTOMIZEDPWDCHECK = 136
        }


        /// <summary>
        /// For Cut Version 0.0.2.0
        /// </summary>
        public enum DPB30ACmd_2
        {
            /// <summary>
            /// Same as DPB30ACmd_1 plus DPB_GYROSTATUS at 115, DPB_CMDLOCK at 150 and
            /// DPB_PRODUCT_UUID at 172.
            /// </summary>
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            WaterMark_Height_second = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_GYROSTATUS = 115,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,

            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            DPB_CUSTOMIZEDPWDCHECK = 136,

            DPB_CMDLOCK = 150, /*0x96*/
            DPB_PRODUCT_UUID = 172 /*0xac*/
        }

 
        /// <summary>
        /// For Cut Version 1.0.0.0
        /// </summary>
        public enum DPB30ACmd_3
        {
            /// <summary>
            /// Adds the team-sync codes 116 and 117 and DPB_LOCKABLE at 130 to DPB30ACmd_2.
            /// CreateUSBVendorCmd gives every DPB30A dictionary DPB_IS_ENCRYPT 130 and
            /// DPB_SET_PWDCHECK 131. 131 is DPB_GET_PWDCHECK in all DPB30A tables, and from this
            /// table on 130 is also DPB_LOCKABLE, so those dictionaries map two names to each
            /// number.
            /// </summary>
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            WaterMark_Height_second = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_GYROSTATUS = 115,
            DPB_TEAMSYNC = 116,
            DPB_TEAMSYNC_GROUP = 117,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,

            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/
            DPB_LOCKABLE = 130, /*0x82*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            DPB_CUSTOMIZEDPWDCHECK = 136,

            DPB_CMDLOCK = 150, /*0x96*/
            DPB_PRODUCT_UUID = 172 /*0xac*/
        }


        /// <summary>
        /// For Cut Version 1.0.0.5
        /// </summary>
        public enum DPB30ACmd_4
        {
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            /// <summary>
            /// Takes 102, which DPB30ACmd_1 to DPB30ACmd_3 assign to WaterMark_Height_second. That
            /// name is absent from this table onward, so the same number means a different command
            /// depending on which DPB30A table is used.
            /// </summary>
            DPB_FILEFORMAT = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_GYROSTATUS = 115,
            DPB_TEAMSYNC = 116,
            DPB_TEAMSYNC_GROUP = 117,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,

            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/
            DPB_LOCKABLE = 130, /*0x82*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            DPB_CUSTOMIZEDPWDCHECK = 136,

            DPB_CMDLOCK = 150, /*0x96*/
            DPB_PRODUCT_UUID = 172 /*0xac*/
        }


        /// <summary>
        /// For Cut Version 1.0.0.7
        /// </summary>
        public enum DPB30ACmd_5
        {
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            DPB_FILEFORMAT = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_GYROSTATUS = 115,
            DPB_TEAMSYNC = 116,
            DPB_TEAMSYNC_GROUP = 117,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,

            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/
            DPB_LOCKABLE = 130, /*0x82*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            DPB_CUSTOMIZEDPWDCHECK = 136,

            /// <summary>
            /// New in this table together with the buzzer, vibrator and buffer-audio codes 141 to
            /// 143; the earlier DPB30A tables name nothing above 136 except 150 and 172.
            /// </summary>
            DPB_LED = 140, /*0x8c*/
            DPB_BUZZERSWITCH = 141, /*0x8d*/
            DPB_VIBRATOR = 142, //0x8e
            DPB_BUFFERAUDIO = 143, /*0x8f*/

            DPB_CMDLOCK = 150, /*0x96*/
            DPB_PRODUCT_UUID = 172 /*0xac*/
        }


        /// <summary>
        /// For Cut Version 1.0.0.F (DB60B)
        /// </summary>
        public enum DPB30ACmd_6
        {
            DPB_RESOLUTION = 80, /*0x50*/
            DPB_VIDEOLOOPRECORD = 81, /*0x51*/
            DPB_VIDEOLENGTH = 82,
            DPB_BUFFERLENGTH = 83,
            DPB_MICROPHONE = 84,

            DPB_STEALTH = 85, /*0x55*/
            DPB_IRSWITCH = 86,
            DPB_VIDEOSTAMP = 87,
            DPB_UTF8_USERLABEL = 88,
            DPB_LIGHTFREQ = 89,

            DPB_EIS = 90, /*0x5A*/
            DPB_SYNC_DATETIME = 91,
            DPB_DATEFORMAT = 92,
            DPB_TIMEFORMAT = 93,
            DPB_INFORMATION = 94,

            DPB_ISCHARGING = 95, /*0x5F*/
            DPB_STATUS = 96,
            DPB_FWVERSION = 97,
            DPB_WATERMARK = 98,
            WaterMark_Width = 99,

            WaterMark_Height = 100, /*0x64*/
            WaterMark_Width_second = 101,
            DPB_FILEFORMAT = 102,
            WaterMark_Raw = 103,
            DPB_RECORDINGMODE = 104,

            DPB_HWKEY_RESET = 105, /*0x69*/

            DPB_IMAGEFLIP = 108,
            DPB_BATTERYCAPACITY = 109, /*0x6D*/

            DPB_META_CATEGORY = 111,
            DPB_META_USERID = 112,

            DPB_GYROSTATUS = 115,
            DPB_TEAMSYNC = 116,
            DPB_TEAMSYNC_GROUP = 117,

            DPB_VOICE_RECORDING = 118,
            DPB_VOICE_SAMPLERATE = 119,

            DPB_FORMAT_1 = 120, /*0x78*/
            DPB_RESET = 121, /*0x79*/
            DPB_RESETALL = 122,

            DPB_REBOOT = 123,
            DPB_FINDDEVICE = 124,

            STM8SUpgrade = 125, /*0x7D*/
            DPB_LOCKABLE = 130, /*0x82*/

            DPB_GET_PWDCHECK = 131, /*0x83*/
            DPB_SET_PASSWORD = 132,
            DPB_HIDDENSTORAGE = 133,
            DPB_UNLOCK_READONLY = 134,

            RestoreFormatLockVersion = 135,
            DPB_CUSTOMIZEDPWDCHECK = 136,

            DPB_LED = 140, /*0x8c*/
            DPB_BUZZERSWITCH = 141, /*0x8d*/
            DPB_VIBRATOR = 142, //0x8e
            DPB_BUFFERAUDIO = 143, /*0x8f*/

            DPB_CMDLOCK = 150, /*0x96*/
            DPB_PRODUCT_UUID = 172, /*0xac*/
            /// <summary>
            /// The only difference from DPB30ACmd_5. 0xE1 is also DPB_WEBCAM in many later hex
            /// tables, one of the few codes that keeps its name across model families.
            /// </summary>
            DPB_WEBCAM = 225 /*0xE1*/
        }



        /// <summary>
        /// Same names and codes as DPB20Cmd_0. DPB52Cmd_2 and DPB52Cmd_3 also match DPB20Cmd_2 and
        /// DPB20Cmd_3, and CreateUSBVendorCmd gives DPB52 the same two extras as DPB20.
        /// </summary>
        public enum DPB52Cmd_0
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_USERLABEL = 56,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68
        }


        /// <summary>
        /// Unlike DPB20Cmd_1, this table stops at DPB_RESET and lacks the metadata codes 75 and 76,
        /// so those names are missing from its dictionary.
        /// </summary>
        public enum DPB52Cmd_1
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73
        }


        public enum DPB52Cmd_2
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,
            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //----
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76,
            DPB_WATERMARK = 79,

            DPB_VOICE_RECORDING = 80,
            DPB_VOICE_SAMPLERATE = 81,

            DPB_LOCKABLE = 82
        }


        public enum DPB52Cmd_3
        {
            DPB_SYNCDATE = 1,
            DPB_SYNCTIME = 2,

            //FW Version Error
            DPB_FWVersion_Old = 4,

            DPB_REBOOT = 5,

            DPB_FORMAT_AND_REBOOT = 25,
            DPB_UNLOCK_READONLY = 29,
            DPB_IS_ENCRYPT = 30,
            DPB_MODEL = 40,
            DPB_STATUS = 41,

            DPB_HIDDENSTORAGE = 42,
            DPB_GET_PWDCHECK = 43,
            DPB_IS_PAIRED = 44,
            DPB_LOCK_CARD = 45,

            DPB_CLEAN = 47,
            DPB_FORMAT = 49,
            DPB_SET_PWDCHECK = 51,

            DPB_UID = 52,
            DPB_FWVERSION = 53,
            DPB_RESOLUTION = 54,

            DPB_VIDEOSTAMP = 55,
            DPB_MICROPHONE = 57,

            DPB_DATEFORMAT = 58,
            DPB_TIMEFORMAT = 59,
            DPB_LIGHTFREQ = 60,

            DPB_ISCHARGING = 61,
            DPB_FORMAT_1 = 62,
            DPB_RESETALL = 63,

            DPB_FINDDEVICE = 64,
            DPB_LED = 65,

            DPB_VIDEOLOOPRECORD = 67,
            DPB_VIDEOLENGTH = 68,
            DPB_UNICODE_USERLABEL = 69,
            DPB_RESETPWDMODEL = 70,

            DPB_RESETPWDCHECK = 71,
            DPB_CUSTOMIZEDPWDCHECK = 71,
            DPB_BUZZERSWITCH = 72,
            DPB_RESET = 73,
            //----
            DPB_META_CATEGORY = 75,
            DPB_META_USERID = 76,
            DPB_WATERMARK = 79,

            DPB_VOICE_RECORDING = 80,
            DPB_VOICE_SAMPLERATE = 81,

            DPB_LOCKABLE = 82,

            DPB_BATTERYLEVEL = 85
        }


        //----DPB60A & NVT

        public enum DB5012Cmd_0
        {
            /// <summary>
            /// The hex tables from here on form another code space starting at 0x00: DPB_RESOLUTION
            /// is 0x00 here, 80 in DPB30A and 54 in the DPB10 family. Gaps such as 0x03 and 0x05
            /// have no name in this table, though some later hex tables assign them.
            /// </summary>
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,

            DPB_MICROPHONE = 0x04,

            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYADCVALUE = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            //DB6012
            DPB_LED = 0x21,
            /// <summary>
            /// The DB5012, DB5013 and DPB10B tables put LED and buzzer at 0x21 and 0x22. The DB5031
            /// tables and the later hex tables use 0x2f and 0x30 for the same names.
            /// </summary>
            DPB_BUZZERSWITCH = 0x22,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BATTERYLEVEL = 0x34,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,

            DPB_FINDDEVICE = 0x4a,
            /// <summary>
            /// Reboot is 0x4d in the DB5012 and DB5013 tables, whereas the DB5031 family uses 0x49
            /// for reboot and 0x4d for DPB_FW_UPGRADE. CreateUSBVendorCmd adds DPB_FW_UPGRADE here
            /// as 77, which is 0x4d, so both names carry one code.
            /// </summary>
            DPB_REBOOT = 0x4d

        }


        /// <summary>
        /// Same names and codes as DB5012Cmd_0.
        /// </summary>
        public enum DB5012Cmd_1
        {			
            DPB_RESOLUTION = 0x00,
			DPB_VIDEOLOOPRECORD = 0x01,
			DPB_VIDEOLENGTH = 0x02,
			
			DPB_MICROPHONE = 0x04,
			
			DPB_IRSWITCH = 0x06,
			DPB_VIDEOSTAMP = 0x07,
			DPB_UTF8_USERLABEL = 0x08,
			DPB_LIGHTFREQ = 0x09,
			
			DPB_SYNC_DATETIME_STRING = 0x0b,
			DPB_DATEFORMAT = 0x0c,
			DPB_TIMEFORMAT = 0x0d,
			DPB_INFORMATION = 0x0e,
			DPB_ISCHARGING = 0x0f,
			
			DPB_STATUS = 0x10,
			
			DPB_FWVERSION = 0x11,      
			DPB_WATERMARK = 0x12,

			DPB_HWKEY_RESET = 0x19,
			
			DPB_BATTERYADCVALUE = 0x1d,
			
			DPB_META_CATEGORY = 0x1f,
			DPB_META_USERID = 0x20,

            //DB6012
            DPB_LED = 0x21,
            DPB_BUZZERSWITCH = 0x22,
			
			DPB_VOICE_RECORDING = 0x26,
			DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BATTERYLEVEL = 0x34,
			
			DPB_FORMAT_1 = 0x46,
			DPB_RESET = 0x47,
			DPB_RESETALL = 0x48,
			
			DPB_FINDDEVICE = 0x4a,
			DPB_REBOOT = 0x4d
        }


        public enum DB5012Cmd_2
        {
            DPB_RESOLUTION = 0x00,
			DPB_VIDEOLOOPRECORD = 0x01,
			DPB_VIDEOLENGTH = 0x02,
			
			DPB_MICROPHONE = 0x04,
			
			DPB_IRSWITCH = 0x06,
			DPB_VIDEOSTAMP = 0x07,
			DPB_UTF8_USERLABEL = 0x08,
			DPB_LIGHTFREQ = 0x09,
			
			DPB_SYNC_DATETIME_STRING = 0x0b,
			DPB_DATEFORMAT = 0x0c,
			DPB_TIMEFORMAT = 0x0d,
			DPB_INFORMATION = 0x0e,
			DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,
			
			DPB_FWVERSION = 0x11,      
			DPB_WATERMARK = 0x12,
			
			
			DPB_HWKEY_RESET = 0x19,
			
			DPB_BATTERYADCVALUE = 0x1d,
			
			DPB_META_CATEGORY = 0x1f,
			DPB_META_USERID = 0x20,

            //DB6012
            DPB_LED = 0x21,
            DPB_BUZZERSWITCH = 0x22,
			
			DPB_VOICE_RECORDING = 0x26,
                DPB_VOICE_SAMPLERATE = 0x27,

                DPB_BATTERYLEVEL = 0x34,
			
			DPB_FORMAT_1 = 0x46,
			DPB_RESET = 0x47,
			DPB_RESETALL = 0x48,
			
			DPB_FINDDEVICE = 0x4a,
			DPB_REBOOT = 0x4d,

            /// <summary>
            /// The only addition over DB5012Cmd_1.
            /// </summary>
            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// DB5012Cmd_2 plus DPB_RESERVEDSPACE_VIDEOSIZE at 0x39.
        /// </summary>
        public enum DB5013Cmd_0
        {
            DPB_RESOLUTION = 0x00,
			DPB_VIDEOLOOPRECORD = 0x01,
			DPB_VIDEOLENGTH = 0x02,
			
			DPB_MICROPHONE = 0x04,
			
			DPB_IRSWITCH = 0x06,
			DPB_VIDEOSTAMP = 0x07,
			DPB_UTF8_USERLABEL = 0x08,
			DPB_LIGHTFREQ = 0x09,
			
			DPB_SYNC_DATETIME_STRING = 0x0b,
			DPB_DATEFORMAT = 0x0c,
			DPB_TIMEFORMAT = 0x0d,
			DPB_INFORMATION = 0x0e,
			DPB_ISCHARGING = 0x0f,
			
			DPB_STATUS = 0x10,
			
			DPB_FWVERSION = 0x11,      
			DPB_WATERMARK = 0x12,

			DPB_HWKEY_RESET = 0x19,
			
			DPB_BATTERYADCVALUE = 0x1d,
			
			DPB_META_CATEGORY = 0x1f,
			DPB_META_USERID = 0x20,

            //DB6012
            DPB_LED = 0x21,
            DPB_BUZZERSWITCH = 0x22,
			
			DPB_VOICE_RECORDING = 0x26,
                DPB_VOICE_SAMPLERATE = 0x27,

                DPB_BATTERYLEVEL = 0x34,

                DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

                DPB_FORMAT_1 = 0x46,
			DPB_RESET = 0x47,
			DPB_RESETALL = 0x48,
			
			DPB_FINDDEVICE = 0x4a,
			DPB_REBOOT = 0x4d,

            DPB_WEBCAM = 0xE1
        }


        public enum DB5031Cmd_0
        {
            /// <summary>
            /// From this family on, 0x49 is reboot and DPB_FW_UPGRADE is declared in the enum
            /// itself at 0x4d. CreateUSBVendorCmd therefore adds only DPB_IS_ENCRYPT 100 and
            /// DPB_SET_PWDCHECK 101, the same numbers as DPB_LOCKABLE 0x64 and DPB_GET_PWDCHECK
            /// 0x65 below.
            /// </summary>
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,
            /// <summary>
            /// 0x18 in the DB5031, DB5032, DB5051, DB5052 and DPB60A tables, but 0x37 in DB5033,
            /// DB5034, DB5060, DB5070 and DB5071. The caller must take the code from the table of
            /// the right model.
            /// </summary>
            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            /// <summary>
            /// Code 0x1d is named DPB_BATTERYADCVALUE in the DB5012, DB5013 and DPB10B tables. The
            /// number is the same, but a name lookup must use the name of the matching table.
            /// </summary>
            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Adds DPB_BLE_TRIGGER_HOST at 0x2a to DB5031Cmd_0.
        /// </summary>
        public enum DB5031Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,
            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BLE_TRIGGER_HOST = 0x2a,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Adds DPB_WEBCAM at 0xE1 to DB5031Cmd_1.
        /// </summary>
        public enum DB5031Cmd_2
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,
            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BLE_TRIGGER_HOST = 0x2a,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Same names and codes as DB5031Cmd_0.
        /// </summary>
        public enum DB5032Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,
            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Adds DPB_SD_CARD_STATUS at 0x36 and DPB_WEBCAM at 0xE1 to DB5032Cmd_0.
        /// </summary>
        public enum DB5032Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,
            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_SD_CARD_STATUS = 0x36,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Like DB5032Cmd_1, but DPB_RECORDINGMODE moves from 0x18 to 0x37 and
        /// DPB_RESERVEDSPACE_VIDEOSIZE is added at 0x39.
        /// </summary>
        public enum DB5033Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_SD_CARD_STATUS = 0x36,

            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1

        }


        /// <summary>
        /// Adds DPB_BLUETOOTH at 0x32 to DB5033Cmd_0.
        /// </summary>
        public enum DB5033Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_BLUETOOTH = 0x32,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1

        }


        /// <summary>
        /// The 822 suffix equals the number CommandVersion returns for any version containing
        /// I0822. Compared with DB5033Cmd_1, this table lacks DPB_IRSWITCH, DPB_VOICE_RECORDING and
        /// DPB_BLUETOOTH, so those names are absent from its dictionary.
        /// </summary>
        public enum DB5033Cmd_822
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Names DPB_EIS at 0x0a, a code the DB5031 to DB5033 tables leave unnamed. Unlike
        /// DB5033Cmd_1, it has no DPB_RESERVEDSPACE_VIDEOSIZE and no DPB_BLUETOOTH.
        /// </summary>
        public enum DB5034Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,
            DPB_EIS = 0x0a,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_SD_CARD_STATUS = 0x36,

            DPB_RECORDINGMODE = 0x37,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Has no DPB_IRSWITCH (0x06), DPB_FILEFORMAT or DPB_VOICE_RECORDING (0x26). It adds
        /// DPB_TIME_ZONE at 0x1e and the Wi-Fi, GPS, BLE trigger, low-light and key codes 0x28 to
        /// 0x2c.
        /// </summary>
        public enum DB5051Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Adds DPB_WEBCAM at 0xE1 to DB5051Cmd_0.
        /// </summary>
        public enum DB5051Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Like DB5051Cmd_0 up to DPB_WIFI_FREQBANDS, but without the codes 0x29 to 0x2c and 0x2e
        /// to 0x31.
        /// </summary>
        public enum DB5052Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Restores the 0x29 to 0x2c and 0x2e to 0x31 codes at the same numbers as DB5051 and adds
        /// DPB_WEBCAM, making it identical to DB5051Cmd_1.
        /// </summary>
        public enum DB5052Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,
            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Uses DPB_FILEFORMAT at 0x16 and DPB_RECORDINGMODE at 0x37 like DB5033. It adds
        /// DPB_TIME_ZONE and has no Wi-Fi, BLE trigger or voice-recording code.
        /// </summary>
        public enum DB5060Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        public enum DB5060Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            /// <summary>
            /// Named DPB_GPS here and in the DB5070 and DB5071 tables, while the DB5051, DB5052 and
            /// DPB60A tables call 0x29 DPB_GPS_FUNCTION. A lookup by one name misses the tables
            /// that use the other.
            /// </summary>
            DPB_GPS = 0x29,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_BLUETOOTH = 0x32,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Adds DPB_IRSWITCH, DPB_EIS, DPB_VOICE_RECORDING and DPB_BLE_TRIGGER_HOST to the
        /// DB5060Cmd_1 set, keeping every shared code unchanged.
        /// </summary>
        public enum DB5070Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,
            DPB_EIS = 0x0a,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_GPS = 0x29,

            DPB_BLE_TRIGGER_HOST = 0x2a,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_BLUETOOTH = 0x32,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        public enum DB5070Cmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,
            DPB_EIS = 0x0a,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_GPS = 0x29,

            DPB_BLE_TRIGGER_HOST = 0x2a,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_BLUETOOTH = 0x32,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            /// <summary>
            /// DB5070Cmd_1 differs from DB5070Cmd_0 only by DPB_AUTOMODE and DPB_POWERSAVING at
            /// 0x3a and 0x3b.
            /// </summary>
            DPB_AUTOMODE = 0x3a,
            DPB_POWERSAVING = 0x3b,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1

        }


        /// <summary>
        /// Same names and codes as DB5070Cmd_1.
        /// </summary>
        public enum DB5071Cmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,
            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,
            DPB_EIS = 0x0a,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_FILEFORMAT = 0x16,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_GPS = 0x29,

            DPB_BLE_TRIGGER_HOST = 0x2a,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_BLUETOOTH = 0x32,

            DPB_SD_CARD_STATUS = 0x36,
            DPB_RECORDINGMODE = 0x37,

            DPB_RESERVEDSPACE_VIDEOSIZE = 0x39,

            DPB_AUTOMODE = 0x3a,
            DPB_POWERSAVING = 0x3b,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,
            DPB_FW_UPGRADE = 0x4d,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_WEBCAM = 0xE1
        }


        /// <summary>
        /// Shares the DB5012 codes for the names both tables have. It has no DPB_RESET and no
        /// DPB_BATTERYLEVEL, and DPB_REBOOT sits at 0x49. DPB10BCmd_1 restores DPB_RESET at 0x47
        /// and moves DPB_REBOOT to 0x4d. CreateUSBVendorCmd adds DPB_FW_UPGRADE as 77 (0x4d) to
        /// both, so in the second table it shares its code with reboot.
        /// </summary>
        public enum DPB10BCmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,

            DPB_MICROPHONE = 0x04,

            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYADCVALUE = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_LED = 0x21,
            DPB_BUZZERSWITCH = 0x22,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_FORMAT_1 = 0x46,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a
        }


        public enum DPB10BCmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,

            DPB_MICROPHONE = 0x04,

            DPB_IRSWITCH = 0x06,
            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,

            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYADCVALUE = 0x1d,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_LED = 0x21,
            DPB_BUZZERSWITCH = 0x22,

            DPB_VOICE_RECORDING = 0x26,
            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,

            DPB_FINDDEVICE = 0x4a,
            DPB_REBOOT = 0x4d
        }


        /// <summary>
        /// No DPB60A enum declares DPB_FW_UPGRADE or names 0x4d. CreateUSBVendorCmd adds
        /// DPB_FW_UPGRADE as 77 (0x4d), plus DPB_IS_ENCRYPT 100 and DPB_SET_PWDCHECK 101, which
        /// repeat the DPB_LOCKABLE and DPB_GET_PWDCHECK codes.
        /// </summary>
        public enum DPB60ACmd_0
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        /// <summary>
        /// Drops the team-sync codes 0x24 and 0x25 that DPB60ACmd_0 has and adds the GPS, low-light
        /// and key functions; DPB60ACmd_2 brings team sync back.
        /// </summary>
        public enum DPB60ACmd_1
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            /// <summary>
            /// In this table low-light and programmable-key sit at 0x2a and 0x2b. From DPB60ACmd_2
            /// on they move to 0x2b and 0x2c, and 0x2a becomes DPB_BLE_TRIGGER_HOST. Using the
            /// wrong table generation sends a different command for the same name.
            /// </summary>
            DPB_LOWLIGHT_FUNCTION = 0x2a,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2b,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68
        }


        public enum DPB60ACmd_2
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            /// <summary>
            /// The network codes 0x70 to 0x76 appear only in DPB60ACmd_2 to DPB60ACmd_4 among all
            /// tables here.
            /// </summary>
            DPB_NETWORKMODE = 0x70,
            DPB_STA_HOSTSSID = 0x71,
            DPB_STA_HOSTPWD = 0x72,
            DPB_STA_DHCP = 0x73,
            DPB_STA_STATIC_IPADDR = 0x74,
            DPB_STA_RTSP_LVIEWSIZE = 0x75,
            DPB_STA_RTSP_LVIEWFPS = 0x76
        }


        /// <summary>
        /// Adds buffer-audio, LED, buzzer and vibrator at 0x2e to 0x31 to DPB60ACmd_2.
        /// </summary>
        public enum DPB60ACmd_3
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_NETWORKMODE = 0x70,
            DPB_STA_HOSTSSID = 0x71,
            DPB_STA_HOSTPWD = 0x72,
            DPB_STA_DHCP = 0x73,
            DPB_STA_STATIC_IPADDR = 0x74,
            DPB_STA_RTSP_LVIEWSIZE = 0x75,
            DPB_STA_RTSP_LVIEWFPS = 0x76
        }


        public enum DPB60ACmd_4
        {
            DPB_RESOLUTION = 0x00,
            DPB_VIDEOLOOPRECORD = 0x01,
            DPB_VIDEOLENGTH = 0x02,
            DPB_BUFFERLENGTH = 0x03,

            DPB_MICROPHONE = 0x04,

            DPB_STEALTH = 0x05,

            DPB_VIDEOSTAMP = 0x07,
            DPB_UTF8_USERLABEL = 0x08,
            DPB_LIGHTFREQ = 0x09,

            DPB_SYNC_DATETIME_STRING = 0x0b,
            DPB_DATEFORMAT = 0x0c,
            DPB_TIMEFORMAT = 0x0d,
            DPB_INFORMATION = 0x0e,
            DPB_ISCHARGING = 0x0f,

            DPB_STATUS = 0x10,

            DPB_FWVERSION = 0x11,
            DPB_WATERMARK = 0x12,


            DPB_RECORDINGMODE = 0x18,
            DPB_HWKEY_RESET = 0x19,

            DPB_BATTERYCAPACITY = 0x1d,

            DPB_TIME_ZONE = 0x1e,

            DPB_META_CATEGORY = 0x1f,
            DPB_META_USERID = 0x20,

            DPB_TEAMSYNC = 0x24,
            DPB_TEAMSYNC_GROUP = 0x25,

            DPB_VOICE_SAMPLERATE = 0x27,

            DPB_WIFI_FREQBANDS = 0x28,
            DPB_GPS_FUNCTION = 0x29,
            DPB_BLE_TRIGGER_HOST = 0x2a,
            DPB_LOWLIGHT_FUNCTION = 0x2b,
            DPB_PROGRAMABLE_KEY_FUNCTION = 0x2c,

            DPB_BUFFERAUDIO = 0x2e,
            DPB_LED = 0x2f,
            DPB_BUZZERSWITCH = 0x30,
            DPB_VIBRATOR = 0x31,

            DPB_FORMAT_1 = 0x46,
            DPB_RESET = 0x47,
            DPB_RESETALL = 0x48,
            DPB_REBOOT = 0x49,
            DPB_FINDDEVICE = 0x4a,

            DPB_LOCKABLE = 0x64,
            DPB_GET_PWDCHECK = 0x65,
            DPB_SET_PASSWORD = 0x66,
            DPB_HIDDENSTORAGE = 0x67,
            DPB_UNLOCK_READONLY = 0x68,

            DPB_NETWORKMODE = 0x70,
            DPB_STA_HOSTSSID = 0x71,
            DPB_STA_HOSTPWD = 0x72,
            DPB_STA_DHCP = 0x73,
            DPB_STA_STATIC_IPADDR = 0x74,
            DPB_STA_RTSP_LVIEWSIZE = 0x75,
            DPB_STA_RTSP_LVIEWFPS = 0x76,

            /// <summary>
            /// The only addition over DPB60ACmd_3.
            /// </summary>
            DPB_WEBCAM = 0xE1
        }

        #endregion

        /// <summary>
        /// To decide USB Vendor Command List
        /// </summary>
        public static List<string> ModelCmd = new List<string>
        {//Case-1 :DPB10
            "DPB10Cmd_0", "DPB10Cmd_1", "DPB10Cmd_2", "DPB10Cmd_3",
            //Case-2 :DPB20
            "DPB20Cmd_0", "DPB20Cmd_1", "DPB20Cmd_2", "DPB20Cmd_3",
            //Case-3 :DPB52
            "DPB52Cmd_0", "DPB52Cmd_1", "DPB52Cmd_2", "DPB52Cmd_3",
            //Case-4 :DPB30A
            "DPB30ACmd_1", /*Cut Version 0.0.1.0*/
            "DPB30ACmd_2", /*Cut Version 0.0.2.0*/
            "DPB30ACmd_3", /*Cut Version 1.0.0.0*/
            "DPB30ACmd_4", /*Cut Version 1.0.0.5*/
            "DPB30ACmd_5", /*Cut Version 1.0.0.7*/
            "DPB30ACmd_6", /*Cut Version 1.1.0.F*/
            //Case-5 :DPB60A
            "DPB60ACmd_0", "DPB60ACmd_1", "DPB60ACmd_2", "DPB60ACmd_3", "DPB60ACmd_4",
            //Case-6 :DPB10B
            "DPB10BCmd_0", "DPB10BCmd_1",
            //Case-7 :DB5012
            "DB5012Cmd_0", "DB5012Cmd_1", "DB5012Cmd_2",
            //Case-8 :DB5013
            "DB5013Cmd_0",
            //Case-9 :DB5031
            "DB5031Cmd_0", "DB5031Cmd_1", "DB5031Cmd_2",
            //Case-10:DB5032
            "DB5032Cmd_0", "DB5032Cmd_1",
            //Case-11:DB5033
            "DB5033Cmd_0", "DB5033Cmd_1", "DB5033Cmd_822",
            //Case-12:DB5034
            "DB5034Cmd_0",
            //Case-13:DB5051/DB6051
            "DB5051Cmd_0", "DB5051Cmd_1",
            //Case-14:DB5052/DB6052
            "DB5052Cmd_0", "DB5052Cmd_1",
            //Case-15:DB5060
            "DB5060Cmd_0", "DB5060Cmd_1",
            //Case-16:DB5070
            "DB5070Cmd_0", "DB5070Cmd_1",
            //Case-17:DB5071
            "DB5071Cmd_0"
        };

        /// <summary>
        /// This Dictionary is used to picking the MCU instruction which can be done by current Model.
        /// </summary>
        public static Dictionary<string, Dictionary<string, int>> dicCurModelNum = new Dictionary<string, Dictionary<string, int>>();

        
        /// <summary>
        /// Rebuilds dicCurModelNum. For each name in ModelCmd it finds the nested enum of that name
        /// by reflection and copies every member name and value into a fresh dictionary. It then
        /// adds model-family extras chosen by substring tests on the name and stores the result
        /// under the enum name. Callers then look up a code by enum name and command name, for
        /// example dicCurModelNum["DB5031Cmd_0"]["DPB_REBOOT"] gives 0x49 once this has run.
        /// </summary>
        public static void CreateUSBVendorCmd()
        {
            // The try covers the whole loop. The first exception ends the build with only the
            // earlier enums stored and nothing reported. It can come from a ModelCmd string that
            // names no type, a repeated ModelCmd entry, or an extra key the enum already declares.
            try
            {
                // A new dictionary is assigned before the loop, so a second call discards all
                // earlier results. Code still holding the old reference keeps seeing the old
                // contents.
                dicCurModelNum = new Dictionary<string, Dictionary<string, int>>();

                #region For Enum DPBCommand.OTGModelCmd 

                foreach (string cmd in ModelCmd)
                {
                    // GetNestedType needs the exact nested name and returns null when no such type
                    // exists. The IsEnum check below then throws on null, and the outer catch ends
                    // the build at that entry.
                    Type tChild = typeof(DPBCommand).GetNestedType(cmd, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

                    // Only enum types are read; a nested non-enum type with a listed name is
                    // skipped and gets no entry in dicCurModelNum.
                    if (tChild.IsEnum)
                    {
                        // Keyed by member name because codes repeat: several names can share one
                        // number, while a name is unique within one enum. The filled dictionary
                        // later replaces the empty placeholder that dicCurModelNum receives under
                        // the same key before the extras are added.
                        Dictionary<string, int> dicCmd = new Dictionary<string, int>();

                        int modelIdx = ModelCmd.IndexOf(cmd);

                        // Enum.GetValues yields one element per declared member, so an alias pair
                        // such as DPB_RESETPWDCHECK and DPB_CUSTOMIZEDPWDCHECK produces the value
                        // 71 twice.
                        foreach (object value in Enum.GetValues(tChild))
                        {
                            // ToString on a value shared by two names gives the same name for both
                            // elements. The second element repeats the first name and takes the
                            // logging branch below instead of adding it, so Add never throws here.
                            string name = value.ToString();
                            // The unboxing cast works because every enum here has the default int
                            // underlying type; a different underlying type would make it throw and
                            // end the build.
                            int intValue = (int)value;

                            //name/value in dicCmd must be unique
                            if (!dicCmd.ContainsKey(name))
                            { dicCmd.Add(name, intValue); }
                            else
                            { Console.WriteLine("Find Same Key Value : Cmd:{0} Key:{1} Value:{2}", cmd, name, intValue); }
                        }

                        //Add to dicCurModelNum
                        dicCurModelNum.Add(cmd, new Dictionary<string, int>());
                        //Customize DPBCommand for Each Model
                        //For Firmware Update
                        if (cmd.IndexOf("DPB10") >= 0 && cmd.IndexOf("DPB10B") < 0) //DPB10, DPB10G
                        {
                            // The first test excludes names containing DPB10B, because DPB10BCmd_0
                            // also contains DPB10. Branch order matters, since a name matching an
                            // earlier test never reaches a later one. 5 is the DPB_REBOOT code in
                            // every DPB10 enum, so both names carry 5.
                            dicCmd.Add("DPB_FW_UPGRADE", 0x05); //USB VENDOR_REBOOT (5)
                        }
                        else if (cmd.IndexOf("DPB20") >= 0) //DPB20 & DPB20F
                        {
                            // 43 is the DPB_GET_PWDCHECK code in the DPB20 enums, so the
                            // dictionary maps both names to 43. The enums declare no
                            // DPB_SET_PASSWORD of their own, so this Add does not throw.
                            dicCmd.Add("DPB_SET_PASSWORD", 43);
                            // As in the DPB10 branch, 5 matches DPB_REBOOT in every DPB20 enum.
                            dicCmd.Add("DPB_FW_UPGRADE", 0x05); //USB VENDOR_REBOOT (5)
                        }
                        else if (cmd.IndexOf("DPB30A") >= 0) //DPB30 & DPB30A & DPB30B
                        {
                            // IndexOf containment sends every DPB30ACmd_ name here. None of those
                            // enums declares DPB_IS_ENCRYPT or DPB_SET_PWDCHECK, so these Adds
                            // succeed.
                            dicCmd.Add("DPB_IS_ENCRYPT", 130);
                            dicCmd.Add("DPB_SET_PWDCHECK", 131);
                            // 127 is not declared in any DPB30A enum, which jumps from 125 to 130
                            // or 131, so here DPB_FW_UPGRADE gets a code shared with no other
                            // name.
                            dicCmd.Add("DPB_FW_UPGRADE", 0x7F); //USB VENDOR_FORMAT_AND_UPGRADE (127)
                        }
                        else if (cmd.IndexOf("DPB52") >= 0) //DPB50 & DPB52
                        {
                            // Same extras and codes as the DPB20 branch; 43 again equals
                            // DPB_GET_PWDCHECK in the DPB52 enums.
                            dicCmd.Add("DPB_SET_PASSWORD", 43);
                            dicCmd.Add("DPB_FW_UPGRADE", 0x05); //USB VENDOR_REBOOT (5)
                        }
                        else if (cmd.IndexOf("DPB60A") >= 0) //DPB60/DPB60A/DPB60B
                        {
                            // 100 and 101 are the DPB_LOCKABLE (0x64) and DPB_GET_PWDCHECK (0x65)
                            // codes in the DPB60A enums, so each of those numbers ends up under
                            // two names.
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                            // 77 is 0x4d, while DPB_REBOOT in the DPB60A enums is 0x49, so here
                            // the upgrade code differs from reboot.
                            dicCmd.Add("DPB_FW_UPGRADE", 77); //DPB_VENDOR_REBOOT (77)
                        }
                        else if (cmd.IndexOf("DPB10") >= 0 && cmd.IndexOf("DPB10B") >= 0)
                        {
                            // True only for DPB10BCmd_ names, the case the first branch excluded.
                            // 77 (0x4d) equals DPB_REBOOT in DPB10BCmd_1 but not in DPB10BCmd_0,
                            // where reboot is 0x49.
                            dicCmd.Add("DPB_FW_UPGRADE", 77); //DPB_VENDOR_REBOOT (77)
                        }
                        else if (cmd.IndexOf("DB5012") >= 0 || cmd.IndexOf("DB5013") >= 0)
                        {
                            // For DB5012 and DB5013, 77 equals the 0x4d DPB_REBOOT code of their
                            // enums. Neither family gets DPB_IS_ENCRYPT or DPB_SET_PWDCHECK.
                            dicCmd.Add("DPB_FW_UPGRADE", 77); //DPB_VENDOR_REBOOT (77)
                        }
                        //----
                        //For Lock Card
                        else if (cmd.IndexOf("DB5031") >= 0)
                        {
                            // From here on only DPB_IS_ENCRYPT and DPB_SET_PWDCHECK are added,
                            // since each DB5031 to DB5071 enum already declares DPB_FW_UPGRADE at
                            // 0x4d. Adding that name here as well would make Add throw and end the
                            // build. 100 and 101 again equal DPB_LOCKABLE and DPB_GET_PWDCHECK.
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5032") >= 0)
                        {
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5033") >= 0)
                        {
                            // DB5033Cmd_822 contains DB5033, so that table gets the same pair as
                            // the other DB5033 tables.
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5034") >= 0)
                        {
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5051") >= 0)
                        {
                            // Both DB5051Cmd_0 and DB5051Cmd_1 land here; neither declares the two
                            // names, so the Adds succeed.
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5052") >= 0)
                        {
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5060") >= 0)
                        {
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5070") >= 0)
                        {
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        else if (cmd.IndexOf("DB5071") >= 0)
                        {
                            // Last branch. An enum name that matches none of the tests gets no
                            // extras and is stored with only its own members.
                            dicCmd.Add("DPB_IS_ENCRYPT", 100);
                            dicCmd.Add("DPB_SET_PWDCHECK", 101);
                        }
                        //----
                        dicCurModelNum[cmd] = dicCmd;
                    }
                }
                #endregion
            }
            catch
            {
                //do nothing
            }
        }
    }
}
