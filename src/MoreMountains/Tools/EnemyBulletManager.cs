/*
 * Tracks live enemy bullets in a list so they can be destroyed together. Bullets register and
 * unregister themselves through AddBullet and RemoveBullet, and RemoveAllBullet calls
 * SelfDestruction on each entry.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

namespace MoreMountains.Tools
{
/// <summary>
/// Loop system # 敌人子弹管理器
/// </summary>
[ExecuteAlways]
public class EnemyBulletManager : Singleton<EnemyBulletManager>
{
	public List<DamageOnTouch> BulletList = new List<DamageOnTouch>();     
	public void Start()
    {
		// Empties the list on Start, so no entries carry over from before this instance started.
		BulletList.Clear();
	}
	//增加单个子弹
	public void AddBullet(DamageOnTouch t)
    {
		BulletList.Add(t);
	}
	//移除单个子弹
	public void RemoveBullet(DamageOnTouch t)
    {
		if (BulletList.Contains(t))
		{
			BulletList.Remove(t);
		}
	}
	//移除所有子弹
	public void RemoveAllBullet()
    {
		for (int i = 0; i < BulletList.Count; i++)
        {
			BulletList[i].SelfDestruction();
		}
	}
}
}
