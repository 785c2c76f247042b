using System;

/// <summary>
/// 数据表实体映射特性
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class TableAttribute : Attribute
{
    /// <summary>
    /// 数据库
    /// </summary>
    public DataBaseName database
    {
        // Selects which local database the queries for this class run against.
        get;
        set;
    }

    /// <summary>
    /// 表名
    /// </summary>
    public TableName tableName
    {
        // Used directly as the table name in the generated SQL.
        get;
        set;
    }
}

/// <summary>
/// 静态数据表 列特性
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
public class ColumnAttribute : Attribute
{
    /// <summary>
    /// 字段名
    /// </summary>
    public string columnName
    {
        // Used as the SQL column name and as the row dictionary key.
        get;
        set;
    }

    /// <summary>
    /// 默认值类型
    /// </summary>
    public ColumnType columnType
    {
        get;
        set;
    }

    /// <summary>
    /// 是否是主键
    /// </summary>
    public bool PrimaryKey
    {
        // Only the first property with this flag is treated as the key.
        get;
        set;
    }

    /// <summary>
    /// 非空设定
    /// </summary>
    public bool NotNull
    {
        get;
        set;
    }
}

/// <summary>
/// 网络数据转变 列特性
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
public class WebValueAttribute:Attribute
{
    /// <summary>
    /// 字段名
    /// </summary>
    public string webValueName
    {
        get;
        set;
    }
}
