/*
 * Builds and maintains the generated dungeon level once its rooms and corridors exist. It places
 * door objects at the ends of each corridor and derives the top-wall layer, the decoration layer
 * and the wall colliders from the bottom-wall layer. It bakes a shadow polygon and rescans the A*
 * grid for a room when that room's doors lock. It also spawns enemies, bosses, portals and weapon
 * chests, reports whether a cell is free for placement, and tears everything down in Clear before
 * the next build. Progress counters are written with ES3 when a level advances or when a save
 * event arrives, and Reset seeds default values for a new game.
 */
using System.Collections;
using System.Collections.Generic;
using DarksideGames.Controller2D.Tilemaps;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using Pathfinding;
using UnityEngine;
using UnityEngine.Tilemaps;

public partial class TilemapManager : MMSingleton<TilemapManager>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
{
    /// <summary>
    /// 生成门（注意4个方向添加）
    /// </summary>
    public void GenerateDoors()
    {
        // Each pathMatrix entry pairs two room indices, x and y, joined by the corridor Paths[i].
        // A door goes at each end whose room is a battle room (index below battleRoomCount), the
        // boss room or the challenge room, so a corridor to any other room type gets a door only
        // at its opposite end.
        for (int i = 0; i < pathMatrix.Count; i++)
        {
            GameObject door = null;
            int tempDirection = 0;

            int roomId;
            int sceneId;

            #region X

            // Boss and challenge rooms use fixed door slots after the battle rooms
            // (battleRoomCount and battleRoomCount + 1) and their own door prefab entries instead
            // of the current scene's. Battle rooms use their own index as the slot.
            if (pathMatrix[i].x < battleRoomCount || tilemapRoomTypeList[pathMatrix[i].x] == TilemapRoomType.TilemapRoomType_Boss ||
                                                         tilemapRoomTypeList[pathMatrix[i].x] == TilemapRoomType.TilemapRoomType_Challenge)
            {
                if (tilemapRoomTypeList[pathMatrix[i].x] == TilemapRoomType.TilemapRoomType_Boss)
                {
                    roomId = battleRoomCount;
                    sceneId = 10;
                }
                else if (tilemapRoomTypeList[pathMatrix[i].x] == TilemapRoomType.TilemapRoomType_Challenge)
                {
                    roomId = battleRoomCount + 1;
                    sceneId = 11;
                }
                else
                {
                    roomId = pathMatrix[i].x;
                    sceneId = CurrentScene;
                }
                // rectangleMatrix holds each room's grid cell, so the difference is the step from
                // this room to its neighbour. For example, (1,0) means the neighbour is to the
                // right, which picks tempDirection 0.
                Vector2Int doorDirection = rectangleMatrix[pathMatrix[i].y] - rectangleMatrix[pathMatrix[i].x];
                if (doorDirection == Vector2Int.right)
                {
                    tempDirection = 0;
                }
                else if (doorDirection == Vector2Int.up)
                {
                    tempDirection = 1;
                }
                else if (doorDirection == Vector2Int.left)
                {
                    tempDirection = 2;
                }
                else if (doorDirection == Vector2Int.down)
                {
                    tempDirection = 3;
                }
                // Right and top doors mirror the prefab's collider offset on that axis, while left
                // and bottom doors keep it. Vertical doors shift half a unit on x from the
                // corridor position, and horizontal ones shift one unit right and half a unit
                // down.
                switch (tempDirection)
                {
                    case 0:
                        door = Instantiate(VerticalDoors[sceneId], Paths[i].position - Vector3.right * 0.5f,
                                Quaternion.identity);
                        BoxCollider2D boxCollider0 = door.GetComponent<BoxCollider2D>();
                        boxCollider0.offset = new Vector2(-boxCollider0.offset.x, boxCollider0.offset.y);
                        break;
                    case 1:
                        door = Instantiate(HorizontalDoors[sceneId],
                                Paths[i].position + Vector3.right - Vector3.up * 0.5f,
                                Quaternion.identity);
                        BoxCollider2D boxCollider1 = door.GetComponent<BoxCollider2D>();
                        boxCollider1.offset = new Vector2(boxCollider1.offset.x, -boxCollider1.offset.y);
                        break;
                    case 2:
                        door = Instantiate(VerticalDoors[sceneId], Paths[i].position + Vector3.right * 0.5f,
                            Quaternion.identity);
                        break;
                    case 3:
                        door = Instantiate(HorizontalDoors[sceneId],
                            Paths[i].position + Vector3.right - Vector3.up * 0.5f, Quaternion.identity);
                        break;
                }

                // The door joins the list for the room slot it guards, which LockDoors and
                // UnlockDoors later walk. Doors must already hold a list at roomId, as Clear
                // prepares.
                door.transform.SetParent(DoorRoot);
                KeyOperatedZone keyOperatedZone = door.GetComponent<KeyOperatedZone>();
                keyOperatedZone.DoorDirection = doorDirection;
                Doors[roomId].Add(keyOperatedZone);
            }

            if (pathMatrix[i].y < battleRoomCount || tilemapRoomTypeList[pathMatrix[i].y] == TilemapRoomType.TilemapRoomType_Boss ||
                                                         tilemapRoomTypeList[pathMatrix[i].y] == TilemapRoomType.TilemapRoomType_Challenge)
            {
                if (tilemapRoomTypeList[pathMatrix[i].y] == TilemapRoomType.TilemapRoomType_Boss)
                {
                    roomId = battleRoomCount;
                    sceneId = 10;
                }
                else if (tilemapRoomTypeList[pathMatrix[i].y] == TilemapRoomType.TilemapRoomType_Challenge)
                {
                    roomId = battleRoomCount + 1;
                    sceneId = 11;
                }
                else
                {
                    roomId = pathMatrix[i].y;
                    sceneId = CurrentScene;
                }

                // The y end repeats the same steps with the direction reversed, so it points from
                // this room toward its neighbour. The door is also pushed along that axis by the
                // corridor collider's width or height, so it lands at the far end of Paths[i]
                // instead of the near one.
                Vector2Int doorDirection = rectangleMatrix[pathMatrix[i].x] - rectangleMatrix[pathMatrix[i].y];
                if (doorDirection == Vector2Int.right)
                {
                    tempDirection = 0;
                }
                else if (doorDirection == Vector2Int.up)
                {
                    tempDirection = 1;
                }
                else if (doorDirection == Vector2Int.left)
                {
                    tempDirection = 2;
                }
                else if (doorDirection == Vector2Int.down)
                {
                    tempDirection = 3;
                }
                switch (tempDirection)
                {
                    case 0:
                        door = Instantiate(VerticalDoors[sceneId],
                            Paths[i].position - Vector3.right * 0.5f - Vector3.right * Paths[i].GetComponent<BoxCollider2D>().size.x,
                            Quaternion.identity);
                        BoxCollider2D boxCollider0 = door.GetComponent<BoxCollider2D>();
                        boxCollider0.offset = new Vector2(-boxCollider0.offset.x, boxCollider0.offset.y);
                        break;
                    case 1:
                        door = Instantiate(HorizontalDoors[sceneId],
                            Paths[i].position + Vector3.right - Vector3.up * 0.5f - Vector3.up * Paths[i].GetComponent<BoxCollider2D>().size.y,
                            Quaternion.identity);
                        BoxCollider2D boxCollider1 = door.GetComponent<BoxCollider2D>();
                        boxCollider1.offset = new Vector2(boxCollider1.offset.x, -boxCollider1.offset.y);
                        break;
                    case 2:
                        door = Instantiate(VerticalDoors[sceneId],
                            Paths[i].position + Vector3.right * 0.5f + Vector3.right * Paths[i].GetComponent<BoxCollider2D>().size.x,
                            Quaternion.identity);
                        break;
                    case 3:
                        door = Instantiate(HorizontalDoors[sceneId],
                            Paths[i].position + Vector3.right - Vector3.up * 0.5f + Vector3.up * Paths[i].GetComponent<BoxCollider2D>().size.y,
                            Quaternion.identity);
                        break;
                }

                door.transform.SetParent(DoorRoot);
                KeyOperatedZone keyOperatedZone = door.GetComponent<KeyOperatedZone>();
                keyOperatedZone.DoorDirection = doorDirection;
                Doors[roomId].Add(keyOperatedZone);
            }

            #endregion
        }
    }

