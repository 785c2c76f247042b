using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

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
}
