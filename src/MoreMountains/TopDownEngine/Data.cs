/*
 * Declares the ScriptableObject assets that hold design-time data for characters, enemies, skills,
 * NPCs and buildings. Each is edited in the Unity inspector and carries no behavior of its own.
 * Data holds the shared ID, name, descriptions and icon that CharacterData and EnemyData inherit,
 * while SkillData, NpcData and BuildingData declare their own ID and name fields. CreateAssetMenu
 * lets each concrete type be created from the Assets/Create menu under
 * MoreMountains/TopDownEngine, using the given file-name prefix.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Data has no CreateAssetMenu, so assets of it are only created through its subclasses.
	/// </summary>
	[System.Serializable]
	public class Data : ScriptableObject 
	{				
		/// the ID of the item - it'll be used to refer to it from the inventory
		[Header("ID and Target")]
		[MMInformation("The unique name of your object.",MMInformationAttribute.InformationType.Info,false)]		

		public int ID;

		[Header("Basic info")]
		[MMInformation("The name of the item as you want it to appear in the display panel",MMInformationAttribute.InformationType.Info,false)]	
		public string Name;	

		[MMInformation("The Short and 'long' descriptions will be used to display in the InventoryDetails panel.",MMInformationAttribute.InformationType.Info,false)]	

		[TextArea]
		public string ShortDescription;

		[TextArea]
		public string Description;
		
		[Header("Image")]
		public Sprite Icon;
	}
	
	[System.Serializable]
	[CreateAssetMenu(fileName="data_",menuName="MoreMountains/TopDownEngine/CharacterData",order=4)]
	public class CharacterData : Data
	{
		/// <summary>
		/// Basic stats: hit points, armor and the two skill IDs, grouped under one inspector
		/// header.
		/// </summary>
		[Header("基础属性")]
		public int Hp;
		public int Armor;
		public int Skill1ID;
		public int Skill2ID;

		/// <summary>
		/// WeaponIcons is an array and may hold any number of sprites.
		/// </summary>
		[Header("相关图片")]
		public Sprite[] WeaponIcons;
		public Sprite DeadIcon;
		public Sprite UIIcon;
		public Sprite UILockIcon;
		public Sprite HandIcon;
		public RuntimeAnimatorController Animator;
		
		/// <summary>
		/// The header labels these as skin attributes. They are plain values with no validation, so
		/// a range such as that of CriticalRate is set only by whoever edits the asset.
		/// </summary>
		[Header("皮肤属性")]
		public string SkinFx; 
		public int SkinPrice;
		public int MaxHp;
		public float MagazineSize;
		public float MovementSpeed;
		public float CriticalRate;
		public int KnockBackForce;

		public float Damage;
		public float AttackSpeed;
		public float Spread;
		public int FreeResource;
		public float ReloadTime;

	}
	
	[System.Serializable]
	[CreateAssetMenu(fileName="data_",menuName="MoreMountains/TopDownEngine/EnemyData",order=5)]
	public class EnemyData : Data
	{
		public int Quality;
	}
	
	[System.Serializable]
	[CreateAssetMenu(fileName="data_skill_",menuName="MoreMountains/TopDownEngine/SkillData",order=4)]
	public class SkillData : ScriptableObject 
	{
		[Header("ID and Target")]
		[MMInformation("The unique name of your object.",MMInformationAttribute.InformationType.Info,false)]
		public int ItemID;
		
		[Header("Basic info")]
		[MMInformation("The name of the item as you want it to appear in the display panel",MMInformationAttribute.InformationType.Info,false)]	
		public string ItemName;	
		
		[TextArea]
		public string Description;	
		
		/// <summary>
		/// Class, Star and Quality are plain integers with no range enforced here.
		/// </summary>
		public int Class;
		public int Star;
		public int Quality;

		[Header("Image")]
		[MMInformation("The image that will be displayed inside InventoryDisplay panels and InventoryDetails.",MMInformationAttribute.InformationType.Info,false)]		

		public Sprite Icon;
		public Sprite FxTex;
		public Color FxColor;
		
		[Header("Upgrade")]
		public int[] UpgradePrice_SoulEssence;

		[Header("Usble")]
		[MMInformation("If this item can be used, you can set here a sound to play when it gets used, if you don't a default sound will be played.",MMInformationAttribute.InformationType.Info,false)]
		
		public AudioClip UsedSound;

		[Header("Skill")]
		[MMInformation("Here you need to bind the artifact you want to use when picking that item.",MMInformationAttribute.InformationType.Info,false)]

		public Skill UsableSkill;

		[Header("Sounds")]
		[MMInformation("Here you can override the default sounds for move and drop events.",MMInformationAttribute.InformationType.Info,false)]
				
		public bool UseDefaultSoundsIfNull = true;
	}

	[System.Serializable]
	[CreateAssetMenu(fileName="data_npc_",menuName="MoreMountains/TopDownEngine/NpcData",order=6)]
	public class NpcData : ScriptableObject
	{
		[Header("ID and Target")]
		[MMInformation("The unique name of your object.",MMInformationAttribute.InformationType.Info,false)]
		public int ID;
		
		[Header("Basic info")]
		[MMInformation("The name of the item as you want it to appear in the display panel",MMInformationAttribute.InformationType.Info,false)]	
		public string Name;
		
		[Header("Image")]
		public Sprite Icon;
		
		[Header("ButtonContent")]
		public string UIButtonContent;

		[Header("Animator")]
		public RuntimeAnimatorController Animator;

		/// <summary>
		/// With TextArea on an array, the inspector shows a multi-line box for each entry of
		/// TalkingContent.
		/// </summary>
		[TextArea]
		public string[] TalkingContent;
	}		
	
	[System.Serializable]
	[CreateAssetMenu(fileName="data_building_",menuName="MoreMountains/TopDownEngine/BuildingData",order=6)]
	public class BuildingData : ScriptableObject
	{
		[Header("ID and Target")]
		[MMInformation("The unique name of your object.",MMInformationAttribute.InformationType.Info,false)]
		public int ID;
		
		[Header("Basic info")]
		[MMInformation("The name of the item as you want it to appear in the display panel",MMInformationAttribute.InformationType.Info,false)]	
		public string Name;	
		

		/// <summary>
		/// The headers label these as the materials and material counts needed to build. The two
		/// arrays are separate, and nothing here keeps their lengths equal.
		/// </summary>
		[Header("建造所需材料")]
		public int[] BuildingMaterials;
		[Header("建造所需材料数量")]
		public int[] BuildingMaterialCount;
		
		/// <summary>
		/// Build time as a whole number; its unit is not set here.
		/// </summary>
		[Header("建造所需时间")]
		public int BuildingTime;
		
		[Header("可升级遗物")]
		public int[] UpgradableArtifact;
	}		
}
