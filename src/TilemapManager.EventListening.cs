/*
 * Subscribes this singleton to game and save-game events while it is enabled, and declares fields
 * for battle rooms, room masks, doors, paths, destructible objects, grid coordinate and size
 * lists, obstacle combinations and start points. Listening starts and stops with the component's
 * enable and disable lifecycle, so events are handled only while it is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using Dravenex;
using Pathfinding;
using MoreMountains.CorgiEngine;
using ProceduralImageBrains;
using Newtonsoft.Json;
using Cinemachine;
using UnityEngine.Events;
using MoreMountains.FeedbacksForThirdParty;
using ProceduralImage;
using DG.Tweening;
using XLua;
using MoreMountains.Feedbacks;
using HighlightPlus;
using Weapons;
using RoundedCorners.Demo;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
{
    /// <summary>
    /// Registers for both event types each time the component becomes active, so events raised
    /// while it is disabled are not received.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMGameEvent>();
        this.MMEventStartListening<MMSaveGameEvent>();
    }

    /// <summary>
    /// Removes both subscriptions that OnEnable added, so the event manager no longer calls this
    /// instance once it is disabled or destroyed.
    /// </summary>
    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
        this.MMEventStopListening<MMSaveGameEvent>();
    }

    [Header("刷怪器")]
    [MMReadOnly]
    public List<TilemapBattleRoom> BattleRooms = new List<TilemapBattleRoom>();

    private List<List<KeyOperatedZone>> Doors = new List<List<KeyOperatedZone>>();

    private List<Transform> Paths = new List<Transform>();

    [Header("刷怪器")]
    [MMReadOnly]
    public List<FxRoomMask> RoomMasks = new List<FxRoomMask>();

    private List<List<Transform>> DestructibleObjects = new List<List<Transform>>();

    /// <summary>
    /// The two lists hold the scene ids 1 to 5 and 6 to 10, in a fixed order rather than sorted.
    /// </summary>
    private List<int> SceneIdArray1 = new List<int>() { 1, 4, 2, 5, 3 };
    private List<int> SceneIdArray2 = new List<int>() { 6, 10, 8, 7, 9 };

    [Header("矩形阵列坐标")]
    [MMReadOnly]
    public List<Vector2Int> rectangleMatrix = new List<Vector2Int>();

    [Header("连接路序列")]
    [MMReadOnly]
    public List<Vector2Int> pathMatrix = new List<Vector2Int>();

    [Header("高列表")]
    [MMReadOnly]
    public List<int> heightList = new List<int>();

    [Header("宽列表")]
    [MMReadOnly]
    public List<int> widthList = new List<int>();

    /// <summary>
    /// Areas are sorted in descending order; index 0 pairs height 4 and width 6 for an area of 24,
    /// and index 2 pairs 3 and 5 for 15.
    /// </summary>
    private List<int> irregularAreaList = new List<int>() { 24, 20, 15, 12, 9, 8, 6, 5 };
    private List<int> irregularHeightList = new List<int>() { 4, 4, 3, 3, 3, 2, 2, 2 };
    private List<int> irregularWidthList = new List<int>() { 6, 5, 5, 4, 3, 4, 3, 2 };

    [Header("生成的预设障碍组合")]
    [MMReadOnly]
    public List<int> randomObstacleIdList = new List<int>();

    /// <summary>
    /// Each entry is a string of distinct digits in ascending order, such as "1256".
    /// </summary>
    private List<string> specialObstacleList = new List<string>() { "01", "02", "04", "05", "06", "12", "16", "34", "35", "36", "56", "015", "025", "016", "026", "036", "046", "056", "124", "125", "345", "346", "356", "1256" };
    private List<string> ignoreObstacleList = new List<string>() { "16", "26", "136", "146", "156", "236", "246", "256", "0156", "0256", "1256", "1346", "1356", "1456", "2346", "2356", "2456" };

    private Vector2Int lastRectPos = Vector2Int.zero;
    private Vector3Int startPoint = Vector3Int.zero;
    private Vector3Int startPointOffset = Vector3Int.zero;
    private List<Vector3Int> startPointList = new List<Vector3Int>();
    private List<Vector3Int> startPointOffsetList = new List<Vector3Int>();
    private List<TilemapRoomType> tilemapRoomTypeList = new List<TilemapRoomType>();
}