    /// <summary>
    /// 生成顶墙和墙面装饰
    /// </summary>
    public void GenerateTopWallAndDecoration()
    {
        List<Vector3Int> topWallPositionList = new List<Vector3Int>();
        // Every occupied bottom-wall cell gets two unit box colliders: one at the cell centre and
        // one a cell above it, covering the wall cell and the row drawn above it.
        foreach (var position in bottomWallTilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPosition = new Vector3Int(position.x, position.y, position.z);
            if (bottomWallTilemap.HasTile(localPosition))
            {
                topWallPositionList.Add(localPosition);
                GameObject bottomWallCollider = new GameObject("BottomWallCollider");
                bottomWallCollider.transform.localPosition = (Vector3)localPosition + new Vector3(0.5f, 0.5f);
                bottomWallCollider.AddComponent<BoxCollider2D>();
                bottomWallCollider.transform.parent = WallColliderRoot;
                GameObject topWallCollider = new GameObject("TopWallCollider");
                topWallCollider.transform.localPosition = (Vector3)localPosition + new Vector3(0.5f, 1.5f);
                topWallCollider.AddComponent<BoxCollider2D>();
                topWallCollider.transform.parent = WallColliderRoot;
            }
        }

        // Assigns the Obstacles layer to the colliders under WallColliderRoot in one pass after
        // they are all created.
        NGUITools.SetChildLayer(WallColliderRoot, LayerMask.NameToLayer("Obstacles"));

        // The bottom-wall cells and tiles are copied into parallel arrays so each overlay tilemap
        // can be filled with a single SetTiles call.
        Vector3Int[] positionArray = new Vector3Int[topWallPositionList.Count];
        TileBase[] tileBaseArray = new TileBase[topWallPositionList.Count];
        int index = 0;
        foreach (var position in topWallPositionList)
        {
            positionArray[index] = position;
            tileBaseArray[index] = bottomWallTilemap.GetTile(position);
            index++;
        }

        // The top-wall layer is emptied and given the bottom layer's size and origin so the copied
        // positions fall inside its bounds. SwapTile then replaces only the current scene's
        // bottom-wall tile with its top-wall tile; any other copied tile stays as it is.
        topWallTilemap.ClearAllTiles();
        topWallTilemap.RefreshAllTiles();
        topWallTilemap.size = bottomWallTilemap.size;
        topWallTilemap.origin = bottomWallTilemap.origin;
        topWallTilemap.ResizeBounds();
        topWallTilemap.SetTiles(positionArray, tileBaseArray);
        topWallTilemap.SwapTile(bottomWallTilebase[CurrentScene], topWallTilebase[CurrentScene]);

        // The decoration layer is rebuilt the same way from the same arrays, with the scene's
        // bottom-wall tile swapped for its decoration tile.
        wallDecorationTilemap.ClearAllTiles();
        wallDecorationTilemap.RefreshAllTiles();
        wallDecorationTilemap.size = bottomWallTilemap.size;
        wallDecorationTilemap.origin = bottomWallTilemap.origin;
        wallDecorationTilemap.ResizeBounds();
        wallDecorationTilemap.SetTiles(positionArray, tileBaseArray);
        wallDecorationTilemap.SwapTile(bottomWallTilebase[CurrentScene], wallDecorationTilebase[CurrentScene]);

        foreach (var position in topWallTilemap.cellBounds.allPositionsWithin)
        {
            Vector3Int localPosition = new Vector3Int(position.x, position.y, position.z);
            // Decorations spawn only in the first world, on about 2% of top-wall cells.
            if (topWallTilemap.HasTile(localPosition) && CurrentWorld == 1 && Random.Range(0, 100) < 2)
            {
                // Decorations are placed at the cell's corner position and parented under
                // DestructibleObjectRoot, so Clear removes them with the other destructibles.
                GameObject newObj = Instantiate(WallDecorationObjects[0], localPosition,
                    Quaternion.identity, DestructibleObjectRoot);
            }
        }
    }
    
