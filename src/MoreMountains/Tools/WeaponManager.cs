/*
 * Loads the weapon and ammo definitions once from two Resources assets, and the weapon wiki list
 * from ES3, into static lists. Lookups go by one-based position or by ItemID, and
 * GetWeaponDataByLv draws a random weapon whose position matches a level. Both lists are filled in
 * the same guarded block, so the ammo list is ready whenever the weapon list is.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;

namespace MoreMountains.Tools
{
    /// <summary>
    /// 武器数据管理器
    /// </summary>
    [ExecuteAlways]
    public class WeaponManager : Singleton<WeaponManager>
    {
        const string _weaponDataFileName = "Data/data_weapon_all"; //文件路径（R目录下相对路径）
        const string _ammoDataFileName = "Data/data_ammo_all"; //文件路径（R目录下相对路径）

        // 图鉴信息
        public static List<int> weaponWikiList;

        public static List<InventoryWeapon> WeaponDataList { get; private set; } //武器列表
        public static List<BaseItem> AmmoDataList { get; private set; } //弹药列表

        /// <summary>
        /// On Start, loads the weapon and ammo data lists
        /// </summary>
        public void Start()
        {
            LoadDataList();
        }

        public static void LoadDataList()
        {
            if (WeaponDataList == null)
            {
                WeaponDataList = new List<InventoryWeapon>();

                WeaponDataList _data = (WeaponDataList)Resources.Load(_weaponDataFileName); //根据文件路径加载武器路径信息
                WeaponDataList.AddRange(_data.WeaponDatas);
                AmmoDataList = new List<BaseItem>();
                AmmoDataList _ammo = (AmmoDataList)Resources.Load(_ammoDataFileName);
                AmmoDataList.AddRange(_ammo.AmmoDatas);
                // 读取武器图鉴
                weaponWikiList = new List<int>(ES3.Load<int[]>("WeaponWikiList"));
            }
        }

        public static InventoryWeapon GetWeaponData(int index)
        {
            // One-based: index 1 returns the first weapon.
            return WeaponDataList[index - 1];
        }

        public static InventoryWeapon GetWeaponDataByLv(int lv)
        {
            List<int> weapons = new List<int>();
            // Skips the last 15 entries, so they can never be returned by level.
            for (int i = 0; i < WeaponDataList.Count-15; i++)
            {
                // Positions cycle through levels 1 to 5. For lv 2 this picks i = 1, 6, 11 and so
                // on. A level outside 1 to 5 picks nothing.
                if (i % 5 + 1 == lv)
                {
	                weapons.Add(i);
                }
            }
            // With no candidates, Random.Range(0, 0) returns 0 and weapons[0] throws.
            return WeaponDataList[ weapons[Random.Range(0, weapons.Count)] ];
        }

        public static InventoryWeapon GetWeaponData(string searchedName)
        {
            for (int i = 0; i < WeaponDataList.Count; i++)
            {
                if (WeaponDataList[i].ItemID == searchedName)
                {
                    // Returns the first weapon whose ItemID matches exactly; a later duplicate is
                    // never reached.
                    return WeaponDataList[i];
                }
            }

            return null; //当前列表中不存在
        }

        public static InventoryItem GetAmmoData(int index)
        {
            // One-based, like GetWeaponData: index 1 returns the first ammo entry.
            return AmmoDataList[index - 1];
        }

        public static InventoryItem GetAmmoData(string searchedName)
        {
            for (int i = 0; i < AmmoDataList.Count; i++)
            {
                if (AmmoDataList[i].ItemID == searchedName)
                {
                    // First exact ItemID match wins; null is returned when there is none.
                    return AmmoDataList[i];
                }
            }

            return null; //当前列表中不存在
        }

		// 解锁图鉴（获得时解锁）
		public static void UnlockWiki(int index)
        {
            // Each weapon index is stored once, and the full list is saved only when a new index
            // is added.
            if (!weaponWikiList.Contains(index))
            {
                weaponWikiList.Add(index);
                ES3.Save("WeaponWikiList", weaponWikiList.ToArray());
            }
		}
	}
}
