/*
 * Integration tests that start a seeded game run, let the level generator build a tilemap level,
 * then check rooms, corridors, doors, walls, the minimap, rewards and the HUD against the
 * generator's own matrices and settings. Static helpers read the live scene on every access: Rooms
 * and Doors (the latter through reflection on a non-public field), a breadth-first walk of floor
 * cells from the spawn point, and Enter, which calls a room's non-public trigger handler directly
 * so no physics step is needed. Tests advance frames through EngineLoop.Step and StepUntil, and
 * some pre-seed saved ES3 keys through StartRun's save callback so the level loads in a chosen
 * world, level or health state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Path prefix of the in-game HUD panel; the tests append child paths to it and pass the result
    /// to GameObject.Find.
    /// </summary>
    const string Hud = "UIRoot/CanvasRoot/prefab_ui_gamepanel/";

    static TilemapManager Map => TilemapManager.Instance;
    static Character Player => LevelManager.Instance.Player;

    /// <summary>
    /// Queried again on each access, so it reflects whichever level is currently loaded; ordering
    /// by index lets the tests compare list positions with rectangleMatrix and pathMatrix entries.
    /// </summary>
    static List<TilemapRoom> Rooms => GameObject.Find("TilemapManager/Rooms").GetComponentsInChildren<TilemapRoom>().OrderBy(r => r.index).ToList();
    /// <summary>
    /// Returns null when no room of that type was generated, which the tests use to assert that a
    /// type is absent.
    /// </summary>
    static TilemapRoom Room(TilemapRoomType type) => Rooms.FirstOrDefault(r => r.tilemapRoomType == type);
    /// <summary>The doors by room slot (battle rooms, then the boss and challenge slots).</summary>
    static List<List<KeyOperatedZone>> Doors => (List<List<KeyOperatedZone>>)typeof(TilemapManager)
        .GetField("Doors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Map);
    /// <summary>
    /// Passing true includes inactive children, so disabled doors or corridors are still counted.
    /// </summary>
    static T[] Under<T>(string path) => GameObject.Find(path).GetComponentsInChildren<T>(true);
    /// <summary>
    /// Flooring rather than truncating keeps negative positions in the right cell, e.g. (-0.5, 2.7)
    /// maps to (-1, 2, 0); z is dropped.
    /// </summary>
    static Vector3Int Cell(Vector3 p) => new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), 0);
    /// <summary>The centre of a room's trigger area.</summary>
    static Vector3 Centre(TilemapTerrain room)
    {
        var box = room.GetComponent<BoxCollider2D>();
        // Offset is added to the transform position only, so the result ignores any scaling of the
        // room.
        return room.transform.position + (Vector3)box.offset;
    }
    static List<Vector3Int> Cells(Tilemap map)
    {
        var cells = new List<Vector3Int>();
        // cellBounds can contain empty positions, hence the HasTile filter.
        foreach (var c in map.cellBounds.allPositionsWithin) if (map.HasTile(c)) cells.Add(c);
        return cells;
    }
    /// <summary>Whether a reached cell lies in the room's trigger area.</summary>
    static bool Reaches(HashSet<Vector3Int> reached, TilemapTerrain room)
    {
        var centre = Centre(room);
        var half = room.GetComponent<BoxCollider2D>().size / 2;
        // Tests each cell's centre (c + 0.5) against the box with inclusive edges; e.g. centre x
        // 10 and width 4 give half 2, so cell 8 (centre 8.5) passes and cell 12 (centre 12.5)
        // fails.
        return reached.Any(c => Mathf.Abs(c.x + 0.5f - centre.x) <= half.x && Mathf.Abs(c.y + 0.5f - centre.y) <= half.y);
    }
    /// <summary>
    /// Top walls and decorations are not checked, so only ground tiles free of bottom walls and
    /// holes count as walkable.
    /// </summary>
    static bool Walkable(Vector3Int c) => Map.groundTilemap.HasTile(c) && !Map.bottomWallTilemap.HasTile(c) && !Map.holesTilemap.HasTile(c);

    /// <summary>Every floor cell reachable on foot from the spawn point (walls and holes stop).</summary>
    static HashSet<Vector3Int> Reachable()
    {
        var start = Cell(Map.InitialSpawnPoint.transform.position);
        // The start cell is added without a Walkable check, so the search begins even if the spawn
        // cell has no ground tile.
        var seen = new HashSet<Vector3Int> { start };
        var queue = new Queue<Vector3Int>(seen);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            foreach (var n in new[] { c + Vector3Int.right, c + Vector3Int.left, c + Vector3Int.up, c + Vector3Int.down })
                if (Walkable(n) && seen.Add(n)) queue.Enqueue(n);
        }
        return seen;
    }

    /// <summary>The player walks into a room or corridor: the engine would raise its trigger.</summary>
    static void Enter(TilemapTerrain area)
    {
        // GetMethod returns null if the handler is renamed, which then fails the test with a
        // NullReferenceException; the handler runs synchronously, so assertions right after Enter
        // see its effects.
        typeof(TilemapTerrain).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(area, new object[] { Player.GetComponent<Collider2D>() });
    }

    [Fact]
    public void GeneratingALevelBuildsConnectedRoomsWithDoorsAndWalls()
    {
        StartRun(seed: 1);

        // The battle rooms, then the entry and exit rooms and the optional ones.
        var rooms = Rooms;
        // Battle rooms take indices 0 to battleRoomCount - 1; later checks rely on this to spot
        // battle-room ends of a corridor (p.x < battleRoomCount) and to index Doors by battle
        // slot.
        Assert.Equal(Map.battleRoomCount, Map.BattleRooms.Count);
        Assert.All(Map.BattleRooms, r => Assert.IsType<TilemapNormalRoom>(r));
        Assert.Equal(Enumerable.Range(0, Map.battleRoomCount), rooms.Where(r => r.tilemapRoomType == TilemapRoomType.TilemapRoomType_Battle).Select(r => r.index));
        // rectangleMatrix holds one entry per generated room.
        Assert.Equal(Map.rectangleMatrix.Count, rooms.Count);
        Assert.NotNull(Room(TilemapRoomType.TilemapRoomType_Entry));
        Assert.NotNull(Room(TilemapRoomType.TilemapRoomType_Exit));
        Assert.Null(Room(TilemapRoomType.TilemapRoomType_Boss));
        Assert.NotNull(GameObject.Find("prefab_portal(Clone)"));

        // A corridor per link; the links join every room into one tree, and on foot every room is
        // reached from the spawn point.
        Assert.Equal(rooms.Count - 1, Map.pathMatrix.Count);
        Assert.Equal(Map.pathMatrix.Count, Under<TilemapPath>("TilemapManager/Rooms").Length);
        // Grows the set of linked rooms by repeated passes over the links; rooms.Count passes are
        // enough, since each pass adds at least the next hop. E.g. links [(0,1),(2,3),(1,2)]: pass
        // one gives {0,1,2}, pass two adds 3.
        var linked = new HashSet<int> { Map.pathMatrix[0].x };
        for (int pass = 0; pass < rooms.Count; pass++)
            foreach (var p in Map.pathMatrix)
                if (linked.Contains(p.x) || linked.Contains(p.y)) { linked.Add(p.x); linked.Add(p.y); }
        // Every room being linked, together with exactly rooms.Count - 1 links, means the links
        // form a single tree.
        Assert.Equal(rooms.Count, linked.Count);
        var reachable = Reachable();
        // The room name is passed as the failure message so a failing room can be identified.
        Assert.All(rooms, r => Assert.True(Reaches(reachable, r), r.name));

        // A door at each end of a corridor that opens into a battle room.
        var doors = Under<KeyOperatedZone>("TilemapManager/Doors");
        // Each corridor end in a battle room contributes one door; e.g. with battleRoomCount 3,
        // link (0,4) gives one door and link (1,2) gives two.
        Assert.Equal(Map.pathMatrix.Sum(p => (p.x < Map.battleRoomCount ? 1 : 0) + (p.y < Map.battleRoomCount ? 1 : 0)), doors.Length);
        // A sum of absolute components equal to 1 rules out zero and diagonal directions.
        Assert.All(doors, d => Assert.Equal(1, Mathf.Abs(d.DoorDirection.x) + Mathf.Abs(d.DoorDirection.y)));

        // Walls: a top wall over every bottom wall, wall colliders, wall and floor decorations.
        var walls = Cells(Map.bottomWallTilemap);
        Assert.NotEmpty(walls);
        // Assert.Same compares tile asset instances, so each cell must hold exactly the tile set
        // for the current scene.
        Assert.All(walls, c => Assert.Same(Map.topWallTilebase[Map.CurrentScene], Map.topWallTilemap.GetTile(c)));
        Assert.All(walls, c => Assert.Same(Map.wallDecorationTilebase[Map.CurrentScene], Map.wallDecorationTilemap.GetTile(c)));
        // Two collider objects are expected for each bottom wall cell.
        Assert.Equal(2 * walls.Count, GameObject.Find("TilemapManager/WallColliders").transform.childCount);
        var objects = GameObject.Find("TilemapManager/DestructibleObjects").transform.Cast<Transform>().Select(t => t.name).ToList();
        Assert.Contains("prefab_walldecoration(Clone)", objects);
        Assert.Contains("prefab_decoration(Clone)", objects);
    }

    /// <summary>A battle room's cells: its trigger area is the room less two cells each side.</summary>
    static (Vector3Int offset, int width, int height) Bounds(TilemapBattleRoom room)
    {
        var size = room.GetComponent<BoxCollider2D>().size;
        // The offset is one cell below and left of the room's transform cell, and each side grows
        // by 4 because the trigger is two cells smaller on every side; e.g. a 21 x 21 collider
        // gives 25 x 25 bounds.
        return (Cell(room.transform.position) - new Vector3Int(1, 1, 0), Mathf.RoundToInt(size.x) + 4, Mathf.RoundToInt(size.y) + 4);
    }
    /// <summary>The interior cells of a battle room that are not plain floor.</summary>
    static int Carved(TilemapBattleRoom room)
    {
        var (o, w, h) = Bounds(room);
        int n = 0;
        // Loops skip the outer ring (x = 0 and w - 1, likewise y), so only the interior is
        // counted; a result of 0 means the interior is plain floor.
        for (int x = 1; x < w - 1; x++)
            for (int y = 1; y < h - 1; y++)
            {
                var c = o + new Vector3Int(x, y, 0);
                if (!Map.groundTilemap.HasTile(c) || Map.bottomWallTilemap.HasTile(c) || Map.holesTilemap.HasTile(c)
                    || Map.groundDecorationTilemap.HasTile(c) || Map.specialTerrainTilemap.HasTile(c)) n++;
            }
        return n;
    }

    [Fact]
    public void EveryRoomShapeIsBuiltWhenItsChanceComesUp()
    {
        // randomFactor1..7 are the chances of the basic, defective, symmetrical-gap, staggered-gap,
        // plum-pile, regular and irregular rooms; what they leave goes to the random default
        // obstacles (shape 8). A level per shape, that shape's chance set to 100.
        for (int shape = 1; shape <= 8; shape++)
        {
            // Copies the loop variable because the lambda may run after the loop has moved on, and
            // a for loop's variable is shared across iterations.
            int only = shape;
            Action<TilemapManager> configure = tm =>
            {
                // Nine slots so f[shape] works for shapes 1 to 8; for shape 8 only f[8] is set,
                // and it is never copied, so all seven factors become zero.
                var f = new float[9];
                f[only] = 100;
                tm.randomFactor1 = f[1]; tm.randomFactor2 = f[2]; tm.randomFactor3 = f[3]; tm.randomFactor4 = f[4];
                tm.randomFactor5 = f[5]; tm.randomFactor6 = f[6]; tm.randomFactor7 = f[7];
            };
            // The first shape starts a fresh run; later shapes reuse the running game by closing
            // the open view, seeding Unity's random generator with the shape number so each level
            // is repeatable, and reloading the game scene with the new configure hook.
            if (shape == 1) StartRun(seed: shape, configure: configure);
            else
            {
                SceneBuilders.ConfigureLevel = configure;
                Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
                UnityEngine.Random.InitState(shape);
                LoadScene("scene_game");
            }

            var battle = Map.BattleRooms;
            Assert.Equal(Map.battleRoomCount, battle.Count);
            var reached = Reachable();
            Assert.All(Rooms, r => Assert.True(Reaches(reached, r), "shape " + shape + ": " + r.name));
            // The basic shape must leave every battle room uncarved, while any other shape must
            // carve at least one room.
            if (shape == 1) Assert.All(battle, r => Assert.Equal(0, Carved(r)));
            else Assert.Contains(battle, r => Carved(r) > 0);
            foreach (var room in battle)
            {
                var (o, w, h) = Bounds(room);
                switch (shape)
                {
                    case 2: // corners cut away
                        // o is the bottom-left corner of the bounds; with corners cut away,
                        // neither a wall nor a floor tile remains there.
                        Assert.False(Map.bottomWallTilemap.HasTile(o) || Map.groundTilemap.HasTile(o));
                        break;
                    case 6:
                    case 7:
                        Assert.Equal(w, h);
                        if (shape == 7) Assert.Contains(w, new[] { 18, 21, 24, 27 });
                        break;
                    case 8:
                        // 25 x 25 bounds correspond to a 21 x 21 trigger collider.
                        Assert.Equal((25, 25), (w, h));
                        break;
                }
            }
            // A special obstacle set that loses the wall roll becomes a pool of holes.
            if (shape == 8) Assert.Contains(battle, r =>
            {
                var (o, w, h) = Bounds(r);
                // The search covers the full bounds, outer ring included; index i maps to (i % w,
                // i / w), e.g. w = 25 and i = 53 gives (3, 2).
                return Enumerable.Range(0, w * h).Any(i => Map.holesTilemap.HasTile(o + new Vector3Int(i % w, i / w, 0)));
            });
        }
    }

    [Fact]
    public void TheLastLevelOfAWorldEndsInTheBossRoom()
    {
        // Level 3 of world 1, played in scene 6 (index 5) as chosen on level 1.
        StartRun(seed: 2, save: () => { ES3.Save("CurrentLevel", 3); ES3.Save("CurrentScene", 5); ES3.Save("CurrentBuildScene", new[] { 5, 0, 0, 0, 0 }); });
        Assert.Equal(3, Map.CurrentTotalLevel);
        Assert.NotNull(Room(TilemapRoomType.TilemapRoomType_Entry));
        Assert.Null(Room(TilemapRoomType.TilemapRoomType_Exit));
        // The cast throws if the boss slot holds any other room type, and Room returns null if no
        // boss room exists.
        var boss = (TilemapBossRoom)Room(TilemapRoomType.TilemapRoomType_Boss);

        // The scene's boss layout from tilemap.data: 27 x 25 with two holes near the top.
        Assert.Equal(new Vector2(23, 21), boss.GetComponent<BoxCollider2D>().size);
        // Same corner as Bounds computes, so the hole offsets below are relative to the layout's
        // bottom-left cell.
        var corner = Cell(boss.transform.position) - new Vector3Int(1, 1, 0);
        Assert.True(Map.holesTilemap.HasTile(corner + new Vector3Int(4, 20, 0)));
        Assert.True(Map.holesTilemap.HasTile(corner + new Vector3Int(22, 20, 0)));
        var doors = Doors;
        // Doors slot battleRoomCount belongs to the boss room, which has one door per link
        // touching it.
        Assert.Equal(Map.pathMatrix.Count(p => p.x == boss.index || p.y == boss.index), doors[Map.battleRoomCount].Count);

        // In comes the scene's boss; the doors close until it dies, then the portal opens.
        Enter(boss);
        Assert.All(doors[Map.battleRoomCount], d => Assert.True(d.Lock));
        Assert.Equal(GameState.GameState_BossBattle, GameManager.Instance.GameState);
        // Waits up to 10 steps for the boss to spawn.
        Assert.True(EngineLoop.StepUntil(() => LevelManager.Instance.Boss != null, 10));
        Assert.Equal("prefab_boss_06(Clone)", LevelManager.Instance.Boss.name);
        // Its entrance holds the game still until its name has shown.
        Assert.Equal(0, Time.timeScale);
        // Waits up to 200 steps for the entrance to restore normal time, then 5 more so the HUD
        // can update.
        Assert.True(EngineLoop.StepUntil(() => Time.timeScale == 1, 200));
        EngineLoop.Step(5);
        Assert.True(GameObject.Find(Hud + "top/bosshp").activeSelf);
        // Killing through Health with the player as instigator runs the same death path as a real
        // kill.
        LevelManager.Instance.Boss.Health.Kill(Player.gameObject);
        Assert.All(doors[Map.battleRoomCount], d => Assert.False(d.Lock));
        Assert.Equal(GameState.GameState_Idle, GameManager.Instance.GameState);
        Assert.NotNull(GameObject.Find("prefab_portal(Clone)"));
        Assert.Equal(1, GameManager.Instance.DefeatBossCount);
    }

    [Fact]
    public void OptionalRoomsGetTheirTrapsShopAndAirDrop()
    {
        // The test depends on this seed and world producing trap, donation and air drop rooms;
        // otherwise Room or FindObjectOfType returns null and the test fails.
        StartRun(seed: 376, save: () => ES3.Save("CurrentWorld", 2));

        // The trap room: the layout's traps, two pillars and a chest; they wait for the player.
        var trapRoom = Room(TilemapRoomType.TilemapRoomType_Trap);
        var traps = trapRoom.GetComponentsInChildren<TrapBase>();
        Assert.Equal(2, traps.Length);
        Assert.Equal(2, trapRoom.transform.Cast<Transform>().Count(t => t.name == "prefab_pillar(Clone)"));
        Assert.Single(trapRoom.GetComponentsInChildren<KeyOperatedChest>());
        // Builds a snapshot string of every trap transform, inactive ones included: local
        // position, rotation, active flag, collider state and animator parameters, so that any
        // change in trap behaviour changes the string.
        string State() => string.Join(";", traps.SelectMany(t => t.GetComponentsInChildren<Transform>(true)).Select(t =>
            t.localPosition + " " + t.localEulerAngles + " " + t.gameObject.activeSelf + " " + t.GetComponent<Collider2D>()?.enabled
            + (t.GetComponent<Animator>() is Animator a ? " " + a.GetBool("stab") + a.GetBool("fire") + a.GetFloat("rollspeed") : "")));
        var idle = State();
        EngineLoop.Step(100);
        // After 100 steps without the player inside, the snapshot must be unchanged, showing the
        // traps stay idle.
        Assert.Equal(idle, State());
        Enter(trapRoom);
        EngineLoop.Step(150);
        Assert.NotEqual(idle, State());

        // The shop stocks four supplies on the first visit and sells for coins.
        var shop = UnityEngine.Object.FindObjectOfType<PropShop>();
        // Price texts are empty before the first visit; a null text is treated as empty.
        Assert.All(shop.itemPrice, t => Assert.Equal("", t.text ?? ""));
        Enter(Room(TilemapRoomType.TilemapRoomType_Donation));
        // int.Parse throws if any price slot was left unfilled on entry.
        var prices = shop.itemPrice.Select(t => int.Parse(t.text)).ToList();
        Assert.All(prices, price => Assert.Contains(price, new[] { 25, 40, 50, 75 }));
        // The last child of each item slot must be inactive after stocking.
        Assert.All(shop.itemRoot, slot => Assert.False(slot.GetChild(slot.childCount - 1).gameObject.activeSelf));
        Player.CharacterInventory.MainInventory.AddItem("coin", 100);
        // Invoking the shop trigger directly puts the player in range, then one step lets the HUD
        // pickup button take effect.
        typeof(PropShop).GetMethod("OnTriggerEnter2D", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shop, new object[] { Player.GetComponent<Collider2D>() });
        EngineLoop.Step();
        Click(Hud + "bottomright/pickup");
        // The bought item's slot is deactivated; FindIndex returns -1 if nothing sold, which then
        // throws at prices[sold].
        int sold = Array.FindIndex(shop.itemRoot, slot => !slot.gameObject.activeSelf);
        // The player started with exactly 100 coins, so the remainder must equal 100 minus the
        // price of the sold slot.
        Assert.Equal(100 - prices[sold], Player.CharacterInventory.MainInventory.GetQuantity("coin"));
        Assert.Equal((100 - prices[sold]).ToString(), GameObject.Find(Hud + "topright/coin/coinvalue").GetComponent<Text>().text);

        // The air drop offers three weapons of the level's tier (level 4: tiers 2 to 4) at their prices.
        var airDrop = UnityEngine.Object.FindObjectOfType<PropAirDrop>();
        // Maps a fixed list of weapon ids to their data; every offered price must match one of
        // these weapons' prices.
        var tier = new[] { 32, 41, 4, 11, 16, 7, 36, 12, 22 }.Select(WeaponManager.GetWeaponData).ToList();
        Assert.All(airDrop.itemPrice, t => Assert.Contains(int.Parse(t.text), tier.Select(w => w.Price)));
        Assert.All(airDrop.itemQuality, t => Assert.Contains(t.text, UIConstants.Text_Item_Quality));
    }

    [Fact]
    public void ThePlayerStartsInTheEntryAndTheHudMapsTheLevel()
    {
        StartRun(seed: 1);
        var entry = Room(TilemapRoomType.TilemapRoomType_Entry);
        Assert.Equal(Map.InitialSpawnPoint.transform.position, Player.transform.position);
        // The spawn point must sit within one unit of the entry room's trigger centre.
        Assert.True(Vector3.Distance(Centre(entry), Player.transform.position) < 1);
        Assert.NotNull(View("prefab_ui_gamepanel"));
        Assert.Equal("1-1", GameObject.Find(Hud + "topright/minimap/level").GetComponent<Text>().text);

        // A cell per room and corridor; the entry is shown as here, with its corridors.
        var maps = GameObject.Find(Hud + "topright/minimap/mapmask/maps").transform;
        var roomViews = maps.GetComponentsInChildren<RoomView>(true);
        var pathViews = maps.GetComponentsInChildren<PathView>(true);
        Assert.Equal(Map.rectangleMatrix.Count, roomViews.Length);
        Assert.Equal(Map.pathMatrix.Count, pathViews.Length);
        // Minimap cells are laid out on a 53-unit grid from each room's matrix position, e.g. (2,
        // -1) maps to (106, -53).
        Vector3 At(int room) => new Vector3(Map.rectangleMatrix[room].x * 53, Map.rectangleMatrix[room].y * 53);
        // Single throws unless exactly one room view sits at that position.
        RoomView ViewOf(int room) => roomViews.Single(v => v.transform.localPosition == At(room));
        Assert.Equal(new[] { ViewOf(entry.index) }, roomViews.Where(v => v.gameObject.activeSelf));
        Assert.True(ViewOf(entry.index).transform.Find("bg/active").gameObject.activeSelf);
        Assert.Equal(Map.pathMatrix.Count(p => p.x == entry.index || p.y == entry.index), pathViews.Count(v => v.gameObject.activeSelf));
        // The map container is shifted by the negative position of the current room so that room
        // sits at the mask's origin.
        Assert.Equal(-At(entry.index), maps.localPosition);

        // Out along the corridor (the next room shows up) and into that room.
        int link = Map.pathMatrix.FindIndex(p => p.x == entry.index || p.y == entry.index);
        int next = Map.pathMatrix[link].x == entry.index ? Map.pathMatrix[link].y : Map.pathMatrix[link].x;
        // Corridor indices match pathMatrix positions, as does the order of pathViews, which is
        // why pathViews[link] is the view for this corridor.
        var corridor = GameObject.Find("TilemapManager/Rooms").GetComponentsInChildren<TilemapPath>().Single(p => p.index == link);
        Enter(corridor);
        Assert.True(ViewOf(next).gameObject.activeSelf);
        Assert.False(ViewOf(entry.index).transform.Find("bg/active").gameObject.activeSelf);
        Assert.Equal(UIConstants.Color_UI_Minimap_CurrentLocation, pathViews[link].transform.Find("bg").GetComponent<Image>().color);
        Enter(Rooms.Single(r => r.index == next));
        Assert.True(ViewOf(next).transform.Find("bg/active").gameObject.activeSelf);
        Assert.Equal(UIConstants.Color_UI_Minimap_Explored, pathViews[link].transform.Find("bg").GetComponent<Image>().color);
        // After entering a room, every corridor touching it becomes visible on the minimap.
        Assert.All(Map.pathMatrix.Select((p, i) => (p, i)).Where(x => x.p.x == next || x.p.y == next), x => Assert.True(pathViews[x.i].gameObject.activeSelf));
        // The container is given 30 steps to move to the new room before its position is checked.
        EngineLoop.Step(30);
        Assert.Equal(-At(next), maps.localPosition);
    }

    /// <summary>Kills every enemy the room spawned, as the player's shots would.</summary>
    static void ClearRoom(TilemapNormalRoom room)
    {
        // Waits up to 500 steps until the room's enemies have all spawned, and requires at least
        // one so the clear is meaningful.
        Assert.True(EngineLoop.StepUntil(() => EnemyManager.Get().EnemyList.Count == room.enemyCount && room.enemyCount > 0, 500));
        EngineLoop.Step();
        // ToList copies the enemy list first, because killing an enemy may remove it from
        // EnemyList during the loop.
        foreach (var enemy in EnemyManager.Get().EnemyList.ToList()) enemy.Health.Kill(Player.gameObject);
    }

    [Fact]
    public void BattleRoomsLockUntilTheirEnemiesDieThenGiveTheRoomReward()
    {
        StartRun(seed: 1);
        var doors = Doors;
        var chest = GameObject.Find(Hud + "topright/minimap/chest").transform;
        for (int i = 0; i < Map.battleRoomCount; i++)
        {
            // BattleRooms[i] pairs with doors[i] because battle room indices and door slots share
            // the same order.
            var room = (TilemapNormalRoom)Map.BattleRooms[i];
            Enter(room);
            Assert.Equal(GameState.GameState_NormalBattle, GameManager.Instance.GameState);
            Assert.All(doors[i], d => Assert.True(d.Lock));
            // The pathfinding grid is rebuilt per room, with width equal to the room's bounds
            // width (collider width + 4).
            Assert.Equal(Mathf.RoundToInt(room.GetComponent<BoxCollider2D>().size.x) + 4, AstarPath.active.data.gridGraph.width);
            ClearRoom(room);
            Assert.Equal(0, room.enemyCount);
            Assert.All(doors[i], d => Assert.False(d.Lock));
            Assert.Equal(GameState.GameState_Idle, GameManager.Instance.GameState);
            // The room reward: one more room passed, the HUD chest fills a stage (it stays full once full).
            Assert.Equal(i + 1, GameManager.Instance.PassRoomCount);
            // The chest stage index is capped at 2: i = 0 shows child 1, and i = 1 or later shows
            // child 2.
            Assert.True(chest.GetChild(Mathf.Min(i + 1, 2)).gameObject.activeSelf);
        }
        // Coins dropped by the reward are spawned under the GamePool object.
        Assert.Contains(GameObject.Find("GamePool").transform.Cast<Transform>(), t => t.name.StartsWith("prefab_coin"));

        // A cleared room stays open when the player comes back.
        Enter(Map.BattleRooms[0]);
        // Steps 100 frames so any re-spawn would have had time to occur.
        EngineLoop.Step(100);
        Assert.Empty(EnemyManager.Get().EnemyList);
        Assert.All(doors[0], d => Assert.False(d.Lock));
    }

    [Fact]
    public void TheChallengeRoomLocksItsDoorsAndScansItsOwnFloor()
    {
        // The test depends on this seed and world producing a challenge room; the cast throws if
        // the slot holds another type.
        StartRun(seed: 31, save: () => ES3.Save("CurrentWorld", 2));
        var challenge = (TilemapChallengeRoom)Room(TilemapRoomType.TilemapRoomType_Challenge);
        var doors = Doors;
        Enter(challenge);
        // Doors slot battleRoomCount + 1 belongs to the challenge room.
        Assert.NotEmpty(doors[Map.battleRoomCount + 1]);
        Assert.All(doors[Map.battleRoomCount + 1], d => Assert.True(d.Lock));
        // The path-finding grid covers the challenge room's 26 x 18 floor (one row padded).
        var grid = AstarPath.active.data.gridGraph;
        Assert.Equal((26, 19), (grid.width, grid.depth));
        // The grid centre is the room's bottom-left cell plus half of 26 by 19, i.e. (13, 9.5).
        Assert.Equal(Cell(challenge.transform.position) - new Vector3Int(1, 1, 0) + new Vector3(13, 9.5f), grid.center);
        Assert.True(EngineLoop.StepUntil(() => EnemyManager.Get().EnemyList.Count == challenge.enemyCount, 500));
        Assert.InRange(challenge.enemyCount, 4, 8);
    }

    [Fact]
    public void TheHudFollowsHealthArmourAmmoSkillsAndBuffs()
    {
        // A run carried over with 7 of 7 health and one armour; adventure buff 2 at level 3.
        StartRun(seed: 1, save: () =>
        {
            // Seeds the saved run state: full health of 7, one armour point, and adventure level 3
            // at index 1.
            ES3.Save("CurrentHealth", 7); ES3.Save("MaximumHealth", 7);
            ES3.Save("CurrentArmor", 1); ES3.Save("MaximumArmor", 1);
            ES3.Save(Datas.AdventureLv[1], 3);
        });
        var hp = GameObject.Find(Hud + "topleft/hp/hpgrid").transform;
        void Hearts(int current, int maximum)
        {
            // Two health points per heart, rounded up, so 7 health needs 4 hearts.
            var hearts = hp.GetComponentsInChildren<HpView>();
            Assert.Equal((maximum + 1) / 2, hearts.Length);
            for (int i = 0; i < maximum; i++)
                Assert.Equal(i < current, hearts[i / 2].transform.Find("hpicon/hpicon" + (i % 2 + 1)).gameObject.activeSelf);
        }
        Hearts(7, 7);
        Assert.Single(hp.GetComponentsInChildren<ArmorView>());

        // Hits spend the armour first, then two health each; more maximum health adds hearts.
        var enemy = Map.EnemyPrefabs[0].gameObject;
        Player.Health.Damage(1, enemy, 0, 0, false, false, false);
        // The first hit uses up the only armour point and leaves health unchanged.
        Assert.Empty(hp.GetComponentsInChildren<ArmorView>());
        Hearts(7, 7);
        EngineLoop.Step(200);
        Player.Health.Damage(1, enemy, 0, 0, false, false, false);
        Hearts(5, 7);
        Player.Health.AddMaximumHealth(1);
        // Raising the maximum also raises current health by one: 5 of 7 becomes 6 of 8 (4 hearts),
        // then 7 of 9 (5 hearts).
        Hearts(6, 8);
        Player.Health.AddMaximumHealth(1);
        Hearts(7, 9);

        // Ammo: shooting spends rounds, an ammo pickup refills half a magazine.
        var ammo = GameObject.Find(Hud + "bottomright/ammo/ammovalue").GetComponent<Text>();
        Assert.Equal("60/60", ammo.text);
        var shoot = GameObject.Find(Hud + "bottomright/shoot").GetComponent<NovaButton>();
        // Holding fire for 20 steps must spend some rounds without emptying the 60-round magazine.
        shoot.OnPointerDown(null);
        EngineLoop.Step(20);
        shoot.OnPointerUp(null);
        EngineLoop.Step(5);
        int left = Player.CharacterHandleWeapon.CurrentWeapon.WeaponAmmo.CurrentAmmoAvailable;
        Assert.InRange(left, 1, 59);
        Assert.Equal(left + "/60", ammo.text);
        var pickup = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.AmmoPrefab[0], Player.transform.position, Quaternion.identity);
        EngineLoop.Step();
        // OnTriggerEnter2D is called directly with the player's collider, standing in for a
        // physics contact.
        pickup.GetComponent<Ammo>().OnTriggerEnter2D(Player.GetComponent<Collider2D>());
        // A pickup adds 30 rounds capped at the magazine size, e.g. 45 left becomes 60/60.
        Assert.Equal(Mathf.Min(60, left + 30) + "/60", ammo.text);

        // Skill 1 as the skills report it: equipped, used, cooling down, ready again.
        var skill = Hud + "bottomright/skill1";
        var ui = Singleton<UINotify>.Get();
        // The skill button is shown when an icon arrives; skill 4's icon is used here.
        ui.SendNotification(UIEvent.UpdateSkill1, SkillManager.GetSkillListData(4).Icon);
        Assert.True(GameObject.Find(skill).activeSelf);
        ui.SendNotification(UIEvent.Skill1Start);
        Assert.False(GameObject.Find(skill).GetComponent<Button>().interactable);
        ui.SendNotification(UIEvent.UpdateSkill1Mask, 3, 0.4f);
        Assert.Equal(0.4f, GameObject.Find(skill + "/skillmask").GetComponent<Image>().fillAmount);
        // A remaining-time argument of 3 is shown as "4".
        Assert.Equal("4", GameObject.Find(skill + "/timer").GetComponent<Text>().text);
        // Zero time re-enables the button and clears the timer text.
        ui.SendNotification(UIEvent.UpdateSkill1Mask, 0, 0f);
        Assert.True(GameObject.Find(skill).GetComponent<Button>().interactable);
        Assert.Equal("", GameObject.Find(skill + "/timer").GetComponent<Text>().text);

        // A buff's tip shows while its button is held.
        var buff = GameObject.Find(Hud + "topright/buffgrid/buff2").GetComponent<NovaButton>();
        Assert.Equal("3", buff.transform.Find("level").GetComponent<Text>().text);
        buff.OnPointerDown(null);
        Assert.True(buff.transform.Find("tips").gameObject.activeSelf);
        // The tip is built from the format string for this buff index, filled with the level and
        // the level times the buff's per-level bonus.
        Assert.Equal(string.Format(UIConstants.Text_UI_Game_Buff_Tips[1], 3, 3 * GameConstants.Buff_Additional[1]), buff.transform.Find("tips/info").GetComponent<Text>().text);
        buff.OnPointerUp(null);
        Assert.False(buff.transform.Find("tips").gameObject.activeSelf);
    }
}
