/*
 * Applies a terrain debuff while the controller reports the character over a hole tile. The debuff
 * kind is picked per scene by InitializationSpecialTerrain. On entry it spawns a matching effect
 * and may change MovementSpeedRatio: mud, moon and seabed lower it by 0.4, and snow raises it by
 * 0.6. Fire and poison deal repeated damage instead. After the character leaves, a grace timer
 * runs out before the effect is hidden and the speed change is reversed. Artifact immunity timers
 * can hold off the slow and poison effects for a while after entry.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Serialization;

namespace MoreMountains.TopDownEngine
{
    [MMHiddenProperties("AbilityStartFeedbacks")]
    [RequireComponent(typeof(TopDownController2D))]
    [AddComponentMenu("TopDown Engine/Character/Abilities/Character Debuff 2D")]
    public class CharacterDebuff2D : CharacterAbility
    {
        /// <summary>
        /// Read-only in the inspector; InitializationSpecialTerrain assigns it, otherwise the
        /// serialized value stays.
        /// </summary>
        [MMReadOnly] public DebuffType DebuffType;
    
        [Header("Prefab")] public GameObject Fx_SpecialTerrain_Fire;
        public GameObject Fx_SpecialTerrain_Mud;
        public GameObject Fx_SpecialTerrain_Poison;
        public GameObject Fx_SpecialTerrain_Snow;
        public GameObject Fx_SpecialTerrain_Moon;
        public GameObject Fx_SpecialTerrain_Seabed;

        /// <summary>
        /// Together with fxBase this gates the entry branch, so the effect and speed change are
        /// applied once per stay rather than every update.
        /// </summary>
        private bool isOnTerrain;
        private FxBase fxBase;

        private float delayDamageTimer;
        /// <summary>
        /// Damage interval in seconds; at 2 damage per tick this is 8 damage per second on fire or
        /// poison.
        /// </summary>
        private float delayDamageTime = 0.25f;

        private float delayDestroyTimer;
        /// <summary>
        /// Grace period after leaving before the effect hides and speed is restored;
        /// InitializationSpecialTerrain overwrites it per terrain.
        /// </summary>
        private float delayDestroyTime = 2f;

        
        /// <summary>
        /// Immunity countdowns that only tick while over the terrain before the effect applies, and
        /// are refilled from the artifact while off it.
        /// </summary>
        private float IgnorePoisonTimer;
        private float IgnoreSlowDownTimer;
        
        private CharacterDash2D CharacterDash2D;

        protected override void Initialization()
        {
            base.Initialization();
            // Cached so CheckForSpecialTerrain can skip the whole check while a dash is running.
            CharacterDash2D = GetComponent<CharacterDash2D>();
        }

        public void InitializationSpecialTerrain()
        {
            if (LoadingManager.Get().curSceneName.Equals(Scene.scene_game.ToString()))
            {
                // The scene index is shifted by one before matching, so CurrentScene 2 becomes
                // case 3 and picks Fire with a 2-second grace period. Results outside 1 to 10
                // leave both DebuffType and delayDestroyTime unchanged.
                switch (MMSingleton<TilemapManager>.Instance.CurrentScene + 1)
                {
                    case 3:
                    case 7:
                    case 8:
                        DebuffType = DebuffType.DebuffType_Fire;
                        delayDestroyTime = 2f;
                        break;
                    case 1:
                    case 4:
                        DebuffType = DebuffType.DebuffType_Mud;
                        delayDestroyTime = 1f;
                        break;
                    case 6:
                        DebuffType = DebuffType.DebuffType_Snow;
                        delayDestroyTime = 1f;
                        break;
                    case 9:
                        DebuffType = DebuffType.DebuffType_Moon;
                        delayDestroyTime = 1f;
                        break;
                    case 10:
                        DebuffType = DebuffType.DebuffType_Seabed;
                        delayDestroyTime = 1f;
                        break;
                    case 2:
                    case 5:
                        DebuffType = DebuffType.DebuffType_Poison;
                        delayDestroyTime = 2f;
                        break;
                }
            }
            else if (LoadingManager.Get().curSceneName.Equals(Scene.scene_guide.ToString()))
            {
                // Only the type is set here; delayDestroyTime keeps whatever value it already had.
                DebuffType = DebuffType.DebuffType_Mud;
            }
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            CheckForSpecialTerrain();
        }

        protected virtual void CheckForSpecialTerrain()
        {
            if (_character.ConditionState.CurrentState != CharacterStates.CharacterConditions.Normal)
                return;
            
            // Returning here freezes every timer during a dash, so nothing is applied or removed
            // until the dash ends.
            if (CharacterDash2D._dashing)
                return;
            
            
            if (_controller2D.OverHole)
            {
                // Because fxBase survives the grace period after leaving, stepping back on within
                // it does not respawn the effect or apply the speed change a second time.
                if (!isOnTerrain && !fxBase)
                {
                    switch (DebuffType)
                    {
                        case DebuffType.DebuffType_Fire:
                            isOnTerrain = true;
                            fxBase = FxManager.Get()
                                .SpawnFx(Fx_SpecialTerrain_Fire, transform);
                            break;

                        case DebuffType.DebuffType_Mud:
                            // The slow only applies once the immunity timer reaches zero. For
                            // example, with IgnoreSlowDownTime 3 the character must stand on mud
                            // for 3 seconds first. Until then isOnTerrain stays false, so this
                            // branch repeats every update.
                            IgnoreSlowDownTimer -= Time.deltaTime;
                            if (IgnoreSlowDownTimer <= 0f)
                            {
                                isOnTerrain = true;
                                fxBase = FxManager.Get()
                                    .SpawnFx(Fx_SpecialTerrain_Mud, transform);
                                _characterMovement.MovementSpeedRatio -= 0.4f;
                            }
                            break;

                        case DebuffType.DebuffType_Poison:
                            IgnorePoisonTimer -= Time.deltaTime;
                            // Refilling the damage timer every update while immunity is pending
                            // keeps the tick below from ever reaching zero, so poison deals no
                            // damage until its effect applies.
                            delayDamageTimer = delayDamageTime;
                            if (IgnorePoisonTimer <= 0f)
                            {
                                isOnTerrain = true;
                                fxBase = FxManager.Get()
                                    .SpawnFx(Fx_SpecialTerrain_Poison, transform);
                            }
                            break;

                        case DebuffType.DebuffType_Snow:
                            isOnTerrain = true;
                            fxBase = FxManager.Get()
                                .SpawnFx(Fx_SpecialTerrain_Snow, transform);
                            _characterMovement.MovementSpeedRatio += 0.6f;
                            break;
                        case DebuffType.DebuffType_Moon:
                            IgnoreSlowDownTimer -= Time.deltaTime;
                            if (IgnoreSlowDownTimer <= 0f)
                            {
                                isOnTerrain = true;
                                fxBase = FxManager.Get()
                                    .SpawnFx(Fx_SpecialTerrain_Moon, transform);
                                _characterMovement.MovementSpeedRatio -= 0.4f;
                            }
                            break;
                        case DebuffType.DebuffType_Seabed:
                            IgnoreSlowDownTimer -= Time.deltaTime;
                            if (IgnoreSlowDownTimer <= 0f)
                            {
                                isOnTerrain = true;
                                fxBase = FxManager.Get()
                                    .SpawnFx(Fx_SpecialTerrain_Seabed, transform);
                                _characterMovement.MovementSpeedRatio -= 0.4f;
                            }
                            break;
                    }
                }

                // Fire and poison tick here whenever the character is over the terrain. After
                // entry the first tick comes one full interval later, because the timer was
                // refilled while off the terrain.
                if (DebuffType == DebuffType.DebuffType_Fire || DebuffType == DebuffType.DebuffType_Poison)
                {
                    delayDamageTimer -= Time.deltaTime;
                    if (delayDamageTimer <= 0f)
                    {
                        _health.Damage(2, null, 0.5f, 0.5f, false, false, false, false, false);
                        delayDamageTimer =   delayDamageTime;
                    }

                    
                }



                // Refilled every update while on the terrain, so the grace countdown only starts
                // once the character leaves.
                delayDestroyTimer = delayDestroyTime;
            }
            else
            {
                // The flag clears at once, but the effect and speed change stay until the grace
                // timer expires.
                isOnTerrain = false;
                if (delayDestroyTimer > 0f)
                {
                    delayDestroyTimer -= Time.deltaTime;
                    if (delayDestroyTimer <= 0f)
                    {
                        if (fxBase)
                        {
                            // The reference is dropped so the entry branch can run again on the
                            // next visit.
                            fxBase.OnHide(true);
                            fxBase = null;
                        }

                        // Adds 0.4 back for the slowing types and removes the 0.6 snow boost.
                        switch (DebuffType)
                        {
                            case DebuffType.DebuffType_Mud:
                            case DebuffType.DebuffType_Moon:
                            case DebuffType.DebuffType_Seabed:
                                _characterMovement.MovementSpeedRatio += 0.4f;
                                break;
                            case DebuffType.DebuffType_Snow:
                                _characterMovement.MovementSpeedRatio -= 0.6f;
                                break;
                        }
                    }
                }

                // Refilling these each update off the terrain means immunity always counts from
                // the moment of entry. Without the artifact flag a timer keeps its old value,
                // which is zero or less once used up, so the effect applies at once.
                switch (DebuffType)
                {
                    case DebuffType.DebuffType_Mud:
                    case DebuffType.DebuffType_Moon:
                    case DebuffType.DebuffType_Seabed:
                        if (_character.CharacterArtifact.IgnoreSlowDown)
                        {
                            IgnoreSlowDownTimer = _character.CharacterArtifact.IgnoreSlowDownTime;
                        }
                        break;
                    
                    case DebuffType.DebuffType_Poison:
                        if (_character.CharacterArtifact.IgnorePoison)
                        {
                            IgnorePoisonTimer = _character.CharacterArtifact.IgnorePoisonTime;
                        }
                        break;
                }

                // Restores a full interval so damage never lands on the very first update of a new
                // visit.
                delayDamageTimer = delayDamageTime;
            }

        }
    }
}
