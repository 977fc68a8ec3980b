/*
 * Appends timestamped lines to a text file in the application's startup folder. Both public
 * methods carry Conditional("_DEBUG_"), so calls to them are removed unless the calling build
 * defines that symbol. DebugLog_Create must run first, because it sets logFileName, which writeLog
 * opens for each message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace DockingApp
{
    internal class DebugLog
    {

        #region "Debug Log Feature"

        private static String logFileName;

        private DebugLog()
        {
        }

        [Conditional("_DEBUG_")]
        public static void DebugLog_Create()
        {
            string strFolder = Application.StartupPath;
            // The name uses only month and day, two digits each through "0#" (month 3 becomes 03),
            // so the same day in different years shares one file.
            string strFileName = "Debug_Log_" + DateTime.Now.Month.ToString("0#")
                + "_" + DateTime.Now.Day.ToString("0#") + ".txt";
            logFileName = System.IO.Path.Combine(strFolder, strFileName);
        }

        //use this to write the Log
        static object locker_For_WriteLog = new object();

        [Conditional("_DEBUG_")]
        public static void writeLog(string msg)
        {
            // The lock keeps lines from several threads from interleaving. Each call opens the
            // file, appends one line and closes it.
            lock (locker_For_WriteLog)
            {
                StreamWriter sw;
                sw = File.AppendText(logFileName);
                if (sw == null)
                {
                    MessageBox.Show("Can not write to log file.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }

                DateTime dt = DateTime.Now;
                string strLog = dt.Year.ToString() + "/" + dt.Month.ToString("0#") + "/" + dt.Day.ToString("0#")
                    + " " + dt.Hour.ToString("0#") + ":" + dt.Minute.ToString("0#") + ":" + dt.Second.ToString("0#") + "  ---  ";
                strLog += msg;
                strLog += "\r\n";
                sw.Write(strLog);
                sw.Close();
            }
        }

        #endregion

    }
}
