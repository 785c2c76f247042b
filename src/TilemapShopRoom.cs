/*
 * Initializes the shop passed to Setup the first time the player enters; isDisable makes later
 * entries skip this, so Setup must run before the first entry.
 */
using UnityEngine;

public class TilemapShopRoom : TilemapRoom
{
    private PropShop shop;
    private bool isDisable;

    public void Setup(PropShop shop)
    {
        this.shop = shop;
    }

    protected override void ActiveZone()
    {
        base.ActiveZone();
        if (!isDisable)
        {
            isDisable = true;
            shop.Initialization();
        }
    }
}
