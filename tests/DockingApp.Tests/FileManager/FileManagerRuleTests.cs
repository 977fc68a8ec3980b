using System;
using System.Collections.Generic;
using System.Linq;
using DockingApp;
using Xunit;

namespace DockingApp.Tests.FileManager
{
    /// <summary>The rules and branches the file manager's jobs rest on.</summary>
    [Collection("FileManager")]
    public class FileManagerRuleTests : FileManagerTestBase
    {
        [Fact]
        public void ListRules_CurrentDatabaseIsNotMigrated_QuotesInKeywordsAreSafe_EmptyEntryFindsRowsWithoutValue()
        {
            InsertBackupRow("/v/CAM1/VIDEO/o'clock.MOV", "CAM1", agentId: "Alice");
            InsertBackupRow("/v/CAM1/VIDEO/plain.MOV", "CAM1");
            InsertBackupRow("/v/CAM1/VIDEO/early.MOV", "CAM1", created: new DateTime(2026, 3, 1, 8, 0, 0));

            // A database that already has the Camera column is left as it is.
            DatabaseMethod.migrationDataBase();
            Assert.Equal(3, DatabaseMethod.getVideoInfoMembers().Count);

            // A keyword with a quote is searched for, not run as SQL.
            Assert.Equal(new[] { "o'clock" }, Names(DatabaseMethod.getVideoInfoMembersToListWithConditions(null, null, "o'c")));

            // An end date alone covers that whole day; a start date alone everything from it.
            Assert.Equal(new[] { "early" }, Names(DatabaseMethod.getVideoInfoMembersToListWithConditions(null, new DateTime(2026, 3, 1), "")));
            Assert.DoesNotContain("early", Names(DatabaseMethod.getVideoInfoMembersToListWithConditions(new DateTime(2026, 3, 2), null, "")));

            // The "(empty)" owner entry finds rows without an owner. GetContextMenu names it
            // "(" + Resources.strEmpty + ")"; the resources do not load under Mono.
            global_var.emptyStringItemName = "(Empty)";
            global_var.ownerQueryCondition = ListCondition("AgentID", global_var.emptyStringItemName);
            Assert.Equal(new[] { "early", "plain" }, Names(DatabaseMethod.getVideoInfoMembersToListWithConditions(null, null, "")));
        }

        [Fact]
        public void GpsRules_LongLossWithAJumpStartsANewSegment_TableFormKeepsPlainDegrees()
        {
            // 6 fixes, 10 seconds without a fix, then a fix about 3.7 km north.
            var records = new List<GpsRecord>();
            for (int s = 0; s < 6; s++)
                records.Add(new GpsRecord(8, 0, s, 2503.5f, 12130.0f));
            for (int s = 6; s < 16; s++)
                records.Add(new GpsRecord(8, 0, s, 0, 0));
            records.Add(new GpsRecord(8, 0, 16, 2505.5f, 12130.0f));
            Route route = ParseRoute(new VideoInfoTable { URL = MakeCameraMov("CAM1/VIDEO/lost.MOV", records), GPSLatitude = "", GPSLongitude = "" });

            Assert.Equal(new[] { 1, 17 }, route.Segments);
            Assert.All(route.Coord.Skip(7).Take(10), c => Assert.Equal("Lost Signal", c));
            List<List<(double, double)>> drawn = route.DrawnSegments();
            Assert.Equal((25.0917, 121.5), drawn[1].Single());

            // A camera that lists its records in a moov "gps " table; values up to 90/180 are degrees.
            var plain = Enumerable.Range(0, 6).Select(s => new GpsRecord(8, 0, s, 25.5f, 121.25f)).ToList();
            Route table = ParseRoute(new VideoInfoTable { URL = MakeCameraMov("CAM1/VIDEO/table.MOV", plain, gpsTable: true), GPSLatitude = "", GPSLongitude = "" });
            Assert.Equal(new[] { 0 }, table.Segments);
            Assert.Equal(Enumerable.Repeat((25.5, 121.25), 6), table.DrawnSegments().Single());
        }
    }
}
