/*
 * xUnit gives each test a fresh instance: the constructor makes a temporary folder, creates
 * shop.db there, opens it and adds the item table, and Dispose deletes the folder. Rows turns the
 * whole table into one sorted string, so each test checks the resulting state with a single
 * equality.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace SQLite.Tests
{
    public class SQLiteTests : IDisposable
    {
        /// <summary>
        /// The initializer runs before the constructor body, so mFolder is set when mPath is built
        /// from it, and each instance gets its own folder.
        /// </summary>
        private readonly string mFolder = Directory.CreateTempSubdirectory().FullName;
        private readonly string mPath;
        /// <summary>
        /// Not readonly because one test closes it and opens a new connection.
        /// </summary>
        private SQLite mDb;

        public SQLiteTests()
        {
            mPath = Path.Combine(mFolder, "shop.db");
            // The file must exist before the constructor runs, since a missing file is not created
            // on open and the first command then throws.
            SQLite.SQLiteCreateDB(mPath);
            mDb = new SQLite("Data Source=" + mPath + ";Version=3;");
            mDb.SQLiteCreateTable("CREATE TABLE item (name TEXT, colour TEXT, qty INTEGER)");
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }

        private void Insert(string name, string colour, int qty)
        {
            mDb.SQLiteInsert(new Dictionary<string, object> { { "name", name }, { "colour", colour }, { "qty", qty } }, "item");
        }

        private string Rows()
        {
            // Sorting makes the string independent of insert order: inserting pen red 1 then cup
            // blue 2 yields "cup blue 2;pen red 1", and an empty table yields an empty string.
            var rows = mDb.SQLiteSelect("SELECT name, colour, qty FROM item ORDER BY name, colour").Rows.Cast<DataRow>();
            return string.Join(";", rows.Select(r => r["name"] + " " + r["colour"] + " " + r["qty"]));
        }

        [Fact]
        public void CreateDBMakesAFileAndLeavesAnExistingOneUntouched()
        {
            Assert.True(File.Exists(mPath));
            Insert("pen", "red", 1);
            mDb.SQLiteCloseConnection();

            // Called on an existing file it still returns true, and the row read back after
            // reopening shows the file was not replaced.
            Assert.True(SQLite.SQLiteCreateDB(mPath));
            mDb = new SQLite("Data Source=" + mPath + ";Version=3;");
            Assert.Equal("pen red 1", Rows());
        }

        [Fact]
        public void ConstructorOpensOnlyAFileThatExists()
        {
            // The fixture opened shop.db, not the per-user file, and created a table in it.
            Assert.Equal("", Rows());

            string missing = Path.Combine(mFolder, "missing.db");
            // Opening a missing path leaves no file behind, and the first command on it throws.
            var db = new SQLite("Data Source=" + missing + ";Version=3;");
            Assert.False(File.Exists(missing));
            Assert.ThrowsAny<Exception>(() => db.SQLiteCreateTable("CREATE TABLE t (a TEXT)"));
        }

        [Fact]
        public void InsertPairsEachColumnWithItsValue()
        {
            Insert("pen", "red", 1);
            Assert.Equal("pen red 1", Rows());

            mDb.SQLiteCreateTable("CREATE TABLE file (data BLOB)");
            // A byte array is written as a BLOB and read back as an equal byte array.
            mDb.SQLiteInsert(new Dictionary<string, object> { { "data", new byte[] { 1, 2 } } }, "file");
            Assert.Equal(new byte[] { 1, 2 }, mDb.SQLiteSelect("SELECT data FROM file").Rows[0]["data"]);
        }

        [Fact]
        public void SelectReturnsTheQueriedRowsAndColumns()
        {
            Insert("pen", "red", 1);
            Insert("cup", "blue", 2);
            DataTable dt = mDb.SQLiteSelect("SELECT name FROM item WHERE qty > 1");
            Assert.Equal("name", Assert.Single(dt.Columns.Cast<DataColumn>()).ColumnName);
            Assert.Equal("cup", Assert.Single(dt.Rows.Cast<DataRow>())["name"]);
        }

        [Fact]
        public void UpdateChangesOnlyTheRowMatchingEveryTerm()
        {
            Insert("pen", "red", 1);
            Insert("pen", "blue", 2);
            Insert("cup", "red", 3);
            // Only pen red matches both terms, so it alone becomes pen green 9 while pen blue 2
            // and cup red 3 stay.
            mDb.SQLiteUpdate(new Dictionary<string, object> { { "colour", "green" }, { "qty", 9 } },
                new Dictionary<string, string> { { "name", "pen" }, { "colour", "red" } }, "item");
            Assert.Equal("cup red 3;pen blue 2;pen green 9", Rows());

            mDb.SQLiteCreateTable("CREATE TABLE file (name TEXT, data BLOB)");
            // The row starts with a null data column, so the update alone supplies the BLOB.
            mDb.ExecuteCommand("INSERT INTO file (name) VALUES ('a')");
            mDb.SQLiteUpdate(new Dictionary<string, object> { { "data", new byte[] { 1, 2 } } }, new Dictionary<string, string> { { "name", "a" } }, "file");
            Assert.Equal(new byte[] { 1, 2 }, mDb.SQLiteSelect("SELECT data FROM file").Rows[0]["data"]);
        }

        [Fact]
        public void DeleteRemovesRowsMatchingEveryTermOrAllRowsWithoutTerms()
        {
            Insert("pen", "red", 1);
            Insert("pen", "blue", 2);
            Insert("cup", "red", 3);
            mDb.SQLiteDelete(new Dictionary<string, string> { { "name", "pen" }, { "colour", "red" } }, "item");
            Assert.Equal("cup red 3;pen blue 2", Rows());

            // An empty term dictionary matches every row.
            mDb.SQLiteDelete(new Dictionary<string, string>(), "item");
            Assert.Equal("", Rows());
        }

        [Fact]
        public void ExecuteCommandRunsAnyStatement()
        {
            Insert("pen", "red", 1);
            mDb.ExecuteCommand("UPDATE item SET qty = qty + 1");
            Assert.Equal("pen red 2", Rows());
        }

        [Fact]
        public void CallsThrowAfterCloseConnection()
        {
            mDb.SQLiteCloseConnection();
            // Rows goes through SQLiteSelect, which throws once the connection is closed.
            Assert.ThrowsAny<Exception>(() => Rows());
        }
    }
}
