/*
 * Extends the passive artifact with reactions to the owner's hit and room-clear events, plus a
 * per-frame countdown for the capsule shield. Initialization subscribes OnHitTrigger and
 * OnClearRoomTrigger to CharacterArtifact, and CaseArtifactStop removes them; the two must pair,
 * or the handlers run more than once per event. OnHitTrigger starts the shield and Update counts
 * it down, and both share its timer state.
 */
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class TriggerArtifact : PassiveArtifact
    {
        public override void Initialization()
        {
            base.Initialization();
            CharacterArtifact.OnHitTrigger += OnHitTrigger;
            CharacterArtifact.OnClearRoomTrigger += OnClearRoomTrigger;
        }

        public override void CaseArtifactUse()
        {
            base.CaseArtifactUse();
        }
        public override void CaseArtifactStop()
        {
            CharacterArtifact.OnHitTrigger -= OnHitTrigger;
            CharacterArtifact.OnClearRoomTrigger -= OnClearRoomTrigger;
        }
        
        public virtual void OnHitTrigger()
        {
            if (OnHitCoinDrop)
            {
                // Random.Range with ints excludes the maximum, so the roll is 0 or 1, giving 5 or
                // 10 coins at even odds.
                MMSingleton<LevelManager>.Instance.SpawnCoinReward(Random.Range(0,2)==0?5:10,Owner.transform.position);
            }
            // A hit starts a new shield only when none is active and the cooldown has run out.
            if (CapsuleShield && !CapsuleShieldIsTriggering && CapsuleShieldCdTimer <= 0)
            {
                CapsuleShieldIsTriggering = true;
                CapsuleShieldTimer = CapsuleShieldTime;
                FxManager.Get().SpawnFx(CapsuleShieldFx, Owner.transform);
                Health.DamageDisabled();
            }
            if (OnHitFillAmmo && Random.Range(0f,1f)<OnHitFillAmmoRatio)
            {
                // The refill adds one round, and only when no melee weapon is held.
                if (CharacterHandleWeapon.CurrentMeleeWeapon==null)
                    CharacterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmo(1);
            }

            if (OnHitAddDamage)
            {
                CharacterHandleWeapon.DamageCausedRatio = OnHitAddDamageRatio;
            }

            if (ReactiveArmor)
            {
                // The bullets are spread evenly around the circle. For example, 8 bullets gives
                // 45°, at 0, 45, …, 315°, spawned one unit above the owner.
                float angle = 360f / ReactiveArmorBulletCount;
                Vector3 Origin = Owner.transform.position + Vector3.up;
                for (int i = 0; i < ReactiveArmorBulletCount; i++)
                {
                    FxManager.Get().SpawnFx(ReactiveArmorFx, Origin, Vector3.forward * i * angle, Vector3.one, ReactiveArmorDamage, 0f, Owner);
                }
            }
        }
        
        public virtual void OnClearRoomTrigger()
        {
            if (OnClearRoomFillAmmo && Random.Range(0f,1f)<OnClearRoomFillAmmoRatio)
            {
                if (CharacterHandleWeapon.CurrentMeleeWeapon==null)
                    CharacterHandleWeapon.CurrentWeapon.WeaponAmmo.FillAmmo(1);
            }
            
            if (OnHitAddDamage)
            {
                // Clearing a room drops the hit bonus back to 0.
                CharacterHandleWeapon.DamageCausedRatio = 0;
            }
        }

        public virtual void OnAttackTrigger()
        {
        }

        public virtual void OnKillEnemyTrigger()
        {
        }

        public virtual void OnDieTrigger()
        {
        }
        
        /// <summary>
        /// While the shield is active, damage is disabled again every frame. At expiry damage is
        /// enabled and the cooldown starts, so the default is 5 s of protection and then 10 s
        /// before a hit can raise the shield again.
        /// </summary>
        void Update()
        {
            if (CapsuleShield)
            {
                if (CapsuleShieldTimer > 0)
                {
                    
                    CapsuleShieldTimer -= Time.deltaTime;
                    Health.DamageDisabled();
                    
                    if (CapsuleShieldTimer <= 0)
                    {
                        CapsuleShieldIsTriggering = false;
                        Health.DamageEnabled();
                        CapsuleShieldCdTimer = CapsuleShieldCdTime;
                    }
                }
                if(CapsuleShieldCdTimer>0)
                {
                    CapsuleShieldCdTimer -= Time.deltaTime;
                }
            }
        }
    }
}
