/*
 * Static readonly string keys for inventory, setting and version events; each value joins its
 * class name and field name with a dot.
 */
using UnityEngine;
using MoreMountains.InventoryEngine;

public static class InventoryEvent
{
    public static readonly string UseItems = "InventoryEvent.UseItems";
}

public static class SettingEvent
{
    public static readonly string MotityMusicVolume = "SettingEvent.MotityMusicVolume";

}

public static class VersionEvent
{
    public static readonly string AddMD5Content = "VersionEvent.AddMD5Content";
    public static readonly string GetContentMD5 = "VersionEvent.GetContentMD5";
}
