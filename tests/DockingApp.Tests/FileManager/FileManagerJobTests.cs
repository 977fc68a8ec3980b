/*
 * Exercises the file manager's database and media work without its WPF pages, with each test
 * calling what a page handler would call. Each test seeds files and DATA rows through the
 * FileManagerTestBase helpers, runs the DatabaseMethod calls or the handler's own SQL in the
 * handler's order, then reads rows back to check listings, renames, deletions and new files. The
 * global_var query conditions and DB_Name are static and shared by every listing call. The
 * "FileManager" collection keeps xUnit from running these tests in parallel with others in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DockingApp;
using DockingApp.BackUpProc;
using MediaToolkit;
using MediaToolkit.Model;
using MediaToolkit.Options;
using TSMetaLib;
using Xunit;

namespace DockingApp.Tests.FileManager
{
    /// <summary>
    /// The file manager's jobs, one test each. The page handlers are WPF, so each test runs the
    /// non-WPF calls a handler makes (DatabaseMethod, DatabaseStructure, GPS, MediaToolkit,
    /// TSMetaData, the global_var conditions) in its order, with the SQL and arguments it builds.
    /// </summary>
    [Collection("FileManager")]
    public class FileManagerJobTests : FileManagerTestBase
    {
        /// <summary>
        /// Each test makes its own tables through new DatabaseStructure. The migration test needs
        /// the old DATA layout to exist before that call.
        /// </summary>
        public FileManagerJobTests() : base(createTables: false) { }

        /// <summary>
        /// Builds the stored date text, for example Date(3, 10, 23) gives 2026/03/10 23:00:00, with
        /// "/" as the culture's date separator.
        /// </summary>
        private static string Date(int month, int day, int hour = 12) => new DateTime(2026, month, day, hour, 0, 0).ToString("yyyy/MM/dd HH:mm:ss");

        [Fact]
        public void MigratedDatabaseIsListedByDateKeywordTypeOwnerAndCategory()
        {
            // A database of the layout before 1.3.0.0.
            Sql.SQLiteCmdExecution(Db, "CREATE TABLE DATA(ID INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, DEVICE TEXT, OWNER TEXT, URL TEXT, Category TEXT, Description TEXT, date TEXT);");
            // rec03 holds two owners and two categories joined by ", ", the list form that the
            // owner and category conditions below must match inside a value.
            Sql.SQLiteCmdExecution(Db, "INSERT INTO DATA (Title, DEVICE, OWNER, URL, Category, Description, date) VALUES "
                + "('clip01', 'CAM1', 'Alice', '/v/CAM1/VIDEO/clip01.MOV', 'Traffic', 'first', '" + Date(3, 1) + "'),"
                + "('photo02', 'CAM1', 'Bob', '/v/CAM1/PHOTO/photo02.JPG', '', '', '" + Date(3, 5) + "'),"
                + "('rec03', 'CAM2', 'Alice, Bob', '/v/CAM2/AUDIO/rec03.WAV', 'Traffic, Night', '', '" + Date(3, 10, 23) + "');");
            new DatabaseStructure(Db);        // what DatabaseMethod's static field does at start

            // The assertions after this show the old columns carried over: Title to FileName,
            // DEVICE to Camera, OWNER to AgentID, and date to CreateDate, while URL, Category and
            // Description keep their names.
            DatabaseMethod.migrationDataBase();

            VideoInfoTable clip = DatabaseMethod.getVideoInfoMembers().Single(r => r.FileName == "clip01");
            Assert.Equal(("CAM1", "Alice", "/v/CAM1/VIDEO/clip01.MOV", "Traffic", "first", Date(3, 1)),
                (clip.Camera, clip.AgentID, clip.URL, clip.Category, clip.Description, clip.CreateDate));

            List<string> List(DateTime? from, DateTime? to, string keyword) =>
                Names(DatabaseMethod.getVideoInfoMembersToListWithConditions(from, to, keyword));

            Assert.Equal(new[] { "clip01", "photo02", "rec03" }, List(null, null, ""));
            // clip01 (1 March) falls before the start. rec03, at 23:00 on 10 March, is still
            // listed with an end of midnight 10 March, so the end bound must cover that whole day.
            Assert.Equal(new[] { "photo02", "rec03" }, List(new DateTime(2026, 3, 2), new DateTime(2026, 3, 10), ""));
            Assert.Equal(new[] { "clip01" }, List(null, null, "clip"));
            // No migrated name contains "JPG", so this match comes through photo02's URL. The
            // keyword search therefore reaches the URL as well as the name.
            Assert.Equal(new[] { "photo02" }, List(null, null, "JPG"));

            // Only the .MOV and .WAV rows pass, and photo02's .JPG drops out. The condition stays
            // in force for every later listing until it is cleared.
            global_var.imageVideoQueryCondition = TypeCondition("MOV", "WAV");
            Assert.Equal(new[] { "clip01", "rec03" }, List(null, null, ""));
            // This clears the type filter so the owner checks below see all three rows again.
            ClearConditions();

            global_var.ownerQueryCondition = ListCondition("AgentID", "Bob");
            // "Bob" matches photo02's single owner and also the second name in rec03's "Alice,
            // Bob".
            Assert.Equal(new[] { "photo02", "rec03" }, List(null, null, ""));
            global_var.categoryQueryCondition = ListCondition("Category", "Traffic");
            // The owner condition is still set, so both filters apply together. photo02 has Bob
            // but no category, which leaves only rec03.
            Assert.Equal(new[] { "rec03" }, List(null, null, ""));
        }

        [Fact]
        public void RefreshDropsTheRowsWhoseFilesAreGone()
        {
            new DatabaseStructure(Db);
            string kept = MakeFile("CAM1/VIDEO/kept.MOV");
            string gone = MakeFile("CAM1/VIDEO/gone.MOV");
            InsertBackupRow(kept, "CAM1");
            InsertBackupRow(gone, "CAM1");
            File.Delete(gone);

            // DeleteDBNotExistFiles (FileManageLayout.xaml.cs:907), run by RefreshBtn_Click.
            foreach (var member in DatabaseMethod.getVideoInfoMembers())
            {
                // Rows without a URL are skipped rather than removed, so File.Exists is never
                // asked about an empty path.
                if (string.IsNullOrEmpty(member.URL))
                    continue;
                if (!File.Exists(member.URL))
                    DatabaseMethod.removeFile(member.URL);
            }

            // Only the row whose file still exists on disk survives the refresh.
            Assert.Equal(new[] { kept }, DatabaseMethod.getVideoInfoMembers().Select(r => r.URL));
        }

        [Fact]
        public void EditSetsOwnerCategoryAndAppendsTheNote()
        {
            new DatabaseStructure(Db);
            string url = MakeFile("CAM1/VIDEO/clip01.MOV");
            string otherCamera = MakeFile("CAM2/VIDEO/clip01.MOV");
            InsertBackupRow(url, "CAM1");
            InsertBackupRow(otherCamera, "CAM2");
            Sql.SQLiteCmdExecution(Db, "INSERT INTO OWNER (OWNER) VALUES ('Alice'); INSERT INTO CATEGORY (CATEGORY) VALUES ('Traffic');");
            // This gives the edited row an existing note, so the test can see that the new note is
            // appended after it.
            Sql.SQLiteCmdExecution(Db, "UPDATE DATA SET Description = 'seen' WHERE URL = '" + Esc(url) + "'");

            // EditBtn_Click fills the dialog's lists from the tables; SaveBtn_Click appends a new note.
            VideoInfoTable ori = Row(url);
            Assert.Contains("Alice", DatabaseMethod.getOwner());
            Assert.Contains("Traffic", DatabaseMethod.getCategory());
            // The handler appends "[timestamp] text" plus a newline to the old Description instead
            // of replacing it. Here that gives "seen[yyyy-MM-dd HH:mm:ss] driver's note\n".
            string newInformation = ori.Description + "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + "driver's note" + "\n";
            DatabaseMethod.editVideoInfoMember(ori, "Traffic", "Alice", newInformation);

            VideoInfoTable edited = Row(url);
            Assert.Equal(("Alice", "Traffic"), (edited.AgentID, edited.Category));
            // The timestamp comes from DateTime.Now, so only the fixed prefix and suffix are
            // compared.
            Assert.StartsWith("seen[", edited.Description);
            Assert.EndsWith("] driver's note\n", edited.Description);
            VideoInfoTable untouched = Row(otherCamera);
            // The CAM2 row has the same FileName, clip01, but stays empty, so the edit does not
            // select rows by file name alone.
            Assert.Equal(("", "", ""), (untouched.AgentID, untouched.Category, untouched.Description));
        }

        [Fact]
        public void ExportCopiesIntoTheCameraFolderAndDeleteRemovesFileAndRow()
        {
            new DatabaseStructure(Db);
            string url = MakeFile("CAM1/VIDEO/clip01.MOV", "video bytes");
            string other = MakeFile("CAM1/PHOTO/photo02.JPG");
            InsertBackupRow(url, "CAM1");
            InsertBackupRow(other, "CAM1");
            VideoInfoTable row = Row(url);

            // ExportVideo (FileManageLayout.xaml.cs:3266). Under Mono the "\" it joins with is part
            // of one folder name; on Windows it is <dest>\<camera>\.
            string dest = Path.Combine(Dir, "export");
            string exportFolder = dest + "\\" + row.Camera;
            Directory.CreateDirectory(exportFolder);
            // The last four characters of the URL are the extension with its dot. FileName
            // "clip01" plus ".MOV" gives clip01.MOV. This assumes a three-letter extension.
            string exportName = row.FileName + row.URL.Substring(row.URL.Length - 4, 4);
            File.Copy(row.URL, Path.Combine(exportFolder, exportName), true);
            Assert.Equal("video bytes", File.ReadAllText(Path.Combine(dest + "\\CAM1", "clip01.MOV")));

            // DeleteVideo (FileManageLayout.xaml.cs:3143).
            File.SetAttributes(url, FileAttributes.Normal);
            // The attribute reset above clears any read-only flag, which would otherwise make
            // File.Delete throw on Windows.
            File.Delete(url);
            // The file goes first, then its row. The listing check below shows that only photo02's
            // row is left.
            DatabaseMethod.removeFile(url);

            Assert.False(File.Exists(url));
            Assert.Equal(new[] { other }, DatabaseMethod.getVideoInfoMembers().Select(r => r.URL));
        }

        #region owners and categories: the SQL of DialogOwner/DialogCategory and AddOwner/AddCategory

        /// <summary>addItem: empty and listed names are refused, otherwise one row is inserted.</summary>
        private bool AddName(string table, string column, List<string> listed, string name)
        {
            // The in-memory list, not the table, decides what counts as a duplicate. This mirrors
            // the list box the dialog checks.
            if (name == "" || listed.Contains(name))
                return false;
            Sql.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO " + table + " (" + column + ") VALUES ('" + Esc(name) + "');");
            // Adding the name to the list as well lets the next duplicate check refuse it without
            // rereading the table.
            listed.Add(name);
            return true;
        }

        /// <summary>updateItem: a listed name is refused; the table row and every DATA value naming it follow.</summary>
        private bool RenameName(string table, string column, string dataColumn, List<string> listed, string oldName, string newName)
        {
            // Renaming onto a name already listed is refused before any SQL runs, so neither the
            // table nor DATA changes.
            if (listed.Contains(newName))
                return false;
            Sql.SQLiteCmdExecution(global_var.DB_Name, "UPDATE " + table + " SET " + column + " = '" + Esc(newName) + "' WHERE " + column + " = '" + Esc(oldName) + "'");
            var rows = new List<(string value, string camera, string url)>();
            // LIKE '%name%' finds every DATA value containing the name anywhere, for example both
            // "Alice, Bob" and "Bob, Alice".
            var reader = Sql.SQLiteCmdResultData(global_var.DB_Name, "SELECT * FROM " + global_var.DATA_TABLE + " WHERE " + dataColumn + " LIKE '%" + Esc(oldName) + "%';");
            while (reader.Read())
            {
                string value = reader[dataColumn].ToString();
                // When the lengths are equal the value is exactly the old name, because LIKE
                // matched it. Otherwise each occurrence is replaced, so "Alice, Bob" becomes
                // "Carol, Bob".
                value = value.Length == oldName.Length ? newName : value.Replace(oldName, newName);
                rows.Add((value, reader["CAMERA"].ToString(), reader["URL"].ToString()));
            }
            // The new values are collected first, and the UPDATEs wait until the reader is closed.
            // No write runs while the SELECT is still open.
            reader.Close();
            foreach (var r in rows)
                Sql.SQLiteCmdExecution(global_var.DB_Name, "UPDATE " + global_var.DATA_TABLE + " SET " + dataColumn + " = '" + Esc(r.value) + "' WHERE URL = '" + Esc(r.url) + "' AND CAMERA = '" + Esc(r.camera) + "';");
            // Replacing the entry in place keeps its position, which matches the table order the
            // assertion expects: Carol before Bob.
            listed[listed.IndexOf(oldName)] = newName;
            return true;
        }

        /// <summary>BtnDelete_Click: the table row goes and the name is cut out of each DATA value with its ", ".</summary>
        private void DeleteName(string table, string column, string dataColumn, List<string> listed, string name)
        {
            Sql.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + table + " WHERE " + column + " = '" + Esc(name) + "'");
            var rows = new List<(string value, string camera, string url)>();
            var reader = Sql.SQLiteCmdResultData(global_var.DB_Name, "SELECT * FROM " + global_var.DATA_TABLE + " WHERE " + dataColumn + " LIKE '%" + Esc(name) + "%';");
            while (reader.Read())
            {
                string value = reader[dataColumn].ToString();
                // When the lengths are equal the value is the name alone, so it becomes empty.
                if (value.Length == name.Length)
                    value = "";
                else
                {
                    int index = value.IndexOf(name);
                    // The name is removed together with one ", ". If it ends the value, the
                    // separator before it goes: in "Carol, Bob" Bob is at index 7, and 7 + 3 = 10
                    // is the length, so Remove(5, 5) leaves "Carol". Otherwise the separator after
                    // it goes: in "Bob, Carol" Remove(0, 5) also leaves "Carol".
                    value = index + name.Length == value.Length ? value.Remove(index - 2, name.Length + 2) : value.Remove(index, name.Length + 2);
                }
                rows.Add((value, reader["Camera"].ToString(), reader["URL"].ToString()));
            }
            reader.Close();
            foreach (var r in rows)
                Sql.SQLiteCmdExecution(global_var.DB_Name, "UPDATE " + global_var.DATA_TABLE + " SET " + dataColumn + " = '" + Esc(r.value) + "' WHERE URL = '" + Esc(r.url) + "' AND Camera = '" + Esc(r.camera) + "';");
            // The name leaves the list box too, so the assertions read the same names from the
            // table.
            listed.Remove(name);
        }
        #endregion

        [Fact]
        public void OwnersAndCategoriesAreAddedRenamedDeletedAndTheRowsFollow()
        {
            new DatabaseStructure(Db);
            string a = MakeFile("CAM1/VIDEO/a.MOV"), b = MakeFile("CAM1/VIDEO/b.MOV"), c = MakeFile("CAM2/VIDEO/c.MOV");
            InsertBackupRow(a, "CAM1", agentId: "Alice", category: "Traffic");
            InsertBackupRow(b, "CAM1", agentId: "Alice, Bob", category: "Night, Traffic");
            InsertBackupRow(c, "CAM2", agentId: "Bob, Alice");
            (string, string) Values(string url) => (Row(url).AgentID, Row(url).Category);

            List<string> owners = DatabaseMethod.getOwner();          // the AddOwner list box
            // The OWNER table starts empty even though DATA rows already name Alice and Bob, so
            // both adds succeed.
            Assert.True(AddName("OWNER", "OWNER", owners, "Alice"));
            Assert.True(AddName("OWNER", "OWNER", owners, "Bob"));
            Assert.False(AddName("OWNER", "OWNER", owners, ""));
            Assert.False(AddName("OWNER", "OWNER", owners, "Alice"));
            Assert.Equal(new[] { "Alice", "Bob" }, DatabaseMethod.getOwner());

            // Bob is already listed, so this rename is refused and all values stay Alice.
            Assert.False(RenameName("OWNER", "OWNER", "AgentID", owners, "Alice", "Bob"));
            Assert.True(RenameName("OWNER", "OWNER", "AgentID", owners, "Alice", "Carol"));
            Assert.Equal(new[] { "Carol", "Bob" }, DatabaseMethod.getOwner());
            // Each row's owner value follows the rename wherever Alice appeared: alone, first, or
            // last.
            Assert.Equal(("Carol", "Carol, Bob", "Bob, Carol"), (Values(a).Item1, Values(b).Item1, Values(c).Item1));

            DeleteName("OWNER", "OWNER", "AgentID", owners, "Bob");
            Assert.Equal(new[] { "Carol" }, DatabaseMethod.getOwner());
            // Deleting Bob trims "Carol, Bob" from its end and "Bob, Carol" from its front, so
            // every row ends as "Carol".
            Assert.Equal(("Carol", "Carol", "Carol"), (Values(a).Item1, Values(b).Item1, Values(c).Item1));

            List<string> categories = DatabaseMethod.getCategory();  // the AddCategory list box
            Assert.True(AddName("CATEGORY", "CATEGORY", categories, "Traffic"));
            Assert.True(AddName("CATEGORY", "CATEGORY", categories, "Night"));
            Assert.False(AddName("CATEGORY", "CATEGORY", categories, ""));
            Assert.False(AddName("CATEGORY", "CATEGORY", categories, "Night"));
            Assert.True(RenameName("CATEGORY", "CATEGORY", "CATEGORY", categories, "Traffic", "Road"));
            DeleteName("CATEGORY", "CATEGORY", "CATEGORY", categories, "Night");
            Assert.Equal(new[] { "Road" }, DatabaseMethod.getCategory());
            // After the rename b holds "Night, Road". Night is at its front, so Remove(0, 7)
            // leaves "Road". c never had a category and stays empty.
            Assert.Equal(("Road", "Road", ""), (Values(a).Item2, Values(b).Item2, Values(c).Item2));
        }

        [Fact]
        public void TheMapRouteIsReadFromTheVideosGpsRecords()
        {
            // Five records before the sixth (their positions are replaced by its), then two more fixes.
            var records = new List<GpsRecord>();
            // Five records with zero positions at consecutive seconds, before any real fix.
            for (int i = 0; i < 5; i++)
                records.Add(new GpsRecord(10, 0, i, 0, 0));
            // The expected points below read these as degrees and minutes. 2503.5 is 25 + 3.5/60 ≈
            // 25.0583, and 12130.0 is 121 + 30/60 = 121.5.
            records.Add(new GpsRecord(10, 0, 5, 2503.5f, 12130.0f));
            records.Add(new GpsRecord(10, 0, 6, 2503.75f, 12130.5f));
            records.Add(new GpsRecord(10, 0, 7, 2504.0f, 12131.0f));
            string url = MakeCameraMov("CAM1/VIDEO/drive.MOV", records);

            Route route = ParseRoute(new VideoInfoTable { URL = url, GPSLatitude = "", GPSLongitude = "" });

            // One missing record is put in front, so the route starts at index 1.
            Assert.Equal(new[] { 1 }, route.Segments);
            // The count is 9: the one missing record put in front plus the eight written.
            Assert.Equal(9, route.Latitude.Count);
            var expected = Enumerable.Repeat((25.0583, 121.5), 6).Concat(new[] { (25.0625, 121.5083), (25.0667, 121.5167) });
            // Six points share the first fix, the five zero records and the fix itself. The last
            // two are 25 + 3.75/60 ≈ 25.0625, 121 + 30.5/60 ≈ 121.5083 and 25 + 4/60 ≈ 25.0667,
            // 121 + 31/60 ≈ 121.5167.
            Assert.Equal(expected, route.DrawnSegments().Single());

            // A media box of size 0 runs to the end of the file; the walk ends there.
            byte[] bytes = File.ReadAllBytes(url);
            // This finds the position of the last "mdat" type code.
            int mdat = Enumerable.Range(0, bytes.Length - 4).Last(i => bytes[i] == 'm' && bytes[i + 1] == 'd' && bytes[i + 2] == 'a' && bytes[i + 3] == 't');
            // The four bytes before the type code are the box's big-endian size. Zeroing them
            // gives the size-0 form, which in the MP4 box format means the box runs to the end of
            // the file.
            Array.Clear(bytes, mdat - 4, 4);
            File.WriteAllBytes(url, bytes);
            // Parsing runs on its own task with a 10-second limit. A walk that failed to stop at
            // the size-0 box would fail the test instead of hanging it.
            var parse = System.Threading.Tasks.Task.Run(() => ParseRoute(new VideoInfoTable { URL = url, GPSLatitude = "", GPSLongitude = "" }));
            Assert.True(parse.Wait(10000));
            Assert.Equal(expected, parse.Result.DrawnSegments().Single());
        }

        [Fact]
        public void SnapshotAndTrimMakeAnImageAndAShorterClipWithTheirRows()
        {
            new DatabaseStructure(Db);
            string source = Path.Combine(Dir, "CAM1", "VIDEO", "drive01.MOV");
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            // ffmpeg's lavfi testsrc makes a 4-second, 160x120 clip at 10 fps with a keyframe
            // every 5 frames, one each half second. With stream copy a cut can start only at a
            // keyframe, so frequent keyframes keep the trimmed length close to what was asked.
            using (var engine = new Engine())
                engine.CustomCommand("-f lavfi -i testsrc=duration=4:size=160x120:rate=10 -c:v mpeg4 -g 5 -y \"" + source + "\"");
            InsertBackupRow(source, "CAM1");
            VideoInfoTable row = Row(source);
            // The MediaCabinetContent constructor keeps these.
            string selectFilePath = row.URL, selectDevice = row.Camera;

            // SnapshotBackgroundWorker_DoWork (MediaCabinetContent.xaml.cs:1589) at 0:00:02.500.
            var nowPlayingTime = new PlayingTimeSpan { Seconds = 2, Milliseconds = 500 };
            // The snapshot's name, row and dates all come from this single DateTime.Now.
            DateTime getSnapshotTime = DateTime.Now;
            string getSnapshotName = getSnapshotTime.ToString("yyyy_MMdd_HHmmss_Clip") + global_var.PHOTO_EXTENSION;
            // Cutting the file name off the source path keeps its folder and trailing separator,
            // so the snapshot lands next to the source.
            string getSnapshotStorePath = (selectFilePath.Substring(0, selectFilePath.Length - Path.GetFileName(selectFilePath).Length)) + getSnapshotName;
            var sourceFile = new MediaFile { Filename = selectFilePath };
            using (var engine = new Engine())
            {
                engine.GetMetadata(sourceFile);
                // The timestamp becomes milliseconds: ((0·3600 + 0·60 + 2)·1000) + 500 = 2500, the
                // seek point for the thumbnail.
                int ms = (((nowPlayingTime.Hours * 60 * 60) + (nowPlayingTime.Minutes * 60) + nowPlayingTime.Seconds) * 1000) + nowPlayingTime.Milliseconds;
                engine.GetThumbnail(sourceFile, new MediaFile { Filename = getSnapshotStorePath }, new ConversionOptions { Seek = TimeSpan.FromMilliseconds(ms) });
            }
            // SnapshotBackgroundWorker_RunWorkerCompleted (1706): the new file's row.
            Sql.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) VALUES ('"
                + getSnapshotTime.ToString("yyyy_MMdd_HHmmss_Clip") + "', " + "'" + Esc(selectDevice) + "', " + "'', " + "'', " + "'', "
                + "'" + getSnapshotTime.ToString("yyyy/MM/dd HH:mm:ss") + "', " + "'" + Esc(getSnapshotStorePath) + "', " + "'', " + "'', " + "'', "
                + "'" + Backup_Thread.computeSHA2(getSnapshotStorePath) + "', " + "'" + getSnapshotTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ");

            // ClipVideoBackgroundWorker_DoWork (1725) from 0:00:01.000 to 0:00:03.000.
            var leftClipTime = new PlayingTimeSpan { Seconds = 1 };
            var rightClipTime = new PlayingTimeSpan { Seconds = 3 };
            DateTime clipVideoTime = DateTime.Now;
            // The clip keeps VIDEO_EXTENSION when the upper-cased source path contains it.
            // Otherwise it gets VIDEO_MP4_EXTENSION.
            string clipVideoName = clipVideoTime.ToString("yyyy_MMdd_HHmmss_Clip")
                + (selectFilePath.ToUpper().Contains(global_var.VIDEO_EXTENSION) ? global_var.VIDEO_EXTENSION : global_var.VIDEO_MP4_EXTENSION);
            string clipVideoStorePath = (selectFilePath.Substring(0, selectFilePath.Length - Path.GetFileName(selectFilePath).Length)) + clipVideoName;
            int endMs = (((rightClipTime.Hours * 60 * 60) + (rightClipTime.Minutes * 60) + rightClipTime.Seconds) * 1000) + rightClipTime.Milliseconds;
            int beginMs = (((leftClipTime.Hours * 60 * 60) + (leftClipTime.Minutes * 60) + leftClipTime.Seconds) * 1000) + leftClipTime.Milliseconds;
            // 3000 − 1000 = 2000 ms. Split up, that is 0 ms, 2 s, 0 min and 0 h, so -t reads
            // 00:00:02.000.
            int total = endMs - beginMs;
            var clipTime = new PlayingTimeSpan
            {
                Milliseconds = total % 1000, Seconds = (total / 1000) % 60, Minutes = (total / 1000 / 60) % 60, Hours = (total / 1000 / 60 / 60) % 60,
            };
            // The arguments read -ss 00:00:01.000 -t 00:00:02.000, copying both streams without
            // re-encoding, and -y overwrites any existing file.
            string args = "-i \"" + selectFilePath + "\" -vcodec copy -acodec copy -ss " + leftClipTime.Hours.ToString("D2") + ":" + leftClipTime.Minutes.ToString("D2") + ":" + leftClipTime.Seconds.ToString("D2") + "." + leftClipTime.Milliseconds.ToString("D3") + " -t " + clipTime.Hours.ToString("D2") + ":" + clipTime.Minutes.ToString("D2") + ":" + clipTime.Seconds.ToString("D2") + "." + clipTime.Milliseconds.ToString("D3") + " -y \"" + clipVideoStorePath + "\"";
            using (var engine = new Engine())
            {
                engine.GetMetadata(new MediaFile { Filename = selectFilePath });
                engine.CustomCommand(args);
            }
            // ClipVideoBackgroundWorker_RunWorkerCompleted (1888).
            Sql.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) VALUES ('"
                + (clipVideoTime.ToString("yyyy_MMdd_HHmmss_Clip")) + "', " + "'" + Esc(selectDevice) + "', " + "'', " + "'', " + "'', "
                + "'" + clipVideoTime.ToString("yyyy/MM/dd HH:mm:ss") + "', " + "'" + Esc(clipVideoStorePath) + "', " + "'', " + "'', " + "'', "
                + "'" + Backup_Thread.computeSHA2(clipVideoStorePath) + "', " + "'" + clipVideoTime.ToString("yyyy/MM/dd HH:mm:ss") + "')  ");

            // Both new files sit next to the source, under the names their rows give (FileName has no extension).
            string folder = Path.GetDirectoryName(source);
            Assert.Equal(folder, Path.GetDirectoryName(getSnapshotStorePath));
            Assert.Equal(folder, Path.GetDirectoryName(clipVideoStorePath));
            byte[] image = File.ReadAllBytes(getSnapshotStorePath);
            // A JPEG file starts with FF D8 FF, the start-of-image marker followed by the next
            // marker's first byte.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, image.Take(3));
            var clip = new MediaFile { Filename = clipVideoStorePath };
            using (var engine = new Engine())
                engine.GetMetadata(clip);
            // The tolerance allows for the stream-copy cut landing on a nearby keyframe rather
            // than exactly at 1 s.
            Assert.InRange(clip.Metadata.Duration.TotalSeconds, 1.5, 2.5);
            Assert.True(clip.Metadata.Duration < sourceFile.Metadata.Duration);

            VideoInfoTable snapshotRow = Row(getSnapshotStorePath), clipRow = Row(clipVideoStorePath);
            Assert.Equal((getSnapshotTime.ToString("yyyy_MMdd_HHmmss_Clip"), "CAM1"), (snapshotRow.FileName, snapshotRow.Camera));
            // FileName is the stored path's name without its extension, for the clip and the
            // snapshot alike.
            Assert.Equal(Path.GetFileNameWithoutExtension(clipVideoStorePath), clipRow.FileName);
            Assert.Equal(Path.GetFileNameWithoutExtension(getSnapshotStorePath), snapshotRow.FileName);
            Assert.Equal(64, clipRow.SHA2.Length);
        }

        [Fact]
        public void MetadataTheBackupRecordsIsReadBackForTheList()
        {
            new DatabaseStructure(Db);
            var records = Enumerable.Range(0, 5).Select(i => new GpsRecord(9, 0, i, 0, 0)).ToList();
            records.Add(new GpsRecord(9, 0, 5, 2503.5f, 12130.0f));
            records.Add(new GpsRecord(9, 0, 6, 2503.75f, 12130.5f));
            string url = MakeCameraMov("CAM1/VIDEO/drive02.MOV", records, agentId: "Alice", category: "Traffic");
            string older = MakeCameraMov("CAM1/VIDEO/drive01.MOV", records);

            // Backup_Thread.cs:591-604: the metadata of the copied file goes into its row.
            var tsMetaData = new TSMetaData();
            // The metadata is read from the camera file itself, as the backup reads it, and not
            // from any row.
            tsMetaData.ParseMetaData(url);
            InsertBackupRow(url, "CAM1", tsMetaData.AgentID, tsMetaData.Category, tsMetaData.GPSLatitude, tsMetaData.GPSLongitude);
            VideoInfoTable listed = DatabaseMethod.getVideoInfoMembersToListWithConditions(null, null, "drive02").Single();
            // The first real fix, 2503.5 and 12130.0, is stored as decimal-degree text: 25.058333
            // and 121.5.
            Assert.Equal(("Alice", "Traffic", "25.058333", "121.5"), (listed.AgentID, listed.Category, listed.GPSLatitude, listed.GPSLongitude));

            // A row without a position is completed when shown: updateMetaData (FileManageLayout.xaml.cs:1318-1330).
            InsertBackupRow(older, "CAM1");
            var meta = new TSMetaData();
            meta.ParseMetaData(older);
            // The update runs only when the file yielded a latitude. Without one the row keeps its
            // empty position.
            if (!string.IsNullOrEmpty(meta.GPSLatitude))
                Sql.SQLiteCmdExecution(global_var.DB_Name, string.Format("UPDATE DATA SET GPSLatitude = '{0}' , GPSLongitude = '{1}' WHERE URL = '{2}';",
                    Esc(meta.GPSLatitude), Esc(meta.GPSLongitude), Esc(older)));
            // The row inserted without a position now carries the same first fix read from its
            // file.
            Assert.Equal(("25.058333", "121.5"), (Row(older).GPSLatitude, Row(older).GPSLongitude));
        }
    }
}
