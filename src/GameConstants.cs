/*
 * Holds the game's shared tuning tables: shop prices, score ranges, damage, health and drop
 * multipliers, ad reward factors, and resource path and id strings. It only declares values and
 * does no work itself. Constants are fixed when compiled, while the arrays and the list are fields
 * whose contents can still be changed at run time.
 */
using System.Collections.Generic;

public static class GameConstants
{
    #region 基础
    public const int Free_SpaceEssence = 500; //我想要免费的,开启全部关卡
    /// <summary>
    /// Holds four values, each a perfect square (1, 4, 9, 16).
    /// </summary>
    public static readonly int[] Coin_Values = new int[] { 1, 4, 9, 16 };
    //===============================商店价格=============================
    public static readonly int[] Unlock_Price = new int[] { 0, 5000, 8000,10000,12000};
    /// <summary>
    /// Has five entries like Unlock_Price, and slot 0 costs nothing in both tables.
    /// </summary>
    public static readonly int[] Upgrade_Price = new int[] { 0, 2000, 5000,12000,20000 };
    //初级药瓶=小血量瓶50元/中级药瓶=中型血量瓶
    public const int Price_Aid_01 = 50;
    public const int Price_Aid_02 = 25;
    //防弹衣（30%概率出现）：战场上会掉落一个角色原始最大护盾值一半的防弹衣，捡起后可以回复当前密室一半的护盾值，可以超过护盾值的上限点数获得无限部分的防御力。
    //分别为20%/50%/100%
    public const int Price_Armor = 40;
    public const int Price_Ammo = 50;
    public const int Price_Key = 75;
    /// <summary>
    /// Each price is about 1.2 times the one before it, rounded: 60×1.2=72, 72×1.2≈86, 86×1.2≈103,
    /// 103×1.2≈124.
    /// </summary>
    public static readonly int[] Price_Weapon = new int[] { 60, 72, 86, 103, 124 };
    public const int Price_Respawn = 500;
    public const int Price_FreeHp = 100;
    /// <summary>
    /// Ten scene names, while Character_Name below has five.
    /// </summary>
    public static readonly string[] Game_Scene_Name = new string[] { "剧毒丛林深处", "邪眼聚集地", "炎魔火山洞穴", "沙漠拾荒营地", "废弃晶矿场", "冰雪岛", "帝国飞空艇", "地心城市",  "月球背面", "亚特兰底部" };
    public static readonly string[] Character_Name = new string[] { "冒险家", "特工女神", "浣熊猎手", "光辉女侠", "白熊战士" };
    //分数计算器
    public const int Score_PassRoom_Min = 22;
    /// <summary>
    /// Score values come in Min/Max pairs, so each pair gives a range of points per event.
    /// </summary>
    public const int Score_PassRoom_Max = 33;
    public const int Score_DefeatBoss_Min = 4;
    public const int Score_DefeatBoss_Max = 6;
    public const int Score_GainArtifact_Min = 2;
    public const int Score_GainArtifact_Max = 3;
    /// <summary>
    /// 角色伤害加成
    /// </summary>
    public const int DamageRatio_Critical = 2;
    public const float DamageRatio_Artifact_09 = 1.5f;
    public const float DamageRatio_Artifact_28 = 1.25f;
    public const float DamageRatio_Replica = 0.5f;
    /// <summary>
    /// 怪物精英倍数
    /// </summary>
    public const float HpRatio_EliteEnemy = 4;
    public const float HpRatio_LevelIncrease = 0.12f;
    /// <summary>
    /// After the 0 entry each step doubles: 0.3, 0.6, 1.2, 2.4.
    /// </summary>
    public static float[] HpRatio_WorldIncrease = new float[] {0,0.3f, 0.6f, 1.2f, 2.4f };
    public const float HpRatio_GameMode = 2;

    /// <summary>
    /// 几率改变
    /// </summary>
    public const float EliteEnemyRatio_Artifact_62 = 0.66f;
    public const float DropRatio_Ammo = 5;
    public const float DropRatio_Key = 2;
    public const float EliteEnemy_BodyType = 1.4f;
    /// <summary>
    /// 广告奖励
    /// </summary>
    public const int Victory_SpaceEssence_Ad_Increase = 2;
    public const int Defeat_SpaceEssence_Ad_Increase = 2;
    #endregion

    #region 
    /// <summary>
    /// Ends in an underscore, so a further suffix is appended to it to form a full prefab name.
    /// </summary>
    public const string Prefab_Prefix_Weapon_Picker = "prefab_picker_weapon_";
    /// <summary>
    /// 注意，这里的特殊子弹若需要轨迹线，则应该在编辑器上删掉轨迹
    /// </summary>
    public const string Prefab_WeakBullet = "prefab_bullet_00_00";
    public static readonly int[] Buff_Additional = new int[] { 1, 100, 1, 3 };
    #endregion
    #region 数据类
    public const string Data_Folder_Prefix = "Data/";
    public const string Data_Weapon_Prefix = "data_weapon_";
    public const string Data_Coin = "Data/data_item_coin";
    /// <summary>
    /// Both item paths are Data_Folder_Prefix followed by a "data_item_" name.
    /// </summary>
    public const string Data_Key = "Data/data_item_key";
    public const string Data_Id_Coin = "coin";
    public const string Data_Id_Key = "key";
    /// <summary>
    /// Only the reference is readonly, so entries can still be added to or removed from this list.
    /// </summary>
    public static readonly List<int> NativeAdvanceLevelList = new List<int> { 1,3,5,7};
    #endregion
}
