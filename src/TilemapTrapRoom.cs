/*
 * Collects traps through Setup. The first time the player enters the room, it initializes each
 * trap in the order added, and isDisable stops later entries from doing this again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TilemapTrapRoom : TilemapRoom
{
    private List<TrapBase> traps = new List<TrapBase>();
    private bool isDisable;

    public void Setup(TrapBase trap)
    {
        traps.Add(trap);
    }

    protected override void ActiveZone()
    {
        base.ActiveZone();
        if (!isDisable)
        {
            isDisable = true;
            for (int i = 0; i < traps.Count; i++)
            {
                traps[i].Initialization();
            }
        }
    }
}
