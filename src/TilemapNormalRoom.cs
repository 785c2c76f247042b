using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections;
using UnityEngine;

/// <summary>
/// A normal fight room: on the player's first entry its doors lock and one wave of enemies
/// spawns, sized by the room's area, TilemapManager's density factor and the level's difficulty;
/// each enemy may be elite. When the last one dies the doors unlock and the room reward spawns.
/// </summary>
public class TilemapNormalRoom : TilemapBattleRoom
{
    [MMReadOnly] public int enemyCount;

    private Vector2 size;

    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        this.size = size;
    }

    /// <summary>
    /// Difficulty grows from roomDifficultyMinFactor by roomDifficultyFloatFactor per level past
    /// the first, capped at roomDifficultyMaxFactor; at least one enemy spawns.
    /// </summary>
    protected override IEnumerator SpawnEnemies()
    {
        TilemapManager tilemapManager = MMSingleton<TilemapManager>.Instance;
        float difficulty = Mathf.Clamp(
            tilemapManager.roomDifficultyMinFactor + (tilemapManager.CurrentTotalLevel - 1) * tilemapManager.roomDifficultyFloatFactor,
            tilemapManager.roomDifficultyMinFactor, tilemapManager.roomDifficultyMaxFactor);
        int count = Mathf.Max(1, Mathf.RoundToInt(size.x * size.y * tilemapManager.roomDensityFactor * difficulty));
        enemyCount = count;
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(Random.Range(0, 0.5f));
            tilemapManager.GenerateEnemy(CheckSpawnPoint(), Random.Range(0f, 1f) < tilemapManager.roomEliteEnemy, true);
        }
    }

    protected override void KillEnemy()
    {
        if (enemyCount > 0)
        {
            enemyCount--;
            if (enemyCount == 0)
            {
                isActive = false;
                MMPersistentSingleton<GameManager>.Instance.GameState = GameState.GameState_Idle;
                MMSingleton<TilemapManager>.Instance.UnlockDoors(index);
                MMSingleton<LevelManager>.Instance.SpawnNormalRoomReward(MMSingleton<TilemapManager>.Instance.GetRoomPos(index));
            }
        }
    }

    protected override void ActiveZone()
    {
        base.ActiveZone();
        if (!isDisable)
        {
            isActive = true;
            isDisable = true;

            StartCoroutine(SpawnEnemies());
            MMPersistentSingleton<GameManager>.Instance.GameState = GameState.GameState_NormalBattle;
            MMSingleton<TilemapManager>.Instance.LockDoors(index);
        }
    }

    public override void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            case "EnemyDeath" when isActive:
                KillEnemy();
                break;
            // Enemies spawned during the fight (e.g. by a splitting enemy) must die too.
            case "AddEnemy":
                if (isActive)
                {
                    enemyCount++;
                }

                break;
        }
    }
}
