/*
 * Top-level statements run one table through create, insert, update, delete and a raw DELETE in
 * that order, with every step reusing the same open connection until it is closed at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;

// Creates example.db in the current folder, works on one table, and prints its rows after each step.
SQLite.SQLite.SQLiteCreateDB("example.db");
var db = new SQLite.SQLite("Data Source=example.db;Version=3;");

// Captures db, so it only works between opening the connection and SQLiteCloseConnection.
void PrintRows(string step)
{
    Console.WriteLine(step + ":");
    foreach (DataRow row in db.SQLiteSelect("SELECT name, qty FROM fruit").Rows)
    {
        Console.WriteLine("  " + row["name"] + " " + row["qty"]);
    }
}

db.SQLiteCreateTable("CREATE TABLE IF NOT EXISTS fruit (name TEXT, qty INTEGER)");
PrintRows("table created");
db.SQLiteInsert(new Dictionary<string, object> { { "name", "apple" }, { "qty", 3 } }, "fruit");
db.SQLiteInsert(new Dictionary<string, object> { { "name", "pear" }, { "qty", 5 } }, "fruit");
PrintRows("two rows inserted");
// The first dictionary holds the new values and the second the equality terms, so only apple's qty
// becomes 4.
db.SQLiteUpdate(new Dictionary<string, object> { { "qty", 4 } }, new Dictionary<string, string> { { "name", "apple" } }, "fruit");
PrintRows("apple updated");
db.SQLiteDelete(new Dictionary<string, string> { { "name", "pear" } }, "fruit");
PrintRows("pear deleted");
db.ExecuteCommand("DELETE FROM fruit");
PrintRows("table emptied by ExecuteCommand");
db.SQLiteCloseConnection();
