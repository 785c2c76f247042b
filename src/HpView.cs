/*
 * Keeps two HP icon objects and shows or hides one by position; UpdateHp accepts only index 0 or
 * 1.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class HpView : BaseView
{
    private GameObject[] hp;

    private void Awake()
    {
        hp = new GameObject[2];
        hp[0] = GetChild("hpicon/hpicon1", false);
        hp[1] = GetChild("hpicon/hpicon2", false);
    }

    public void UpdateHp(int index, bool active)
    {
        hp[index].SetActive(active);
    }
}
