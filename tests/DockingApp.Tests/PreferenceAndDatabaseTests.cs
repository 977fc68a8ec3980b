/*
 * Checks that preference values written through Common_Function read back from the registry, with
 * a never-set name reading null, and that DatabaseStructure creates the OWNER table in a new
 * SQLite file and runs insert and query SQL on it.
 */
using System;
using System.IO;
using DockingApp;
using Xunit;

namespace DockingApp.Tests
{
    /// <summary>The rules that the program's own new classes carry: preferences kept in the registry and the SQLite store.</summary>
    public class PreferenceAndDatabaseTests
    {
        [Fact]
        public void PreferenceValuesRoundTripThroughTheRegistryAndUnsetReadsNull()
        {
            var common = new Common.Common_Function();
            // A fresh GUID suffix keeps the name unset, so the first read must be null.
            string name = "TestValue" + Guid.NewGuid().ToString("N");
            Assert.Null(common.getRegistryValue(name));
            common.setRegistryValue(name, 1);
            // The int comes back as an object, so it is compared through ToString.
            Assert.Equal("1", common.getRegistryValue(name).ToString());
            common.setRegistryValue(name, "D:\\Backup");
            Assert.Equal("D:\\Backup", common.getRegistryValue(name) as string);
        }

        [Fact]
        public void DatabaseStructureCreatesTheTablesAndRunsGivenSql()
        {
            string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            var database = new DatabaseStructure(db);
            // SQLiteCmdResult gives false while OWNER is empty, and true once a matching row
            // exists.
            Assert.False(database.SQLiteCmdResult(db, "SELECT COUNT(*) FROM OWNER"));
            database.SQLiteCmdExecution(db, "INSERT INTO OWNER (OWNER) VALUES ('Alice')");
            Assert.True(database.SQLiteCmdResult(db, "SELECT COUNT(*) FROM OWNER WHERE OWNER = 'Alice'"));
            var reader = database.SQLiteCmdResultData(db, "SELECT OWNER FROM OWNER");
            Assert.True(reader.Read());
            Assert.Equal("Alice", reader["OWNER"].ToString());
            // The reader is closed before the database file is deleted.
            reader.Close();
            File.Delete(db);
        }
    }
}
