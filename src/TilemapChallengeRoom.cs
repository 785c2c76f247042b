using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a challenge room as three waves of one randomly chosen enemy type each. ActiveZone starts
/// the first wave. KillEnemy counts deaths and starts the next wave once a wave is cleared, and the
/// call made with no waves left ends the room with an unlock, a reward and an Absorb event. The
/// door index here is battleRoomCount + 1.
/// </summary>
public class TilemapChallengeRoom : TilemapBattleRoom
{
    [MMReadOnly] public int minEnemyCount = 4;
    [MMReadOnly] public int maxEnemyCount = 8;
    /// <summary>
    /// Enemies still alive in the current wave. It rises with AddEnemy events and falls with
    /// EnemyDeath events.
    /// </summary>
    [MMReadOnly] public int enemyCount = 0;
    /// <summary>
    /// Waves left to spawn. It is reset to 3 on initialization.
    /// </summary>
    [MMReadOnly] public int wave;

    private int[][] rangeEnemyIdList = new int[][]
    {
        new int[] {1, 3, 8, 14, 16},
        new int[] {10, 17, 20, 23, 26},
        new int[] {11, 18, 21, 24, 27},
        new int[] {12, 19, 22, 25, 28}
    };

    private int[] otherEnemyIdList = new int[] {2, 4, 5, 6, 7, 9, 13, 15};

    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        wave = 3;
    }


    /// <summary>
    /// Each call either spawns a wave or, when wave is already 0, finishes the room. That is why
    /// clearing the third wave leads to one more call that unlocks the doors.
    /// </summary>
    protected override IEnumerator SpawnEnemies()
    {
        if (wave > 0)
        {
            // The count is set before spawning starts, so deaths during the spawn delays already
            // count down from the full wave size.
            enemyCount = Random.Range(minEnemyCount, maxEnemyCount + 1);

            int enemyId;

            // Half of the waves draw from the grouped lists and half from otherEnemyIdList. Within
            // the grouped lists the weights are 30, 30, 20 and 20 percent. Example: n = 45 picks
            // from the second list.
            if (Random.Range(0, 2) == 0)
            {
                var n = Random.Range(0, 100);
                if (n < 30)
                {
                    enemyId = rangeEnemyIdList[0][Random.Range(0, rangeEnemyIdList[0].Length)];
                }
                else if (n < 60)
                {
                    enemyId = rangeEnemyIdList[1][Random.Range(0, rangeEnemyIdList[1].Length)];
                }
                else if (n < 80)
                {
                    enemyId = rangeEnemyIdList[2][Random.Range(0, rangeEnemyIdList[2].Length)];
                }
                else
                {
                    enemyId = rangeEnemyIdList[3][Random.Range(0, rangeEnemyIdList[3].Length)];
                }
            }
            else
            {
                enemyId = otherEnemyIdList[Random.Range(0, otherEnemyIdList.Length)];
            }

            // spawnCount fixes the loop length, so AddEnemy and EnemyDeath events during the
            // yields do not change how many are spawned.
            for (int spawnCount = enemyCount, i = 0; i < spawnCount; i++)
            {
                yield return new WaitForSeconds(Random.Range(0, 0.5f));
                // Ids in the lists start at 1, and GenerateEnemy receives the id minus one.
                MMSingleton<TilemapManager>.Instance.GenerateEnemy(CheckSpawnPoint(), enemyId - 1);
            }

            wave--;
        }
        else
        {
            isActive = false;
            MMPersistentSingleton<GameManager>.Instance.GameState = GameState.GameState_Idle;
            MMSingleton<TilemapManager>.Instance.UnlockDoors(MMSingleton<TilemapManager>.Instance.battleRoomCount + 1);
            MMSingleton<LevelManager>.Instance.SpawnChallengeRoomReward(
                MMSingleton<TilemapManager>.Instance.GetRoomPos(index));

            MMGameEvent.Trigger("Absorb");
        }
    }


    protected override void KillEnemy()
    {
        // The wave counts as cleared only on the death that brings the count to 0.
        if (enemyCount > 0)
        {
            enemyCount--;
            if (enemyCount == 0)
            {
                StartCoroutine(SpawnEnemies());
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
            MMSingleton<TilemapManager>.Instance.LockDoors(MMSingleton<TilemapManager>.Instance.battleRoomCount + 1);
        }
    }

    public override void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            case "EnemyDeath" when isActive:
                KillEnemy();
                break;
            case "AddEnemy":
                if (isActive)
                {
                    // Extra enemies added mid-fight must also die before the wave counts as
                    // cleared.
                    enemyCount++;
                }

                break;
        }
    }
}
