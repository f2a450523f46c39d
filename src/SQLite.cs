/*
 * Wraps one SQLite connection to a file that must already exist. Dictionaries of column names and
 * values become parameterized INSERT, UPDATE and DELETE statements, and raw SQL text is accepted
 * for selects, table creation and other commands. A caller creates the file with SQLiteCreateDB,
 * constructs an instance to open the connection, runs commands over that one open connection, and
 * ends with SQLiteCloseConnection. Table and column names are pasted into the SQL text, while
 * values travel as parameters named by their position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Diagnostics;

namespace SQLite
{
    public class SQLite
    {
        /// <summary>
        /// Static default file name built from the current user's name, so a user name X gives
        /// X.sqlite.
        /// </summary>
        static protected string mFileName = Environment.UserName + ".sqlite";
        /// <summary>
        /// The one connection shared by every instance method. It is opened in the constructor and
        /// closed only by SQLiteCloseConnection.
        /// </summary>
        private SQLiteConnection mConnection;

        /// <summary>
        /// Creates an empty database file only when none exists at the path, and leaves an existing
        /// file untouched. Both branches return true.
        /// </summary>
        public static bool SQLiteCreateDB(string filename)
        {
            bool result = false;
            if (!File.Exists(filename))
            {
                SQLiteConnection.CreateFile(filename);
                result = true;
            }
            else
            {
                result = true;
            }
            return result;
        }

        public SQLite(string connectionString)
        {
            // This checks the file named in connectionString. If that file is missing,
            // mConnection stays null and every later call throws.
            if (File.Exists(new SQLiteConnectionStringBuilder(connectionString).DataSource))
            {
                mConnection = new SQLiteConnection(connectionString);
                mConnection.Open();
            }
            else
            {
                Debug.Write("Hello");
            }

        }

        public void SQLiteInsert(Dictionary<string, object> insertDictionary, string tableName)
        {
            string query = string.Format("INSERT INTO {0} ", tableName);
            string columns = "(";
            string values = "(";
            using var insertCommand = new SQLiteCommand(mConnection);
            for (int i = 0; i < insertDictionary.Count; i++)
            {
                string parameterName = "@p" + i;
                // The last entry closes both lists with a parenthesis instead of a comma.
                if (i == (insertDictionary.Count - 1))
                {
                    columns += insertDictionary.Keys.ElementAt(i).ToString() + ")";
                    values += parameterName + ")";
                }
                else
                {
                    columns += insertDictionary.Keys.ElementAt(i).ToString() + ",";
                    values += parameterName + ",";
                }
                // Values are bound as they are, so bytes, dates and numbers keep their type. A null
                // value stores NULL.
                insertCommand.Parameters.AddWithValue(parameterName, insertDictionary.Values.ElementAt(i));
            }
            
            string cmdQuery = query + columns + " VALUES " + values;
            insertCommand.CommandText = cmdQuery;
            insertCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Runs the query text as given and loads every returned row into a new DataTable. The
        /// reader is disposed when the method returns, after Load has read it.
        /// </summary>
        public DataTable SQLiteSelect(string selectQuery)
        {
            using var selectCommand = new SQLiteCommand(selectQuery, mConnection);

            DataTable dt = new DataTable();
            using SQLiteDataReader result = selectCommand.ExecuteReader();
            dt.Load(result);

            return dt;
        }

        public void SQLiteCreateTable(string createQuery)
        {
            using var createCommand = new SQLiteCommand(createQuery, mConnection);
            createCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs any statement text on the shared connection and discards the affected-row count,
        /// the same way SQLiteCreateTable does.
        /// </summary>
        public void ExecuteCommand(string query)
        {
            using var executeCommand = new SQLiteCommand(query, mConnection);
            executeCommand.ExecuteNonQuery();
        }

        public void SQLiteUpdate(Dictionary<string, object> updateDictionary, Dictionary<string, string> termsDictionary, string tableName)
        {
            string query = string.Format("UPDATE {0} ", tableName);
            string setValues = "SET ";
            string whereConditions = termsDictionary.Count != 0 ? "WHERE " : "";
            using SQLiteCommand updateCommand = new SQLiteCommand(mConnection);
            for (int i = 0; i < updateDictionary.Count; i++)
            {
                string parameterName = "@s" + i;
                if (i == (updateDictionary.Count - 1))
                {
                    setValues += updateDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName + " ";
                }
                else
                {
                    setValues += updateDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName + ",";
                }
                updateCommand.Parameters.AddWithValue(parameterName, updateDictionary.Values.ElementAt(i));
            }
            // Conditions are only equality tests joined by AND; there is no OR or range form.
            for (int i = 0; i < termsDictionary.Count; i++)
            {
                string parameterName = "@w" + i;
                if (i == (termsDictionary.Count - 1))
                {
                    whereConditions += termsDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName;
                }
                else
                {
                    whereConditions += termsDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName + " AND ";
                }
                updateCommand.Parameters.AddWithValue(parameterName, termsDictionary.Values.ElementAt(i).ToString());
            }
            string cmdQuery = query + setValues + whereConditions;
            updateCommand.CommandText = cmdQuery;
            updateCommand.ExecuteNonQuery();
        }

        public void SQLiteDelete(Dictionary<string,string> termsDictionary, string tableName)
        {
            string query = string.Format("DELETE FROM {0} ", tableName);
            if(termsDictionary.Count != 0)
            {
                query += "WHERE ";
            }
            using SQLiteCommand deleteCommand = new SQLiteCommand(mConnection);
            for (int i = 0; i < termsDictionary.Count; i++)
            {
                string parameterName = "@w" + i;
                if (i == (termsDictionary.Count - 1))
                {
                    query += termsDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName + ";";
                }
                else
                {
                    query += termsDictionary.Keys.ElementAt(i).ToString() + "=" + parameterName + " AND ";
                }
                deleteCommand.Parameters.AddWithValue(parameterName, termsDictionary.Values.ElementAt(i).ToString());
            }
            deleteCommand.CommandText = query;
            deleteCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// After this the instance holds a closed connection, and nothing here reopens it.
        /// </summary>
        public void SQLiteCloseConnection()
        {
            mConnection.Close();
        }
    }
}
