/*
 * Maps row classes to SQLite tables through TableAttribute and ColumnAttribute, and builds SQL
 * statements as plain strings. SQLCreate reads T's TableAttribute and the ColumnAttribute of each
 * public property to write a create statement. CreateTable<T>, AlterTable, AlterRemoveTable and
 * DropTable read the same attribute for the table name and run their SQL on
 * LocalDataBase.Staticdb, which IsHaveTable also queries for staticdb tables. The insert, select,
 * update and delete builders only return text. They join a table name with lists and dictionaries,
 * often made by CreateStringList and CreateKeyValuePairs, and splice keys and values in as given,
 * so text values must arrive already wrapped in single quotes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Maps one row of the st_quest table in the static database. The helpers turn the TableName value
/// into SQL text by its enum member name, so that member must spell the real table name exactly.
/// </summary>
[Table(tableName = TableName.st_quest, database = DataBaseName.staticdb)]
public class StQuest
{
    /// <summary>
    /// SQLCreate writes this as an Integer PRIMARY KEY autoincrement column, so SQLite fills in the
    /// id when an insert leaves the column out.
    /// </summary>
    [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }

    [Column(columnName = "item1", columnType = ColumnType.INTEGER)]
    public int item1 { get; set; }
    [Column(columnName = "count1", columnType = ColumnType.INTEGER)]
    public int count1 { get; set; }
    [Column(columnName = "item2", columnType = ColumnType.INTEGER)]
    public int item2 { get; set; }
    [Column(columnName = "count2", columnType = ColumnType.INTEGER)]
    public int count2 { get; set; }
    [Column(columnName = "item3", columnType = ColumnType.INTEGER)]
    public int item3 { get; set; }
    [Column(columnName = "count3", columnType = ColumnType.INTEGER)]
    public int count3 { get; set; }
    [Column(columnName = "item4", columnType = ColumnType.INTEGER)]
    public int item4 { get; set; }
    [Column(columnName = "count4", columnType = ColumnType.INTEGER)]
    public int count4 { get; set; }

    /// <summary>
    /// Stored as text and read back through RewardType below, so it must hold the name or numeric
    /// value of a RewardType member.
    /// </summary>
    [Column(columnName = "rewardtype", columnType = ColumnType.TEXT)]
    public string rewardtype { get; set; }

    /// <summary>
    /// Parsed from rewardtype on every read, case-sensitively; a null rewardtype, or one naming no
    /// RewardType member, makes the getter throw. The setter body is empty, so assignments change
    /// nothing and the value always follows rewardtype.
    /// </summary>
    public RewardType RewardType { get { return (RewardType)Enum.Parse(typeof(RewardType), rewardtype); } set { } }

    [Column(columnName = "rewardid", columnType = ColumnType.INTEGER)]
    public int rewardid { get; set; }
    [Column(columnName = "rewardcount", columnType = ColumnType.INTEGER)]
    public int rewardcount { get; set; }
    [Column(columnName = "rewardcontent", columnType = ColumnType.TEXT)]
    public string rewardcontent { get; set; }
}

/// <summary>
/// L2D敌人配置表
/// </summary>
[Table(tableName = TableName.st_enemy_index_2, database = DataBaseName.staticdb)]
public class StEnemyIndex_2
{
    [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }

    /// <summary>
    /// The eight enemyN integer columns, and the rand groups that follow, reappear under the same
    /// names as REAL columns in both ratio tables below.
    /// </summary>
    [Column(columnName = "enemy2", columnType = ColumnType.INTEGER)]
    public int enemy2 { get; set; }
    [Column(columnName = "enemy5", columnType = ColumnType.INTEGER)]
    public int enemy5 { get; set; }
    [Column(columnName = "enemy7", columnType = ColumnType.INTEGER)]
    public int enemy7 { get; set; }
    [Column(columnName = "enemy9", columnType = ColumnType.INTEGER)]
    public int enemy9 { get; set; }
    [Column(columnName = "enemy15", columnType = ColumnType.INTEGER)]
    public int enemy15 { get; set; }
    [Column(columnName = "enemy4", columnType = ColumnType.INTEGER)]
    public int enemy4 { get; set; }
    [Column(columnName = "enemy6", columnType = ColumnType.INTEGER)]
    public int enemy6 { get; set; }
    [Column(columnName = "enemy13", columnType = ColumnType.INTEGER)]
    public int enemy13 { get; set; }

    /// <summary>
    /// Five groups named randG_K, with G from 1 to 5 and K from 1 to 4; each is a separate INTEGER
    /// column rather than an array, so all twenty are listed one by one.
    /// </summary>
    [Column(columnName = "rand1_1", columnType = ColumnType.INTEGER)]
    public int rand1_1 { get; set; }
    [Column(columnName = "rand1_2", columnType = ColumnType.INTEGER)]
    public int rand1_2 { get; set; }
    [Column(columnName = "rand1_3", columnType = ColumnType.INTEGER)]
    public int rand1_3 { get; set; }
    [Column(columnName = "rand1_4", columnType = ColumnType.INTEGER)]
    public int rand1_4 { get; set; }

    [Column(columnName = "rand2_1", columnType = ColumnType.INTEGER)]
    public int rand2_1 { get; set; }
    [Column(columnName = "rand2_2", columnType = ColumnType.INTEGER)]
    public int rand2_2 { get; set; }
    [Column(columnName = "rand2_3", columnType = ColumnType.INTEGER)]
    public int rand2_3 { get; set; }
    [Column(columnName = "rand2_4", columnType = ColumnType.INTEGER)]
    public int rand2_4 { get; set; }

    [Column(columnName = "rand3_1", columnType = ColumnType.INTEGER)]
    public int rand3_1 { get; set; }
    [Column(columnName = "rand3_2", columnType = ColumnType.INTEGER)]
    public int rand3_2 { get; set; }
    [Column(columnName = "rand3_3", columnType = ColumnType.INTEGER)]
    public int rand3_3 { get; set; }
    [Column(columnName = "rand3_4", columnType = ColumnType.INTEGER)]
    public int rand3_4 { get; set; }

    [Column(columnName = "rand4_1", columnType = ColumnType.INTEGER)]
    public int rand4_1 { get; set; }
    [Column(columnName = "rand4_2", columnType = ColumnType.INTEGER)]
    public int rand4_2 { get; set; }
    [Column(columnName = "rand4_3", columnType = ColumnType.INTEGER)]
    public int rand4_3 { get; set; }
    [Column(columnName = "rand4_4", columnType = ColumnType.INTEGER)]
    public int rand4_4 { get; set; }

    [Column(columnName = "rand5_1", columnType = ColumnType.INTEGER)]
    public int rand5_1 { get; set; }
    [Column(columnName = "rand5_2", columnType = ColumnType.INTEGER)]
    public int rand5_2 { get; set; }
    [Column(columnName = "rand5_3", columnType = ColumnType.INTEGER)]
    public int rand5_3 { get; set; }
    [Column(columnName = "rand5_4", columnType = ColumnType.INTEGER)]
    public int rand5_4 { get; set; }
}
/// <summary>
/// Same column names as StEnemyIndex_2, but every non-key column is REAL and read into float. Float
/// keeps only about seven significant digits of SQLite's 8-byte REAL. This class differs from
/// StEnemyRatio_HardMode only in the table it names.
/// </summary>
[Table(tableName = TableName.st_enemy_ratio_easy, database = DataBaseName.staticdb)]
public class StEnemyRatio_EasyMode
{
    [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }

    [Column(columnName = "enemy2", columnType = ColumnType.REAL)]
    public float enemy2 { get; set; }
    [Column(columnName = "enemy5", columnType = ColumnType.REAL)]
    public float enemy5 { get; set; }
    [Column(columnName = "enemy7", columnType = ColumnType.REAL)]
    public float enemy7 { get; set; }
    [Column(columnName = "enemy9", columnType = ColumnType.REAL)]
    public float enemy9 { get; set; }
    [Column(columnName = "enemy15", columnType = ColumnType.REAL)]
    public float enemy15 { get; set; }
    [Column(columnName = "enemy4", columnType = ColumnType.REAL)]
    public float enemy4 { get; set; }
    [Column(columnName = "enemy6", columnType = ColumnType.REAL)]
    public float enemy6 { get; set; }
    [Column(columnName = "enemy13", columnType = ColumnType.REAL)]
    public float enemy13 { get; set; }

    [Column(columnName = "rand1_1", columnType = ColumnType.REAL)]
    public float rand1_1 { get; set; }
    [Column(columnName = "rand1_2", columnType = ColumnType.REAL)]
    public float rand1_2 { get; set; }
    [Column(columnName = "rand1_3", columnType = ColumnType.REAL)]
    public float rand1_3 { get; set; }
    [Column(columnName = "rand1_4", columnType = ColumnType.REAL)]
    public float rand1_4 { get; set; }

    [Column(columnName = "rand2_1", columnType = ColumnType.REAL)]
    public float rand2_1 { get; set; }
    [Column(columnName = "rand2_2", columnType = ColumnType.REAL)]
    public float rand2_2 { get; set; }
    [Column(columnName = "rand2_3", columnType = ColumnType.REAL)]
    public float rand2_3 { get; set; }
    [Column(columnName = "rand2_4", columnType = ColumnType.REAL)]
    public float rand2_4 { get; set; }

    [Column(columnName = "rand3_1", columnType = ColumnType.REAL)]
    public float rand3_1 { get; set; }
    [Column(columnName = "rand3_2", columnType = ColumnType.REAL)]
    public float rand3_2 { get; set; }
    [Column(columnName = "rand3_3", columnType = ColumnType.REAL)]
    public float rand3_3 { get; set; }
    [Column(columnName = "rand3_4", columnType = ColumnType.REAL)]
    public float rand3_4 { get; set; }

    [Column(columnName = "rand4_1", columnType = ColumnType.REAL)]
    public float rand4_1 { get; set; }
    [Column(columnName = "rand4_2", columnType = ColumnType.REAL)]
    public float rand4_2 { get; set; }
    [Column(columnName = "rand4_3", columnType = ColumnType.REAL)]
    public float rand4_3 { get; set; }
    [Column(columnName = "rand4_4", columnType = ColumnType.REAL)]
    public float rand4_4 { get; set; }

    [Column(columnName = "rand5_1", columnType = ColumnType.REAL)]
    public float rand5_1 { get; set; }
    [Column(columnName = "rand5_2", columnType = ColumnType.REAL)]
    public float rand5_2 { get; set; }
    [Column(columnName = "rand5_3", columnType = ColumnType.REAL)]
    public float rand5_3 { get; set; }
    [Column(columnName = "rand5_4", columnType = ColumnType.REAL)]
    public float rand5_4 { get; set; }
}
/// <summary>
/// Field-for-field twin of StEnemyRatio_EasyMode pointed at st_enemy_ratio_hard, so SQLCreate gives
/// both tables the same schema. A column added to one class must be added to the other to keep them
/// matching.
/// </summary>
[Table(tableName = TableName.st_enemy_ratio_hard, database = DataBaseName.staticdb)]
public class StEnemyRatio_HardMode
{
    [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }
    [Column(columnName = "enemy2", columnType = ColumnType.REAL)]
    public float enemy2 { get; set; }
    [Column(columnName = "enemy5", columnType = ColumnType.REAL)]
    public float enemy5 { get; set; }
    [Column(columnName = "enemy7", columnType = ColumnType.REAL)]
    public float enemy7 { get; set; }
    [Column(columnName = "enemy9", columnType = ColumnType.REAL)]
    public float enemy9 { get; set; }
    [Column(columnName = "enemy15", columnType = ColumnType.REAL)]
    public float enemy15 { get; set; }
    [Column(columnName = "enemy4", columnType = ColumnType.REAL)]
    public float enemy4 { get; set; }
    [Column(columnName = "enemy6", columnType = ColumnType.REAL)]
    public float enemy6 { get; set; }
    [Column(columnName = "enemy13", columnType = ColumnType.REAL)]
    public float enemy13 { get; set; }

    [Column(columnName = "rand1_1", columnType = ColumnType.REAL)]
    public float rand1_1 { get; set; }
    [Column(columnName = "rand1_2", columnType = ColumnType.REAL)]
    public float rand1_2 { get; set; }
    [Column(columnName = "rand1_3", columnType = ColumnType.REAL)]
    public float rand1_3 { get; set; }
    [Column(columnName = "rand1_4", columnType = ColumnType.REAL)]
    public float rand1_4 { get; set; }

    [Column(columnName = "rand2_1", columnType = ColumnType.REAL)]
    public float rand2_1 { get; set; }
    [Column(columnName = "rand2_2", columnType = ColumnType.REAL)]
    public float rand2_2 { get; set; }
    [Column(columnName = "rand2_3", columnType = ColumnType.REAL)]
    public float rand2_3 { get; set; }
    [Column(columnName = "rand2_4", columnType = ColumnType.REAL)]
    public float rand2_4 { get; set; }

    [Column(columnName = "rand3_1", columnType = ColumnType.REAL)]
    public float rand3_1 { get; set; }
    [Column(columnName = "rand3_2", columnType = ColumnType.REAL)]
    public float rand3_2 { get; set; }
    [Column(columnName = "rand3_3", columnType = ColumnType.REAL)]
    public float rand3_3 { get; set; }
    [Column(columnName = "rand3_4", columnType = ColumnType.REAL)]
    public float rand3_4 { get; set; }

    [Column(columnName = "rand4_1", columnType = ColumnType.REAL)]
    public float rand4_1 { get; set; }
    [Column(columnName = "rand4_2", columnType = ColumnType.REAL)]
    public float rand4_2 { get; set; }
    [Column(columnName = "rand4_3", columnType = ColumnType.REAL)]
    public float rand4_3 { get; set; }
    [Column(columnName = "rand4_4", columnType = ColumnType.REAL)]
    public float rand4_4 { get; set; }

    [Column(columnName = "rand5_1", columnType = ColumnType.REAL)]
    public float rand5_1 { get; set; }
    [Column(columnName = "rand5_2", columnType = ColumnType.REAL)]
    public float rand5_2 { get; set; }
    [Column(columnName = "rand5_3", columnType = ColumnType.REAL)]
    public float rand5_3 { get; set; }
    [Column(columnName = "rand5_4", columnType = ColumnType.REAL)]
    public float rand5_4 { get; set; }
}
/// <summary>
/// Holds no fields, so the string builders have no state between calls. Only the execute methods
/// reach a database, through LocalDataBase.Staticdb.
/// </summary>
public  static class SQLiteHelper
{
    #region Tools

    /// <summary>
    /// 根据ColumnType获得数据类型字符串
    /// </summary>
    /// <param name="type">ColumnType</param>
    /// <returns>数据类型字符串</returns>
    static string GetSQLTypeByColumnType(ColumnType type)
    {
        // Starts empty, so a ColumnType with no case below yields an empty type string. SQLCreate
        // then writes the column name with no type, which SQLite accepts.
        string columnType = "";
        switch (type)
        {
            case ColumnType.INTEGER:
                // Written in mixed case; SQLite type names are case-insensitive, so this still
                // counts as INTEGER for the INTEGER PRIMARY KEY autoincrement rule.
                columnType = "Integer";
                break;
            case ColumnType.REAL:
                columnType = "REAL";
                break;
            case ColumnType.TEXT:
                columnType = "TEXT";
                break;
        }
        return columnType;
    }

    #endregion

    #region SQLScripts

    /// <summary>
    /// 根据T创建创建表的sql脚本
    /// </summary>
    /// <typeparam name="T">含有TableAttribute特性的T</typeparam>
    /// <returns>sql脚本</returns>
    public static string SQLCreate<T>()
    {
        // T must carry TableAttribute. Without it the cast yields null, and the format call below
        // throws NullReferenceException when reading tableName.
        TableAttribute tableAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute)) as TableAttribute;
        StringBuilder builder = new StringBuilder();
        // tableName is a TableName enum value, so AppendFormat writes its member name; for StQuest
        // the statement starts "create table st_quest (".
        builder.AppendFormat("create table {0} (", tableAttribute.tableName);
        int i = 0;
        // GetProperties returns public instance and static properties, including inherited ones.
        // This is how the empty StTalking_Npc_NN subclasses get their base class's columns.
        PropertyInfo[] propertyInfos = typeof(T).GetProperties();
        foreach (PropertyInfo p in propertyInfos)
        {
            // Public properties without a ColumnAttribute, such as StQuest.RewardType, are not
            // columns and are skipped.
            ColumnAttribute column = (ColumnAttribute)Attribute.GetCustomAttribute(p, typeof(ColumnAttribute));
            if (column == null)
            {
                continue;
            }
            if (i > 0)
            {
                builder.Append(" , ");
            }
            string colName = column.columnName;
            string colType = GetSQLTypeByColumnType(column.columnType);
            builder.AppendFormat(" {0} {1} ", colName, colType);
            // SQLite rejects a table with two column-level PRIMARY KEY clauses, so at most one
            // property per class may set PrimaryKey.
            if (column.PrimaryKey)
            {
                // SQLite accepts AUTOINCREMENT only on an INTEGER PRIMARY KEY column.
                builder.Append(" PRIMARY KEY autoincrement ");
                if (column.columnType != ColumnType.INTEGER)
                {
                    // Only logs an error; the clause has already been appended and the statement
                    // is still built and returned.
                    Debug.LogError("primary key muse be int!!!");
                }
            }
            else if (column.NotNull)
            {
                // NotNull takes effect only on non-key columns because it sits in the else branch;
                // a key column marked NotNull gets no not null clause.
                builder.Append(" not null ");
            }
            // The separator goes in before every column but the first, counted over written
            // columns. Example: three columns give "a , b , c".
            i++;
        }
        // Example for a table t with an id key and one TEXT column name: "create table t ( id
        // Integer  PRIMARY KEY autoincrement  ,  name TEXT );". The extra spaces are ignored by
        // SQLite.
        builder.Append(");");
        return builder.ToString();
    }

    /// <summary>
    /// sql insert 脚本
    /// </summary>
    /// <param name="table"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public static string SQLInsert(string table,Dictionary<string,string> values)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("INSERT INTO {0}(", table);
        // Both loops walk the same unchanged key collection, so the nth column name and the nth
        // value line up.
        Dictionary<string, string>.KeyCollection keys = values.Keys;
        foreach (string key in keys)
        {
            builder.AppendFormat("{0},", key);
        }
        // Drops the comma after the last name. This assumes at least one key; with none, the
        // character removed is the opening parenthesis.
        builder.Remove(builder.Length - 1, 1);
        builder.Append(") VALUES(");
        foreach (string key in keys)
        {
            // Values go in verbatim: numbers as digits, text already in single quotes. For
            // example, id→7 and name→'abc' give INSERT INTO t(id,name) VALUES(7,'abc');
            builder.AppendFormat("{0},", values[key]);
        }
        builder.Remove(builder.Length - 1, 1);
        builder.Append(");");
        return builder.ToString();
    }

    /// <summary>
    /// sql select 脚本  select Col1,Col2 from 表 where wheres
    /// </summary>
    /// <param name="table">表名</param>
    /// <param name="columns">投影列名</param>
    /// <param name="wheres">筛选条件</param>
    public static string SQLSelect(string table,List<string> columns,Dictionary<string ,string> wheres)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("SELECT ");
        foreach (string col in columns)
        {
            builder.AppendFormat("{0},", col);
        }
        // Removes the comma after the last column, so columns needs at least one entry.
        builder.Remove(builder.Length - 1, 1);

        builder.AppendFormat(" FROM {0} WHERE ", table);
        foreach (var item in wheres)
        {
            // Every condition is an equality, and conditions are joined with AND. For example,
            // columns id,content with wheres quest→3 give SELECT id,content FROM t WHERE quest=3;
            builder.AppendFormat("{0}={1} AND ", item.Key, item.Value);
        }
        // Five characters is the length of the trailing " AND ". With an empty wheres the cut
        // falls inside the WHERE keyword instead, so at least one condition is required.
        builder.Remove(builder.Length - 5, 5);
        builder.Append(";");
        return builder.ToString();
    }
    /// <summary>
    /// sql select 脚本  select * from 表 where wheres
    /// </summary>
    /// <param name="table">表名</param>
    /// <param name="wheres">筛选条件</param>
    public static string SQLSelect(string table, Dictionary<string, string> wheres)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append($"SELECT * FROM {table} WHERE ");
        foreach (var item in wheres)
        {
            builder.AppendFormat("{0}={1} AND ", item.Key, item.Value);
        }
        // Same trim as the projected form; wheres id→2 yields SELECT * FROM t WHERE id=2;
        builder.Remove(builder.Length - 5, 5);
        builder.Append(";");
        return builder.ToString();
    }
    /// <summary>
    /// SQLSelect 所有
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public static string SQLSelect(string table)
    {
        return $"SELECT * FROM {table};";
    }
    /// <summary>
    /// sql select 脚本  select col from table
    /// </summary>
    /// <param name="table"></param>
    /// <param name="columns"></param>
    /// <returns></returns>
    public static string SQLSelect(string table, List<string> columns)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("SELECT ");
        foreach (string col in columns)
        {
            builder.AppendFormat("{0},", col);
        }
        builder.Remove(builder.Length - 1, 1);

        // No WHERE clause is written. Columns id,quest give "SELECT id,quest FROM t ;", and SQLite
        // ignores the space before the semicolon.
        builder.AppendFormat(" FROM {0} ", table);
        builder.Append(";");
        return builder.ToString();
    }

    /// <summary>
    /// sql update脚本
    /// </summary>
    /// <param name="table">表名</param>
    /// <param name="values">需要修改的值</param>
    /// <param name="wheres">筛选条件</param>
    /// <returns>脚本</returns>
    public static string SQLUpdate(string table,Dictionary<string,string> values,Dictionary<string, string> wheres)
    {
        StringBuilder builder = new StringBuilder();
        // Values in both SET and WHERE are spliced in verbatim, so text must carry its own quotes.
        // For example, values count1→5 with wheres id→2 give UPDATE t SET count1=5 WHERE id=2;
        builder.AppendFormat("UPDATE {0} SET ", table);
        foreach (KeyValuePair<string, string> item in values)
        {
            builder.AppendFormat("{0}={1},", item.Key, item.Value);
        }
        // Trims the last comma of the SET list, so values needs at least one entry.
        builder.Remove(builder.Length - 1, 1);
        builder.Append(" WHERE ");

        foreach (KeyValuePair<string, string> item in wheres)
        {
            builder.AppendFormat("{0}={1} AND ", item.Key, item.Value);
        }
        // Strips the final " AND ", which needs at least one condition in wheres.
        builder.Remove(builder.Length - 5, 5);
        builder.Append(";");
        return builder.ToString();
    }

    /// <summary>
    /// sql delete脚本
    /// </summary>
    /// <param name="table">表名</param>
    /// <param name="wheres">筛选条件</param>
    /// <returns>脚本</returns>
    public static string SQLDelete(string table, Dictionary<string, string> wheres)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("DELETE FROM {0} WHERE ", table);
        foreach (KeyValuePair<string, string> item in wheres)
        {
            builder.AppendFormat("{0}={1} AND ", item.Key, item.Value);
        }
        // Example: wheres id→4 gives DELETE FROM t WHERE id=4;
        builder.Remove(builder.Length - 5, 5);
        builder.Append(";");
        return builder.ToString();
    }
    /// <summary>
    /// SQLDelete 所有
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public static string SQLDelete(string table)
    {
        StringBuilder builder = new StringBuilder();
        // Removes every row but keeps the table and its schema.
        builder.AppendFormat("DELETE FROM {0}", table);
        builder.Append(";");
        return builder.ToString();
    }

    #endregion

    #region ListAndKeyValue
    /// <summary>
    /// 创建列值
    /// </summary>
    /// <param name="listItems">值</param>
    /// <returns>列集</returns>
    public static List<string> CreateStringList(params string[] listItems)
    {
        // Copies the params array into a new list, so later changes to the array do not reach the
        // list. Calling with no arguments gives an empty list.
        List<string> ret = new List<string>();
        foreach (string item in listItems)
        {
            ret.Add(item);
        }
        return ret;
    }

    /// <summary>
    /// 创建字段键值对
    /// </summary>
    /// <param name="items">键 值 键 值 ....</param>
    /// <returns>键值对</returns>
    public static Dictionary<string, string> CreateKeyValuePairs(params string[] items)
    {
        Dictionary<string, string> ret = new Dictionary<string, string>();
        // Reads items as alternating key and value: ("id","1","name","'a'") gives id→1 and
        // name→'a'. An odd count makes the last items[i + 1] read past the end and throw
        // IndexOutOfRangeException. A repeated key makes Dictionary.Add throw ArgumentException.
        for (int i = 0; i < items.Length; i += 2)
        {
            ret.Add(items[i], items[i + 1]);
        }
        return ret;
    }
    #endregion

    #region SqlExcute
    public static bool IsHaveTable<T>()
    {
        TableAttribute tableAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute)) as TableAttribute;
        // A type without TableAttribute counts as having no table and is never queried.
        if (tableAttribute == null)
        {
            return false;
        }
        string name = tableAttribute.tableName.ToString();
        // The enum member name is compared as quoted text with sqlite_master's name column;
        // StQuest gives ... and name='st_quest';
        string sql = string.Format("select count(*) from sqlite_master where type='table' and name='{0}';", name);
        DataBaseName type = tableAttribute.database;
        int tableCount = 0;
        // Only staticdb is queried; for userdb and any other database tableCount stays 0, so the
        // result is always false.
        switch (type)
        {
            case DataBaseName.staticdb:
                tableCount = LocalDataBase.Staticdb.ExecuteCount(sql);
                break;
            case DataBaseName.userdb:
                break;
            default:
                break;
        }
        // Any count above zero means a table with that exact name exists.
        return tableCount > 0;
    }

    /// <summary>
    /// 根据T创建表
    /// </summary>
    /// <typeparam name="T">有Table特性的T，结合Column特性</typeparam>
    public static void CreateTable<T>()
    {
        // SQLCreate throws if T has no TableAttribute. The statement is run on Staticdb whatever
        // database the attribute names.
        string sql = SQLCreate<T>();
        LocalDataBase.Staticdb.ExecuteCreate(sql);
    }
    /// <summary>
    /// 创建表
    /// </summary>
    /// <param name="name">表名</param>
    /// <param name="col">字段名称</param>
    /// <param name="colType">字段类型</param>
    /// <param name="type">数据库类型</param>
    public static void CreateTable(string name, string[] col, string[] colType, DataBaseName type)
    {
        // col and colType are parallel arrays: colType[i] is the type of col[i]. An empty col
        // makes col[0] throw, and a colType shorter than col throws IndexOutOfRangeException.
        // ("t", {"a","b"}, {"INTEGER","TEXT"}) gives CREATE TABLE t(a INTEGER,b TEXT).
        string sql = "CREATE TABLE " + name + "(";
        sql += col[0] + " " + colType[0];
        for (int i = 1; i < col.Length; i++)
        {
            sql += "," + col[i] + " " + colType[i];
        }
        sql += ")";
        LocalDataBase.Staticdb.ExecuteCreate(sql);

        // Printed whenever ExecuteCreate returns, since no result from it is read here.
        Debug.Log("创建表成功!");
    }

    /// <summary>
    /// 插入列
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="col"></param>
    /// <param name="colType"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static bool AlterTable<T>(string col,string colType,string defaultValue)
    {
        // Only a missing TableAttribute makes this return false; otherwise it returns true once
        // ExecuteCreate returns.
        TableAttribute tableAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute)) as TableAttribute;
        if (tableAttribute == null)
        {
            Debug.Log("没有该表!");
            return false;
        }
        string name = tableAttribute.tableName.ToString();
        // AlterTable<StQuest>("score", "INTEGER", "0") builds alter table st_quest add column
        // score INTEGER default 0; a text default must arrive quoted, such as "'none'".
        string sql = string.Format("alter table {0} add column {1} {2} default {3};",name, col, colType,defaultValue);
        LocalDataBase.Staticdb.ExecuteCreate(sql);
        Debug.Log("插入列成功!");
        return true;
    }

    /// <summary>
    /// 删除列（不推荐，因为要复制一个表）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="col"></param>
    /// <returns></returns>
    public static bool AlterRemoveTable<T>(string col)
    {
        TableAttribute tableAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute)) as TableAttribute;
        if (tableAttribute == null)
        {
            Debug.Log("没有该表!");
            return false;
        }
        string name = tableAttribute.tableName.ToString();
        // AlterRemoveTable<StQuest>("rewardcontent") builds alter table st_quest drop column
        // rewardcontent;
        string sql = string.Format("alter table {0} drop column {1};", name,col);
        LocalDataBase.Staticdb.ExecuteCreate(sql);
        Debug.Log("删除列成功!");
        return true;
    }
    /// <summary>
    /// 删除表（不推荐，数据会全部丢失）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static bool DropTable<T>()
    {
        TableAttribute tableAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute)) as TableAttribute;
        if (tableAttribute == null)
        {
            Debug.Log("没有该表!");
            return false;
        }
        string name = tableAttribute.tableName.ToString();
        // DropTable<StQuest>() builds drop table st_quest; the row class is unchanged, so
        // CreateTable<StQuest>() can later rebuild an empty table from it.
        string sql = string.Format("drop table {0};", name);
        LocalDataBase.Staticdb.ExecuteCreate(sql);
        Debug.Log("删除表成功!");
        return true;
    }
    #endregion
}

/// <summary>
/// Carries only a message, which it hands to the base Exception; it adds no fields of its own.
/// </summary>
public class SqliteException : Exception
{
    public SqliteException(string message) : base(message) { }
}
//sqlite支持的类型
//NULL：是值为NULL值。
//INTEGER：值被标识为整型，依据值得大小可以依次被存储为1,2,3,4,6,或8字节。
//REAL：所有值都是浮动的数值，被存储为8字节的IEEE浮动标记序号。
//TEXT：值为文本字符串，使用数据库编码（UTF-8,UTF-16BE or UTF-16LE）进行存储。
//BLOB：值是BLOB数据块，怎样输入就怎样存储，不改变格式.
