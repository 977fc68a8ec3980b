/*
 * Gives each file-manager test its own temporary folder and data.db, points global_var.DB_Name at
 * it, and puts that value and the saved empty-item name back on Dispose. Helpers insert rows in
 * the form a backup writes and build owner, category and file-type condition strings in the form
 * the page builds. Other helpers write MOV files whose GPS records sit at offsets listed in the
 * moov box. ParseRoute runs the program's GPS parser on such a row by reflection, and
 * Route.DrawnSegments reduces its lists to the points drawn for each segment. The query conditions
 * are cleared both in the constructor and in Dispose, so filters set by one test never reach the
 * next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DockingApp;

namespace DockingApp.Tests.FileManager
{
    /// <summary>
    /// Each test gets its own folder and data.db; global_var.DB_Name and the page's query
    /// conditions point at them during the test and are put back afterwards.
    /// </summary>
    public abstract class FileManagerTestBase : IDisposable
    {
        protected readonly string Dir;
        protected readonly string Db;
        protected readonly DatabaseStructure Sql = new DatabaseStructure();
        /// <summary>
        /// Field initializers run before the constructor body, so the old DB_Name is captured
        /// before the constructor overwrites it.
        /// </summary>
        private readonly string savedDbName = global_var.DB_Name;
        private readonly string savedEmptyItemName = global_var.emptyStringItemName;

        protected FileManagerTestBase(bool createTables = true)
        {
            // A GUID-based folder name keeps tests, including leftovers from earlier runs, from
            // sharing a database file.
            Dir = Path.Combine(Path.GetTempPath(), "fm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Db = Path.Combine(Dir, "data.db");
            global_var.DB_Name = Db;
            ClearConditions();
            // Only when createTables is true is DatabaseStructure constructed on Db; passing false
            // lets a derived test prepare the file itself.
            if (createTables)
                new DatabaseStructure(Db);
        }

        public void Dispose()
        {
            global_var.DB_Name = savedDbName;
            global_var.emptyStringItemName = savedEmptyItemName;
            ClearConditions();
            // An IOException on delete, such as a file still held open, is swallowed so cleanup
            // cannot fail a test; other exceptions still propagate.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>What ResetBtn_Click (FileManageLayout.xaml.cs:2018) clears.</summary>
        protected static void ClearConditions()
        {
            global_var.ownerQueryCondition = "";
            global_var.categoryQueryCondition = "";
            global_var.imageVideoQueryCondition = "";
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal, e.g. o'clock
        /// becomes o''clock; null stays null, which string concatenation turns into nothing.
        /// </summary>
        protected static string Esc(string value) => value?.Replace("'", "''");

        /// <summary>A file under Dir with some bytes; returns its full path.</summary>
        protected string MakeFile(string relativePath, string content = "media")
        {
            string path = Path.Combine(Dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>The row a backup writes: the INSERT of Backup_Thread.cs:603-604 with the same values.</summary>
        protected void InsertBackupRow(string url, string camera, string agentId = "", string category = "",
            string latitude = "", string longitude = "", DateTime? created = null)
        {
            string fileName = Path.GetFileNameWithoutExtension(url);
            // A URL that is not on disk gets an empty SHA2 and, unless created is given, a
            // CreateDate equal to the backup time.
            string sha2 = File.Exists(url) ? DockingApp.BackUpProc.Backup_Thread.computeSHA2(url) : "";
            DateTime backUpDate = DateTime.Now;
            DateTime creationTime = created ?? (File.Exists(url) ? new FileInfo(url).CreationTime : backUpDate);
            // Both timestamps are written as yyyy/MM/dd HH:mm:ss text, and every other value goes
            // through Esc.
            string sqliteCmd = "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
                "VALUES ('" + Esc(fileName) + "', '" + Esc(camera) + "', '" + Esc(agentId) + "', '" + Esc(latitude) + "', '" + Esc(longitude) + "', '" + backUpDate.ToString("yyyy/MM/dd HH:mm:ss") + "', '" + Esc(url) + "', '" + Esc(category) + "', '', '', '" + Esc(sha2) + "', '" + creationTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ";
            Sql.SQLiteCmdExecution(Db, sqliteCmd);
        }

        /// <summary>
        /// Single throws when no row or more than one row has the URL.
        /// </summary>
        protected static VideoInfoTable Row(string url) => DatabaseMethod.getVideoInfoMembers().Single(r => r.URL == url);

        /// <summary>
        /// Names are sorted so that assertions do not depend on the order the query returns rows
        /// in.
        /// </summary>
        protected static List<string> Names(IEnumerable<VideoInfoTable> rows) => rows.Select(r => r.FileName).OrderBy(n => n).ToList();

        /// <summary>
        /// The owner or category condition MenuItem_Click builds (FileManageLayout.xaml.cs:2848-2960)
        /// from the checked entries; column is "AgentID" or "Category".
        /// </summary>
        protected static string ListCondition(string column, params string[] selected)
        {
            // An empty selection returns an empty string rather than "(  )".
            string condition = "";
            if (selected.Length == 0)
                return condition;
            for (int i = 0; i < selected.Length; i++)
            {
                // The empty entry is recognised by comparing with global_var.emptyStringItemName,
                // so that name must be set before building; it matches only an empty column.
                if (selected[i] == global_var.emptyStringItemName)
                {
                    if (condition == "")
                        condition += column + " LIKE ''";
                    else
                        condition += " OR " + column + " LIKE ''";
                }
                else
                {
                    string value = Esc(selected[i]);
                    if (condition != "")
                        condition += " OR ";
                    // A named value matches in three ways: exactly, as the first item of a comma
                    // list, or after ", " later in it. For example, ListCondition("AgentID",
                    // "Bob") yields ( AgentID IS 'Bob' OR AgentID LIKE 'Bob,%' OR AgentID LIKE '%,
                    // Bob%' ).
                    condition += column + " IS '" + value + "'";
                    condition += " OR " + column + " LIKE '" + value + ",%'";
                    condition += " OR " + column + " LIKE '%, " + value + "%'";
                }
            }
            return "( " + condition + " )";
        }

        /// <summary>The file-type condition MenuItem_Click builds (FileManageLayout.xaml.cs:2964-2989).</summary>
        protected static string TypeCondition(params string[] types)
        {
            string condition = "";
            if (types.Length == 0)
                return condition;
            for (int i = 0; i < types.Length; i++)
            {
                if (condition == "")
                    condition += "URL LIKE '%." + Esc(types[i]) + "%'";
                else
                    condition += " OR URL LIKE '%." + Esc(types[i]) + "%'";
            }
            return "( " + condition + " )";
        }

        #region camera video files in the layout GPS.cs and the metadata reader read

        /// <summary>One GPS record: time, packed ddmm.mmmm position (0 = no fix), north/east.</summary>
        protected struct GpsRecord
        {
            public int H, M, S;
            public float Lat, Lon;
            public GpsRecord(int h, int m, int s, float lat, float lon) { H = h; M = m; S = s; Lat = lat; Lon = lon; }
        }

        /// <summary>
        /// Writes the low 32 bits big-endian, the byte order of box sizes and offsets; any higher
        /// bits are dropped.
        /// </summary>
        private static byte[] BE32(long value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static byte[] Box(string type, params byte[][] parts)
        {
            byte[] typeBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(type);
            var body = parts.SelectMany(p => p).ToArray();
            return BE32(8 + body.Length).Concat(typeBytes).Concat(body).ToArray();
        }

        private static byte[] TextItem(string type, string text)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(text);
            // The item body is a 2-byte big-endian text length, two zero bytes, then the UTF-8
            // text.
            return Box(type, new[] { (byte)(utf8.Length >> 8), (byte)utf8.Length, (byte)0, (byte)0 }, utf8);
        }

        /// <summary>128 bytes: "freeGPS" at +4, the 64 data bytes at +48.</summary>
        private static byte[] RecordBlock(GpsRecord r)
        {
            var block = new byte[128];
            Encoding.ASCII.GetBytes("freeGPS").CopyTo(block, 4);
            var data = new byte[64];
            // BitConverter uses the machine's byte order, so these ints and floats are
            // little-endian on the usual hosts.
            BitConverter.GetBytes(r.H).CopyTo(data, 0);
            BitConverter.GetBytes(r.M).CopyTo(data, 4);
            BitConverter.GetBytes(r.S).CopyTo(data, 8);
            data[25] = (byte)'N';
            data[26] = (byte)'E';
            // A latitude and longitude of zero write a record with no fix, as the GpsRecord
            // summary describes.
            BitConverter.GetBytes(r.Lat).CopyTo(data, 28);
            BitConverter.GetBytes(r.Lon).CopyTo(data, 32);
            BitConverter.GetBytes(10f).CopyTo(data, 36);
            BitConverter.GetBytes(50f).CopyTo(data, 44);
            data.CopyTo(block, 48);
            return block;
        }

        /// <summary>
        /// A MOV: ftyp, moov (udta with author = user id and catg = category; then either a track
        /// without picture size whose stco lists the records 65536 bytes before them, or a moov
        /// "gps " table listing them directly), mdat holding the records.
        /// </summary>
        protected string MakeCameraMov(string relativePath, IList<GpsRecord> records, string agentId = null, string category = null, bool gpsTable = false)
        {
            byte[] ftyp = Box("ftyp", Encoding.ASCII.GetBytes("qt  "), BE32(0), Encoding.ASCII.GetBytes("qt  "));
            var udtaItems = new List<byte[]>();
            if (agentId != null) udtaItems.Add(TextItem("\u00A9aut", agentId));
            if (category != null) udtaItems.Add(TextItem("catg", category));
            byte[] udta = Box("udta", udtaItems.ToArray());
            // Without the gps table, the records start 65536 bytes into mdat's payload.
            int gap = gpsTable ? 0 : 65536;

            // Every table entry is a fixed-width BE32, so the moov length is the same whatever
            // offsets it holds; building it once with 0 measures that length.
            Func<long, byte[]> moovFor = payloadStart =>
            {
                if (gpsTable)
                {
                    var table = new List<byte[]> { BE32(0), BE32(records.Count) };
                    for (int i = 0; i < records.Count; i++)
                    {
                        // Each gps table entry is an offset and a size of 128, following a zero
                        // word and the record count.
                        table.Add(BE32(payloadStart + i * 128));
                        table.Add(BE32(128));
                    }
                    return Box("moov", udta, Box("gps ", table.ToArray()));
                }
                var stco = new List<byte[]> { BE32(0), BE32(records.Count) };
                for (int i = 0; i < records.Count; i++)
                    stco.Add(BE32(payloadStart + i * 128));
                // Version and flags 0 and zeros at the end of the 84 bytes give the track no width
                // or height.
                byte[] tkhd = Box("tkhd", new byte[84]);   // version 0, width and height 0
                byte[] trak = Box("trak", tkhd, Box("mdia", Box("minf", Box("stbl", Box("stco", stco.ToArray())))));
                return Box("moov", udta, trak);
            };
            // start is the file offset of mdat's payload: ftyp, moov and mdat's 8-byte header.
            // With stco, record i lies at start + 65536 + 128i but is listed as start + 128i.
            long start = ftyp.Length + moovFor(0).Length + 8;
            byte[] moov = moovFor(start);
            var payload = new byte[gap + records.Count * 128];
            for (int i = 0; i < records.Count; i++)
                RecordBlock(records[i]).CopyTo(payload, gap + i * 128);

            string path = Path.Combine(Dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, ftyp.Concat(moov).Concat(Box("mdat", payload)).ToArray());
            return path;
        }

        /// <summary>
        /// What parseGPSBackgroundWorker_DoWork (FileManageLayout.xaml.cs:2297) does: new GPS(row).gpsInfo.
        /// GPS is internal to the program, so it is reached by reflection.
        /// </summary>
        protected static Route ParseRoute(VideoInfoTable row)
        {
            // Passing true makes GetType throw if the class cannot be found, instead of returning
            // null.
            Type gpsType = typeof(VideoInfoTable).Assembly.GetType("DockingApp.Pages.FileManage.GPS", true);
            object gps = Activator.CreateInstance(gpsType, row);
            object info = gpsType.GetField("gpsInfo").GetValue(gps);
            // Reads a field of gpsInfo by name; a field that is missing makes GetField return
            // null, and the call then throws.
            T Get<T>(string name) => (T)info.GetType().GetField(name).GetValue(info);
            return new Route
            {
                Latitude = Get<List<double>>("latitude"),
                Longitude = Get<List<double>>("longitude"),
                Coord = Get<List<string>>("gpscoord"),
                Segments = Get<List<int>>("Segments"),
            };
        }

        protected class Route
        {
            /// <summary>
            /// Latitude, Longitude and Coord are indexed by point, and Segments holds the index at
            /// which each segment starts.
            /// </summary>
            public List<double> Latitude, Longitude;
            public List<string> Coord;
            public List<int> Segments;

            /// <summary>The points SetGoogleMap (FileManageLayout.xaml.cs:2444-2460) draws per segment.</summary>
            public List<List<(double, double)>> DrawnSegments()
            {
                var drawn = new List<List<(double, double)>>();
                for (int i = 0; i < Segments.Count; i++)
                {
                    var points = new List<(double, double)>();
                    // Segment i runs from Segments[i] up to just before Segments[i + 1]; the last
                    // segment runs to the end of the list.
                    for (int j = Segments[i]; j < Latitude.Count; j++)
                    {
                        if (Segments.Count - 1 > i && j >= Segments[i + 1])
                            break;
                        // Points with a latitude or longitude of magnitude 10000 are left out, and
                        // the rest are rounded to 4 places. With Segments {1, 17}, the second
                        // segment is point 17 alone: 2505.5 gives 25 + 5.5/60 = 25.09167, which
                        // rounds to 25.0917.
                        if (Math.Abs(Latitude[j]) != 10000 && Math.Abs(Longitude[j]) != 10000)
                            points.Add((Math.Round(Latitude[j], 4), Math.Round(Longitude[j], 4)));
                    }
                    drawn.Add(points);
                }
                return drawn;
            }
        }
        #endregion
    }
}