    public IEnumerator GenerateShadows()
    {
        // Shadows are refreshed first, and the coroutine waits for the end of the frame before
        // reading the wall collider's composite shape.
        tilemapShadow.UpdateShadows();
        yield return new WaitForEndOfFrame();
        
        TilemapCollider2D wallTilemapCollider2D = bottomWallTilemap.GetComponent<TilemapCollider2D>();
        SFPolygon wallPolygon = bottomWallTilemap.GetComponent<SFPolygon>();
        List<Vector2> tempPathList = new List<Vector2>();
        // The composite collider's path at index 1 becomes the shadow polygon's vertices. The
        // composite, the Rigidbody2D and the TilemapCollider2D are destroyed only after that path
        // has been copied, because the vertices are read from them.
        wallTilemapCollider2D.composite.GetPath(1, tempPathList);
        wallPolygon.verts = tempPathList.ToArray();
        Destroy(wallTilemapCollider2D.composite);
        Destroy(bottomWallTilemap.GetComponent<Rigidbody2D>());
        Destroy(wallTilemapCollider2D);
    }


    public void GenerateAstar(int width, int depth, Vector3 center)
    {
        // Reuses the active grid graph: it is re-centred, resized to width by depth nodes of size
        // 1 and scanned again, so the previous scan is replaced by this room's area.
        GridGraph gridGraph = AstarPath.active.data.gridGraph;
        gridGraph.center = center;
        gridGraph.SetDimensions(width, depth, 1);
        // 扫描地图
        gridGraph.Scan();
    }

