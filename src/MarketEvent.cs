/*
 * Holds a single static string key for the OpenBuy market event.
 */
using UnityEngine;
using MoreMountains.InventoryEngine;

public static class MarketEvent
{
    public static readonly string OpenBuy = "MarketEvent.OpenBuy";
}
