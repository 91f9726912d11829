// Stand-in for the Access database engine behind System.Data.OleDb, which Mono does not implement.
// Only the members that the plug-in calls are here; the work is handed on to SQLite through
// Debian's Mono.Data.Sqlite, and the Access SQL that the plug-in sends is turned into SQLite's.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection m_connection;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            Match source = Regex.Match(ConnectionString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (!source.Success)
                throw new ArgumentException("No Data Source in " + ConnectionString);
            string file = FindFile(source.Groups[1].Value.Trim());
            if (!File.Exists(file))
                throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            m_connection = new SqliteConnection("Data Source=" + file);
            m_connection.Open();
        }

        public void Close()
        {
            if (m_connection != null)
                m_connection.Close();
            m_connection = null;
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }

        /// <summary>
        /// Finds the file as Windows would: a backslash separates folders and letter case is ignored.
        /// </summary>
        internal static string FindFile(string sPath)
        {
            string[] parts = sPath.Replace('\\', '/').Split('/');
            string found = parts[0] == "" ? "/" : Directory.GetCurrentDirectory();
            foreach (string part in parts.Where(p => p != ""))
            {
                string next = Path.Combine(found, part);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(found))
                {
                    next = Directory.GetFileSystemEntries(found)
                        .FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) ?? next;
                }
                found = next;
            }
            return found;
        }
    }

    public class OleDbCommand
    {
        private readonly OleDbConnection m_connection;

        internal OleDbCommand(OleDbConnection connection)
        {
            m_connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            // Access re-types a column with ALTER COLUMN; SQLite columns hold any text, so only the
            // column's presence is checked.
            Match alter = Regex.Match(CommandText, @"^ALTER TABLE (\w+) ALTER COLUMN (\w+)", RegexOptions.IgnoreCase);
            if (alter.Success)
            {
                using (SqliteCommand probe = Create("SELECT " + alter.Groups[2].Value + " FROM " + alter.Groups[1].Value + " LIMIT 0"))
                    return probe.ExecuteNonQuery();
            }
            using (SqliteCommand command = Create(CommandText))
                return command.ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Create(CommandText).ExecuteReader());
        }

        private SqliteCommand Create(string sql)
        {
            sql = Regex.Replace(sql, @"^DELETE \* FROM", "DELETE FROM", RegexOptions.IgnoreCase);
            // SQLite adds a NOT NULL column only with a default; Access adds it to an empty table.
            if (Regex.IsMatch(sql, @"ADD COLUMN .* NOT NULL\s*$", RegexOptions.IgnoreCase))
                sql += " DEFAULT ''";
            SqliteCommand command = m_connection.m_connection.CreateCommand();
            command.CommandText = sql;
            // OleDb binds "?" by position, whatever the names.
            foreach (object value in Parameters.Values)
                command.Parameters.Add(new SqliteParameter { Value = value });
            return command;
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly Collections.Generic.List<object> Values = new Collections.Generic.List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }

        public void Clear()
        {
            Values.Clear();
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader m_reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            m_reader = reader;
        }

        public bool Read()
        {
            return m_reader.Read();
        }

        public string GetString(int ordinal)
        {
            return m_reader.GetString(ordinal);
        }

        public object this[string name]
        {
            get { return m_reader[name]; }
        }
    }
}
