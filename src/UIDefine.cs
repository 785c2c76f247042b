/*
 * ScriptableObject asset, created from the asset menu, that holds shared UI sprites, a card
 * background material and a UI effect prefab.
 */
using System;
using UnityEngine;

[Serializable][CreateAssetMenu(fileName="UIDefine", menuName="MoreMountains/InventoryEngine/UIDefine", order=0)]
public class UIDefine : ScriptableObject
{
	[Header("Sprites")]
	public Sprite[] NormalDamageNumberSprites;
	public Sprite[] CrictalDamageNumberSprites;
	public Sprite[] ItemQualitySprites;
	public Sprite SpaceEssenceSprite;
	public Sprite SoulEssenceSprite;
	public Sprite[] TalkingStateSprits;

	[Header("Materials")]
	public Material CardBgColorfulMat;

	[Header("Fx")]
	public GameObject FxUIGainSth;
}
