/*
 * Loads every sprite in a Resources atlas folder the first time that atlas type is requested,
 * caches the list per atlas type, and then looks sprites up by exact name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAtlasManager : Singleton<UIAtlasManager>
{
    string atlasResourcePath = "Atlas/";
    Map<UIAtlasType, List<Sprite>> spriteAtlasList = new Map<UIAtlasType, List<Sprite>>();

    public Sprite GetSprite(UIAtlasType uiAtlas, string spriteName)
    {
        if (!spriteAtlasList.ContainsKey(uiAtlas))
        {
            List<Sprite> allSprite = new List<Sprite>(Resources.LoadAll<Sprite>(atlasResourcePath + GetAtlasName(uiAtlas)));
            spriteAtlasList.Add(uiAtlas, allSprite);
        }

        // The name match is ordinal and case-sensitive, and Find returns null when no sprite
        // matches.
        return spriteAtlasList[uiAtlas].Find(x => x.name.Equals(spriteName));
    }

    string GetAtlasName(UIAtlasType uiAtlas)
    {
        switch (uiAtlas)
        {
            case UIAtlasType.UIAtlas_All:
                return "atlas_all";
            case UIAtlasType.UIAtlas_All_New:
                return "new_character";
            default:
                return "";
        }
    }
}
