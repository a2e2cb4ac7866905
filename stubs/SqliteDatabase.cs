// Stand-in for the SqliteDatabase plug-in (global namespace: SqliteDatabase, DataTable, DataRow),
// handing on to Microsoft.Data.Sqlite. The database file lives in Application.persistentDataPath and
// is first made from the shipped seed StreamingAssets/<name>.sql.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
    private readonly string connectionString;

    public SqliteDatabase(string dbName)
    {
        string path = Path.Combine(Application.persistentDataPath, dbName);
        connectionString = ConnectionString(path);
        if (File.Exists(path))
        {
            return;
        }
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        Directory.CreateDirectory(folder);
        string seed = Path.Combine(Application.streamingAssetsPath, Path.GetFileNameWithoutExtension(dbName) + ".sql");
        if (File.Exists(seed))
        {
            // Built aside and moved in, so a failed seed leaves no half-made database behind.
            string building = path + ".building";
            File.Delete(building);
            using (SqliteConnection connection = new SqliteConnection(ConnectionString(building)))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA journal_mode=MEMORY; PRAGMA synchronous=OFF;";
                    command.ExecuteNonQuery();
                    command.CommandText = File.ReadAllText(seed);
                    command.ExecuteNonQuery();
                }
            }
            File.Move(building, path);
        }
    }

    public DataTable ExecuteQuery(string query, params object[] args)
    {
        DataTable table = new DataTable();
        using (SqliteConnection connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using (SqliteCommand command = Command(connection, query, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    DataRow row = new DataRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    table.Rows.Add(row);
                }
            }
        }
        return table;
    }

    public void ExecuteNonQuery(string query, params object[] args)
    {
        using (SqliteConnection connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using (SqliteCommand command = Command(connection, query, args))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    private static string ConnectionString(string path)
    {
        return new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
    }

    // Values bind to @p0, @p1, ... in order; a bool is stored as the text True/False like the
    // game's flags.
    private static SqliteCommand Command(SqliteConnection connection, string query, object[] args)
    {
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = query;
        if (args != null)
        {
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i] is bool flag ? flag.ToString() : args[i];
                command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
            }
        }
        return command;
    }
}

public class DataTable
{
    public List<string> Columns = new List<string>();
    public List<DataRow> Rows = new List<DataRow>();
}

// One result row: a column's value is a string, long, double or byte[], or null for SQL NULL.
public class DataRow
{
    /// <summary>
    /// Column lookup ignores case in this stub, unlike the plug-in's DataRow, a plain Dictionary
    /// with the default case-sensitive comparer, so a query that names a column in the wrong case
    /// still reads it here.
    /// </summary>
    private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public object this[string column]
    {
        get
        {
            if (!values.TryGetValue(column, out object value))
            {
                throw new KeyNotFoundException("no column '" + column + "' in this row");
            }
            return value;
        }
        set { values[column] = value; }
    }
}
