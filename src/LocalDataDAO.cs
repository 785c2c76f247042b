/*
 * Maps attributed classes to tables in a local database and turns calls into SQL text. Each method
 * reads TableAttribute from T to find the table name and database. It scans properties that carry
 * ColumnAttribute for column names and the primary key, which GetPrimaryKeyForSQL returns as a
 * pair of column name and property name. Values are spliced into the text inside single quotes
 * after EscapeSqlValue doubles any quote. Reads go through GetDBData, which returns each row as a
 * dictionary that ValueTool.PraseLocalToClass converts to T; writes build one script and hand it
 * to BatchExecuteScript.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

/// <summary>
/// Holds no state: every method repeats the reflection lookups of attributes on each call, so
/// nothing is cached between calls.
/// </summary>
public static class LocalDataDAO
{
    #region 静态数据操作

    /// <summary>
    /// 根据主键ID获取实体对象
    /// </summary>
    public static T GetObjectInfoById<T>(object id)
    {
        // T must carry TableAttribute; without it tableAttr is null and the Format below throws a
        // NullReferenceException, and with more than one such attribute GetCustomAttribute throws
        // an AmbiguousMatchException.
        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        string[] pk = GetPrimaryKeyForSQL<T>();
        // A type with no primary-key column yields default(T), null for classes, without querying
        // at all.
        if (pk == null)
        {
            return default(T);
        }

        // For StEnemyIndex_1 and id 3 this gives "select * from st_enemy_index_1 where id = '3'";
        // the key is compared as a quoted literal.
        string sqlStr = string.Format("select * from {0} where {1} = '{2}'", tableAttr.tableName, pk[0], EscapeSqlValue(id));
        var arr = GetDBData(sqlStr, tableAttr.database);
        // Only the first matching row is converted; when no row matches, default(T) is returned.
        var firstOrDefault = arr.FirstOrDefault();
        if (firstOrDefault != null)
        {
            return ValueTool.PraseLocalToClass<T>(firstOrDefault);
        }
        return default(T);
    }

    /// <summary>
    /// 根据指定的字段名和字段值获取某个实体对象
    /// </summary>
    public static T GetObjectInfoByFieldName<T>(object filedName, object filedValue)
    {
        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        // The key is only a gate here; the where clause uses the caller's field name, inserted
        // unquoted and unescaped, so it must be a valid column name.
        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return default(T);
        }

        string sqlStr = string.Format("select * from {0} where {1} = '{2}'", tableAttr.tableName, filedName, EscapeSqlValue(filedValue));
        var arr = GetDBData(sqlStr, tableAttr.database);
        var firstOrDefault = arr.FirstOrDefault();
        if (firstOrDefault != null)
        {
            return ValueTool.PraseLocalToClass<T>(firstOrDefault);
        }
        return default(T);
    }

    /// <summary>
    /// Returns every row whose column equals the value, converted as one array; null when T has no
    /// primary key.
    /// </summary>
    public static T[] GetObjectInfosByFieldName<T>(object filedName, object filedValue)
    {
        var tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        if (GetPrimaryKeyForSQL<T>() == null)
        {
            return null;
        }

        // Here the field name is wrapped in double quotes, so it is read as an identifier exactly
        // as given.
        string sqlStr = string.Format("select * from {0} where \"{1}\" = '{2}'", tableAttr.tableName, filedName, EscapeSqlValue(filedValue));
        var dictsArr = GetDBData(sqlStr, tableAttr.database);
        if (dictsArr != null)
        {
            return ValueTool.PraseLocalToClass<T[]>(dictsArr);
        }
        return null;
    }

    public static T[] GetObjectInfosByFieldNames<T>(object filedName1, object filedValue1, object filedName2,
        object filedValue2)
    {
        var tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        if (GetPrimaryKeyForSQL<T>() == null)
        {
            return null;
        }

        // Both conditions must hold; the two values are quoted and escaped, the two names are not.
        string sqlStr = string.Format("select * from {0} where {1} = '{2}' and {3} = '{4}'", tableAttr.tableName,
            filedName1, EscapeSqlValue(filedValue1), filedName2, EscapeSqlValue(filedValue2));
        var dictsArr = GetDBData(sqlStr, tableAttr.database);
        if (dictsArr != null)
        {
            return ValueTool.PraseLocalToClass<T[]>(dictsArr);
        }
        return null;
    }


    /// <summary>
    /// 获取多个实体对象
    /// </summary>
    public static T[] GetObjectsInfoByIds<T>(string[] ids)
    {
        // Null or empty ids give null rather than an empty array, so callers must check for null.
        if (ids == null || ids.Length == 0)
        {
            return null;
        }

        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return null;
        }

        // ArrayToString with needMark true quotes and escapes each id: ids {"1","a'b"} give "where
        // id in ('1','a''b')".
        string sqlStr = string.Format("select * from {0} where {1} in ({2})", tableAttr.tableName, pk[0], ArrayToString(ids, true, ","));
        var dictsArr = GetDBData(sqlStr, tableAttr.database);
        if (dictsArr != null)
        {
            return ValueTool.PraseLocalToClass<T[]>(dictsArr);
        }
        return null;
    }

    /// <summary>
    /// 获取多个实体对象
    /// </summary>
    public static T[] GetObjectsInfoByFieldName<T>(string[] ids)
    {
        if (ids == null || ids.Length == 0)
        {
            return null;
        }

        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return null;
        }

        // Builds the same query as GetObjectsInfoByIds: the ids are matched against the
        // primary-key column.
        string sqlStr = string.Format("select * from {0} where {1} in ({2})", tableAttr.tableName, pk[0], ArrayToString(ids, true, ","));
        var dictsArr = GetDBData(sqlStr, tableAttr.database);
        if (dictsArr != null)
        {
            return ValueTool.PraseLocalToClass<T[]>(dictsArr);
        }
        return null;
    }

    /// <summary>
    /// 获取表的主键数组
    /// </summary>
    public static E[] GetObjectIds<T, E>()
    {
        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return null;
        }

        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));

        // Only the key column is selected; GetDBOneColumnValues then casts the first value of each
        // row to E, so E must fit the stored value.
        return GetDBOneColumnValues<T, E>(string.Format("select {0} from {1}", pk[0], tableAttr.tableName), tableAttr.database);
    }

    /// <summary>
    /// 获取指定的表的所有实体
    /// </summary>
    public static T[] GetAllObjects<T>()
    {
        TableAttribute tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));
        // No key check here, so types without a primary key can still be read in full; null is
        // returned only if GetDBData gives null.
        var dictsArr = GetDBData(string.Format("select * from {0}", tableAttr.tableName), tableAttr.database);
        if (dictsArr != null)
        {
            return ValueTool.PraseLocalToClass<T[]>(dictsArr);
        }
        return null;
    }

    #endregion 静态数据操作

    #region 动态数据操作

    /// <summary>
    /// 数据插入
    /// </summary>
    public static void InsertObjects<T>(T[] objs)
    {
        var tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));
        // The whole batch goes out as one script; a null or empty array produces an empty script
        // string.
        LocalDataBase.GetDatabase(tableAttr.database).BatchExecuteScript(GetObjectsInsertSQL(objs));
    }

    /// <summary>
    /// 根据对象删除数据
    /// </summary>
    public static void DeleteObjectsById<T>(T[] objs)
    {
        var tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));
        // Rows are chosen by the primary-key values read from each object.
        LocalDataBase.GetDatabase(tableAttr.database).BatchExecuteScript(GetObjectsDeleteSQL(objs));
    }

    /// <summary>
    /// 根据对象更新数据
    /// </summary>
    public static void UpdateObjectsById<T>(T[] objs)
    {
        var tableAttr = (TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute));
        // Each object becomes its own update statement, keyed by its primary key.
        LocalDataBase.GetDatabase(tableAttr.database).BatchExecuteScript(GetObjectsUpdateSQL(objs));
    }

    #endregion 动态数据操作

    #region SQL方式操作数据

    public static string GetObjectsInsertSQL<T>(T[] objs)
    {
        if (objs == null || objs.Length < 1)
        {
            return string.Empty;
        }

        TableName tableName = ((TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute))).tableName;
        // GetColumnListForSQL gives text like "(id,enemy2,enemy5)"; Remove(1,3) drops the three
        // characters after the parenthesis, leaving "(enemy2,enemy5)", which lines up with
        // GetColumnValueForSQL skipping "id" only when "id" is the first column.
        string columnStr = GetColumnListForSQL<T>().Remove(1, 3);       //数据不能插主键！

        //先拼接Insert into语句
        System.Text.StringBuilder sqlStr = new System.Text.StringBuilder(string.Format("insert into {0}{1} values", tableName, columnStr));
        // Each object adds a parenthesised value tuple and a comma, e.g. "('4','7'),".
        foreach (T obj in objs)
        {
            sqlStr.Append(string.Format("{0},", GetColumnValueForSQL(obj)));
        }

        // The last comma is cut off and a semicolon added, giving a single multi-row insert
        // statement.
        return sqlStr.ToString().Substring(0, sqlStr.Length - 1) + ";";
    }

    public static string GetObjectsUpdateSQL<T>(T[] objs)
    {
        if (objs == null || objs.Length < 1)
        {
            return string.Empty;
        }

        TableName tableName = ((TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute))).tableName;
        System.Text.StringBuilder sqlStr = new System.Text.StringBuilder();

        // pk[0] is the column named in the where clause; pk[1] is the property read by reflection
        // to get each object's key value.
        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return string.Empty;
        }

        foreach (T obj in objs)
        {
            // Every mapped column, including the key itself, is set from the object, and the row
            // is matched on the key's current value.
            sqlStr.Append(string.Format("update {0} set {1} where {2} = '{3}';", tableName, GetUpdateKV(obj), pk[0], EscapeSqlValue(typeof(T).GetProperty(pk[1]).GetValue(obj, null))));
        }

        return sqlStr.ToString();
    }

    public static string GetObjectsDeleteSQL<T>(T[] objs)
    {
        if (objs == null || objs.Length < 1)
        {
            return string.Empty;
        }

        TableName tableName = ((TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute))).tableName;
        string[] pk = GetPrimaryKeyForSQL<T>();
        if (pk == null)
        {
            return string.Empty;
        }

        // Key values are quoted and escaped first, then joined without further marking: keys 5 and
        // 8 give "delete from t where id in ('5','8');".
        return string.Format("delete from {0} where {1} in ({2});", tableName, pk[0], ArrayToString(objs.Select(obj => string.Format("'{0}'", EscapeSqlValue(typeof(T).GetProperty(pk[1]).GetValue(obj, null)))).ToArray()));
    }

    public static E[] GetDBOneColumnValues<T, E>(string sql, DataBaseName dbName)
    {
        // Writes the query to standard output before running it.
        Console.WriteLine(sql);
        var rows = LocalDataBase.GetDatabase(dbName).ExecuteQuery(sql).Rows;
        // Only the first value of each row is kept and cast to E.
        return rows.Select(row => (E) row.FirstOrDefault().Value).ToArray();
    }

    public static E[] GetDBOneColumnValues<T, E>(string sql, DataBaseName dbName, DataBaseName attchDb, string DbNickName)
    {
        // Passes the attached database's name and its alias to ExecuteQuery, so the sql can name
        // tables in both databases through that alias.
        var rows = LocalDataBase.GetDatabase(dbName).ExecuteQuery(sql, LocalDataBase.GetDatabaseName(attchDb), DbNickName).Rows;
        return rows.Select(row => (E) row.FirstOrDefault().Value).ToArray();
    }

    public static Dictionary<string, object>[] GetDBData(string sql, DataBaseName dbName)
    {
        // Each row is cast to a dictionary from column name to value; a query with no rows gives
        // an empty array.
        return LocalDataBase.GetDatabase(dbName).ExecuteQuery(sql).Rows.Select(row => (Dictionary<string, object>)row).ToArray();
    }

    public static Dictionary<string, object>[] GetDBData(string sql, DataBaseName dbName, DataBaseName attchDb, string DbNickName)
    {
        return LocalDataBase.GetDatabase(dbName).ExecuteQuery(sql, LocalDataBase.GetDatabaseName(attchDb), DbNickName).Rows.Select(row => (Dictionary<string, object>)row).ToArray();
    }

    public static Dictionary<string, object> GetDBOneData(string sql, DataBaseName dbName)
    {
        var rows = GetDBData(sql, dbName);
        // No rows gives null here rather than an empty dictionary.
        if (rows.Length == 0)
        {
            return null;
        }

        return rows[0]; // 取第一行
    }

    public static Dictionary<string, object> GetDBOneData(string sql, DataBaseName dbName, DataBaseName attchDb, string DbNickName)
    {
        var rows = GetDBData(sql, dbName, attchDb, DbNickName);
        if (rows.Length == 0)
        {
            return null;
        }

        return rows[0]; // 取第一行
    }

    public static void ExecuteScripts(string sql, DataBaseName dbName)
    {
        // The sql is run as given; nothing is escaped at this point.
        LocalDataBase.GetDatabase(dbName).BatchExecuteScript(sql);
    }
    #endregion SQL方式操作数据

    #region 辅助方法

    /// <summary>
    /// 根据类型获取表结构
    /// </summary>
    private static string GetColumnListForSQL<T>()
    {
        // Keeps properties with ColumnAttribute in GetProperties order, which sets the column
        // order of inserts.
        string[] columnArr = typeof(T).GetProperties().Select(prop => (ColumnAttribute)Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute), false)).Where(attr => attr != null).Select(attr => attr.columnName).ToArray();
        return string.Format("({0})", ArrayToString(columnArr, false, ","));
    }

    /// <summary>
    /// 取主键名
    /// </summary>
    public static string[] GetPrimaryKeyForSQL<T>()
    {
        // Scans in reflection order and stops at the first key; for StEnemyIndex_1 the result is
        // {"id","id"}, and null when no property is marked.
        var props = typeof(T).GetProperties();
        ColumnAttribute attr = null;
        string[] pk = null;
        foreach (var prop in props)
        {
            attr = (ColumnAttribute)Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute), false);
            if (attr != null)
            {
                if (attr.PrimaryKey)
                {
                    pk = new string[2];
                    pk[0] = attr.columnName;
                    pk[1] = prop.Name;
                    break;
                }
            }
        }

        return pk;
    }

    /// <summary>
    /// 根据对象获取数据SQL
    /// </summary>
    private static string GetColumnValueForSQL<T>(T obj)
    {
        // Values follow GetProperties order, as GetColumnListForSQL does, so each value lines up
        // with its column.
        List<string> columnValues = new List<string>();
        foreach (var prop in typeof(T).GetProperties())
        {
            var attr = (ColumnAttribute)Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute), false);
            if (attr != null)
            {
                // Skips by the literal column name "id", not by the PrimaryKey flag; a null value
                // becomes ''.
                if (!attr.columnName.Equals("id")) //数据不能插主键！
                    columnValues.Add(string.Format("'{0}'", EscapeSqlValue(prop.GetValue(obj, null))));
            }
        }
        return string.Format("({0})", ArrayToString(columnValues.ToArray(), false, ","));
    }

    private static string GetUpdateKV<T>(T obj)
    {
        List<string> kv = new List<string>();
        foreach (var prop in typeof(T).GetProperties())
        {
            var attr = (ColumnAttribute)Attribute.GetCustomAttribute(prop, typeof(ColumnAttribute), false);
            if (attr != null)
            {
                // Produces pairs such as "enemy2='3'", joined as "enemy2='3',enemy5='0'".
                kv.Add(string.Format("{0}='{1}'", attr.columnName, EscapeSqlValue(prop.GetValue(obj, null))));
            }
        }

        return string.Format("{0}", ArrayToString(kv.ToArray(), false, ","));
    }

    private static string ArrayToString(Array arrs, bool needMark = false, string splite = ",")
    {
        // Null or empty input returns an empty string.
        if (arrs == null || arrs.Length < 1)
        {
            return string.Empty;
        }

        StringBuilder strBuilder = new StringBuilder();
        foreach (var value in arrs)
        {
            // Each element is written as mark, value, mark, separator; with needMark the value is
            // escaped and wrapped in single quotes.
            strBuilder.AppendFormat("{0}{1}{0}{2}", (needMark) ? ("'") : (string.Empty), (needMark) ? EscapeSqlValue(value) : value, splite);
        }
        // Drops only the last character, which removes the whole trailing separator just when the
        // separator is one character long.
        return strBuilder.ToString().Substring(0, strBuilder.Length - 1);
    }

    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    private static string EscapeSqlValue(object value)
    {
        // Null becomes an empty string, so it is written as ''; "O'Neil" becomes "O''Neil".
        return value == null ? string.Empty : value.ToString().Replace("'", "''");
    }

    #endregion 辅助方法
}