    /// <summary>
    /// 锁上门块
    /// </summary>
    public void LockDoors(int index)
    {
        // The room's mask fades before its doors lock. index is a door slot, so the boss room is
        // battleRoomCount and the challenge room is battleRoomCount + 1.
        MaskFadeOut(index);
        for (int i = 0; i < Doors[index].Count; i++)
        {
            Doors[index][i].LockDoor();
        }
        // The challenge room's door slot (battleRoomCount + 1) is not its room index: the grid is
        // sized from the room itself. The height is padded by one row. For example, width 20 and
        // height 14 give a 20x15 grid centred at offset + (10, 7.5).
        int room = index == battleRoomCount + 1 ? tilemapRoomTypeList.IndexOf(TilemapRoomType.TilemapRoomType_Challenge) : index;
        GenerateAstar(widthList[room], heightList[room] + 1,
            (Vector3)startPointOffsetList[room] + new Vector3(widthList[room] / 2f, (heightList[room] + 1) / 2f, 0));
    }

    /// <summary>
    /// 解开门块
    /// </summary>
    public void UnlockDoors(int index)
    {
        // Reopens every door registered for this slot. The grid and the mask are left unchanged.
        for (int i = 0; i < Doors[index].Count; i++)
        {
            Doors[index][i].UnlockDoor();
        }
    }

    /// <summary>
    /// 迷雾移除
    /// </summary>
    public void MaskFadeOut(int index)
    {
        // The fade runs as a coroutine on this manager, so it continues over later frames after
        // the call returns. RoomMasks uses the same slot index as Doors.
        StartCoroutine(RoomMasks[index].MaskFadeOut(maskDirection));
    }


