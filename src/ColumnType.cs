/// <summary>
/// 能够自定义的sqlite的数据类型
/// https://www.sqlite.org/datatype3.html
/// </summary>
public enum ColumnType
{
    /// <summary>
    /// sqlite的有符号整数: 1,2,3,4,6, or 8 bytes
    /// </summary>
    INTEGER = 0,
    /// <summary>
    /// 浮点数
    /// </summary>
    REAL = 1,
    /// <summary>
    /// 字符串
    /// </summary>
    TEXT = 2,
    /// <summary>
    /// 存储结构
    /// </summary>
    BLOB = 3,
    /// <summary>
    /// 空数据
    /// </summary>
    NULL = 4
}
