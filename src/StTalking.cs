/// <summary>
/// Npc对话表
/// </summary>
public class StTalking
{
    /// <summary>
    /// id
    /// </summary>
    [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }

    /// <summary>
    /// 对话项目id
    /// </summary>
    [Column(columnName = "index", columnType = ColumnType.INTEGER)]
    public int index { get; set; }

    /// <summary>
    /// 对话集合id
    /// </summary>
    [Column(columnName = "talking", columnType = ColumnType.INTEGER)]
    public int talking { get; set; }

    /// <summary>
    /// 跳转id对话
    /// </summary>
    [Column(columnName = "jump", columnType = ColumnType.INTEGER)]
    public int jump { get; set; }
    /// <summary>
    /// 对话内容
    /// </summary>
    [Column(columnName = "content", columnType = ColumnType.TEXT)]
    public string content { get; set; }

    /// <summary>
    /// 任务id
    /// </summary>
    [Column(columnName = "quest", columnType = ColumnType.INTEGER)]
    public int quest { get; set; }
}
/// <summary>
/// StTalking itself has no TableAttribute, so SQLCreate&lt;StTalking&gt;() throws and
/// IsHaveTable&lt;StTalking&gt;() returns false. Each empty subclass here supplies only the
/// attribute and inherits all six columns, so every NPC talking table shares one schema.
/// </summary>
[Table(tableName = TableName.st_talking_npc_01, database = DataBaseName.staticdb)]
public class StTalking_Npc_01 : StTalking { }
/// <summary>
/// The helpers find a table name only through T's TableAttribute, so reaching another NPC table
/// means naming its subclass; DropTable&lt;StTalking_Npc_02&gt;() acts on st_talking_npc_02.
/// </summary>
[Table(tableName = TableName.st_talking_npc_02, database = DataBaseName.staticdb)]
public class StTalking_Npc_02 : StTalking { }
[Table(tableName = TableName.st_talking_npc_03, database = DataBaseName.staticdb)]
public class StTalking_Npc_03 : StTalking { }
[Table(tableName = TableName.st_talking_npc_04, database = DataBaseName.staticdb)]
public class StTalking_Npc_04 : StTalking { }
[Table(tableName = TableName.st_talking_npc_05, database = DataBaseName.staticdb)]
public class StTalking_Npc_05 : StTalking { }
[Table(tableName = TableName.st_talking_npc_06, database = DataBaseName.staticdb)]
public class StTalking_Npc_06 : StTalking { }
[Table(tableName = TableName.st_talking_npc_07, database = DataBaseName.staticdb)]
public class StTalking_Npc_07 : StTalking { }

/// <summary>
/// Each subclass must name a different TableName member; two classes sharing one would map to the
/// same table.
/// </summary>
[Table(tableName = TableName.st_talking_npc_08, database = DataBaseName.staticdb)]
public class StTalking_Npc_08 : StTalking { }
[Table(tableName = TableName.st_talking_npc_09, database = DataBaseName.staticdb)]
public class StTalking_Npc_09 : StTalking { }
[Table(tableName = TableName.st_talking_npc_10, database = DataBaseName.staticdb)]
public class StTalking_Npc_10 : StTalking { }

/// <summary>
/// A further NPC table needs one more TableName member and one more subclass like these, with no
/// column code repeated.
/// </summary>
[Table(tableName = TableName.st_talking_npc_11, database = DataBaseName.staticdb)]
public class StTalking_Npc_11 : StTalking { }

[Table(tableName = TableName.st_talking_npc_12, database = DataBaseName.staticdb)]
public class StTalking_Npc_12 : StTalking { }

/// <summary>
/// Rows read through any of these classes carry the same id, index, talking, jump, content and
/// quest properties, so code can handle them all as StTalking.
/// </summary>
[Table(tableName = TableName.st_talking_npc_13, database = DataBaseName.staticdb)]
public class StTalking_Npc_13 : StTalking { }
