/*
 * Static SQLite access to a video data table and to owner and category tables, all through one
 * shared DatabaseStructure instance. The read methods map each data row into a VideoInfoTable.
 * They can filter rows by the owner, category and image/video WHERE fragments held in global_var,
 * and by a keyword and a date range. Other methods update or delete rows, list owner and category
 * names, and rebuild an older data table into the current column layout. Statements are built by
 * string concatenation: caller text passes through EscapeSqlText, while the global_var fragments
 * are inserted as they stand.
 */
using DockingApp.BackUpProc;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;


namespace DockingApp
{
    public static class DatabaseMethod

    {
        //using for database operations; creates the tables that do not exist yet
        static DatabaseStructure DB = new DatabaseStructure(global_var.DB_Name);

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// O'Neil becomes O''Neil. Null comes back as null, and concatenating null adds nothing, so
        /// a null argument ends up as an empty literal ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Index of the entry equal to name in a value of names joined by ", ", as the owner and
        /// category columns hold them, or -1 when no entry is exactly that name.
        /// </summary>
        internal static int FindJoinedNameIndex(string joined, string name)
        {
            // Splitting on the exact two-character separator with StringSplitOptions.None keeps
            // empty entries, so the running position stays aligned with the original string. A
            // null joined throws. An empty joined yields one empty part, so searching it for an
            // empty name returns 0.
            string[] parts = joined.Split(new[] { ", " }, StringSplitOptions.None);
            int pos = 0;
            foreach (string part in parts)
            {
                if (part == name)
                {
                    return pos;
                }
                // Steps past this entry and its separator. For joined "Ann, Bob, Cy" and name
                // "Bob": Ann fails at pos 0, pos becomes 0 + 3 + 2 = 5, Bob matches, and 5 is
                // where Bob starts.
                pos += part.Length + 2;
            }
            return -1;
        }

        public static List<VideoInfoTable> getVideoInfoMembers()
        {
            string cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " ;";

            SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);
            List<VideoInfoTable> results = new List<VideoInfoTable>();

            while (rs.Read())
            {

                // Each column is read with ToString, so a NULL column (DBNull) becomes an empty
                // string rather than null.
                results.Add(new VideoInfoTable
                {
                    FileName = rs["FileName"].ToString(),
                    Camera = rs["Camera"].ToString(),
                    AgentID = rs["AgentID"].ToString(),
                    GPSLatitude = rs["GPSLatitude"].ToString(),
                    GPSLongitude = rs["GPSLongitude"].ToString(),
                    UploadDate = rs["UploadDate"].ToString(),
                    URL = rs["URL"].ToString(),
                    Category = rs["Category"].ToString(),
                    Description =rs["DESCRIPTION"].ToString(),
                    Retention = rs["Retention"].ToString(),
                    SHA2 = rs["SHA2"].ToString(),
                    CreateDate = rs["CreateDate"].ToString()

                });


            }
            rs.Close();
            return results;

        }

        /// <summary>
        /// Builds its WHERE clause only from the owner, category and image/video fragments in
        /// global_var.
        /// </summary>
        public static List<VideoInfoTable> getVideoInfoMembersToListWithConditions(string key)
        {
           
            List<VideoInfoTable> results = new List<VideoInfoTable>();
            
            string cmd_str = "";
            String AndStr = "";
            string where_conditions = "";
            if (global_var.ownerQueryCondition != "" && global_var.categoryQueryCondition != "")
            {//both have contents
                AndStr = " AND ";
            }
            // The first AND goes between owner and category only when both are present. The second
            // AND goes before the image/video fragment only when something precedes it. For owner
            // A, empty category and image/video C this gives "A" + "" + "" + " AND " + "C" = "A
            // AND C".
            if (global_var.ownerQueryCondition != "" || global_var.categoryQueryCondition != "")
            {
                if (global_var.imageVideoQueryCondition != "")
                {
                    where_conditions = " AND ";
                }
            }
            // With all three fragments empty, the WHERE keyword is left out entirely, because an
            // empty WHERE would be invalid SQL.
            if (global_var.ownerQueryCondition == "" && global_var.categoryQueryCondition == "" && global_var.imageVideoQueryCondition == "")
            {
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " ;";
            }
            else
            {
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE
                                + " where  " + global_var.ownerQueryCondition + AndStr + global_var.categoryQueryCondition + where_conditions + global_var.imageVideoQueryCondition;
            }
            Console.WriteLine(cmd_str);
            SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);
            

