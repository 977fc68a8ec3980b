/*
 * Reports the local UTC offset and converts "hh:mm" offset text into a TIME_ZONE enum member.
 */
using static DriveProBody.DPBClass;
using System;

namespace DockingApp
{
    public static class TimeZoneHelper
    {
        public static TimeSpan getCurrentTimeSpan()
        {
            DateTime dtNow = DateTime.Now;
            TimeSpan tsUtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dtNow);

            return tsUtcOffset;
        }

        //  TIME_ZONE.N_11_00
        public static TIME_ZONE ParseIntoTIME_ZONE(string strTimeZone)
        {
            // "-11:00" becomes N_11_00 and "08:00" becomes P_08_00. Text without a colon throws
            // IndexOutOfRangeException, and a name with no matching member makes Enum.Parse throw
            // ArgumentException.
            string[] strTmp = strTimeZone.Split(':');
            String strCon;
            if (strTmp[0].Contains("-"))
            {
                strCon = "N_" + strTmp[0].Replace("-", string.Empty) + "_" + strTmp[1];
            }
            else
            {
                strCon = "P_" + strTmp[0] + "_" + strTmp[1];
            }

            Console.WriteLine(strCon);
            
            return (TIME_ZONE)Enum.Parse(typeof(TIME_ZONE), strCon);
            
        }
        
    }
    //end of TimeZoneHelper class
}
