using System;
using System.Data;
using System.Data.SQLite;

namespace DockingApp
{
    /// <summary>
    /// Runs SQL on a SQLite file. Each call opens its own connection to the file named by db.
    /// </summary>
    public class DatabaseStructure
    {
        public DatabaseStructure()
        {
        }

        /// <summary>
        /// Creates the file and the DATA, OWNER, CATEGORY and BACKUP tables when they do not exist.
        /// </summary>
        public DatabaseStructure(string dbFile)
        {
            SQLiteCmdExecution(dbFile,
                "CREATE TABLE IF NOT EXISTS " + global_var.DATA_TABLE + "(ID INTEGER PRIMARY KEY AUTOINCREMENT, FileName VARCHAR(30) NOT NULL, Camera VARCHAR(30), AgentID VARCHAR(30), GPSLatitude VARCHAR(30), GPSLongitude VARCHAR(30), UploadDate TEXT,"
                + "URL VARCHAR(255) NOT NULL, CATEGORY VARCHAR(30), DESCRIPTION TEXT, Retention VARCHAR(255), SHA2 VARCHAR(255), CreateDate TEXT);"
                + "CREATE TABLE IF NOT EXISTS " + global_var.OWNER_TABLE + "(OWNER TEXT);"
                + "CREATE TABLE IF NOT EXISTS " + global_var.CATEGORY_TABLE + "(CATEGORY TEXT);"
                + "CREATE TABLE IF NOT EXISTS " + global_var.BACKUP_TABLE + "(UID TEXT, LastBackupDate TEXT);");
        }

        private static SQLiteConnection Open(string db)
        {
            var connection = new SQLiteConnection("Data Source=" + db);
            connection.Open();
            return connection;
        }

        public void SQLiteCmdExecution(string db, string sql)
        {
            using (SQLiteConnection connection = Open(db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The connection closes when the reader is closed.</summary>
        public SQLiteDataReader SQLiteCmdResultData(string db, string sql)
        {
            SQLiteConnection connection = Open(db);
            try
            {
                return new SQLiteCommand(sql, connection).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>For a SELECT COUNT(*): true when the count is above 0.</summary>
        public bool SQLiteCmdResult(string db, string sql)
        {
            using (SQLiteConnection connection = Open(db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }
    }
}
