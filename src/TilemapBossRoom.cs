using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using System.Collections;

/// <summary>
/// Runs a boss room. Activation spawns the boss, switches the game to boss battle, locks doors and
/// changes the camera size. The first counted EnemyDeath ends the fight, unlocks doors, opens a
/// portal, spawns the reward and opens the victory or reward view.
/// </summary>
public class TilemapBossRoom : TilemapBattleRoom
{
    /// <summary>
    /// The 2D offset is kept as a Vector3 so it can be added to transform.position for the boss and
    /// portal positions.
    /// </summary>
    private Vector3 offset;


    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        this.offset = offset;
    }


    protected override IEnumerator SpawnEnemies()
    {
        // Waits until the end of the frame before generating the boss.
        yield return new WaitForEndOfFrame();
        MMSingleton<TilemapManager>.Instance.GenerateBoss(transform.position + offset);
    }


    protected override void KillEnemy()
    {
        // Clearing isActive first makes this run only once, since later deaths are then filtered
        // out by OnMMEvent.
        isActive = false;
        MMPersistentSingleton<GameManager>.Instance.GameState = GameState.GameState_Idle;
        // Passes the same door index as ActiveZone, so the doors locked there are the ones
        // reopened.
        MMSingleton<TilemapManager>.Instance.UnlockDoors(MMSingleton<TilemapManager>.Instance.battleRoomCount);
        MMSingleton<TilemapManager>.Instance.GeneratePortal(transform.position + offset);
        MMSingleton<LevelManager>.Instance.SpawnBossRoomReward(MMSingleton<TilemapManager>.Instance.GetRoomPos(index));

        // Passes -1, the counterpart of the 1 passed on activation.
        SingletonMonoBehaviour<CinemachineCameraController>.Instance.SetOrthographicSize(-1);
        // The boss of the last level (15) ends the run; any other boss ends the level with its reward.
        Singleton<UIManager>.Get().CreateView(MMSingleton<TilemapManager>.Instance.CurrentTotalLevel == 15 ? UI_Type_Enum.E_Victory : UI_Type_Enum.E_LevelReward);
    }


    protected override void ActiveZone()
    {
        base.ActiveZone();
        // isDisable keeps repeated ActiveZone events from spawning a second boss.
        if (!isDisable)
        {
            isActive = true;
            isDisable = true;

            StartCoroutine(SpawnEnemies());

            MMPersistentSingleton<GameManager>.Instance.GameState = GameState.GameState_BossBattle;
            MMSingleton<TilemapManager>.Instance.LockDoors(MMSingleton<TilemapManager>.Instance.battleRoomCount);
            SingletonMonoBehaviour<CinemachineCameraController>.Instance.SetOrthographicSize(1);
        }
    }
}
