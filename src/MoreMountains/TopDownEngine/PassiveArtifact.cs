/*
 * Applies an artifact's stat bonuses and special-effect switches to its owner's CharacterArtifact
 * totals when the artifact is used. CaseArtifactUse first adds the numeric modifiers to the global
 * totals and to the per-weapon list slot of each weapon type whose Contain flag is ticked. It then
 * copies each enabled special effect and its parameter, and asks the current weapon to refresh.
 * Only when ArtifactManager.NeedUpdateProperty is true does it grant one-shot gains such as armor,
 * health, ammo and coins. The capsule shield timers are declared here, but TriggerArtifact is what
 * drives them.
 */
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Owner, CharacterArtifact, CharacterHandleWeapon, Health and Inventory come from Artifact.
    /// Most public fields are read by CaseArtifactUse. OnHitCoinDrop, the capsule shield time,
    /// cooldown and effect, and ReactiveArmorFx are read by TriggerArtifact instead.
    /// </summary>
    public class PassiveArtifact : Artifact
    {
        #region 加成是否包含武器类型

        /// <summary>
        /// Each Contain flag selects one slot of the per-weapon lists in CharacterArtifact,
        /// following declaration order: ContainPistol is index 0 and ContainMelee is index 10. All
        /// default to true, so a new artifact boosts every weapon type until some are unticked.
        /// </summary>
        [Header("加成是否包含手枪")] public bool ContainPistol = true;
        [Header("加成是否包含镭射枪")] public bool ContainLaserBurst = true;
        [Header("加成是否包含冲锋枪")] public bool ContainMachineGun = true;
        [Header("加成是否包含步枪")] public bool ContainRifle = true;
        [Header("加成是否包含霰弹枪")] public bool ContainShotGun = true;
        [Header("加成是否包含狙击枪")] public bool ContainSniperRifle = true;
        [Header("加成是否包含榴弹枪")] public bool ContainGrenadeGun = true;
        [Header("加成是否包含重机枪")] public bool ContainHeavyMachineGun = true;
        [Header("加成是否包含激光枪")] public bool ContainLaserContinuous = true;
        [Header("加成是否包含火箭筒")] public bool ContainRPG = true;
        /// <summary>
        /// For index 10 only Damage, AttackSpeed, MovementSpeed, CriticalRate, CriticalDamageRate
        /// and KnockbackForce are added; reload, bullet speed, magazine and spread are left alone
        /// for this slot.
        /// </summary>
        [Header("加成是否包含近战")] public bool ContainMelee = true;
        
        #endregion

        #region 属性加成
        
        /// <summary>
        /// These are additive modifiers. Each is added to the global total and to every ticked
        /// weapon slot, so zero changes nothing, a negative value lowers the stat, and using the
        /// same artifact twice adds it twice.
        /// </summary>
        [Header("攻击力加成")] public float Damage;
        [Header("攻击速度加成")] public float AttackSpeed;
        [Header("换弹速度加成")] public float ReloadTime;
        [Header("移动速度加成")] public float MovementSpeed;
        [Header("子弹速度加成")] public float BulletSpeed;
        [Header("暴击加成")] public float CriticalRate;
        [Header("暴击伤害加成")] public float CriticalDamageRate;
        /// <summary>
        /// MagazineSize is a float and is added to float totals without rounding here.
        /// </summary>
        [Header("弹夹加成")] public float MagazineSize;
        [Header("散射加成")] public float Spread;
        [Header("击退加成")] public float KnockbackForce;
        
        /// <summary>
        /// The grenade fire values have no per-slot list; they go to the CharacterArtifact totals,
        /// and only when ContainGrenadeGun is ticked.
        /// </summary>
        [Header("榴弹枪燃烧伤害")] public float GrenadeGunFireDamage;
        [Header("榴弹枪燃烧时间")] public float GrenadeGunFireTime;
        
        /// <summary>
        /// Shield, HPMax and HP are cast to int when applied, which truncates. For example, 2.9
        /// grants 2, and 0.5 passes the nonzero check but grants 0.
        /// </summary>
        [Header("护盾")] public float Shield;
        [Header("血量上限")] public float HPMax;
        [Header("血量")] public float HP;
        /// <summary>
        /// The refill runs after HPMax and HP are applied, so a raised maximum is already part of
        /// the amount restored.
        /// </summary>
        [Header("恢复最大生命值")] public bool AddHPToMax;
        
        /// <summary>
        /// Ammo and the full refill apply only to the weapon held at use time and are skipped when
        /// no current weapon exists.
        /// </summary>
        [Header("弹药")] public int Ammo;
        [Header("恢复最大弹药")] public bool AddAmmoToMax;
        
        /// <summary>
        /// A nonzero Coin fires an inventory Pick event for the coin item, with Coin as the
        /// quantity.
        /// </summary>
        [Header("金币")] public int Coin;
        /// <summary>
        /// CoinDrop replaces Inventory.CoinDrop instead of adding to it, and only when nonzero, so
        /// the last such artifact used sets the value.
        /// </summary>
        [Header("金币掉落加成")] public float CoinDrop;

        /// <summary>
        /// TriggerArtifact reads this on each hit and spawns a 5- or 10-coin reward with equal
        /// odds.
        /// </summary>
        [Header("受伤掉落金币5|10")] public bool OnHitCoinDrop;
        
        /// <summary>
        /// ShopDiscount likewise replaces the CharacterArtifact value when nonzero instead of
        /// accumulating.
        /// </summary>
        [Header("商店折扣")] public float ShopDiscount;

        #endregion

        #region 特殊加成

        /// <summary>
        /// Each special switch is copied to CharacterArtifact only when true, so using an artifact
        /// never turns an effect off. Most paired values are overwritten, so the last artifact used
        /// wins; a few further down are added instead.
        /// </summary>
        [Header("老兵绷带")] public bool Bandage;
        
        [Header("无视地形伤害_毒")] public bool IgnorePoison;
        /// <summary>
        /// The MMCondition attributes tie each parameter to its switch in the inspector; the
        /// parameter is copied only together with the switch.
        /// </summary>
        [MMCondition("IgnorePoison", true)] public float IgnorePoisonTime;
        [Header("无视地形伤害_减速")] public bool IgnoreSlowDown;
        [MMCondition("IgnoreSlowDown", true)] public float IgnoreSlowDownTime;
        
        [Header("子弹爆炸")] public bool BulletExplosion;
        [MMCondition("BulletExplosion", true)] public float BulletExplosionDamage;
        [Header("弹射")] public bool Bounce;
        /// <summary>
        /// BounceCount is assigned, not added. Using artifacts with counts 2 and then 3 leaves 3.
        /// </summary>
        [MMCondition("Bounce", true)] public int BounceCount;
        [Header("大子弹")] public bool BigBullet;
        [MMCondition("BigBullet", true)] public float BigBulletDamage;
        [Header("反向子弹")] public bool FlipBullet;
        [MMCondition("FlipBullet", true)] public float FlipBulletRatio;
        [Header("四向子弹")] public bool FourDirectionsBullet;
        [MMCondition("FourDirectionsBullet", true)] public float FourDirectionsBulletRatio;
        [Header("扳手子弹")] public bool WrenchBullet;
        [MMCondition("WrenchBullet", true)] public float WrenchBulletDamage;

        /// <summary>
        /// Only the CapsuleShield flag goes to CharacterArtifact. The active time (default 5 s),
        /// cooldown (default 10 s) and effect stay on this object for TriggerArtifact.
        /// </summary>
        [Header("胶囊盾")] public bool CapsuleShield;
        [Header("胶囊盾时间")] [MMCondition("CapsuleShield", true)] public float CapsuleShieldTime = 5;
        [MMCondition("CapsuleShield", true)] public float CapsuleShieldCdTime = 10;
        [Header("环绕盾牌Fx")] [MMCondition("CapsuleShield", true)] public GameObject CapsuleShieldFx;
        /// <summary>
        /// These three fields are per-instance shield state. The first timer holds the remaining
        /// invulnerable seconds, the second holds the remaining cooldown, and the bool is true
        /// while the shield is up. All start at zero or false, so the first hit can raise the
        /// shield at once.
        /// </summary>
        protected float CapsuleShieldTimer;
        protected float CapsuleShieldCdTimer;
        protected bool CapsuleShieldIsTriggering;

        [Header("精英敌人")] public bool EliteEnemy;
        [Header("球状闪电")] public bool BallLightning;
        /// <summary>
        /// BallLightningFx is spawned once, on use, for Owner.
        /// </summary>
        [MMCondition("BallLightning", true)] public GameObject BallLightningFx;
        [Header("环绕盾牌")] public bool SurroundShield;
        /// <summary>
        /// SurroundShieldFx is spawned once, on use, under Owner.transform.
        /// </summary>
        [Header("环绕盾牌Fx")] [MMCondition("SurroundShield", true)] public GameObject SurroundShieldFx;
        
        [Header("免费遗物奖励")] public bool FreeArtifactReward;
        [MMCondition("FreeArtifactReward", true)] public float FreeArtifactRewardRatio;
        
        [Header("身后扇形弹幕")] public bool BackwardSectorBullet;
        [MMCondition("BackwardSectorBullet", true)] public float BackwardSectorBulletRatio;
        [Header("身前扇形弹幕")] public bool ForwardSectorBullet;
        [MMCondition("ForwardSectorBullet", true)] public float ForwardSectorBulletRatio;
        
        [Header("高效狩猎")] public bool ExtraCoin;
        /// <summary>
        /// ExtraCoinCount is added to the total, so two artifacts with 2 and 3 raise it by 5.
        /// </summary>
        [MMCondition("ExtraCoin", true)] public int ExtraCoinCount;

        [Header("探索仪器")] public bool ExploreInstrument;
        /// <summary>
        /// ExploreInstrumentRatio accumulates the same way.
        /// </summary>
        [MMCondition("ExploreInstrument", true)] public float ExploreInstrumentRatio;
        
        [Header("热血弹夹-受伤补满主手武器子弹")] public bool OnHitFillAmmo;
        /// <summary>
        /// TriggerArtifact compares this ratio against a uniform roll in 0 to 1. For example, 0.25
        /// refills on about a quarter of hits. It is also added to the CharacterArtifact total on
        /// use.
        /// </summary>
        [MMCondition("OnHitFillAmmo",true)] public float OnHitFillAmmoRatio;
        [Header("冷血弹夹-清理完房间后补满主手武器子弹")] public bool OnClearRoomFillAmmo;
        /// <summary>
        /// The room-clear ratio is a chance in the same 0 to 1 form, rolled by TriggerArtifact when
        /// a room is cleared.
        /// </summary>
        [MMCondition("OnClearRoomFillAmmo",true)] public float OnClearRoomFillAmmoRatio;
        
        [Header("认真眼镜-受伤后本房间内+伤害")] public bool OnHitAddDamage;
        /// <summary>
        /// On hit, TriggerArtifact writes this ratio into CharacterHandleWeapon.DamageCausedRatio,
        /// and a room clear sets it back to 0.
        /// </summary>
        [MMCondition("OnHitAddDamage",true)] public float OnHitAddDamageRatio;

        [Header("战术指南-破坏物获得材料")] public bool TacticalGuide;
        /// <summary>
        /// TacticalGuideRatio is added to the CharacterArtifact total on use, like the other
        /// accumulated ratios.
        /// </summary>
        [MMCondition("TacticalGuide",true)] public float TacticalGuideRatio;
        
        [Header("反应装甲-受伤后发射弹幕")] public bool ReactiveArmor;
        /// <summary>
        /// This is the number of evenly spaced projectiles spawned per hit; 0 spawns none.
        /// </summary>
        [MMCondition("ReactiveArmor",true)] public int ReactiveArmorBulletCount;
        [Header("反应装甲Fx")] [MMCondition("ReactiveArmor",true)] public GameObject ReactiveArmorFx;
        /// <summary>
        /// This damage value is handed to each spawned projectile effect. It has no MMCondition, so
        /// it is always visible.
        /// </summary>
        public int ReactiveArmorDamage;

        #endregion

        /// <summary>
        /// Changes the shared totals in place and keeps no record of what it added. Each call
        /// stacks on top of earlier ones, so calling it again for the same artifact applies
        /// everything again.
        /// </summary>
        public override void CaseArtifactUse()
        {
            // The global totals change first, whatever the Contain flags say.
            CharacterArtifact.Damage += Damage;
            CharacterArtifact.AttackSpeed += AttackSpeed;
            CharacterArtifact.ReloadTime += ReloadTime;
            CharacterArtifact.MovementSpeed += MovementSpeed;
            CharacterArtifact.BulletSpeed += BulletSpeed;
            CharacterArtifact.CriticalRate += CriticalRate;
            CharacterArtifact.CriticalDamageRate += CriticalDamageRate;
            CharacterArtifact.MagazineSize += MagazineSize;
            CharacterArtifact.Spread += Spread;
            CharacterArtifact.KnockbackForce += KnockbackForce;
            // Each per-weapon list needs at least 11 entries, because slots up to index 10 are
            // written.
            if (ContainPistol)
            {
                CharacterArtifact.DamageList[0] += Damage;
                CharacterArtifact.AttackSpeedList[0] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[0] += ReloadTime;
                CharacterArtifact.MovementSpeedList[0] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[0] += BulletSpeed;
                CharacterArtifact.CriticalRateList[0] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[0] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[0] += MagazineSize;
                CharacterArtifact.SpreadList[0] += Spread;
                CharacterArtifact.KnockbackForceList[0] += KnockbackForce;
            }
            
            if (ContainLaserBurst)
            {
                CharacterArtifact.DamageList[1] += Damage;
                CharacterArtifact.AttackSpeedList[1] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[1] += ReloadTime;
                CharacterArtifact.MovementSpeedList[1] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[1] += BulletSpeed;
                CharacterArtifact.CriticalRateList[1] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[1] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[1] += MagazineSize;
                CharacterArtifact.SpreadList[1] += Spread;
                CharacterArtifact.KnockbackForceList[1] += KnockbackForce;
            }
            
            if (ContainMachineGun)
            {
                CharacterArtifact.DamageList[2] += Damage;
                CharacterArtifact.AttackSpeedList[2] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[2] += ReloadTime;
                CharacterArtifact.MovementSpeedList[2] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[2] += BulletSpeed;
                CharacterArtifact.CriticalRateList[2] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[2] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[2] += MagazineSize;
                CharacterArtifact.SpreadList[2] += Spread;
                CharacterArtifact.KnockbackForceList[2] += KnockbackForce;            
            }

            if (ContainRifle)
            {
                CharacterArtifact.DamageList[3] += Damage;
                CharacterArtifact.AttackSpeedList[3] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[3] += ReloadTime;
                CharacterArtifact.MovementSpeedList[3] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[3] += BulletSpeed;
                CharacterArtifact.CriticalRateList[3] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[3] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[3] += MagazineSize;
                CharacterArtifact.SpreadList[3] += Spread;
                CharacterArtifact.KnockbackForceList[3] += KnockbackForce;                
            }

            if (ContainShotGun)
            {
                CharacterArtifact.DamageList[4] += Damage;
                CharacterArtifact.AttackSpeedList[4] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[4] += ReloadTime;
                CharacterArtifact.MovementSpeedList[4] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[4] += BulletSpeed;
                CharacterArtifact.CriticalRateList[4] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[4] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[4] += MagazineSize;
                CharacterArtifact.SpreadList[4] += Spread;
                CharacterArtifact.KnockbackForceList[4] += KnockbackForce;                
            }

            if (ContainSniperRifle)
            {
                CharacterArtifact.DamageList[5] += Damage;
                CharacterArtifact.AttackSpeedList[5] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[5] += ReloadTime;
                CharacterArtifact.MovementSpeedList[5] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[5] += BulletSpeed;
                CharacterArtifact.CriticalRateList[5] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[5] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[5] += MagazineSize;
                CharacterArtifact.SpreadList[5] += Spread;
                CharacterArtifact.KnockbackForceList[5] += KnockbackForce;                
            }

            if (ContainGrenadeGun)
            {
                CharacterArtifact.DamageList[6] += Damage;
                CharacterArtifact.AttackSpeedList[6] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[6] += ReloadTime;
                CharacterArtifact.MovementSpeedList[6] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[6] += BulletSpeed;
                CharacterArtifact.CriticalRateList[6] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[6] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[6] += MagazineSize;
                CharacterArtifact.SpreadList[6] += Spread;
                CharacterArtifact.KnockbackForceList[6] += KnockbackForce;                
                // The grenade fire values sit inside the grenade branch, so an artifact with
                // ContainGrenadeGun unticked never grants them.
                CharacterArtifact.GrenadeGunFireDamage += GrenadeGunFireDamage;
                CharacterArtifact.GrenadeGunFireTime += GrenadeGunFireTime;
            }

            if (ContainHeavyMachineGun)
            {
                CharacterArtifact.DamageList[7] += Damage;
                CharacterArtifact.AttackSpeedList[7] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[7] += ReloadTime;
                CharacterArtifact.MovementSpeedList[7] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[7] += BulletSpeed;
                CharacterArtifact.CriticalRateList[7] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[7] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[7] += MagazineSize;
                CharacterArtifact.SpreadList[7] += Spread;
                CharacterArtifact.KnockbackForceList[7] += KnockbackForce;                
            }

            if (ContainLaserContinuous)
            {
                CharacterArtifact.DamageList[8] += Damage;
                CharacterArtifact.AttackSpeedList[8] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[8] += ReloadTime;
                CharacterArtifact.MovementSpeedList[8] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[8] += BulletSpeed;
                CharacterArtifact.CriticalRateList[8] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[8] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[8] += MagazineSize;
                CharacterArtifact.SpreadList[8] += Spread;
                CharacterArtifact.KnockbackForceList[8] += KnockbackForce;                
            }

            if (ContainRPG)
            {
                CharacterArtifact.DamageList[9] += Damage;
                CharacterArtifact.AttackSpeedList[9] += AttackSpeed;
                CharacterArtifact.ReloadTimeList[9] += ReloadTime;
                CharacterArtifact.MovementSpeedList[9] += MovementSpeed;
                CharacterArtifact.BulletSpeedList[9] += BulletSpeed;
                CharacterArtifact.CriticalRateList[9] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[9] += CriticalDamageRate;
                CharacterArtifact.MagazineSizeList[9] += MagazineSize;
                CharacterArtifact.SpreadList[9] += Spread;
                CharacterArtifact.KnockbackForceList[9] += KnockbackForce;                
            }

            if (ContainMelee)
            {
                CharacterArtifact.DamageList[10] += Damage;
                CharacterArtifact.AttackSpeedList[10] += AttackSpeed;
                CharacterArtifact.MovementSpeedList[10] += MovementSpeed;
                CharacterArtifact.CriticalRateList[10] += CriticalRate;
                CharacterArtifact.CriticalDamageRateList[10] += CriticalDamageRate;
                CharacterArtifact.KnockbackForceList[10] += KnockbackForce;                
            }
            // Each switch is assigned only when true, which keeps an effect enabled by an earlier
            // artifact from being cleared by a later one.
            if (Bandage)
            {
                CharacterArtifact.Bandage = Bandage;
            }
            if (BulletExplosion)
            {
                CharacterArtifact.BulletExplosion = BulletExplosion;
                CharacterArtifact.BulletExplosionDamage = BulletExplosionDamage;
            }
            if (Bounce)
            {
                CharacterArtifact.Bounce = Bounce;
                CharacterArtifact.BounceCount = BounceCount;
            }
            if (BigBullet)
            {
                CharacterArtifact.BigBullet = BigBullet;
                CharacterArtifact.BigBulletDamage = BigBulletDamage;
            }
            if (FlipBullet)
            {
                CharacterArtifact.FlipBullet = FlipBullet;
                CharacterArtifact.FlipBulletRatio = FlipBulletRatio;
            }
            if (FourDirectionsBullet)
            {
                CharacterArtifact.FourDirectionsBullet = FourDirectionsBullet;
                CharacterArtifact.FourDirectionsBulletRatio = FourDirectionsBulletRatio;
            }
            if (WrenchBullet)
            {
                CharacterArtifact.WrenchBullet = WrenchBullet;
                CharacterArtifact.WrenchBulletDamage = WrenchBulletDamage;
            }
            // Only the flag is shared. The shield's timing stays on this object.
            if (CapsuleShield)
            {
                CharacterArtifact.CapsuleShield = CapsuleShield;
            }
            if (IgnorePoison)
            {
                CharacterArtifact.IgnorePoison = IgnorePoison;
                CharacterArtifact.IgnorePoisonTime = IgnorePoisonTime;
            }
            if (IgnoreSlowDown)
            {
                CharacterArtifact.IgnoreSlowDown = IgnoreSlowDown;
                CharacterArtifact.IgnoreSlowDownTime = IgnoreSlowDownTime;
            }

            if (BallLightning)
            {
                CharacterArtifact.BallLightning = BallLightning;
                // The effect spawns on every use, so using the artifact again spawns another.
                FxManager.Get().SpawnFx(BallLightningFx, Owner);
            }

            if (SurroundShield)
            {
                CharacterArtifact.SurroundShield = SurroundShield;
                FxManager.Get().SpawnFx(SurroundShieldFx, Owner.transform);
            }

            if (FreeArtifactReward)
            {
                CharacterArtifact.FreeArtifactReward = FreeArtifactReward;
                CharacterArtifact.FreeArtifactRewardRatio = FreeArtifactRewardRatio;
            }

            if (BackwardSectorBullet)
            {
                CharacterArtifact.BackwardSectorBullet = BackwardSectorBullet;
                CharacterArtifact.BackwardSectorBulletRatio = BackwardSectorBulletRatio;
            }

            if (ForwardSectorBullet)
            {
                CharacterArtifact.ForwardSectorBullet = ForwardSectorBullet;
                CharacterArtifact.ForwardSectorBulletRatio = ForwardSectorBulletRatio;
            }

            if (EliteEnemy)
            {
                CharacterArtifact.EliteEnemy = EliteEnemy;
            }

            // The current weapon refreshes only after every stat total above has changed, so it
            // reads the new values. The Unity object check skips this when nothing is held.
            if (CharacterHandleWeapon.CurrentWeapon)
            {
                CharacterHandleWeapon.CurrentWeapon.UpdateArtifact();
                CharacterHandleWeapon.CurrentWeapon.UpdateDamageCaused();
            }

            // The gate covers only the one-shot gains in this block; the modifiers and switches
            // above are applied whether or not it is set.
            if (ArtifactManager.NeedUpdateProperty)
            {
                // Order: armor, maximum health, health, refill to max, ammo, refill ammo, coins.
                // The refills come after the raises so they include them.
                if (Shield != 0)
                {
                    Health.GetArmor((int)Shield);
                }
                if (HPMax != 0)
                {
                    Health.AddMaximumHealth((int)HPMax);   
                }
                if (HP != 0)
                {
                    Health.AddHealth((int)HP);
                }
                if (AddHPToMax)
                {
                    Health.ResetHealthToMaxHealth();   
                }
                if (Ammo != 0 && CharacterHandleWeapon.CurrentWeapon)
                {
                    // FillAmmo receives Ammo as its amount for the weapon held at this moment; a
                    // weapon equipped later gets nothing.
                    CharacterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmo(Ammo);
                }
                if (AddAmmoToMax && CharacterHandleWeapon.CurrentWeapon)
                {
                    CharacterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmoToFull();   
                }
                if (Coin != 0)
                {
                    // The coin item is loaded from Resources each time and supplies the target
                    // inventory name for the Pick event.
                    InventoryItem goldItem = Resources.Load<InventoryItem>("Data/data_item_coin");
                    MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, goldItem.TargetInventoryName, goldItem, Coin, 0);
                }
            }

            // CoinDrop and ShopDiscount sit outside the gate, so they are set on every use.
            if (CoinDrop != 0)
            {
                Inventory.CoinDrop = CoinDrop;
            }
            if (ShopDiscount != 0)
            {
                CharacterArtifact.ShopDiscount = ShopDiscount;
            }

            // ExtraCoin and the ratio-based effects below add their values rather than assign
            // them, so they stack across artifacts.
            if (ExtraCoin)
            {
                CharacterArtifact.ExtraCoin = ExtraCoin;
                CharacterArtifact.ExtraCoinCount += ExtraCoinCount;
            }

            if (ExploreInstrument)
            {
                CharacterArtifact.ExploreInstrument = ExploreInstrument;
                CharacterArtifact.ExploreInstrumentRatio += ExploreInstrumentRatio;
            }

            if (OnHitFillAmmo)
            {
                CharacterArtifact.OnHitFillAmmo = OnHitFillAmmo;
                CharacterArtifact.OnHitFillAmmoRatio += OnHitFillAmmoRatio;
            }

            if (OnClearRoomFillAmmo)
            {
                CharacterArtifact.OnClearRoomFillAmmo = OnClearRoomFillAmmo;
                CharacterArtifact.OnClearRoomFillAmmoRatio += OnClearRoomFillAmmoRatio;
            }

            if (OnHitAddDamage)
            {
                CharacterArtifact.OnHitAddDamage = OnHitAddDamage;
                CharacterArtifact.OnHitAddDamageRatio += OnHitAddDamageRatio;
            }

            if (TacticalGuide)
            {
                CharacterArtifact.TacticalGuide = TacticalGuide;
                CharacterArtifact.TacticalGuideRatio += TacticalGuideRatio;
            }

            // The reactive armor count and damage are overwritten, so the last artifact used
            // decides them.
            if (ReactiveArmor)
            {
                CharacterArtifact.ReactiveArmor = ReactiveArmor;
                CharacterArtifact.ReactiveArmorBulletCount = ReactiveArmorBulletCount;
                CharacterArtifact.ReactiveArmorDamage = ReactiveArmorDamage;
            }
        }
    }
}
