using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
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
        SceneManager.SceneBuilders["scene_guide"] = BuildGuide;
        SceneManager.SceneBuilders["scene_cg"] = BuildCG;
        SceneManager.SceneBuilders["scene_game"] = BuildGame;
    }

    /// <summary>scene_colony: the engine's GameManager, ColonyManager with the fifteen player prefabs (three skins per
    /// character), the five character stands, the sixteen NPCs, spawn point, guide arrow, portal, fitting room and
    /// the eight buildings.</summary>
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
        var npcFx = new GameObject("fx_npc_join");
        npcFx.SetActive(false);
        npcFx.AddComponent<FxBase>();
        colony.Npc = Enumerable.Range(1, 16).Select(i =>
        {
            var npc = new GameObject("npc" + i);
            npc.AddComponent<BoxCollider2D>().isTrigger = true;
            var talking = npc.AddComponent<TalkingObjectNpc>();
            talking.npcIndex = i;
            talking.uiIndex = (int)NpcScreens[i - 1];
            talking.callbackFx = npcFx;
            return npc;
        }).ToArray();
        colony.InitialSpawnPoint = new GameObject("SpawnPoint").AddComponent<CheckPoint>();
        colony.Guide = new GameObject("Guide").transform;
        colony.Portal = new GameObject("Portal").transform;
        colony.Portal.position = new Vector3(10, 0, 0);
        colony.FittingRoom = new GameObject("FittingRoom").AddComponent<Animator>();
        colony.FittingRoomPos = new GameObject("FittingRoomPos").transform;
        colony.FittingRoomPos.position = new Vector3(-3, 2, 0);
        BuildBuildings();
    }

    /// <summary>The screen each NPC's extra button opens (TalkingObjectNpc.uiIndex), after the NPC data's button
    /// texts; 14 to 16 open theirs without talking.</summary>
    static readonly UI_Type_Enum[] NpcScreens =
    {
        UI_Type_Enum.E_TemporaryWeapon, UI_Type_Enum.E_TemporaryWeaponUpgrade, UI_Type_Enum.E_ExtraProperty,
        UI_Type_Enum.E_ExtraArtifact, UI_Type_Enum.E_Mode, UI_Type_Enum.E_Null, UI_Type_Enum.E_Null, UI_Type_Enum.E_Null,
        UI_Type_Enum.E_TemporaryArtifact, UI_Type_Enum.E_Null, UI_Type_Enum.E_TemporaryArtifactUpgrade, UI_Type_Enum.E_Null,
        UI_Type_Enum.E_Null, UI_Type_Enum.E_Wiki, UI_Type_Enum.E_Skin, UI_Type_Enum.E_SkillUpgrade,
    };

    static readonly string[] BuildingNames = { "熔炉", "工坊", "实验室", "温室", "仓库", "雷达站", "祭坛", "图书馆" };

    /// <summary>BuildingManager with its eight buildings (IDs 1-8, in child order as the save's slots): each has
    /// its state models, its five popups in BuildingPopup order and the "action_N" collider that clicks reach.
    /// Building N costs two of loot N and one of the next loot, takes N minutes and upgrades artifacts
    /// 3N-2 to 3N.</summary>
    static void BuildBuildings()
    {
        var manager = new GameObject("BuildingManager");
        for (int id = 1; id <= 8; id++)
        {
            var building = new GameObject("building" + id);
            building.transform.SetParent(manager.transform);
            var state = Child(building, "state");
            foreach (var name in new[] { "ruin", "building", "completed" }) Child(state, name);
            var popup = Child(building, "popup");
            var build = Child(popup, "popup_build");
            Tmp(build, "time");
            Tmp(build, "title");
            for (int i = 1; i <= 3; i++)
            {
                var item = Child(build, "item" + i);
                Child(item, "item").AddComponent<SpriteRenderer>();
                Tmp(item, "value");
            }
            var underway = Child(popup, "popup_building");
            Tmp(underway, "time");
            Tmp(underway, "title");
            Child(underway, "timerbar");
            Child(popup, "popup_work");
            var working = Child(popup, "popup_working");
            Tmp(working, "time");
            Child(working, "timerbar");
            Child(working, "icon").AddComponent<SpriteRenderer>();
            Child(Child(popup, "popup_completed"), "icon").AddComponent<SpriteRenderer>();
            var action = Child(building, "action_" + id);
            action.layer = LayerMask.NameToLayer("PickUp");
            action.AddComponent<BoxCollider>();

            var data = ScriptableObject.CreateInstance<BuildingData>();
            data.name = "data_building_" + id;
            data.ID = id;
            data.Name = BuildingNames[id - 1];
            data.BuildingMaterials = new[] { id, id % 8 + 1 };
            data.BuildingMaterialCount = new[] { 2, 1 };
            data.BuildingTime = 60 * id;
            data.UpgradableArtifact = new[] { 3 * id - 2, 3 * id - 1, 3 * id };
            building.AddComponent<Building>().BuildingData = data;
        }
        manager.AddComponent<BuildingManager>();
    }

    /// <summary>scene_guide: GameManager, GuideManager with the first character and its spawn point, the
    /// ArtifactManager the artifact choice reports to, the five guide triggers, the guide room with its two doors
    /// and room mask, and the portal back to the colony.</summary>
    public static void BuildGuide()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("ArtifactManager").AddComponent<ArtifactManager>();
        // The player holds a weapon: the guide stops it when the artifact choice opens.
        var weapon = new GameObject("GuideWeapon").AddComponent<Weapon>();
        var player = Resources.Load<Character>("Characters/prefab_player_1_0");
        if (player.GetComponent<CharacterHandleWeapon>() == null)
            player.gameObject.AddComponent<CharacterHandleWeapon>().CurrentWeapon = weapon;
        var go = new GameObject("GuideManager");
        go.AddComponent<BoxCollider>();
        var guide = go.AddComponent<GuideManager>();
        guide.PlayerPrefab = player;
        guide.InitialSpawnPoint = new GameObject("SpawnPoint").AddComponent<CheckPoint>();
        for (int i = 1; i <= 5; i++)
        {
            var trigger = new GameObject("GuideTrigger" + i);
            trigger.AddComponent<BoxCollider2D>().isTrigger = true;
            trigger.AddComponent<GuideTrigger>().index = i;
        }
        // The room mask GuideRoom instantiates over the room.
        var mask = new GameObject("RoomMask");
        Child(mask, "mask").AddComponent<SpriteRenderer>().material = new Material(Shader.Find("Custom/RoomMask"));
        mask.AddComponent<FxRoomMask>();
        var room = new GameObject("GuideRoom").AddComponent<GuideRoom>();
        room.RoomMask = mask;
        room.Doors = Enumerable.Range(1, 2).Select(i =>
        {
            var door = Child(room.gameObject, "door" + i);
            door.AddComponent<BoxCollider2D>().isTrigger = true;
            var zone = door.AddComponent<KeyOperatedGuideZone>();
            zone.DoorBlock = Child(door, "block");
            return zone;
        }).ToArray();
        var portal = new GameObject("GuidePortal");
        portal.AddComponent<BoxCollider2D>().isTrigger = true;
        portal.AddComponent<GuidePortal>();
    }

    /// <summary>scene_cg: CGManager over its three parts (an animated clip, a talk of two lines whose next button
    /// plays the following line, a closing clip), and the skip button.</summary>
    public static void BuildCG()
    {
        var skip = new GameObject("skip");
        skip.AddComponent<Image>();
        skip.AddComponent<Button>();
        var cg = new GameObject("CG");
        Clip(cg, "clip1");
        var talk = Child(cg, "talk");
        talk.SetActive(false);
        var part = talk.AddComponent<CGTalkingPart>();
        GameObject[] Lines(string name) => Enumerable.Range(1, 2).Select(i =>
        {
            var line = Child(talk, name + i);
            line.SetActive(i == 1);
            return line;
        }).ToArray();
        part.TalkingHeadList = Lines("head");
        part.TalkingNameList = Lines("name");
        part.TalkingContentList = Lines("content");
        var next = Child(talk, "next");
        next.AddComponent<Image>();
        next.AddComponent<Button>().onClick.AddListener(part.PlayNextClip);
        Clip(cg, "clip2");
        cg.AddComponent<CGManager>().skip = skip;
    }

    static void Clip(GameObject cg, string name)
    {
        var clip = Child(cg, name);
        clip.SetActive(false);
        clip.AddComponent<Animator>();
        clip.AddComponent<CGAnimationEvent>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static void Tmp(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshPro>();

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
        new GameObject("GamePool").AddComponent<SpawnPool>().prefabs.Add(Resources.Load<GameObject>("Weapons/prefab_bullet_00_00"));
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        var cameraController = camera.AddComponent<CinemachineCameraController>();
        cameraController.TargetCamera = camera.AddComponent<Camera>();
        cameraController.TargetCamera.orthographicSize = 8;
        new GameObject("ArtifactManager").AddComponent<ArtifactManager>().Content = new List<ArtifactData>();
        new GameObject("MainInventory").AddComponent<Inventory>();
        // The character's two weapons, the pistol in hand, as the inspector fills the weapon inventory.
        var weapons = new GameObject("WeaponInventory").AddComponent<Inventory>();
        weapons.AddItem(WeaponManager.GetWeaponData(1), 1);
        weapons.AddItem(WeaponManager.GetWeaponData(31), 1);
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
