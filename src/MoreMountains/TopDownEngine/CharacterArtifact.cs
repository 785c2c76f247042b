/*
 * Gives a character a collection of artifacts. On initialization it makes itself the owner of the
 * scene's ArtifactManager and re-adds every artifact the manager already holds. It then restores
 * the artifacts whose ids were saved with ES3 under "ArtifactList", and finally spawns an optional
 * initial artifact. AddArtifact instantiates each artifact under the attachment transform, hands
 * it this character, this ability and its weapon handler as owner, and activates it. The manager's
 * NeedUpdateProperty flag is cleared while saved artifacts are replayed, so no UI notification is
 * sent for them. OnHit passes hits on to whatever is subscribed to OnHitTrigger.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this ability to a Character so it can pickup and use artifacts.
	/// It's also where you can set an initial artifact to have your character start with it in their inventory.
	/// </summary>
	[AddComponentMenu("TopDown Engine/Character/Abilities/Character Artifact")]
	public class CharacterArtifact : CharacterAbility
	{
		public bool CanPickupArtifacts = true;

		[Header("Artifact")]
		/// the first artifact to put in the character's inventory on start
		public Artifact InitialArtifact;

		[Header("Feedbacks")]
		/// a feedback to play when a new Artifact is picked up
		public MMFeedbacks ArtifactPickFeedback;

		[Header("Binding")]
		/// Use this property to specify a point of attachment for this artifact. If left empty, transform will be used.
		public Transform ArtifactAttachment;

		[Header("Debug")]
		[MMReadOnly]
		/// the artifacts currently owned by the character
		public List<Artifact> Artifacts;
        /// <summary>
        /// Parameterless callback that OnHit invokes on every hit; subscribers stay registered
        /// until they are removed from the delegate.
        /// </summary>
        public delegate void OnHitTriggerDelegate();
        public OnHitTriggerDelegate OnHitTrigger;
        public delegate void OnClearRoomTriggerDelegate();
        public OnClearRoomTriggerDelegate OnClearRoomTrigger;

		[MMReadOnly] [Header("总攻击力加成")] public float Damage;
		[MMReadOnly] [Header("总攻击速度加成")] public float AttackSpeed;
		[MMReadOnly] [Header("总换弹速度加成")] public float ReloadTime;
		[MMReadOnly] [Header("总移动速度加成")] public float MovementSpeed;
		[MMReadOnly] [Header("总子弹速度加成")] public float BulletSpeed;
		[MMReadOnly] [Header("暴击加成")] public float CriticalRate;
		[MMReadOnly] [Header("暴击伤害加成")] public float CriticalDamageRate;
		[MMReadOnly] [Header("弹夹加成")] public float MagazineSize;
		[MMReadOnly] [Header("散射加成")] public float Spread;
		[MMReadOnly] [Header("击退加成")] public float KnockbackForce;

		/// <summary>
		/// Each per-stat array is allocated with a fixed length of 11 when the component is
		/// created, so valid indices run from 0 to 10.
		/// </summary>
		[MMReadOnly] public float[] DamageList = new float [11];
		[MMReadOnly] public float[] AttackSpeedList = new float [11];
		[MMReadOnly] public float[] ReloadTimeList = new float [11];
		[MMReadOnly] public float[] MovementSpeedList = new float [11];
		[MMReadOnly] public float[] BulletSpeedList = new float [11];
		[MMReadOnly] public float[] CriticalRateList = new float [11];
		[MMReadOnly] public float[] CriticalDamageRateList = new float [11];
		[MMReadOnly] public float[] MagazineSizeList = new float [11];
		[MMReadOnly] public float[] SpreadList = new float [11];
		[MMReadOnly] public float[] KnockbackForceList = new float [11];

		[Header("榴弹枪燃烧伤害")]
		public float GrenadeGunFireDamage;
		[Header("榴弹枪燃烧时间")]
		public float GrenadeGunFireTime;
		[MMReadOnly] [Header("老兵绷带")] public bool Bandage;

		[MMReadOnly] [Header("子弹爆炸")] public bool BulletExplosion;
		[MMReadOnly] public float BulletExplosionDamage;

		[MMReadOnly] [Header("弹射")] public bool Bounce;
		[MMReadOnly] public int BounceCount;

		[MMReadOnly] [Header("大子弹")] public bool BigBullet;
		[MMReadOnly] public float BigBulletDamage;

		[MMReadOnly] [Header("反向子弹")] public bool FlipBullet;
		[MMReadOnly] public float FlipBulletRatio;

		[MMReadOnly] [Header("四向子弹")] public bool FourDirectionsBullet;
		[MMReadOnly] public float FourDirectionsBulletRatio;

		[MMReadOnly] [Header("扳手子弹")] public bool WrenchBullet;
		[MMReadOnly] public float WrenchBulletDamage;

		[MMReadOnly] [Header("胶囊盾")] public bool CapsuleShield;

		[MMReadOnly] [Header("无视地形伤害_毒")] public bool IgnorePoison;
		[MMReadOnly] public float IgnorePoisonTime;

		[MMReadOnly] [Header("无视地形伤害_减速")] public bool IgnoreSlowDown;
		[MMReadOnly] public float IgnoreSlowDownTime;

		[MMReadOnly] [Header("球状闪电")] public bool BallLightning;

		[MMReadOnly] [Header("环绕盾牌")] public bool SurroundShield;

		[MMReadOnly] [Header("免费遗物奖励")] public bool FreeArtifactReward;
		[MMReadOnly] public float FreeArtifactRewardRatio;

		[MMReadOnly] [Header("身后扇形弹幕")] public bool BackwardSectorBullet;
		[MMReadOnly] public float BackwardSectorBulletRatio;

		[MMReadOnly] [Header("身前扇形弹幕")] public bool ForwardSectorBullet;
		[MMReadOnly] public float ForwardSectorBulletRatio;

		[MMReadOnly] [Header("精英敌人")] public bool EliteEnemy;

		[MMReadOnly] [Header("高效狩猎")] public bool ExtraCoin;
		[MMReadOnly] public int ExtraCoinCount;

		[MMReadOnly] [Header("探索仪器")] public bool ExploreInstrument;
		[MMReadOnly] public float ExploreInstrumentRatio;

		[MMReadOnly] [Header("热血弹夹")] public bool OnHitFillAmmo;
		[MMReadOnly] public float OnHitFillAmmoRatio;

		[MMReadOnly] [Header("冷血弹夹")] public bool OnClearRoomFillAmmo;
		[MMReadOnly] public float OnClearRoomFillAmmoRatio;

		[MMReadOnly] [Header("认真眼镜")] public bool OnHitAddDamage;
		[MMReadOnly] public float OnHitAddDamageRatio;

		[MMReadOnly] [Header("战术指南")] public bool TacticalGuide;
		[MMReadOnly] public float TacticalGuideRatio;

		[MMReadOnly] [Header("反应装甲")] public bool ReactiveArmor;
		[MMReadOnly] public int ReactiveArmorBulletCount; //发射子弹数量
		[MMReadOnly] public int ReactiveArmorDamage; //子弹伤害

		[Header("会员金卡")] public float ShopDiscount;

		/// <summary>
		/// Filled in Setup from the same GameObject and passed to each artifact's SetOwner, so
		/// artifacts receive null if the character has no CharacterHandleWeapon.
		/// </summary>
		protected CharacterHandleWeapon _characterHandleWeapon { get; set; }
		/// <summary>
		/// Found with FindObjectOfType in Setup; once it is non-null, later Setup calls skip the
		/// whole restore block, so existing artifacts are not added a second time.
		/// </summary>
		protected ArtifactManager ArtifactManager { get; set; }

		public override string HelpBoxText() { return "This component will allow your character to pickup and use artifacts. What the artifacts will do is defined in the Artifact classes. Here you can set an initial artifact for your character to start with, allow artifact pickup."; }
		
		/// <summary>
		/// Initialization
		/// </summary>
		protected override void PreInitialization()
		{
			base.PreInitialization();
			// Falling back to the character's own transform gives AddArtifact and the initial
			// artifact a parent even when no attachment was assigned.
			if (ArtifactAttachment == null)
			{
				ArtifactAttachment = transform;
			}
		}

		protected override void Initialization()
		{
			base.Initialization();
			Setup();
		}

		/// <summary>
		/// Grabs components and determines initial state
		/// </summary>
		public virtual void Setup()
		{
			//查找目标
			Inventory.CoinDrop = 0f;
			// Both components are read before any artifact is added below, because every artifact
			// receives them through SetOwner.
			_character = gameObject.GetComponent<Character>();
			_characterHandleWeapon = gameObject.GetComponent<CharacterHandleWeapon>();

			//将自己绑到manager上，初始化manager的Content
			if (this.ArtifactManager == null)
			{
				this.ArtifactManager = FindObjectOfType<ArtifactManager>();

				if (this.ArtifactManager != null)
				{
					// The owner is set before any artifact is replayed, so the manager already
					// points at this character while its Content is rebuilt.
					ArtifactManager.SetOwner(this.gameObject);

					// Artifacts already in Content are re-instantiated; NeedUpdateProperty keeps
					// whatever value it had, so these may send UI notifications.
					if (this.ArtifactManager.Content.Count>0)
					{
						for (int i = 0; i < this.ArtifactManager.Content.Count; i++)
						{
							AddArtifact(ArtifactManager.Content[i].UsableArtifact,ArtifactManager.Content[i]);
						}
					}

					// Saved ids are 1-based: an id of 3 maps to ArtifactsList[2]. Each saved id is
					// both appended to the manager's Content and instantiated, so Content grows by
					// one entry per id.
					int[] savedArtifactIds = ES3.Load<int[]>("ArtifactList");
					if (savedArtifactIds != null && savedArtifactIds.Length>0)
					{
						// Suppresses the AddArtifact notification while saved artifacts are
						// replayed; the flag is set back to true after the block.
						ArtifactManager.NeedUpdateProperty = false;
						for (int i = 0; i < savedArtifactIds.Length; i++)
						{
							ArtifactManager.Content.Add(ArtifactObserver.ArtifactsList[savedArtifactIds[i] - 1].data);
							AddArtifact(ArtifactObserver.ArtifactsList[savedArtifactIds[i] - 1].data.UsableArtifact,ArtifactObserver.ArtifactsList[savedArtifactIds[i] - 1].data);
						}
					}
				}

				ArtifactManager.NeedUpdateProperty = true;
			}

			//初始装备
			if (InitialArtifact)
			{
				// The initial artifact is spawned and activated directly rather than through
				// AddArtifact, so it joins neither Artifacts nor the manager's Content and sends
				// no notification.
				Artifact newArtifact =Instantiate(InitialArtifact, Vector3.zero, Quaternion.identity);
				newArtifact.transform.parent = ArtifactAttachment.transform;
				newArtifact.transform.localPosition = Vector3.zero;
				newArtifact.SetOwner(_character, this, _characterHandleWeapon);
				newArtifact.CaseArtifactUse();
			}
		}
		
		/// <summary>
		/// Instantiates the prefab at the origin, reparents it under ArtifactAttachment with a zero
		/// local position, assigns its owners and activates it. A null prefab is ignored entirely,
		/// with no notification.
		/// </summary>
		public virtual void AddArtifact(Artifact newArtifact, ArtifactData  data)
		{
			if (newArtifact != null)
			{
				//创建装备
				Artifact artifactInstance =  Instantiate(newArtifact, Vector3.zero, Quaternion.identity);
				artifactInstance.transform.parent = ArtifactAttachment.transform;
				artifactInstance.transform.localPosition = Vector3.zero;
				artifactInstance.SetOwner(_character, this, _characterHandleWeapon);
				artifactInstance.CaseArtifactUse();

				// Activation happens before this check, so a Special artifact without
				// InfiniteStack still runs CaseArtifactUse once and is then destroyed instead of
				// being tracked in Artifacts.
				if (data.Class == ArtifactData.ArtifactClass.Special && !data.InfiniteStack)
				{
					Destroy(artifactInstance.gameObject);
				}
				else
				{
					Artifacts.Add(artifactInstance);
				}
				// The notification carries the ArtifactData, not the instance, and is sent even
				// when the instance was destroyed above.
				if (ArtifactManager.NeedUpdateProperty)
				{
					UINotify.Get().SendNotification(UIEvent.AddArtifact, data);
				}
			}
		}

		protected override void OnHit()
		{
			// The null-conditional invoke means a hit does nothing when there are no subscribers.
			OnHitTrigger?.Invoke();
		}
	}
}