            while (rs.Read())
            {

                results.Add(new VideoInfoTable
                {
                    FileName = rs["FileName"].ToString(),
                    Camera = rs["Camera"].ToString(),
                    AgentID = rs["AgentID"].ToString(),
                    GPSLatitude = rs["GPSLatitude"].ToString(),
                    GPSLongitude = rs["GPSLongitude"].ToString(),
                    UploadDate = rs["UploadDate"].ToString(),
                    URL = rs["URL"].ToString(),
                    Category = rs["Category"].ToString(),
                    Description = rs["DESCRIPTION"].ToString(),
                    Retention = rs["Retention"].ToString(),
                    SHA2 = rs["SHA2"].ToString(),
                    CreateDate = rs["CreateDate"].ToString()
                });

            }
            rs.Close();

            return results;

        }

        /// <summary>
        /// Joins the fragments by the same rule as the conditional query above, but returns a bare
        /// condition without WHERE, or an empty string when all three are empty, so callers can
        /// append it after their own AND. Owner A, category B and empty image/video give "A AND B".
        /// </summary>
        public static string GetMenuItemCondition()
        {
            string where_Condtions = "";
            string AndFirstStr = "";
            string AndSecondStr = "";
            if (global_var.ownerQueryCondition != "" && global_var.categoryQueryCondition != "")
            {
                AndFirstStr = " AND ";
            }
            if (global_var.ownerQueryCondition != "" || global_var.categoryQueryCondition != "")
            {
                if (global_var.imageVideoQueryCondition != "")
                {
                    AndSecondStr = " AND ";
                }
            }
            if (global_var.ownerQueryCondition == "" && global_var.categoryQueryCondition == "" && global_var.imageVideoQueryCondition == "")
            {
                where_Condtions = "";
            }
            else
            {
               
                where_Condtions = global_var.ownerQueryCondition + AndFirstStr + global_var.categoryQueryCondition + AndSecondStr + global_var.imageVideoQueryCondition;
            }
            return where_Condtions;

        }

        /// <summary>
        /// Keyword search over FileName, Camera, URL, AgentID and Category, narrowed by an optional
        /// CreateDate range and then by GetMenuItemCondition. Each of the four null/non-null date
        /// combinations builds its own prefix. Date bounds are compared as text against CreateDate.
        /// </summary>
        public static List<VideoInfoTable> getVideoInfoMembersToListWithConditions(DateTime? startDate, DateTime? endDate, string keyword)
        {
            List<VideoInfoTable> results = new List<VideoInfoTable>();

            // Escaping first keeps a quote in the search text from closing the LIKE literal. A
            // null or empty keyword turns every pattern into '%%', which matches any non-null
            // value, so only the date and menu filters narrow the result.
            keyword = EscapeSqlText(keyword);
            string cmd_str = "";
            if(startDate == null && endDate == null)
            {
                // The URL pattern is '%.keyword%', so a URL matches only when the keyword comes
                // right after a dot; for example, keyword mp4 matches a URL ending in .mp4.
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " where (FileName  LIKE  '%" + keyword + "%' OR Camera  LIKE  '%" + keyword + "%' OR URL  LIKE  '%." + keyword + "%' OR AgentID  LIKE  '%" + keyword + "%' OR Category  LIKE  '%" + keyword + "%')";
            }
            else if (startDate != null && endDate == null)
            {
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " where CreateDate >= '" + startDate.Value.ToString("yyyy/MM/dd") + "' AND " 
                                            +"(FileName  LIKE  '%" + keyword + "%' OR Camera  LIKE  '%" + keyword + "%' OR URL  LIKE  '%." + keyword + "%' OR AgentID  LIKE  '%" + keyword + "%' OR Category  LIKE  '%" + keyword + "%')";
            }
            else if (startDate == null && endDate != null)
            {
                // Moving the end date from midnight to 23:59:59 of the same day lets the upper
                // bound include rows created at any time that day. The start bound keeps only the
                // date part, which as text sorts before any time on that day.
                endDate = endDate.Value.AddHours(23);
                endDate = endDate.Value.AddMinutes(59);
                endDate = endDate.Value.AddSeconds(59);
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " where CreateDate <= '" + endDate.Value.ToString("yyyy/MM/dd HH:mm:ss") + "' AND " 
                                            + "(FileName  LIKE  '%" + keyword + "%' OR Camera  LIKE  '%" + keyword + "%' OR URL  LIKE  '%." + keyword + "%' OR AgentID  LIKE  '%" + keyword + "%' OR Category  LIKE  '%" + keyword + "%')";
            }
            else
            {
                endDate = endDate.Value.AddHours(23);
                endDate = endDate.Value.AddMinutes(59);
                endDate = endDate.Value.AddSeconds(59);
                // BETWEEN includes both ends, so the whole start day and the whole end day are
                // kept.
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE + " where CreateDate BETWEEN '" + startDate.Value.ToString("yyyy/MM/dd")
                                            + "' AND '" + endDate.Value.ToString("yyyy/MM/dd HH:mm:ss") + "' AND "
                                            + "(FileName  LIKE  '%" + keyword + "%' OR Camera  LIKE  '%" + keyword + "%' OR URL  LIKE  '%." + keyword + "%' OR AgentID  LIKE  '%" + keyword + "%' OR Category  LIKE  '%" + keyword + "%')";
            }

            // The menu filter is joined with AND after the keyword group. The parentheses around
            // the OR list keep that AND from binding only to the last LIKE.
            string menuItem_condition = GetMenuItemCondition();
            if(menuItem_condition == "")
            {
                cmd_str += ";";
            }
            else
            {
                cmd_str += " AND " + menuItem_condition + ";";
            }
            
            SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);


            while (rs.Read())
            {

                results.Add(new VideoInfoTable
                {
                    FileName = rs["FileName"].ToString(),
                    Camera = rs["Camera"].ToString(),
                    AgentID = rs["AgentID"].ToString(),
                    GPSLatitude = rs["GPSLatitude"].ToString(),
                    GPSLongitude = rs["GPSLongitude"].ToString(),
                    UploadDate = rs["UploadDate"].ToString(),
                    URL = rs["URL"].ToString(),
                    Category = rs["Category"].ToString(),
                    Description = rs["DESCRIPTION"].ToString(),
                    Retention = rs["Retention"].ToString(),
                    SHA2 = rs["SHA2"].ToString(),
                    CreateDate = rs["CreateDate"].ToString()
                });

            }
            rs.Close();

            return results;

        }


        /// <summary>
        /// Changes Category, AgentID and description on every row whose FileName and Camera equal
        /// the member's, so duplicate pairs all change. The member object itself is not modified,
        /// and when no row matches, nothing changes.
        /// </summary>
        public static void editVideoInfoMember(VideoInfoTable member, string category, String AgentID, string description)
        {
            string cmd_str = "UPDATE " + global_var.DATA_TABLE + " SET "
                                + " Category = '" + EscapeSqlText(category) + "', AgentID = '" + EscapeSqlText(AgentID) + "', description = '" + EscapeSqlText(description) + "' where FILEName='" + EscapeSqlText(member.FileName) + "' AND Camera='" + EscapeSqlText(member.Camera) + "'";

            DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);

        }

        /// <summary>
        /// Deletes every row whose URL equals the path exactly; a path with no matching row changes
        /// nothing.
        /// </summary>
        public static void removeFile(string selectFilePath)
        {
            string cmd_str = "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = '" + EscapeSqlText(selectFilePath) + "'";
            DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);
        }

        /// <summary>
        /// Returns the CATEGORY value of each row in reader order, with no sorting or duplicate
        /// removal. An empty table gives an empty list.
        /// </summary>
        public static List<string> getCategory()
        {
            List<string> results = new List<string>();

            string cmd_str = "SELECT * FROM " + global_var.CATEGORY_TABLE;
            SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);
            while (rs.Read())
            {   
                results.Add(rs["CATEGORY"].ToString());
            }
            rs.Close();
            
            return results;

        }
        ////////owner/////////////
        public static List<string> getOwner()
        {
            // Follows the same pattern as getCategory, reading the OWNER column of the owner
            // table.
            List<string> results = new List<string>();
            string cmd_str = "SELECT * FROM " + global_var.OWNER_TABLE;

            SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);
            while (rs.Read())
            {
                results.Add(rs["OWNER"].ToString());
            }
            rs.Close();

           
            return results;

        }


        /// <summary>
        /// Migrate to new database structure for DriveProApp 1.3.0.0
        /// </summary>
        public static void migrationDataBase()
        {
            // These are parallel lists: the same index in each holds one old row's values, and the
            // read loop below fills them together.
            List<string> pre_title = new List<string>();
            List<string> pre_device = new List<string>();
            List<string> pre_owner = new List<string>();
            List<string> pre_url = new List<string>();
            List<string> pre_category = new List<string>();
            List<string> pre_desc = new List<string>();
            List<string> pre_date = new List<string>();

            // Probes for the current layout: selecting the camera column fails when the data table
            // lacks it. Any exception here, not only a missing column, is treated as the old
            // layout and starts the migration.
            string cmd_str = "SELECT camera FROM " + global_var.DATA_TABLE;
            bool bNewDB = true;

            try
            {
                DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);
            }
            catch (Exception ex)
            {
                bNewDB = false;
                string errorMessage = "SELECT ERROR.\n" + ex.Message;
                // The failure is reported to both App Center and Sentry, each with the message
                // text attached as Info.txt.
                Microsoft.AppCenter.Crashes.ErrorAttachmentLog attachment =
                                                                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachment);


                SentrySdk.CaptureMessage(ex.Message, configureScope: scope =>
                {

                    scope.Level = SentryLevel.Warning;
                    byte[] MyData = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(MyData, "Info.txt", AttachmentType.Default);
                }, SentryLevel.Info);
            }


            if (bNewDB == false)
            {
                //create new data table
                string new_database = "CREATE TABLE IF NOT EXISTS DATA_NEW(ID INTEGER PRIMARY KEY AUTOINCREMENT, FileName VARCHAR(30) NOT NULL, Camera VARCHAR(30), AgentID VARCHAR(30), GPSLatitude VARCHAR(30), GPSLongitude VARCHAR(30), UploadDate TEXT,"
                                    + "URL VARCHAR(255) NOT NULL, CATEGORY VARCHAR(30), DESCRIPTION TEXT,"
                                    + "Retention VARCHAR(255), SHA2 VARCHAR(255), CreateDate TEXT );";
                // IF NOT EXISTS means a DATA_NEW table left over from an earlier interrupted run
                // is reused and keeps any rows it already holds.
                DB.SQLiteCmdExecution(global_var.DB_Name, new_database);



                // All old rows are copied into memory, and the reader is closed before any INSERT
                // runs.
                cmd_str = "SELECT * FROM " + global_var.DATA_TABLE;
                SQLiteDataReader rs = DB.SQLiteCmdResultData(global_var.DB_Name, cmd_str);

                while (rs.Read())
                {
                    pre_title.Add(rs["Title"].ToString());
                    pre_device.Add(rs["DEVICE"].ToString());
                    pre_owner.Add(rs["OWNER"].ToString());
                    pre_url.Add(rs["URL"].ToString());
                    pre_category.Add(rs["Category"].ToString());
                    pre_desc.Add(rs["Description"].ToString());
                    pre_date.Add(rs["date"].ToString());

                }
                rs.Close();

                for (int i = 0; i < pre_title.Count; i++)
                {
                    // The old columns map as Title to FileName, DEVICE to Camera, OWNER to AgentID
                    // and date to CreateDate, and URL, Category and Description carry over. GPS,
                    // UploadDate, Retention and SHA2 start as empty strings, and AUTOINCREMENT
                    // assigns ID.
                    cmd_str = "INSERT INTO DATA_NEW (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate)" +
                                            " VALUES ('" + EscapeSqlText(pre_title[i]) + "', '" + EscapeSqlText(pre_device[i]) + "', '" + EscapeSqlText(pre_owner[i]) + "', '', '', '', '"
                                             + EscapeSqlText(pre_url[i]) + "', '" + EscapeSqlText(pre_category[i]) + "', '" + EscapeSqlText(pre_desc[i]) + "', '', '', '"
                                            + EscapeSqlText(pre_date[i])  + "')  ";
                    Console.WriteLine(cmd_str);
                    DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);
                }

                // The drop and the rename use the literal names data and DATA rather than
                // global_var.DATA_TABLE; SQLite ignores case in table names. Between these two
                // statements no data table exists, and no transaction wraps them.
                cmd_str = "drop table data";
                DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);

                cmd_str = "alter table DATA_NEW rename TO DATA";
                DB.SQLiteCmdExecution(global_var.DB_Name, cmd_str);
            }

        }
        



    }
}
