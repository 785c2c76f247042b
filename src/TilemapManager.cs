/*
 * Builds one procedurally generated level from tilemaps and prefabs, using saved progress to pick
 * the scene. Awake caches the shadow component and the child roots that spawned objects are placed
 * under. The Initialization coroutine first makes sure the serialized tilemap data is cached in a
 * static array. It then restores world, level and scene progress, picks or reuses a scene, builds
 * the per-scene lookup tables and generates the room layout. Finally it sizes the level bounds
 * around all room cells and sends the layout out for the minimap. InitRectangle must run before
 * the Generate* methods, because they read the width, height and startPointOffset fields it sets.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.Networking;
using Game.RuntimeData;
using DG.Tweening;
using Pathfinding;

/// <summary>
/// 关卡生成逻辑
/// </summary>
public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
{
    ///资源Tilemap相对路径
    protected const string _saveFolderName = "Tilemap/";
    ///资源Tilemap文件名
    protected const string _saveFileName = "tilemap.data";

    /// <summary>
    /// Each tilemap layer is written separately. The wall and ground layers are filled per cell by
    /// the room generators.
    /// </summary>
    [Header("tile引用")]
    public Tilemap groundTilemap;//地面
    public Tilemap groundDecorationTilemap;//地面装饰
    public Tilemap specialTerrainTilemap;//特殊地形
    public Tilemap topWallTilemap;//上墙
    public Tilemap bottomWallTilemap;//下墙
    public Tilemap wallDecorationTilemap;//墙面装饰
    public Tilemap holesTilemap;//坑
    public Tilemap wallsShadowTilemap;//墙面投影
    private MMTilemapShadow tilemapShadow;

    /// <summary>
    /// Each array is indexed by CurrentScene, so every array needs at least as many entries as
    /// there are scenes.
    /// </summary>
    [Header("tile资源")]
    public TileBase[] groundTilebase1;//房间地面
    public TileBase[] groundTilebase2;//入口地面
    public TileBase[] groundTilebase3;//出口地面
    public TileBase[] groundTilebase4;//boss地面
    public TileBase[] groundTilebase5;//宝箱地面
    public TileBase[] groundTilebase6;//献祭地面
    public TileBase[] groundTilebase7;//抽奖地面
    public TileBase[] groundTilebase8;//卖血地面
    public TileBase[] groundTilebase9;//商店地面
    public TileBase[] groundTilebase10;//空投地面
    public TileBase[] groundTilebase11;//合枪地面
    /// <summary>
    /// Built in Initialization from groundTilebase1..11 and indexed first by CurrentScene. Its
    /// first entry of each set is used as the plain floor tile.
    /// </summary>
    private TileBase[][] groundTilebaseList;
    public TileBase[] groundDecorationTilebase;//地面装饰
    public TileBase[] topWallTilebase;//上墙
    public TileBase[] bottomWallTilebase;//下墙
    public TileBase[] wallDecorationTilebase;//墙面装饰
    public TileBase[] holesTilebase;//坑
    public TileBase[] trapTilebase;//陷阱碰撞

    [Header("出生点")]
    public CheckPoint InitialSpawnPoint;

    /// <summary>
    /// These roots are resolved by child name in Awake. They are null if the hierarchy lacks a
    /// child with that exact name.
    /// </summary>
    private Transform EnemyRoot;
    [Header("enemy预设资源")] 
    public Character[] EnemyPrefabs;

    [Header("boss预设资源")] 
    public Character[] BossPrefabs;

    private Transform RoomRoot;
    
    [Header("door预设资源")]
    public GameObject[] HorizontalDoors;
    public GameObject[] VerticalDoors;
    private Transform DoorRoot;

    [Header("房间遮罩")]
    public GameObject RoomMask;

    private Transform PropRoot;
    [Header("传送门")]
    public GameObject Portal;
    [Header("神器宝箱")]
    public GameObject ArtifactChest;
    [Header("武器宝箱")]
    public GameObject[] WeaponChest;
    [Header("金币宝箱")]
    public GameObject CoinChest;
    [Header("献祭房")]
    public GameObject SacrificeProp;
    [Header("抽奖房")]
    public GameObject LotteryProp;
    [Header("卖血房")]
    public GameObject HpExchangeProp;
    [Header("合枪房")]
    public GameObject WeaponProp;
    [Header("Npc02")]
    public GameObject Npc02Prop;
    [Header("Npc04")]
    public GameObject Npc04Prop;
    [Header("Npc06")]
    public GameObject Npc06Prop;
    [Header("Npc08")]
    public GameObject Npc08Prop;
    [Header("Npc09")]
    public GameObject Npc09Prop;
    [Header("商店房Npc11")]
    public GameObject ShopProp;
    [Header("空投房Npc12")]
    public GameObject AirDropProp;

    private Transform DestructibleObjectRoot;
    [Header("可破坏物件")]
    public GameObject[] DestructibleObject;

    [Header("地图物件")]
    public GameObject[] DecorationObject1;//房间主题1
    public GameObject[] DecorationObject2;//房间主题2
    public GameObject[] DecorationObject3;//房间主题3
    public GameObject[] DecorationObject4;//boss主题1
    public GameObject[] DecorationObject5;//boss主题2
    public GameObject[] DecorationObject6;//boss主题3
    public GameObject[] DecorationObject7;//库存
    public GameObject[] DecorationObject8;//抽奖
    public GameObject[] DecorationObject9;//卖血
    public GameObject[] DecorationObject10;//会枪
    private GameObject[][] DecorationObjectList;

    public GameObject[] WallDecorationObjects;//墙面装饰
    /// <summary>
    /// Set in Initialization as one third of the difference between the largest and smallest room
    /// areas. For example, 30x30 and 10x10 give (900 - 100) / 3 = 266.
    /// </summary>
    private int decorationObjectsFactor;//地图物件和墙面装饰产生的几率系数
    public GameObject[] Traps;//墙壁伤害物，地面的话会生成两遍。
    public GameObject Pillar;//地面伤害物，柱子
    private Transform WallColliderRoot;

    [Header("怪物出生特效")]
    public GameObject FxEnemySpawn;

    [Header("AstarFinding")]
    public AstarPath Astar;

    [Header("当前世界")]
    [MMReadOnly]
    public int CurrentWorld;
    
    [Header("当前关卡")]
    [MMReadOnly]
    public int CurrentLevel;
    
    [Header("当前总关卡")]
    [MMReadOnly]
    public int CurrentTotalLevel;

    [Header("当前场景")]
    [MMReadOnly]
    public int CurrentScene;
    
    [Header("已生成场景")]
    [MMReadOnly]
    public int[] CurrentBuildScene;

    [Header("新旧场景索引")]
    [MMReadOnly]
    public int CurrentSceneIndex;

    /// <summary>
    /// In Initialization, a level number that is a multiple of this value keeps the previous scene
    /// instead of rolling a new one.
    /// </summary>
    [Header("每个场景的关卡数")]
    public int LevelCountPerScene;
    
    [Header("每个场景的关卡结束奖励数")]
    [MMReadOnly]
    public int RoomRewardCountPerScene;
    
    [Header("总计场景数")]
    public int TolalSceneCount;
    /// <summary>
    /// Static, so the last rolled scene outlives this manager instance and can be reused by the
    /// next level's Initialization.
    /// </summary>
    private static int LastScene;
    
    //管理当前房间序列
    private int roomIndex;
    //记录是否是起始房间
    private bool isStartPoint;
    //记录的空房间
    private bool isEmptyRoom;
    //记录是否有装饰物
    private bool haveDecoration;
    
    [Header("矩形最大高")]
    public int maxHeight;
    [Header("矩形最大宽")]
    public int maxWidth;
    [Header("矩形最小高")]
    public int minHeight;
    [Header("矩形最小宽")]
    public int minWidth;
    /// <summary>
    /// These three bands are read cumulatively by InitRectangle against a roll in 0..100. AA covers
    /// area 1, the next AB covers area 2, and the remainder covers area 3.
    /// </summary>
    [Header("随机因子aa,矩形面积小几率"), Range(0f, 100f)]
    public float randomFactorAA;
    [Header("随机因子ab,矩形面积中几率"), Range(0f, 100f)]
    public float randomFactorAB;
    [Header("随机因子ac,矩形面积大几率"), Range(0f, 100f)]
    public float randomFactorAC;
    [Header("随机因子ad,矩形正方形几率"), Range(0f, 100f)]
    public float randomFactorAD;
    
    [Header("战斗房间数量")]
    public int battleRoomCount;
    [Header("特殊房间数量")]
    public int specialRoomCount;
    [Header("房间与房间的偏移距离")]
    public int roomOffset;
    
    /// <summary>
    /// Chances for the room shape variants, each given on a 0 to 100 scale.
    /// </summary>
    [Header("基础矩形几率"), Range(0f, 100f)]
    public float randomFactor1;
    [Header("缺角矩形几率"), Range(0f, 100f)]
    public float randomFactor2;
    [Header("对称豁口矩形几率"), Range(0f, 100f)]
    public float randomFactor3;
    [Header("交错豁口矩形几率"), Range(0f, 100f)]
    public float randomFactor4;
    [Header("梅桩矩形几率"), Range(0f, 100f)]
    public float randomFactor5;
    [Header("正规矩形几率"), Range(0f, 100f)]
    public float randomFactor6;
    [Header("不规则矩形几率"), Range(0f, 100f)]
    public float randomFactor7;
    [Header("预设障碍矩形几率"), Range(0f, 100f)]
    public float randomFactor8;

    [Header("房间怪物密度系数")]
    public float roomDensityFactor;
    [Header("房间怪物难度系数下限")]
    public float roomDifficultyMinFactor;
    [Header("房间怪物难度系数上限")]
    public float roomDifficultyMaxFactor;
    [Header("房间怪物难度成长系数")]
    public float roomDifficultyFloatFactor;
    [Header("房间精英怪物几率")]
    [MMReadOnly]
    public float roomEliteEnemy;
    [Header("房间生成可破坏物件几率"), Range(0f, 100f)]
    public float destructibleObjectsRatio;
    
    //矩形面积
    [Header("矩形面积")]
    [MMReadOnly]
    public float rectangularArea;
    
    //高宽比例
    [Header("高宽比例")]
    [MMReadOnly]
    public float aspectRatio;
    [Header("高")]
    [MMReadOnly]
    public int height;
    [Header("宽")]
    [MMReadOnly]
    public int width;
    
    //缺损比例
    [Header("缺损比例")]
    [MMReadOnly]
    public float defectiveAspectRatio;
    [Header("缺损高")]
    [MMReadOnly]
    public int defectiveHeight;
    [Header("缺损宽")]
    [MMReadOnly]
    public int defectiveWidth;
    
    [Header("单边豁口个数")]
    [MMReadOnly]
    public int singleSideGapCount;
    [Header("单边豁口宽度")]
    [MMReadOnly]
    public int singleSideGapWidth;
    [Header("单边豁口深度")]
    [MMReadOnly]
    public int singleSideGapDepth;
    [Header("单边豁口间隔")]
    [MMReadOnly]
    public int singleSideGapDistance;
    [Header("单边首尾行宽度")]
    [MMReadOnly]
    public int singleSideStartingLength;
    [Header("双边豁口个数")]
    [MMReadOnly]
    public int doubleSideGapCount;
    [Header("双边豁口宽度")]
    [MMReadOnly]
    public int doubleSideGapWidth;
    [Header("双边豁口深度")]
    [MMReadOnly]
    public int doubleSideGapDepth;
    [Header("双边豁口间隔")]
    [MMReadOnly]
    public int doubleSideGapDistance;
    [Header("双边首尾行宽度")]
    [MMReadOnly]
    public int doubleSideStartingLength;

    [Header("行数")]
    [MMReadOnly]
    public int row;
    [Header("列数")]
    [MMReadOnly]
    public int column;
    [Header("最小梅桩边长")]
    public int minPlumPileLength;
    [Header("梅桩高度")]
    [MMReadOnly]
    public int plumPileHeight;
    [Header("梅桩宽度")]
    [MMReadOnly]
    public int plumPileWidth;
    [Header("梅桩高度间隔")]
    [MMReadOnly]
    public int plumPileVerticalDistance;
    [Header("梅桩宽度间隔")]
    [MMReadOnly]
    public int plumPileHorizontalDistance;
    [Header("梅桩首尾行高度")]
    [MMReadOnly]
    public int plumPileStartingHeight;
    [Header("梅桩首尾行宽度")]
    [MMReadOnly]
    public int plumPileStartingWidth;
    [Header("删除XY梅桩几率"), Range(0f, 100f)]
    public float deleteXYPlumPileRatio;
    [Header("删除奇偶行列几率"), Range(0f, 100f)]
    public float deleteRowColumnRatio;
    [Header("删除行列几率"), Range(0f, 100f)]
    public float deletePlumPileRatio;

    [Header("正规矩形厚度")]
    [MMReadOnly]
    public int regularRectangleThickness;
    [Header("正规矩形变种田型概率"), Range(0f, 100f)]
    public int regularRectangleTransformRatio;
    [Header("变种田型删除内部矩形概率"), Range(0f, 100f)]
    public int deleteInsideRectangleRatio;

    [Header("不规则障碍数")]
    [MMReadOnly]
    public int irregularObstacleCount;

    [Header("预设障碍矩形随机组合数")]
    [MMReadOnly]
    public int randomObstacleCount;

    private int lastDirection;//记录上一条路线方向

    private int InitialSpawnPointIndex;//初始化复活点生成
    
    //遮罩运动方向
    [MMReadOnly]
    public Vector2 maskDirection;

    //资源Tilemap数据
    private static TilemapDatas[] tilemapDatas;

    /// <summary>
    /// 初始化场景
    /// </summary>
    protected override void Awake()
    {
        // Runs before the child roots are looked up.
        Reset();

        // Assumes the shadow tilemap object carries an MMTilemapShadow component; otherwise the
        // field stays null.
        tilemapShadow = wallsShadowTilemap.GetComponent<MMTilemapShadow>();

        // transform.Find matches direct children by name only.
        EnemyRoot = transform.Find("Enemies");
        PropRoot = transform.Find("Props");
        RoomRoot = transform.Find("Rooms");
        DoorRoot = transform.Find("Doors");
        DestructibleObjectRoot = transform.Find("DestructibleObjects");
        WallColliderRoot = transform.Find("WallColliders");
    }

    /// <summary>
    /// A coroutine, because the first-run copy of the data file waits on a web request before the
    /// file can be read.
    /// </summary>
    private IEnumerator Initialization()
    {
        //下载资源Tilemap
        if (tilemapDatas == null)
        {
            //拼接资源Tilemap文件保存路径和文件名
            string savePath = Application.persistentDataPath + "/" + _saveFileName;
            // The streaming assets folder is read through UnityWebRequest rather than File, since
            // on some platforms it is not a plain file path.
            string loadPath = Application.streamingAssetsPath + "/" + _saveFileName;

#pragma warning disable 618
            // The copy happens only once. Later runs read the persisted file directly, and the
            // static cache skips even that within a session.
            if (!File.Exists(savePath))
            {
                // The yield suspends the coroutine until the request completes.
                UnityWebRequest request = UnityWebRequest.Get(loadPath);
                yield return request.SendWebRequest();

                // The bytes are written only on a successful response.
                if (!request.isHttpError && !request.isNetworkError)
                {
                    File.WriteAllBytes(savePath, request.downloadHandler.data);
                }
            }

            //如果文件存在则打开文件
            BinaryFormatter bf = new BinaryFormatter();
            // The file is deserialized into the static array shared by every instance.
            FileStream file = File.Open(savePath, FileMode.Open);
            tilemapDatas = (TilemapDatas[])bf.Deserialize(file);
            file.Close();
#pragma warning restore 618
        }

        // The progress values are loaded by key from saved data. The keys must already hold
        // values.
        CurrentWorld = ES3.Load<int>("CurrentWorld");
        CurrentLevel = ES3.Load<int>("CurrentLevel");
        CurrentScene = ES3.Load<int>("CurrentScene");
        CurrentBuildScene = ES3.Load<int[]>("CurrentBuildScene");
        // Three levels per world are assumed here. For example, world 2 and level 1 give (2 - 1) *
        // 3 + 1 = 4.
        CurrentTotalLevel = (CurrentWorld - 1) * 3 + CurrentLevel;

        // A saved scene of -1 means none has been chosen for this level yet.
        if (CurrentScene == -1)
        {
            // If LevelCountPerScene is 3, levels 1 and 2 roll a scene, while level 3 reuses
            // LastScene.
            if (CurrentLevel % LevelCountPerScene != 0)
            {
                // There is a 55 percent chance of the first scene table and 45 percent of the
                // second, both indexed by world. Subtracting one turns the table value into the
                // index used for the tile arrays.
                if (UnityEngine.Random.Range(0, 100) < 55)
                {
                    CurrentScene = SceneIdArray1[CurrentWorld - 1] - 1;
                }
                else
                {
                    CurrentScene = SceneIdArray2[CurrentWorld - 1] - 1;
                }

                // The rolled scene is remembered for the following level and stored per world in
                // the saved CurrentBuildScene array.
                LastScene = CurrentScene;
                CurrentBuildScene[CurrentWorld - 1] = CurrentScene;
                ES3.Save<int[]>("CurrentBuildScene", CurrentBuildScene);
            }
            else
            {
                // This relies on LastScene having been set by an earlier roll in the same session.
                CurrentScene = LastScene;
            }
        }
        //找到对应索引数据
        //索引到tile的引用资源

        CurrentSceneIndex = CurrentScene < 5 ? 0 : 1;

        // RoomRewardCountPerScene is restored from saved data rather than from the inspector.
        RoomRewardCountPerScene = ES3.Load<int>("RoomRewardCountPerScene");

        // These tables must be built before GenerateRectangles, because GenerateBasicRectangle
        // indexes groundTilebaseList by CurrentScene.
        groundTilebaseList = new TileBase[][] { groundTilebase1, groundTilebase2, groundTilebase3, groundTilebase4, groundTilebase5, groundTilebase6, groundTilebase7, groundTilebase8, groundTilebase9, groundTilebase10, groundTilebase11 };
        DecorationObjectList = new GameObject[][] { DecorationObject1, DecorationObject2, DecorationObject3, DecorationObject4, DecorationObject5, DecorationObject6, DecorationObject7, DecorationObject8, DecorationObject9, DecorationObject10 };

        // Integer division truncates; an area difference of 800 gives 266.
        decorationObjectsFactor = (maxWidth * maxHeight - minWidth * minHeight) / 3;

        // The elite chance grows with the total level. At total level 4 it falls between 3 * 0.02
        // = 0.06 and 3 * 0.04 = 0.12; at level 1 it is always 0.
        roomEliteEnemy = UnityEngine.Random.Range((CurrentTotalLevel - 1) * 0.02f, (CurrentTotalLevel - 1) * 0.04f);

        GenerateRectangles();

        //绘制完毕后，根据绘制阵列取得矩形边界，生成level级地图数据
        int minx = 0;
        int maxx = 0;
        int minY = 0;
        int maxY = 0;
        // The bounds start at zero, so the room grid origin is always inside them even if every
        // cell lies on one side.
        for (int i = 0; i < rectangleMatrix.Count; i++)
        {
            minx = minx >= rectangleMatrix[i].x ? rectangleMatrix[i].x : minx;
            maxx = maxx <= rectangleMatrix[i].x ? rectangleMatrix[i].x : maxx;

            minY = minY >= rectangleMatrix[i].y ? rectangleMatrix[i].y : minY;
            maxY = maxY <= rectangleMatrix[i].y ? rectangleMatrix[i].y : maxY;
        }

        // Each grid cell is maxWidth by maxHeight, with roomOffset between neighbours and a
        // 15-unit margin. With maxWidth 30, roomOffset 5 and x from -1 to 2, the width is 30 * 4 +
        // 5 * 3 + 15 = 150.
        Vector3 levelSize = new(maxWidth * (maxx - minx + 1) + roomOffset * (maxx - minx) + 15, maxHeight * (maxY - minY + 1) + roomOffset * (maxY - minY) + 15);
        // Adds two more units per axis, so the example width becomes 152.
        levelSize = levelSize + Vector3.one * 2;
        // Half the 15-unit margin goes before the first cell. In the example, x = 30 * -1 + 5 * -1
        // - 7.5 = -42.5.
        Vector3 levelPosition = new(maxWidth * minx + roomOffset * minx - 7.5f, maxHeight * minY + roomOffset * minY - 7.5f);
        // The centre is the bottom-left corner plus half the size, so the example gives x = 76 -
        // 42.5 = 33.5.
        Vector3 levelBoundsPosition = new(levelSize.x / 2 + levelPosition.x, levelSize.y / 2 + levelPosition.y);
        // This call runs only after generation, so the bounds cover the finished room grid. The
        // minimap notification that follows receives the same rectangle and path data.
        LevelManager.Instance.Initialization(levelSize, levelBoundsPosition, InitialSpawnPoint);

        //发送当前关卡信息，生成小地图
        Singleton<UINotify>.Get().SendNotification(UIEvent.GenerateMiniMap, 
            CurrentScene, CurrentWorld, CurrentTotalLevel, CurrentBuildScene, rectangleMatrix, pathMatrix, InitialSpawnPointIndex);
    }

    /// <summary>
    /// 设置房矩形参数
    /// </summary>
    /// <param name="rectangleType"></param>
    public void InitRectangle(RectangleType rectangleType)
    {
        //随机面积
        float factor = UnityEngine.Random.Range(0f, 100f);
        // The upper band tests against 100, so a roll of exactly 100 still lands in area 3. If AA
        // + AB exceeds 100, area 3 can never be picked. If AA = 30 and AB = 40, a roll of 50 gives
        // area 2.
        if (factor <= randomFactorAA)
        {
            rectangularArea = 1.0f;
        }
        else if (factor > randomFactorAA && factor <= randomFactorAA + randomFactorAB)
        {
            rectangularArea = 2.0f;
        }
        else if (factor > randomFactorAA + randomFactorAB && factor <= 100)
        {
            rectangularArea = 3.0f;
        }

        //随机长宽比
        if (rectangleType == RectangleType.RectangleType_CommonRectangle)
        {
            // The loop rerolls until both sides fit the min and max limits.
            do
            {
                factor = UnityEngine.Random.Range(0f, 100f);
                if (factor < randomFactorAD)
                {
                    aspectRatio = 1;
                }
                else
                {
                    // Non-square rooms are taller-than-wide or wider-than-tall with equal chance.
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        aspectRatio = UnityEngine.Random.Range(0.5f, 0.9f);
                    else
                        aspectRatio = UnityEngine.Random.Range(1.1f, 2.0f);
                }

                //随机长宽
                height = Mathf.RoundToInt(minHeight + UnityEngine.Random.Range(0 * rectangularArea, 8 * rectangularArea));
                // The width comes from the height. With minHeight 10 and area 2, the height falls
                // in 10 to 26; a height of 15 with ratio 1.5 gives width 10.
                width = Mathf.RoundToInt(height / aspectRatio);
            } while (height < minHeight || height > maxHeight || width < minWidth || width > maxWidth);
        }
        else if (rectangleType == RectangleType.RectangleType_RegularRectangle)
        {
            aspectRatio = 1.0f;
            // The integer Range excludes its upper bound, so the side is 10 to 14.
            height = 10 + UnityEngine.Random.Range(0, 5);
            width = height;
        }
        else if (rectangleType == RectangleType.RectangleType_IrregularRectangle)
        {
            aspectRatio = 1.0f;

            // Picks one of four fixed square sides: 18, 21, 24 or 27.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    height = 18;
                    break;
                case 1:
                    height = 21;
                    break;
                case 2:
                    height = 24;
                    break;
                case 3:
                    height = 27;
                    break;
            }
            width = height;
        }
        else if (rectangleType == RectangleType.RectangleType_RandomObstacleRectangle)
        {
            aspectRatio = 1.0f;
            // Always a 25 by 25 square.
            height = 25;
            width = height;
        }

        //地图偏移量
        startPointOffset = Vector3Int.right * (maxWidth - width) / 2 + Vector3Int.up * (maxHeight - height) / 2;
    }

    /// <summary>
    /// 生成基础房
    /// </summary>
    public void GenerateBasicRectangle()
    {
        // Uses the size and startPointOffset from InitRectangle. That offset centres the room in
        // its maxWidth by maxHeight cell with integer halving, so a spare width of 9 shifts the
        // room by 4.
        isEmptyRoom = true;
        // i walks the columns (width) and j the rows (height).
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // The outer ring gets the current scene's wall tile and the inside gets that
                // scene's first ground tile. A 5 by 4 room gives 14 wall cells and 6 floor cells.
                if (i == 0 || j == 0 || i == width - 1 || j == height - 1)
                    bottomWallTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y), bottomWallTilebase[CurrentScene]);
                else
                    groundTilemap.SetTile(new Vector3Int(i + startPointOffset.x, j + startPointOffset.y), groundTilebaseList[CurrentScene][0]);
            }
        }//房间构成，四个边墙ruletile
    }
}
