using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

/// <summary>
/// Scenes are not written: these build what the game's scenes hold, as their objects are named
/// and wired in the editor, and register with SceneManager so loading the scene builds them.
/// </summary>
public static class SceneBuilders
{
    public static void Register()
    {
        SceneManager.SceneBuilders["scene_colony"] = BuildColony;
        SceneManager.SceneBuilders["scene_game"] = BuildGame;
    }

    /// <summary>scene_colony: the engine's GameManager, ColonyManager with the fifteen player prefabs (three skins per
    /// character), the five character stands, the NPCs, spawn point, guide arrow, portal and fitting room.</summary>
    public static void BuildColony()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        var go = new GameObject("ColonyManager");
        go.AddComponent<BoxCollider>();
        var colony = go.AddComponent<ColonyManager>();
        colony.PlayerPrefabs = Enumerable.Range(0, 15)
            .Select(i => Resources.Load<Character>("Characters/prefab_player_" + (i / 3 + 1) + "_" + i % 3)).ToArray();
        colony.CharacterRoot = Enumerable.Range(0, 5).Select(i =>
        {
            var stand = new GameObject("character" + (i + 1));
            stand.AddComponent<BoxCollider2D>().isTrigger = true;
            var talking = stand.AddComponent<TalkingObjectCharacter>();
            talking.animator = stand.AddComponent<Animator>();
            talking.animator.enabled = false;
            talking.data = CharacterManager.GetCharacterData(i * 3);
            return talking;
        }).ToArray();
        colony.Npc = Enumerable.Range(1, 16).Select(i => new GameObject("npc" + i)).ToArray();
        colony.InitialSpawnPoint = new GameObject("SpawnPoint").AddComponent<CheckPoint>();
        colony.Guide = new GameObject("Guide").transform;
        colony.Portal = new GameObject("Portal").transform;
        colony.Portal.position = new Vector3(10, 0, 0);
        colony.FittingRoom = new GameObject("FittingRoom").AddComponent<Animator>();
        colony.FittingRoomPos = new GameObject("FittingRoomPos").transform;
        colony.FittingRoomPos.position = new Vector3(-3, 2, 0);
    }

    /// <summary>Called by BuildGame with the level generator's inspector values set, before the level is
    /// generated: a test may change them (null: the scene as built).</summary>
    public static Action<TilemapManager> ConfigureLevel;

    static GameObject Prefab(string path) => Resources.Load<GameObject>("Level/" + path);
    static GameObject[] Prefabs(params string[] paths) => paths.Select(Prefab).ToArray();
    static GameObject[] Repeat(string path, int count) => Enumerable.Repeat(Prefab(path), count).ToArray();
    /// <summary>count placeholder tiles (the art is absent).</summary>
    static TileBase[] Tiles(string name, int count) => Enumerable.Range(1, count).Select(i =>
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        tile.name = name + "_" + i;
        return (TileBase)tile;
    }).ToArray();

    /// <summary>scene_game: the engine's managers (GameManager, InputManager, the "GamePool" SpawnPool,
    /// the camera controller, ArtifactManager, the MainInventory and WeaponInventory), the A* object,
    /// LevelManager with the fifteen player prefabs and the reward pickups, and TilemapManager with its
    /// eight tilemaps, the roots it fills, one placeholder tile set per scene and the prefabs it places.</summary>
    public static void BuildGame()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("InputManager").AddComponent<InputManager>();
        new GameObject("GamePool").AddComponent<SpawnPool>();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        var cameraController = camera.AddComponent<CinemachineCameraController>();
        cameraController.TargetCamera = camera.AddComponent<Camera>();
        cameraController.TargetCamera.orthographicSize = 8;
        new GameObject("ArtifactManager").AddComponent<ArtifactManager>().Content = new List<ArtifactData>();
        new GameObject("MainInventory").AddComponent<Inventory>();
        new GameObject("WeaponInventory").AddComponent<Inventory>();
        var astar = new GameObject("AstarPath").AddComponent<AstarPath>();

        var level = new GameObject("LevelManager");
        level.SetActive(false);
        level.AddComponent<BoxCollider>();
        var levelManager = level.AddComponent<LevelManager>();
        levelManager.PlayerPrefabs = Enumerable.Range(0, 15)
            .Select(i => Resources.Load<Character>("Characters/prefab_player_" + (i / 3 + 1) + "_" + i % 3)).ToArray();
        levelManager.CoinPrefabs = Prefabs("prefab_coin_1", "prefab_coin_2", "prefab_coin_3", "prefab_coin_4");
        levelManager.AmmoPrefab = Prefabs("prefab_ammo_1", "prefab_ammo_2");
        levelManager.ArmorPrefab = Prefab("prefab_armor");
        levelManager.AidPrefabs = Prefabs("prefab_aid_1", "prefab_aid_2");
        levelManager.KeyPrefab = Prefab("prefab_key");

        var map = new GameObject("TilemapManager");
        map.SetActive(false);
        map.AddComponent<Grid>();
        Tilemap Layer(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(map.transform);
            return go.AddComponent<Tilemap>();
        }
        var tm = map.AddComponent<TilemapManager>();
        tm.groundTilemap = Layer("Ground");
        tm.groundDecorationTilemap = Layer("GroundDecoration");
        tm.specialTerrainTilemap = Layer("SpecialTerrain");
        tm.holesTilemap = Layer("Holes");
        tm.bottomWallTilemap = Layer("BottomWalls");
        tm.bottomWallTilemap.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        tm.bottomWallTilemap.gameObject.AddComponent<TilemapCollider2D>();
        tm.bottomWallTilemap.gameObject.AddComponent<CompositeCollider2D>();
        tm.bottomWallTilemap.gameObject.AddComponent<SFPolygon>();
        tm.topWallTilemap = Layer("TopWalls");
        tm.wallDecorationTilemap = Layer("WallDecoration");
        tm.wallsShadowTilemap = Layer("WallsShadow");
        tm.wallsShadowTilemap.gameObject.AddComponent<MMTilemapShadow>();
        foreach (var root in new[] { "Enemies", "Props", "Rooms", "Doors", "DestructibleObjects", "WallColliders" })
            new GameObject(root).transform.SetParent(map.transform);

        // One tile set per scene (CurrentScene 0 to 9; the eleventh ground set is never indexed); the
        // ground sets hold the two tile ids tilemap.data uses (1 floor, 2 decoration).
        tm.groundTilebase1 = Tiles("ground1", 2); tm.groundTilebase2 = Tiles("ground2", 2); tm.groundTilebase3 = Tiles("ground3", 2);
        tm.groundTilebase4 = Tiles("ground4", 2); tm.groundTilebase5 = Tiles("ground5", 2); tm.groundTilebase6 = Tiles("ground6", 2);
        tm.groundTilebase7 = Tiles("ground7", 2); tm.groundTilebase8 = Tiles("ground8", 2); tm.groundTilebase9 = Tiles("ground9", 2);
        tm.groundTilebase10 = Tiles("ground10", 2); tm.groundTilebase11 = Tiles("ground11", 2);
        tm.groundDecorationTilebase = Tiles("grounddecoration", 10);
        tm.topWallTilebase = Tiles("topwall", 10);
        tm.bottomWallTilebase = Tiles("bottomwall", 10);
        tm.wallDecorationTilebase = Tiles("walldecoration", 10);
        tm.holesTilebase = Tiles("hole", 10);
        tm.trapTilebase = Tiles("trap", 1);

        tm.InitialSpawnPoint = new GameObject("SpawnPoint").AddComponent<CheckPoint>();
        tm.EnemyPrefabs = Enumerable.Range(1, 28).Select(i => Resources.Load<Character>("Level/prefab_enemy_" + i.ToString("00"))).ToArray();
        tm.BossPrefabs = Enumerable.Range(1, 10).Select(i => Resources.Load<Character>("Level/prefab_boss_" + i.ToString("00"))).ToArray();
        // Doors by scene (0 to 9), then the boss (10) and challenge (11) rooms' doors.
        tm.HorizontalDoors = Repeat("prefab_door_horizontal", 12);
        tm.VerticalDoors = Repeat("prefab_door_vertical", 12);
        tm.RoomMask = Prefab("prefab_roommask");
        tm.Portal = Prefab("prefab_portal");
        tm.ArtifactChest = Prefab("prefab_chest_artifact");
        tm.WeaponChest = Enumerable.Range(1, 5).Select(q => Prefab("prefab_chest_weapon_" + q)).ToArray();
        tm.CoinChest = Prefab("prefab_chest_coin");
        tm.Npc02Prop = Prefab("prefab_npc02");
        tm.Npc04Prop = Prefab("prefab_npc04");
        tm.Npc06Prop = Prefab("prefab_npc06");
        tm.Npc08Prop = Prefab("prefab_npc08");
        tm.Npc09Prop = Prefab("prefab_npc09");
        tm.ShopProp = Prefab("prefab_shop");
        tm.AirDropProp = Prefab("prefab_airdrop");
        tm.DestructibleObject = Repeat("prefab_destructible", 10);
        tm.DecorationObject1 = tm.DecorationObject2 = tm.DecorationObject3 = tm.DecorationObject4 = tm.DecorationObject5 =
            tm.DecorationObject6 = tm.DecorationObject7 = tm.DecorationObject8 = tm.DecorationObject9 = tm.DecorationObject10 = Prefabs("prefab_decoration");
        tm.WallDecorationObjects = Prefabs("prefab_walldecoration");
        // Traps by id - 1: saws 1-2, thorn 3, rollers 4-5, laser 6, windmill 7, (8 unused), flame throwers 9-10.
        tm.Traps = Prefabs("prefab_trap_saw", "prefab_trap_saw", "prefab_trap_thorn", "prefab_trap_roller", "prefab_trap_roller",
            "prefab_trap_laser", "prefab_trap_windmill", "prefab_trap_windmill", "prefab_trap_flamethrower", "prefab_trap_flamethrower");
        tm.Pillar = Prefab("prefab_pillar");
        tm.FxEnemySpawn = Prefab("prefab_fx_enemyspawn");
        tm.Astar = astar;

        tm.LevelCountPerScene = 3;
        tm.TolalSceneCount = 10;
        tm.maxWidth = 30; tm.maxHeight = 30; tm.minWidth = 15; tm.minHeight = 15;
        tm.randomFactorAA = 40; tm.randomFactorAB = 40; tm.randomFactorAC = 20; tm.randomFactorAD = 30;
        tm.battleRoomCount = 4;
        tm.roomOffset = 6;
        tm.randomFactor1 = 10; tm.randomFactor2 = 10; tm.randomFactor3 = 10; tm.randomFactor4 = 10;
        tm.randomFactor5 = 10; tm.randomFactor6 = 15; tm.randomFactor7 = 15; tm.randomFactor8 = 20;
        tm.roomDensityFactor = 0.01f; tm.roomDifficultyMinFactor = 1; tm.roomDifficultyMaxFactor = 2; tm.roomDifficultyFloatFactor = 0.1f;
        tm.destructibleObjectsRatio = 50;
        tm.minPlumPileLength = 2;
        tm.deleteXYPlumPileRatio = 30; tm.deleteRowColumnRatio = 30; tm.deletePlumPileRatio = 30;
        tm.regularRectangleTransformRatio = 50; tm.deleteInsideRectangleRatio = 50;
        ConfigureLevel?.Invoke(tm);

        level.SetActive(true);
        map.SetActive(true);
    }
}