    /// <summary>
    /// 生成敌人
    /// </summary>
    public void GenerateEnemy(Vector3 spawnPos, bool isElite, bool needSpawnFx)
    {
        // Callers pass cell corners; adding half a unit on each axis centres the enemy in its cell
        // (z is shifted by 0.5 as well).
        Vector3 offset = Vector3.one * 0.5f;
        spawnPos += offset;
        if (needSpawnFx)
        {
            FxBase fx = FxManager.Get().SpawnFx(FxEnemySpawn, spawnPos);
            // With the effect, the enemy is created only when the effect's onDelay callback fires,
            // using the already-offset spawnPos captured here. The spawn sound plays immediately,
            // and the prefab is drawn at random from EnemyPrefabs.
            fx.onDelay = () =>
            {
                Character character = Instantiate(
                    EnemyPrefabs[Random.Range(0, EnemyPrefabs.Length)],
                    spawnPos, Quaternion.identity);
                character.transform.SetParent(EnemyRoot);
                // Elites are scaled by EliteEnemy_BodyType and then initialized as elites. Every
                // spawned enemy is registered with EnemyManager.
                character.transform.localScale = isElite ? Vector3.one * GameConstants.EliteEnemy_BodyType : Vector3.one;
                if (isElite) character.InitializationToElite();
                EnemyManager.Get().AddEnemy(character);
            };
            SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Enemy_Spawn, false);
        }
        else
        {
            Character character = Instantiate(
                EnemyPrefabs[Random.Range(0, EnemyPrefabs.Length)],
                spawnPos, Quaternion.identity);
            character.transform.SetParent(EnemyRoot);
            character.transform.localScale = isElite ? Vector3.one * GameConstants.EliteEnemy_BodyType : Vector3.one;
            if (isElite) character.InitializationToElite();

            EnemyManager.Get().AddEnemy(character);
        }
        
    }

    /// <summary>
    /// Same flow as the previous overload, except the prefab is EnemyPrefabs[enemyId], so enemyId
    /// must be a valid index into that array.
    /// </summary>
    public void GenerateEnemy(Vector3 spawnPos, int enemyId, bool isElite, bool needSpawnFx)
    {
        Vector3 offset = Vector3.one * 0.5f;
        spawnPos += offset;
        if (needSpawnFx)
        {
            FxBase fx = FxManager.Get().SpawnFx(FxEnemySpawn, spawnPos);
            fx.onDelay = () =>
            {
                Character character = Instantiate(EnemyPrefabs[enemyId], spawnPos,
                    Quaternion.identity);
                character.transform.SetParent(EnemyRoot);
                character.transform.localScale = isElite ? Vector3.one * GameConstants.EliteEnemy_BodyType : Vector3.one;
                if (isElite)
                {
                    character.InitializationToElite();
                }
                EnemyManager.Get().AddEnemy(character);
            };
            SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Enemy_Spawn, false);
        }
        else
        {
            Character character = Instantiate(EnemyPrefabs[enemyId], spawnPos,
                Quaternion.identity);
            character.transform.SetParent(EnemyRoot);
            character.transform.localScale = isElite ? Vector3.one * GameConstants.EliteEnemy_BodyType : Vector3.one;
            if (isElite)
            {
                character.InitializationToElite();
            }

            EnemyManager.Get().AddEnemy(character);
        }
    }

    /// <summary>
    /// Always spawns through the effect and always as an elite at elite scale, with no flags to
    /// turn either off.
    /// </summary>
    public void GenerateEnemy(Vector3 spawnPos, int enemyId)
    {
        Vector3 offset = Vector3.one * 0.5f;
        spawnPos += offset;
        FxBase fx = FxManager.Get().SpawnFx(FxEnemySpawn, spawnPos);
        fx.onDelay = () =>
        {
            Character character = Instantiate(EnemyPrefabs[enemyId], spawnPos,
                Quaternion.identity);
            character.transform.SetParent(EnemyRoot);
            character.transform.localScale = Vector3.one * GameConstants.EliteEnemy_BodyType;
            character.InitializationToElite();
            EnemyManager.Get().AddEnemy(character);
        };
    }
    /// <summary>
    /// Clones the given character exactly at spawnPos: no half-unit offset, no effect and no scale
    /// change. It is then registered with EnemyManager.
    /// </summary>
    public void GenerateEnemy(Vector3 spawnPos, Character child)
    {
        Character character = Instantiate(child, spawnPos,
            Quaternion.identity);
        character.transform.SetParent(EnemyRoot);
        EnemyManager.Get().AddEnemy(character);
    }


    /// <summary>
    /// 生成Boss
    /// </summary>
    public void GenerateBoss(Vector3 spawnPos)
    {
        // The boss comes from the current world's entry in SceneIdArray1 or SceneIdArray2, chosen
        // by CurrentSceneIndex, and the stored value minus one is the prefab index. For example,
        // in world 2, SceneIdArray1[1] = 3 selects BossPrefabs[2].
        int bossIndex = CurrentSceneIndex == 0
            ? SceneIdArray1[CurrentWorld - 1] - 1
            : SceneIdArray2[CurrentWorld - 1] - 1;
        // Boss index 8 spawns five units above spawnPos; every other boss spawns exactly at it.
        Character character = Instantiate(
            BossPrefabs[bossIndex],
            spawnPos + (bossIndex == 8 ? Vector3.up * 5 : Vector3.zero),
            Quaternion.identity);
        character.transform.SetParent(EnemyRoot);
        // The boss is stored on LevelManager, announced to the UI with its index and added to
        // EnemyManager like any enemy.
        LevelManager.Instance.Boss = character;
        UINotify.Get().SendNotification(UIEvent.BossShowingUp, bossIndex);
        EnemyManager.Get().AddEnemy(character);
    }

    /// <summary>
    /// The portal is created without a parent, so Clear's child destruction under the room, door
    /// and destructible roots does not remove it.
    /// </summary>
    public void GeneratePortal(Vector3 spawnPos)
    {
        //生成传送门
        Instantiate(Portal, spawnPos, Quaternion.identity);
    }

    /// <summary>
    /// 生成宝箱
    /// </summary>
    public void GenerateWeaponChest(Vector3 spawnPos, Transform root)
    {
        // Weighted pick: each probability entry is the percent chance of the weapon id at the same
        // position in index. The weights total 100, so a roll from 0 to 99 always lands on some
        // entry, and zero-weight entries are never chosen.
        int[] probability = new[]
        {
            0,4,4,3,
            0,4,4,4,4,
            0,2,2,2,1,
            0,3,3,3,2,
            0,3,3,2,2,
            0,5,4,3,2,1,
            5,4,3,2,1,
            5,4,3,2,1
        };
        int[] index = new[]
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
            26, 27, 28, 29, 30, 31, 32, 33, 34, 35,
            41, 42, 43, 44, 45,
            51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65
        };
        int randomVal = Random.Range(0, 100);
        int value = 0;
        // Adds weights to a running total until the total exceeds the roll. For example, a roll of
        // 9 passes totals 0, 4 and 8, then stops at 11 on the fourth entry, which gives weapon id
        // 4.
        for (int i = 0; i < probability.Length; i++)
        {
            value += probability[i];
            if (randomVal < value)
            {
                InventoryWeapon inventoryWeapon = WeaponManager.GetWeaponData(index[i]);
                // The chest prefab is chosen by the weapon's Quality minus one, and the chest is
                // then set up with that weapon's data.
                GameObject newChest = Instantiate(WeaponChest[inventoryWeapon.Quality - 1], spawnPos, Quaternion.identity,
                    root);
                newChest.GetComponent<KeyOperatedWeaponChest>().Setup(inventoryWeapon);
                break;
            }
        }
    }

    /// <summary>
    /// 清空所有房间
    /// </summary>
    public void Clear()
    {
        // Rebuilds the lookup arrays from the individually assigned fields, then empties the
        // tilemaps filled during generation. The top-wall and decoration layers are cleared later,
        // when GenerateTopWallAndDecoration rebuilds them.
        groundTilebaseList = new[]
            { groundTilebase1, groundTilebase2, groundTilebase3, groundTilebase4, groundTilebase5, groundTilebase6, groundTilebase7, groundTilebase8, groundTilebase9, groundTilebase10, groundTilebase11};
        DecorationObjectList = new[]
            { DecorationObject1, DecorationObject2, DecorationObject3, DecorationObject4, DecorationObject5, DecorationObject6, DecorationObject7, DecorationObject8, DecorationObject9, DecorationObject10};
        groundTilemap.ClearAllTiles();
        groundDecorationTilemap.ClearAllTiles();
        specialTerrainTilemap.ClearAllTiles();
        bottomWallTilemap.ClearAllTiles();
        holesTilemap.ClearAllTiles();
        wallsShadowTilemap.ClearAllTiles();
        // Layout counters and the room, path and size lists are reset so the next build starts
        // again from the origin.
        roomIndex = 0;
        height = 0;
        width = 0;
        lastRectPos = Vector2Int.zero;
        startPoint = Vector3Int.zero;
        startPointOffset = Vector3Int.zero;
        rectangleMatrix.Clear();
        pathMatrix.Clear();
        heightList.Clear();
        widthList.Clear();
        startPointList.Clear();
        startPointOffsetList.Clear();


        // Each root transform is looked up by child name only when its reference is missing, and
        // then all of its spawned children are destroyed.
        if (!RoomRoot)
        {
            RoomRoot = transform.Find("Rooms");
        }
        NGUITools.DestroyChildren(RoomRoot);
        BattleRooms.Clear();

        if (!DoorRoot)
        {
            DoorRoot = transform.Find("Doors");
        }
        NGUITools.DestroyChildren(DoorRoot);
        // Creates fresh door and destructible lists with six slots each. GenerateDoors writes to
        // slots up to battleRoomCount + 1, and the CheckPoint methods skip any index past the
        // count.
        Doors = new List<List<KeyOperatedZone>>()
            { new List<KeyOperatedZone>(), new List<KeyOperatedZone>(), new List<KeyOperatedZone>(), new List<KeyOperatedZone>(), new List<KeyOperatedZone>(), new List<KeyOperatedZone>() };
        Paths = new List<Transform>();

        DestructibleObjects = new List<List<Transform>>()
            { new List<Transform>(), new List<Transform>(), new List<Transform>(), new List<Transform>(), new List<Transform>(), new List<Transform>() };
        if (!DestructibleObjectRoot)
        {
            DestructibleObjectRoot = transform.Find("DestructibleObjects");
        }
        NGUITools.DestroyChildren(DestructibleObjectRoot);
    }


    public void Save()
    {
        // Advances one level. Past LevelCountPerScene the level wraps to 1 and CurrentScene
        // becomes -1. CurrentWorld comes from the running total: with 3 levels per scene, totals 1
        // to 3 give world 1, and total 4 gives (4 - 1) / 3 + 1 = 2.
        CurrentLevel += 1;
        if (CurrentLevel > LevelCountPerScene)
        {
            CurrentLevel = 1;
            CurrentScene = -1;
        }
        CurrentTotalLevel += 1;
        CurrentWorld = (CurrentTotalLevel - 1) / LevelCountPerScene + 1;
        // The reward count returns to 2, and the new values are written with ES3 under keys named
        // after their fields.
        RoomRewardCountPerScene = 2;
        ES3.Save("CurrentWorld", CurrentWorld);
        ES3.Save("CurrentLevel", CurrentLevel);
        ES3.Save("CurrentScene", CurrentScene);
        ES3.Save("CurrentBuildScene", CurrentBuildScene);
        ES3.Save("RoomRewardCountPerScene", RoomRewardCountPerScene);
    }

    public void ShutDownSave()
    {
        // Writes the same five keys as Save without advancing any counter.
        ES3.Save("CurrentWorld", CurrentWorld);
        ES3.Save("CurrentLevel", CurrentLevel);
        ES3.Save("CurrentScene", CurrentScene);
        ES3.Save("CurrentBuildScene", CurrentBuildScene);
        ES3.Save("RoomRewardCountPerScene", RoomRewardCountPerScene);
    }

    public void Reset()
    {
        // Defaults are seeded only for a new game: stat keys get -1 and the build scenes get a
        // zero-filled five-entry array. NewGame is cleared afterwards in either case, so a second
        // call writes nothing.
        if (GameManager.NewGame)
        {
            ES3.Save("CurrentWorld", 1);
            ES3.Save("CurrentLevel", 1);
            ES3.Save("CurrentScene", -1);
            int[] defaultBuildScene = new int[5];
            ES3.Save("CurrentBuildScene", defaultBuildScene);
            ES3.Save("RoomRewardCountPerScene", 2);
            ES3.Save("CurrentHealth", -1);
            ES3.Save("MaximumHealth", -1);
            ES3.Save("CurrentArmor", -1);
            ES3.Save("MaximumArmor", -1);
            List<int> artifactLists = new List<int>();
            // The temporary artifact flags are consumed: each one that is set is cleared, and its
            // artifact is added to the starting list.
            if (ES3.Load<bool>("TemporaryArtifact71Actived"))
            {
                ES3.Save("TemporaryArtifact71Actived", false);
                artifactLists.Add(71);
            }
            if (ES3.Load<bool>("TemporaryArtifact72Actived"))
            {
                ES3.Save("TemporaryArtifact72Actived", false);
                artifactLists.Add(72);
            }
            // Progress thresholds are cumulative, so a progress of 150 adds artifacts 73 and 74
            // but not 75.
            if (ES3.Load<int>("ExtraArtifactProgress") >= 25)
            {
                artifactLists.Add(73);
            }
            if (ES3.Load<int>("ExtraArtifactProgress") >= 100)
            {
                artifactLists.Add(74);
            }
            if (ES3.Load<int>("ExtraArtifactProgress") >= 200)
            {
                artifactLists.Add(75);
            }
            ES3.Save("ArtifactList", artifactLists.ToArray());
            ES3.Save("WeaponIndex", 0);
            ES3.Save("Skill1", -1);
            ES3.Save("Skill2", -1);
            ES3.Save("SkillList", SkillManager.RandomSkillContent().ToArray());
            ES3.Save("ExtraWeapon", -1);
            ES3.Save("SavedData", true);
            ES3.Save("TemporaryCharacterSkinId", -1);
        }

        GameManager.NewGame = false;
    }

    public bool CheckPoint(Vector3Int cell)
    {
        // A cell is usable when it has a ground or special-terrain tile and no top-wall,
        // bottom-wall or hole tile. Each GetTile result is tested through Unity's object-to-bool
        // conversion, so an absent tile counts as false.
        if ((groundTilemap.GetTile(cell) || specialTerrainTilemap.GetTile(cell)) &&
            !topWallTilemap.GetTile(cell) && !bottomWallTilemap.GetTile(cell) &&
            !holesTilemap.GetTile(cell))
        {
            return true;
        }
        return false;
    }
    public bool CheckPoint(int index, Vector3Int cell)
    {
        // The cell is rejected first if any destructible object of room index occupies it. Objects
        // sit at cell centres, so subtracting half a unit gives the corner, which is compared by
        // exact float equality. An index past the list skips this check.
        if (index < DestructibleObjects.Count)
        {
            for (int i = 0; i < DestructibleObjects[index].Count; i++)
            {
                Vector3 objectCell = DestructibleObjects[index][i].position - new Vector3(0.5f, 0.5f);
                if (objectCell.x == cell.x && objectCell.y == cell.y)
                {
                    return false;
                }
            }
        }
        if ((groundTilemap.GetTile(cell) || specialTerrainTilemap.GetTile(cell)) &&
            !topWallTilemap.GetTile(cell) && !bottomWallTilemap.GetTile(cell) &&
            !holesTilemap.GetTile(cell))
        {
            return true;
        }
        return false;
    }
    public bool CheckAroundPoint(int index, Vector3Int cell)
    {
        // Checks a plus shape of five cells: none of them may hold a destructible object of this
        // room or a tile on either wall layer.
        List<Vector3Int> checkedCells = new List<Vector3Int>();
        checkedCells.Add(cell);
        checkedCells.Add(cell + Vector3Int.up);
        checkedCells.Add(cell + Vector3Int.down);
        checkedCells.Add(cell + Vector3Int.right);
        checkedCells.Add(cell + Vector3Int.left);
        if (index < DestructibleObjects.Count)
        {
            for (int i = 0; i < DestructibleObjects[index].Count; i++)
            {
                Vector3 objectCell = DestructibleObjects[index][i].position - new Vector3(0.5f, 0.5f);
                for (int j = 0; j < checkedCells.Count; j++)
                {
                    if (objectCell.x == checkedCells[j].x && objectCell.y == checkedCells[j].y) return false;
                }
            }
        }
        for (int j = 0; j < checkedCells.Count; j++)
        {
            if (topWallTilemap.GetTile(checkedCells[j]) || bottomWallTilemap.GetTile(checkedCells[j]))
            {
                return false;
            }
        }

        // Only the centre cell needs a tile here. Unlike CheckPoint, a hole tile counts as
        // acceptable, and holes in the neighbouring cells are not checked.
        return (groundTilemap.GetTile(cell) || specialTerrainTilemap.GetTile(cell) ||
                holesTilemap.GetTile(cell));
    }

    public Vector3 GetRoomPos(int index)
    {
        // Uses integer division on the scaled vectors. For example, start point (0,0,0) with
        // maxWidth 25 and maxHeight 20 gives (12,10,0), which is the centre of the maximum room
        // box, not of the room's own size.
        return (Vector3)(startPointList[index] + Vector3Int.right * maxWidth / 2 +
                         Vector3Int.up * maxHeight / 2);
    }
    public virtual void OnMMEvent(MMGameEvent gameEvent)
    {
        // "GenerateMap" starts the Initialization coroutine. A game event named "Save" advances
        // progress through Save, while a save-game event with the same name only writes current
        // values through ShutDownSave.
        if(gameEvent.EventName == "GenerateMap")
        {
            StartCoroutine(Initialization());
        }
        if (gameEvent.EventName == "Save")
        {
            Save();
        }
    }
    public void OnMMEvent(MMSaveGameEvent eventType)
    {
        if (eventType.EventName == "Save")
        {
            ShutDownSave();
        }
    }
}
