/// <summary>
/// The id property must stay first and keep the column name "id". Inserts drop the first listed
/// column and skip the value of the column named "id".
/// </summary>
[Table(tableName = TableName.st_enemy_index_1, database = DataBaseName.staticdb)]
public class StEnemyIndex_1
{
	/// <summary>
	///编号
	/// </summary>
	[Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)]
	public int id{get;set;}
	/// <summary>
	///低级地精
	/// </summary>
	[Column(columnName = "enemy2", columnType = ColumnType.INTEGER)]
	public int enemy2{get;set;}
	/// <summary>
	///铁甲海盗
	/// </summary>
	[Column(columnName = "enemy5", columnType = ColumnType.INTEGER)]
	public int enemy5{get;set;}
	/// <summary>
	///炎魔地狱犬
	/// </summary>
	[Column(columnName = "enemy7", columnType = ColumnType.INTEGER)]
	public int enemy7{get;set;}
	/// <summary>
	///无头骑士
	/// </summary>
	[Column(columnName = "enemy9", columnType = ColumnType.INTEGER)]
	public int enemy9{get;set;}
	/// <summary>
	///红衣主教
	/// </summary>
	[Column(columnName = "enemy15", columnType = ColumnType.INTEGER)]
	public int enemy15{get;set;}
	/// <summary>
	///弓箭手
	/// </summary>
	[Column(columnName = "enemy4", columnType = ColumnType.INTEGER)]
	public int enemy4{get;set;}
	/// <summary>
	///铁甲骷髅
	/// </summary>
	[Column(columnName = "enemy6", columnType = ColumnType.INTEGER)]
	public int enemy6{get;set;}
	/// <summary>
	///死神
	/// </summary>
	[Column(columnName = "enemy13", columnType = ColumnType.INTEGER)]
	public int enemy13{get;set;}
	/// <summary>
	///随机组合1：魔像1组
	/// </summary>
	[Column(columnName = "rand1_1", columnType = ColumnType.INTEGER)]
	public int rand1_1{get;set;}
	/// <summary>
	///随机组合1：魔像组合
	/// </summary>
	[Column(columnName = "rand1_2", columnType = ColumnType.INTEGER)]
	public int rand1_2{get;set;}
	/// <summary>
	///随机组合1：魔像组合
	/// </summary>
	[Column(columnName = "rand1_3", columnType = ColumnType.INTEGER)]
	public int rand1_3{get;set;}
	/// <summary>
	///随机组合1：魔像组合
	/// </summary>
	[Column(columnName = "rand1_4", columnType = ColumnType.INTEGER)]
	public int rand1_4{get;set;}
	/// <summary>
	///随机组合2：魔像2组
	/// </summary>
	[Column(columnName = "rand2_1", columnType = ColumnType.INTEGER)]
	public int rand2_1{get;set;}
	/// <summary>
	///随机组合2：魔像组合
	/// </summary>
	[Column(columnName = "rand2_2", columnType = ColumnType.INTEGER)]
	public int rand2_2{get;set;}
	/// <summary>
	///随机组合2：魔像组合
	/// </summary>
	[Column(columnName = "rand2_3", columnType = ColumnType.INTEGER)]
	public int rand2_3{get;set;}
	/// <summary>
	///随机组合2：魔像组合
	/// </summary>
	[Column(columnName = "rand2_4", columnType = ColumnType.INTEGER)]
	public int rand2_4{get;set;}
	/// <summary>
	///随机组合3：墓穴1组
	/// </summary>
	[Column(columnName = "rand3_1", columnType = ColumnType.INTEGER)]
	public int rand3_1{get;set;}
	/// <summary>
	///随机组合3：墓穴组合
	/// </summary>
	[Column(columnName = "rand3_2", columnType = ColumnType.INTEGER)]
	public int rand3_2{get;set;}
	/// <summary>
	///随机组合3：墓穴组合
	/// </summary>
	[Column(columnName = "rand3_3", columnType = ColumnType.INTEGER)]
	public int rand3_3{get;set;}
	/// <summary>
	///随机组合3：墓穴组合
	/// </summary>
	[Column(columnName = "rand3_4", columnType = ColumnType.INTEGER)]
	public int rand3_4{get;set;}
	/// <summary>
	///随机组合4：群怪组合1组
	/// </summary>
	[Column(columnName = "rand4_1", columnType = ColumnType.INTEGER)]
	public int rand4_1{get;set;}
	/// <summary>
	///随机组合4：群怪组合1组
	/// </summary>
	[Column(columnName = "rand4_2", columnType = ColumnType.INTEGER)]
	public int rand4_2{get;set;}
	/// <summary>
	///随机组合4：群怪组合1组
	/// </summary>
	[Column(columnName = "rand4_3", columnType = ColumnType.INTEGER)]
	public int rand4_3{get;set;}
	/// <summary>
	///随机组合4：群怪组合1组
	/// </summary>
	[Column(columnName = "rand4_4", columnType = ColumnType.INTEGER)]
	public int rand4_4{get;set;}
	/// <summary>
	///随机组合5：群怪组合2组
	/// </summary>
	[Column(columnName = "rand5_1", columnType = ColumnType.INTEGER)]
	public int rand5_1{get;set;}
	/// <summary>
	///随机组合5：群怪组合2组
	/// </summary>
	[Column(columnName = "rand5_2", columnType = ColumnType.INTEGER)]
	public int rand5_2{get;set;}
	/// <summary>
	///随机组合5：群怪组合2组
	/// </summary>
	[Column(columnName = "rand5_3", columnType = ColumnType.INTEGER)]
	public int rand5_3{get;set;}
	/// <summary>
	///随机组合5：群怪组合2组
	/// </summary>
	[Column(columnName = "rand5_4", columnType = ColumnType.INTEGER)]
	public int rand5_4{get;set;}
}
