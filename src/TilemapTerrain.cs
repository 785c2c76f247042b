/*
 * Turns a game object into a trigger zone for one map area. Initialization stores the zone's index
 * and adds a trigger box collider with the given size and offset. When something enters, the zone
 * passes the check only if the object has a Character of the Player type, and ActiveZone then
 * sends a minimap update with the index and terrain type. Subclasses set the type and extend
 * ActiveZone.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class TilemapTerrain : MonoBehaviour
{
    protected BoxCollider2D _collider2D;

    [MMReadOnly]
    public int index;
    [MMReadOnly]
    public TilemapTerrainType TilemapTerrainType;

    public virtual void Initialization(int index, Vector2 size, Vector2 offset)
    {
        this.index = index;
        // Each call adds another BoxCollider2D to the object.
        _collider2D = gameObject.AddComponent<BoxCollider2D>();
        _collider2D.isTrigger = true;
        _collider2D.size = size;
        _collider2D.offset = offset;
    }

    // 添加碰撞检测
    protected virtual void OnTriggerEnter2D(Collider2D collidingObject)
    {
        TriggerEnter(collidingObject.gameObject);
    }

    protected virtual void TriggerEnter(GameObject collider)
    {
        // 判断产生碰撞的对象是否符合条件
        if (!CheckConditions(collider))
        {
            return;
        }

        ActiveZone();
    }
    /// <summary>
    /// 检查碰撞体
    /// </summary>
    protected virtual bool CheckConditions(GameObject collider)
    {
        // 如果产生碰撞的不是人物类,则不通过
        var hitCharacter = collider.gameObject.MMGetComponentNoAlloc<Character>();
        if (hitCharacter == null)
        {
            return false;
        }

        // 如果产生碰撞的不是玩家,则不通过
        if (hitCharacter.CharacterType != Character.CharacterTypes.Player)
        {
            return false;
        }

        return true;
    }

    protected virtual void ActiveZone()
    {
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateMiniMap, index, TilemapTerrainType);
    }
}
