using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scenes are not written: these build what the game's scenes hold, as their objects are named
/// and wired in the editor, and register with SceneManager so loading the scene builds them.
/// </summary>
public static class SceneBuilders
{
    public static void Register()
    {
        SceneManager.SceneBuilders["scene_colony"] = BuildColony;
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
}
