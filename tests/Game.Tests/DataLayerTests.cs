/*
 * Tests the data layer: DataManager loading the static tables, and the DAO and SQLiteHelper
 * reading and writing attribute-mapped records. SaveRow and TalkRow are those records; their Table
 * and Column attributes name the table, database and columns the DAO uses. The DAO test builds its
 * own table in the dynamic database, so the ids it checks begin at 1.
 */
using System;
using System.Linq;
using Xunit;

public class DataLayerTests : GameTest
{
    /// <summary>A dynamic-database record; the DAO maps it through its Table and Column attributes.</summary>
    [Table(tableName = TableName.st_quest, database = DataBaseName.userdb)]
    public class SaveRow
    {
        /// <summary>
        /// The primary key column; the DAO's by-id lookups, updates and deletes use it.
        /// </summary>
        [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }
        [Column(columnName = "rewardcount", columnType = ColumnType.INTEGER)] public int rewardcount { get; set; }
        [Column(columnName = "rewardcontent", columnType = ColumnType.TEXT)] public string rewardcontent { get; set; }
    }

    /// <summary>
    /// Mapped to a table in the static database, which the SQLiteHelper test drops and creates
    /// again.
    /// </summary>
    [Table(tableName = TableName.st_talking_npc_13, database = DataBaseName.staticdb)]
    public class TalkRow
    {
        [Column(columnName = "id", columnType = ColumnType.INTEGER, PrimaryKey = true)] public int id { get; set; }
        [Column(columnName = "content", columnType = ColumnType.TEXT)] public string content { get; set; }
    }

    [Fact]
    public void DataManagerStartReadsTheShippedStaticTables()
    {
        // Setting LastPlayDay to -1 lets the last assert prove that Start writes a new day.
        ES3.Save("LastPlayDay", -1);
        var data = Singleton<DataManager>.Get();
        data.Start();

        Assert.Equal(new[] { 1, 2, 3 }, data.StQuest.Select(q => q.id));
        Assert.Equal(RewardType.RewardType_Npc, data.StQuest[0].RewardType);
        Assert.Equal(RewardType.RewardType_SpaceEssence, data.StQuest[1].RewardType);
        Assert.Equal(500, data.StQuest[1].rewardcount);
        Assert.Equal(RewardType.RewardType_SoulEssence, data.StQuest[2].RewardType);
        // The first quest's item pairs, in the order item1, count1, item2, count2.
        Assert.Equal(new[] { 1, 2, 2, 1 }, new[] { data.StQuest[0].item1, data.StQuest[0].count1, data.StQuest[0].item2, data.StQuest[0].count2 });

        // Keys are sorted first, so only the set 1 to 13 is checked, not the dictionary's order.
        Assert.Equal(Enumerable.Range(1, 13), data.StTalking.Keys.OrderBy(k => k));
        Assert.Equal(8, data.StTalking[13].Length);
        var stage = LocalDataService.GetStTalkingByIndex(1, 1);
        Assert.Equal(6, stage.Count);
        // Jump values of the six lines in stage (1, 1), in row order.
        Assert.Equal(new[] { 0, 2, -1, 0, 666, 999 }, stage.Select(t => t.jump));
        Assert.Equal(1, stage[3].quest);
        Assert.Equal("Thank you, the colony grows.", LocalDataService.GetStTalkingByIndex(1, 2)[0].content);
        // A stage with no rows gives an empty list, not null.
        Assert.Empty(LocalDataService.GetStTalkingByIndex(1, 9));

        var index = LocalDataService.GetStEnemyIndex1();
        Assert.Equal(3, index.Length);
        Assert.Equal(28, index[0].Length);
        // The first 28-entry row starts 8, 11, 14.
        Assert.Equal(new[] { 8, 11, 14 }, index[0].Take(3));
        // Compared to 3 decimal places, so a float read back as 1.1499999 still passes.
        Assert.Equal(1.15f, LocalDataService.GetStEnemyRatio_EasyMode()[0][1], 3);
        // DataManager's cached copy of the index must equal a fresh read from LocalDataService.
        Assert.Equal(LocalDataService.GetStEnemyIndex1(), data.StEnemyIndex[0]);
        Assert.NotEqual(-1, ES3.Load<int>("LastPlayDay"));
    }

    [Fact]
    public void DaoWritesReadsUpdatesAndDeletesInTheDynamicDatabase()
    {
        // Autoincrement gives the two rows inserted next ids 1 and 2 in insert order, which the
        // later lookups use.
        LocalDataDAO.ExecuteScripts("create table st_quest (id INTEGER PRIMARY KEY autoincrement, rewardcount INTEGER, rewardcontent TEXT);", DataBaseName.userdb);
        // Rows are inserted with id left at 0, so the database assigns the ids.
        LocalDataDAO.InsertObjects(new[] { new SaveRow { rewardcount = 5, rewardcontent = "it's five" }, new SaveRow { rewardcount = 7, rewardcontent = "seven" } });

        var rows = LocalDataDAO.GetAllObjects<SaveRow>();
        // The apostrophe in "it's five" round-trips, so the text value is escaped on insert.
        Assert.Equal(new[] { (1, 5, "it's five"), (2, 7, "seven") }, rows.Select(r => (r.id, r.rewardcount, r.rewardcontent)));

        rows[1].rewardcount = 70;
        // Only the row whose id matches is rewritten; row 1 keeps 5, as the next lookup by field
        // shows.
        LocalDataDAO.UpdateObjectsById(new[] { rows[1] });
        Assert.Equal(70, LocalDataDAO.GetObjectInfoById<SaveRow>(2).rewardcount);
        Assert.Equal("it's five", LocalDataDAO.GetObjectInfoByFieldName<SaveRow>("rewardcount", 5).rewardcontent);
        // Ids are read as long, the type SQLite uses for integers, and cast here to compare.
        Assert.Equal(new[] { 1, 2 }, LocalDataDAO.GetObjectIds<SaveRow, long>().Select(id => (int)id));

        LocalDataDAO.DeleteObjectsById(new[] { rows[0] });
        // A missing id gives null rather than throwing.
        Assert.Null(LocalDataDAO.GetObjectInfoById<SaveRow>(1));
        Assert.Single(LocalDataDAO.GetAllObjects<SaveRow>());
        // A script against a missing table raises SqliteException instead of failing silently.
        Assert.Throws<SqliteException>(() => LocalDataDAO.ExecuteScripts("insert into missing values (1);", DataBaseName.userdb));
    }

    [Fact]
    public void SqliteHelperCreatesATableFromItsAttributes()
    {
        // The table exists before the test starts, and DropTable returns true once it is removed.
        Assert.True(SQLiteHelper.IsHaveTable<TalkRow>());
        Assert.True(SQLiteHelper.DropTable<TalkRow>());
        Assert.False(SQLiteHelper.IsHaveTable<TalkRow>());

        SQLiteHelper.CreateTable<TalkRow>();
        Assert.True(SQLiteHelper.IsHaveTable<TalkRow>());
        LocalDataDAO.InsertObjects(new[] { new TalkRow { content = "hi" } });
        // The new table is empty, so the first insert gets id 1.
        Assert.Equal("hi", LocalDataDAO.GetObjectInfoById<TalkRow>(1).content);
    }
}
