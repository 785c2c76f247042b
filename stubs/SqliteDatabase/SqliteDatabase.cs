// Stand-in for the SqliteDatabase class of a Unity SQLite plug-in; it hands on to
// Microsoft.Data.Sqlite. A database named by file name lives in persistentDataPath; on first use
// the copy shipped in StreamingAssets is copied there, as on a device where the app's own files
// cannot be opened in place. Rows come back in the DataTable/DataRow of src/.
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
    readonly string dbName;

    public SqliteDatabase(string dbName)
    {
        this.dbName = dbName;
    }

    static string Resolve(string dbName)
    {
        var target = Path.Combine(Application.persistentDataPath, dbName);
        var shipped = Path.Combine(Application.streamingAssetsPath, dbName);
        if (!File.Exists(target) && File.Exists(shipped)) File.Copy(shipped, target);
        return target;
    }

    SqliteConnection Open()
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Resolve(dbName), Pooling = false }.ToString());
        connection.Open();
        return connection;
    }

    static SqliteCommand Command(SqliteConnection connection, string sql)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        return command;
    }

    public DataTable ExecuteQuery(string query) => ExecuteQuery(query, null, null);

    /// <summary>Runs the query with another database of this folder attached under a nick name.</summary>
    public DataTable ExecuteQuery(string query, string attachDb, string nick)
    {
        try
        {
            using var connection = Open();
            if (attachDb != null)
            {
                using var attach = Command(connection, "ATTACH DATABASE $file AS \"" + nick.Replace("\"", "\"\"") + "\"");
                attach.Parameters.AddWithValue("$file", Resolve(attachDb));
                attach.ExecuteNonQuery();
            }
            using var command = Command(connection, query);
            using var reader = command.ExecuteReader();
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++) values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                table.AddRow(values);
            }
            return table;
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
    }

    public int ExecuteCount(string query)
    {
        try
        {
            using var connection = Open();
            using var command = Command(connection, query);
            return System.Convert.ToInt32(command.ExecuteScalar());
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
    }

    public void ExecuteCreate(string sql) => ExecuteNonQuery(sql);

    /// <summary>Runs a script of several statements in one transaction; an empty script does nothing.</summary>
    public void BatchExecuteScript(string script)
    {
        if (string.IsNullOrWhiteSpace(script)) return;
        try
        {
            using var connection = Open();
            using var transaction = connection.BeginTransaction();
            using var command = Command(connection, script);
            command.Transaction = transaction;
            command.ExecuteNonQuery();
            transaction.Commit();
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
    }

    void ExecuteNonQuery(string sql)
    {
        try
        {
            using var connection = Open();
            using var command = Command(connection, sql);
            command.ExecuteNonQuery();
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
    }
}
