/*
 * Base class for rooms that react to enemy deaths. Initialization caches the room's collider
 * bounds and resets the flags. OnMMEvent forwards EnemyDeath to KillEnemy only while isActive, and
 * subclasses override SpawnEnemies, KillEnemy and ActiveZone. CheckSpawnPoint supplies random
 * spawn positions that TilemapManager accepts.
 */
using MoreMountains.Tools;
using System.Collections;
using UnityEngine;

public class TilemapBattleRoom : TilemapRoom, MMEventListener<MMGameEvent>
{
    protected Bounds _bounds;
    /// <summary>
    /// True while a fight is running, so deaths outside it are ignored.
    /// </summary>
    protected bool isActive;
    /// <summary>
    /// Set once a room has been triggered, so it cannot be triggered again.
    /// </summary>
    protected bool isDisable;

    public override void Initialization(int index, Vector2 size, Vector2 offset)
    {
        base.Initialization(index, size, offset);
        // Cached after base initialization so spawn points use the collider's world bounds.
        _bounds = _collider2D.bounds;

        isActive = false;
        isDisable = false;
    }

    protected virtual IEnumerator SpawnEnemies()
    {
        yield break;
    }

    protected virtual void KillEnemy()
    {
    }

    /// <summary>
    /// Keeps a 2-unit margin from each edge and truncates to whole cells. Example: bounds x from 0
    /// to 20 give x between 2 and 18. It retries with a new random point as many times as
    /// CheckAroundPoint rejects it.
    /// </summary>
    protected virtual Vector3 CheckSpawnPoint()
    {
        Vector3Int spawnPos;
        do
        {
            spawnPos = new Vector3Int((int) Random.Range(_bounds.min.x + 2, _bounds.max.x - 2),
                (int) Random.Range(_bounds.min.y + 2, _bounds.max.y - 2), 0);
        } while (!MMSingleton<TilemapManager>.Instance.CheckAroundPoint(index, spawnPos));

        return spawnPos;
    }

    public virtual void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            // The when clause makes deaths outside an active fight fall through with no effect.
            case "EnemyDeath" when isActive:
                KillEnemy();
                break;
        }
    }

    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMGameEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
    }
}
