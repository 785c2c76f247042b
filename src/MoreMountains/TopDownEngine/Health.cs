/*
 * Tracks health and armor for a player, enemy, boss or destructible object, applies incoming hits,
 * and runs the death, revive and removal sequences. Start calls Initialization, which caches
 * sibling components and sets starting health by role: bosses and main-game AI scale InitialHealth
 * by difficulty, level and world, the player reloads values saved through ES3 (treating -1 as no
 * saved value), and anything else takes InitialHealth. Damage filters hits through invulnerability
 * and skill flags, spends armor before health, updates the UI, and calls Kill at zero. Kill grants
 * the killer's perks and rewards, shuts off collisions and controllers, then calls DestroyObject
 * at once or after DelayBeforeDestruction. The Invulnerable flag is shared state set by
 * DamageDisabled and cleared by DamageEnabled, either directly or through timed calls.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using MoreMountains.Feedbacks;
using Pathfinding;


namespace MoreMountains.TopDownEngine

{
    
    
	/// <summary>
	/// Add this component to an object and it'll have health, will be able to get damaged and potentially die.
	/// </summary>
	[AddComponentMenu("TopDown Engine/Character/Core/Health")]
	public class Health : MonoBehaviour 
    {
		/// <summary>
		/// InitialHealth is the unscaled base. OnEnable resets CurrentHealth to it on every
		/// activation, and Initialization then scales it for AI or replaces it with saved data for
		/// the player.
		/// </summary>
		[Header("Health")]
		[MMInformation("Add this component to an object and it'll have health, " +
                        "will be able to get damaged and potentially die.",
                        MoreMountains.Tools.MMInformationAttribute.InformationType.Info,false)]
//		生命值
		public int InitialHealth = 10; 
		/// <summary>
		/// For AI objects Initialization overwrites this so it equals the scaled starting health;
		/// for the player it comes from ES3 or from the same sum used for starting health.
		/// </summary>
		public int MaximumHealth = 10;
		/// <summary>
		/// Also serves as the player's armor cap: Initialization replaces it with the saved
		/// "MaximumArmor", and Save and Revive write it back under that key.
		/// </summary>
		public int InitialArmor = 10;
		public int MaximumArmor = 999;
		/// <summary>
		/// Compared against Random.Range(0,100), which returns 0..99, using &lt;=. A value of 5
		/// therefore succeeds on 0..5, which is six outcomes in a hundred.
		/// </summary>
		public int VampireAdd2HealthRatio = 5;
		public int VampireAdd1HealthRatio = 10;
		
		[Header("Death")]
		[MMInformation("Here you can set an effect to instantiate when the object dies, a force to apply to it " +
                        "(topdown controller required), how many points to add to the game score, if the device should " +
                        "vibrate (only works on iOS and Android), and where the character should respawn " +
                        "(for non-player characters only).",MoreMountains.Tools.MMInformationAttribute.InformationType.Info,false)]
		public bool DestroyOnDeath = true;
		/// <summary>
		/// Read by Kill and SelfDestruction. DisableCollisionsOnDeath also decides whether OnEnable
		/// turns the 2D collider back on.
		/// </summary>
		public bool DisableControllerOnDeath = true;
		public bool DisableModelOnDeath = true;
		public bool DisableCollisionsOnDeath = true; 
//		可将模型设置为 model,则角色的模型部分隐藏；
		public GameObject Model;
//		可将当前的正在的 health 传递出去；
		public int CurrentHealth; 
		/// <summary>
		/// In Damage each point absorbs one whole hit, whatever its size.
		/// </summary>
		public int CurrentArmor; 
		/// <summary>
		/// Set by DamageDisabled and cleared by DamageEnabled. ForceInvulnerable blocks damage the
		/// same way, but nothing in this class changes it.
		/// </summary>
		[MMReadOnly] 
		public bool Invulnerable = false;
		[MMReadOnly]
		public bool ForceInvulnerable = false;
		
		/// <summary>
		/// Seconds after OnEnable during which Damage is ignored. A named Invoke of DamageEnabled
		/// ends the period.
		/// </summary>
		public float SpawnInvulnerableTime = 0f ;
		public MMFeedbacks SpawnMMFeedbacks;
		
		[Header("Damage")]
		[MMInformation("Here you can specify an effect and a sound FX to instantiate when the object gets damaged, " +
		               "and also how long the object should flicker when hit (only works for sprites).",
			               MoreMountains.Tools.MMInformationAttribute.InformationType.Info,false)]
		public bool ImmuneToKnockback = false;
//		可设置受伤时的反馈；
		public MMFeedbacks DamageMMFeedbacks;
		/// <summary>
		/// Effect spawned for AI-driven objects to show the damage value after armor. A hit
		/// absorbed by armor therefore shows 0.
		/// </summary>
		public GameObject DamageNumber;
		/// <summary>
		/// Spawned only when an armor point absorbs a hit and the object survives it.
		/// </summary>
		public GameObject TakeDamageArmor;
		
		[Header("Artifact")]
        public GameObject Artifact09Explosion;//秘法书爆炸
		
		[Header("Skill")]
		[MMReadOnly]
		public bool IngoreMeleeAttack;
		[MMReadOnly]
		public bool IngoreRangedAttack ;
		public GameObject BlackDragonWaveSmoke;
		[MMReadOnly]
		public bool Vulnerable;
		[MMReadOnly]
		public bool Vampire;
		public GameObject VampireFx;

		[MMReadOnly]
		public bool BountyHunter;
		public GameObject BountyHunterFx;
		
		[MMReadOnly]
		public bool FireRune;
		public GameObject FireRuneFx;
		
		[MMReadOnly]
		public bool IceRune;
		public GameObject IceRuneFx;
		
		[MMReadOnly]
		public bool UniformDamage;
		
		/// <summary>
		/// Seconds between Kill or SelfDestruction and DestroyObject. A value of 0 or less removes
		/// the object at once.
		/// </summary>
		public float DelayBeforeDestruction = 0.5f ;
		public int PointsWhenDestroyed;
//		可设置角色死亡位置
		public bool ResetInitialLocation;
		public bool RespawnAtInitialLocation;
//		赞同继承，敌人死亡后，是否需要刷新另一个小怪
		public bool NeedDestroy;
		/// <summary>
		/// In the main game scene, an enemy's Kill spawns ChildCount copies of Child at its death
		/// position, raising an "AddEnemy" event before each one.
		/// </summary>
		public Character Child;
		public int ChildCount;
		/// a list of feedbacks to play when the character dies
//		可设置死亡时，特效；速度；
		public MMFeedbacks DeathMMFeedbacks;
		
		[Header("Loot")]
		public GameObject[] Loot;
		/// <summary>
		/// Parallel to Loot and must be at least as long. Kill makes one roll in 0..1 and drops the
		/// first entry whose ratio exceeds it, so at most one item drops. Example: ratios {0.1,
		/// 0.5} and a roll of 0.3 skip index 0 and drop index 1.
		/// </summary>
		public float[] LootDropRatio;

		/// <summary>
		/// OnHit fires only when a hit not absorbed by armor leaves the object alive. OnDeath fires
		/// from Kill and SelfDestruction, OnRevive from Revive.
		/// </summary>
		public delegate void OnHitDelegate();
		public OnHitDelegate OnHit;
		public delegate void OnDeathDelegate();
		public OnDeathDelegate OnDeath;
		public delegate void OnReviveDelegate();
		public OnReviveDelegate OnRevive;
		
		[MMReadOnly]
		public Character _character;
		/// <summary>
		/// Local position recorded in Awake. OnEnable restores it as a local position when
		/// ResetInitialLocation is set, while Revive assigns it as a world position.
		/// </summary>
		protected Vector3 _initialPosition;
		protected Renderer _renderer;
		protected AIBrain _aiBrain;
		protected TopDownController _controller;
		protected MMHealthBar _healthBar;
		protected Collider2D _collider2D;
//		增加 Collider 属性；
		protected Collider _collider3D;
		/// <summary>
		/// Collider on an optional child named "Collider". OnEnable enables it and
		/// PreSelfDestruction disables it; Kill leaves it alone.
		/// </summary>
		protected Collider2D _collider2DTouch;
		protected CharacterController _characterController;
		protected DamageOnTouch _damageOnTouch;
		/// <summary>
		/// Set once Initialization has cached components. Revive does nothing until then.
		/// </summary>
		protected bool _initialized = false;
		protected AutoRespawn _autoRespawn;
		protected Animator _animator;
		protected ND_VariaBULLET.ShotBase _shotBase;
		protected FxBase _fxBase;

		/// <summary>
		/// On awake, we initialize our health
		/// </summary>
		private void Awake()
		{
			// Awake runs before OnEnable, so the spawn placement is known before
			// ResetInitialLocation might use it.
			_initialPosition = this.transform.localPosition;
		}
		
		
		/// <summary>
		/// On Start(), we initialize our health
		/// </summary>
		protected virtual void Start()
		{
			// Unity runs OnEnable before Start on first activation. That first OnEnable sees
			// uncached components and sets InitialHealth, and Initialization here then overwrites
			// the health values.
			Initialization ();
		}
		/// <summary>
		/// Grabs useful components
		/// </summary>
		protected virtual void Initialization()
		{

			_character = this.gameObject.GetComponent<Character>();
			_aiBrain = this.gameObject.GetComponent<AIBrain> ();
			
			if (Model != null) 
			{
				Model.SetActive (true);
			}
			
			if (this.gameObject.MMGetComponentNoAlloc<Renderer> () != null) 
			{
				_renderer = this.gameObject.GetComponent<Renderer> ();
			}
			// A renderer under the character's model takes precedence over one on this object.
			if (_character != null && _character.CharacterModel != null && _character.CharacterModel.GetComponentInChildren<Renderer> () != null) 
			{
				_renderer = _character.CharacterModel.GetComponentInChildren<Renderer> ();
			}

			if (_character != null)
			{
				
				// The Character's animator is preferred; otherwise one on this object is used.
				if(_character.CharacterAnimator != null)
				{
					_animator = _character.CharacterAnimator;
				}
				else
				{
					_animator = this.gameObject.GetComponent<Animator> ();
				}

			}
			else
			{
				_animator = this.gameObject.GetComponent<Animator> ();
			}

			if(_animator != null)
			{
				// Silences warnings when the controller has no "Damage" or "Death" trigger.
				_animator.logWarnings = false;
			}
			_autoRespawn = this.GetComponent<AutoRespawn> ();
			_healthBar = this.GetComponent<MMHealthBar> ();
			_controller = this.GetComponent<TopDownController> ();
			_characterController = this.GetComponent<CharacterController> ();
			_collider2D = this.GetComponent <Collider2D> ();
			_collider3D = this.GetComponent <Collider> ();
			// The child named "Collider" is optional; without it _collider2DTouch stays null.
			if(transform.Find("Collider")) _collider2DTouch = transform.Find("Collider").GetComponent <Collider2D> ();
			_shotBase = this.gameObject.GetComponent<ND_VariaBULLET.ShotBase> ();
			
			_damageOnTouch = this.GetComponent<DamageOnTouch> ();
			_fxBase = this.gameObject.GetComponent<FxBase>();


			// Feedbacks are initialized here, before the spawn feedback plays at the end of this
			// method.
			if (DamageMMFeedbacks != null) 
			{
				DamageMMFeedbacks.Initialization ();
			}

			if (SpawnMMFeedbacks != null) 
			{
				SpawnMMFeedbacks.Initialization ();
			}

			if (DeathMMFeedbacks != null) 
			{
				DeathMMFeedbacks.Initialization ();
			}

			// Set before the health values are computed; Revive checks it before calling this
			// method again.
			_initialized = true;

			if(_aiBrain)
			{
				// Boss health is InitialHealth times HpRatio_GameMode unless the difficulty is
				// Easy, rounded up. With 100 and a ratio of 1.5 it would be 150. The UI is then
				// told the boss name and starting health.
				if (_aiBrain.IsBoss)
				{
					CurrentHealth = Mathf.CeilToInt(InitialHealth 
					                                * (GameManager.Instance.GameDifficulty == GameDifficulty.GameDifficulty_Easy ? 1 : GameConstants.HpRatio_GameMode));
					Singleton<UINotify>.Get().SendNotification(UIEvent.InitBossHp,_character.Data.Name,CurrentHealth);
				}
				else if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
				{
					CurrentHealth = Mathf.CeilToInt(InitialHealth 
					                                * (1 + (TilemapManager.Instance.CurrentTotalLevel - 1) * GameConstants.HpRatio_LevelIncrease 
					                                   + GameConstants.HpRatio_WorldIncrease[TilemapManager.Instance.CurrentWorld - 1])
					                                * (GameManager.Instance.GameDifficulty == GameDifficulty.GameDifficulty_Easy ? 1 : GameConstants.HpRatio_GameMode));
				}
				// Applies to every AI object, so its bar starts full.
				MaximumHealth = CurrentHealth;
			}
			else if (_character != null && _character.CharacterType == Character.CharacterTypes.Player && GameManager.IsGaming)
			{
				// Each ES3 key equal to -1 falls back to a fresh value in which ExtraHealth counts
				// double. With InitialHealth 10, ExtraHealth 1 and MaxHp 2, health starts at 14.
				CharacterData data = (CharacterData)_character.Data;
				CurrentHealth = ES3.Load<int>("CurrentHealth") == -1
					? InitialHealth + ES3.Load<int>("ExtraHealth") * 2 + data.MaxHp
					: ES3.Load<int>("CurrentHealth");
				MaximumHealth = ES3.Load<int>("MaximumHealth") == -1
					? MaximumHealth + ES3.Load<int>("ExtraHealth") * 2 + data.MaxHp
					: ES3.Load<int>("MaximumHealth");
				// InitialArmor is reassigned before CurrentArmor reads it, so the current-armor
				// fallback uses the loaded cap.
				InitialArmor =  ES3.Load<int>("MaximumArmor") == -1
					? InitialArmor + ES3.Load<int>("ExtraArmor")
					: ES3.Load<int>("MaximumArmor");
				CurrentArmor = ES3.Load<int>("CurrentArmor") == -1
					? InitialArmor
					: ES3.Load<int>("CurrentArmor");
				Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePlayerHp,CurrentHealth,MaximumHealth,CurrentArmor);
			}
			else
			{
				// Objects without an AIBrain that are not the playing player keep their inspector
				// MaximumHealth.
				CurrentHealth = InitialHealth;
			}
			
			// Clears any invulnerability before the bar is drawn without showing it.
			DamageEnabled();
			UpdateHealthBar (false);

			if(SpawnMMFeedbacks)
			{
				SpawnMMFeedbacks.PlayFeedbacks ();
			}
		}

		public void InitializationToElite()
		{
			// Scales whatever CurrentHealth holds, so it belongs after Initialization. The result
			// rounds up and becomes the new maximum.
			CurrentHealth = Mathf.CeilToInt(CurrentHealth * GameConstants.HpRatio_EliteEnemy);
			MaximumHealth = CurrentHealth;
		}
		
		/// <summary>
		/// On Enable, we initialize our collider and our renderer if we have one
		/// </summary>
		protected virtual void OnEnable()
		{
			// The scaled values from Initialization are applied only in Start, which runs once per
			// component; each activation here uses the unscaled base.
			CurrentHealth = InitialHealth;
			
			if (Model != null) 
			{
				Model.SetActive (true);
			}
			
			// The 2D collider comes back only when DisableCollisionsOnDeath is set, while the 3D
			// and touch colliders always do.
			if (_collider2D != null && DisableCollisionsOnDeath) 
			{
				_collider2D.enabled = true;
			}
			if (_collider3D != null) 
			{
				_collider3D.enabled = true;
			}
			if (_collider2DTouch != null) 
			{
				_collider2DTouch.enabled = true;
			}
			DamageEnabled();
			UpdateHealthBar (false);
			if (ResetInitialLocation) 
			{
				transform.localPosition = _initialPosition;
			}

			// The name-based Invoke calls the parameterless DamageEnabled overload.
			if (SpawnInvulnerableTime > 0) 
			{
				Invulnerable = true;
				Invoke ("DamageEnabled", SpawnInvulnerableTime);
			}
			
		}

		/// <summary>
		/// Call this when the object gets hurt
		/// </summary>
		/// <param name="damage">Damage.</param>
		/// <param name="instigator">Instigator.</param>
		/// <param name="flickerDuration">Flicker duration (should match the one of the layermanager's PlayerHitDamageAction).</param>
		/// <param name="invincibilityDuration">Invincibility duration (should match the one of the layermanager's PlayerHitDamageAction..</param>
		public virtual void Damage(int damage,GameObject instigator,float flickerDuration,float invincibilityDuration, bool isCritical,bool BlackDragonWave,bool isMeleeAttack,bool requireDamage = false,bool spikeDamage = false)
		{
			// if the object is invulnerable, we do nothing and exit
			if ((ForceInvulnerable) || (Invulnerable))			
			{
				return;
			}

//			死亡后不执行任何内容
			if (CurrentHealth <= 0 && InitialHealth != 0) 
			{
				// Objects whose InitialHealth is 0 are not filtered by this dead check.
				return;
			}

			// Applied before the role rules below, which can still replace the value.
			if (UniformDamage)
			{
				damage = 1;
			}

//			对敌我不同的判定，则成为两者内容;
			if (_character != null) 
			{
				if (_character.CharacterType == Character.CharacterTypes.Player)
				{
					// The player takes no damage in the guide scene.
					if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_guide"))
					{
						return;
					}
					if (IngoreMeleeAttack && isMeleeAttack)
					{
                        return;
                    }
					if (IngoreRangedAttack && !isMeleeAttack)
					{
						return;
					}
					// The player ignores the incoming amount: each hit costs 2, or 4 when
					// Vulnerable.
					damage = Vulnerable ? 4 : 2;
				}
				// Spike hits set an enemy's damage to its MaximumHealth, so one hit kills unless
				// armor absorbs it. A boss takes 100, and the player keeps 2 or 4.
				if (spikeDamage)
				{
					if (_character.CharacterType == Character.CharacterTypes.Enemy)
					{
						damage = MaximumHealth;
					}
					else if (_character.CharacterType == Character.CharacterTypes.Boss)
					{
						damage = 100;
					}
				}
			}

			bool hitArmor = false;
			// Armor takes precedence: one point cancels the whole hit, and 0 damage flows on to
			// the number effect and the damage event.
			if (CurrentArmor > 0)
			{
				CurrentArmor--;
	            damage = 0;
				hitArmor = true;
            }
            
            // 当前生命值最大值减去受到的伤害值,正常运行的时候,是可以减掉的;
			float lastHealth = CurrentHealth ;
			CurrentHealth -= damage;

			// Runs before the floor at 0, and also when armor absorbed the hit. Landing exactly on
			// 2 grants one armor. Integer halving then tests oddness: 6→3 and 2→1 explode, 4→2
			// does not. The explosion deals this object's DamageOnTouch.DamageCaused × 1.5,
			// rounded, so 4 becomes 6.
			if (_character != null && _character.CharacterType == Character.CharacterTypes.Player && _character.CharacterArtifact.Bandage)
			{
				if (CurrentHealth == 2)
				{
					CurrentArmor++;
				}
				if (CurrentHealth / 2 % 2 != 0)
				{
                    Singleton<FxManager>.Get().SpawnFx(Artifact09Explosion,transform.position,Mathf.RoundToInt( _damageOnTouch.DamageCaused * 1.5f),0f, _character);
                }
			}
			
			// 发送通知；
			if (_character != null && _character.CharacterType == Character.CharacterTypes.Player)
			{
                // Sent with the value straight from the subtraction, before the floor below.
                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePlayerHp,CurrentHealth,MaximumHealth,CurrentArmor);
                Singleton<UINotify>.Get().SendNotification(UIEvent.PlayHurtFx);
            }

			// A surviving armor hit plays the armor effect and starts its own 3-second
			// invulnerability. A surviving health hit raises OnHit instead.
			if (CurrentHealth <= 0)
			{
				CurrentHealth = 0;
			}
			else
			{
				if (hitArmor)
				{
					Singleton<FxManager>.Get().SpawnFx(TakeDamageArmor,transform);
                    DamageDisabled();
                    StartCoroutine(DamageEnabled(3));
				}
				else
					OnHit?.Invoke();
            }			

			// Only AI-driven objects update the boss bar or spawn a damage number.
			if (_aiBrain != null)
			{
				if (_aiBrain.IsBoss)
				{
					Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateBossHp,CurrentHealth,MaximumHealth);
				}
				Singleton<FxManager>.Get().SpawnFx(DamageNumber,damage,isCritical,transform.position);
			}

			// After an armor hit the window lasts at least 3 seconds: a 0.5 request becomes 3.
			if (invincibilityDuration > 0)
			{
				DamageDisabled();
				StartCoroutine(DamageEnabled(hitArmor ? Mathf.Max(invincibilityDuration, 3f) : invincibilityDuration));
			}

			MMDamageTakenEvent.Trigger(_character, instigator, CurrentHealth, damage, lastHealth);

			// The non-short-circuit & evaluates both sides. The trigger fires only when an
			// animator exists and the caller asked for it.
			if ((_animator != null) & requireDamage)
			{
				_animator.SetTrigger("Damage");	
			}

			DamageMMFeedbacks?.PlayFeedbacks(this.transform.position);
			UpdateHealthBar (true);

			// Kill runs first; the smoke effect follows only for hits flagged BlackDragonWave.
			if (CurrentHealth <= 0) 
			{
				CurrentHealth = 0;
				Kill(instigator);
				if (BlackDragonWave)
				{
					Singleton<FxManager>.Get().SpawnFx(BlackDragonWaveSmoke,transform.position);
				}
			}
		}
		
		/// <summary>
		/// Called when the object dies.
		/// </summary>
		public virtual void Kill(GameObject instigator)
		{
			// 设置人物动作状态；
			if (_character != null) 
			{
				// The Dead state is set and the character reset before rewards and effects run.
				_character.ConditionState.ChangeState (CharacterStates.CharacterConditions.Dead);
				_character.Reset();
				
				if (_character.CharacterType == Character.CharacterTypes.Player)
				{
					TopDownEngineEvent.Trigger(TopDownEngineEventTypes.PlayerDeath);
				}
				else if (_character.CharacterType == Character.CharacterTypes.Enemy)
				{
					// The sign of the instigator's x scale picks the feedback direction. A
					// negative scale rotates the angles by 180 degrees about z.
					if (instigator.transform.localScale.x > 0f) 
					{
						DeathMMFeedbacks?.PlayFeedbacks(instigator.transform.eulerAngles);
					}
					else
					{
						DeathMMFeedbacks?.PlayFeedbacks(instigator.transform.eulerAngles - Vector3.forward * 180);
					}
					if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
					{
						// Perks come from whoever owns the DamageOnTouch that dealt the killing
						// hit.
						DamageOnTouch damageOnTouch = instigator.GetComponent<DamageOnTouch>();
						if (damageOnTouch && damageOnTouch.OwnerScript)
						{
							if (damageOnTouch.OwnerScript.Health.Vampire)
							{
								// The two rolls are independent, so both can succeed and heal 3.
								// The effect plays if either succeeds.
								bool add = false;
								if (Random.Range(0,100) <= damageOnTouch.OwnerScript.Health.VampireAdd2HealthRatio)
								{
									add = true;
									damageOnTouch.OwnerScript.Health.AddHealth(2);
								}
								if (Random.Range(0,100) <= damageOnTouch.OwnerScript.Health.VampireAdd1HealthRatio)
								{
									add = true;
									damageOnTouch.OwnerScript.Health.AddHealth(1);
								}
								if (add)
									Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.VampireFx,damageOnTouch.Owner.transform);
							}

							if (damageOnTouch.OwnerScript.Health.BountyHunter)
							{
								Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.BountyHunterFx,damageOnTouch.Owner.transform);
								// Bounty Hunter adds 3 coins to the killer's main inventory.
								damageOnTouch.OwnerScript.CharacterInventory.MainInventory.AddItem("coin",3);
							}

							if (damageOnTouch.OwnerScript.Health.FireRune)
							{
								
                                Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.FireRuneFx,transform.position,damageOnTouch.OwnerScript);
                            }
							
							if (damageOnTouch.OwnerScript.Health.IceRune)
							{
								Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.IceRuneFx,transform.position);
                            }
						}
						// Reads _aiBrain.IsElite, so enemies reaching this point are expected to
						// carry an AIBrain.
						LevelManager.Instance.SpawnEnemyReward(_aiBrain.IsElite,transform.position);

                        Singleton<EnemyManager>.Get().RemoveEnemey(_character);
                        EnemyManager.UnlockWiki(_character.Data.ID);
                        // Each child raises "AddEnemy" before it is generated.
                        if (Child && ChildCount > 0)
						{
							for (int i = 0; i < ChildCount; i++)
							{
								MMGameEvent.Trigger("AddEnemy");
								TilemapManager.Instance.GenerateEnemy(transform.position,Child);
							}
						}

						// One roll for the whole table; the loop stops at the first drop.
						if (Loot != null && Loot.Length > 0 )
						{
							float random = Random.Range(0f,1f) ;
							for (int i = 0 ; i < Loot.Length ; i++)
							{
								if (random >= LootDropRatio[i])
								{
									continue;
								}
								LevelManager.Instance.GamePool.Spawn(Loot[i],transform.position, Quaternion.identity);
								break;
								
							}
						}
					}else if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_guide"))
					{
						// The guide scene uses its own reward and skips perks, children and loot.
						GuideManager.Instance.SpawnEnemyReward(transform.position);
					}
					// Raised for enemies in every scene.
					MMGameEvent.Trigger("EnemyDeath");
				} 
				else if (_character.CharacterType == Character.CharacterTypes.Boss)
				{
					// Bosses get the same killer perks without the scene check, but no reward,
					// children or loot.
					DamageOnTouch damageOnTouch = instigator.GetComponent<DamageOnTouch>();
					if (damageOnTouch && damageOnTouch.OwnerScript)
					{
						if (damageOnTouch.OwnerScript)
						{
							if (damageOnTouch.OwnerScript.Health.Vampire)
							{
								bool add = false;
								if (Random.Range(0,100) <= damageOnTouch.OwnerScript.Health.VampireAdd2HealthRatio)
								{
									add = true;
									damageOnTouch.OwnerScript.Health.AddHealth(2);
								}
								if (Random.Range(0,100) <= damageOnTouch.OwnerScript.Health.VampireAdd1HealthRatio)
								{
									add = true;
									damageOnTouch.OwnerScript.Health.AddHealth(1);
								}
								if (add)
									Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.VampireFx,damageOnTouch.Owner.transform);
							}

							if (damageOnTouch.OwnerScript.Health.BountyHunter)
							{
								Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.BountyHunterFx,damageOnTouch.Owner.transform);
								damageOnTouch.OwnerScript.CharacterInventory.MainInventory.AddItem("coin",3);
							}
						
							if (damageOnTouch.OwnerScript.Health.FireRune)
							{
                                Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.FireRuneFx,transform.position,damageOnTouch.OwnerScript);
                            }
							
							if (damageOnTouch.OwnerScript.Health.IceRune)
							{
								Singleton<FxManager>.Get().SpawnFx(damageOnTouch.OwnerScript.Health.IceRuneFx,transform.position);
                            }
						}
					}
					Singleton<EnemyManager>.Get().RemoveEnemey(_character);
					MMGameEvent.Trigger("EnemyDeath");
				}
			} 
			else if (gameObject.CompareTag("Destructible"))
			{
				if (instigator.transform.localScale.x > 0f) 
				{
					DeathMMFeedbacks?.PlayFeedbacks(instigator.transform.eulerAngles);
				}
				else
				{
					DeathMMFeedbacks?.PlayFeedbacks(instigator.transform.eulerAngles - Vector3.forward * 180);
				}
				if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
				{
					LevelManager.Instance.SpawnDestructibleReward(transform.position);
					TilemapManager.Instance.Astar.Scan();
				}
			}

			// Shared tail for every kind of object.
			CurrentHealth = 0;
            if (_shotBase)
            {
				_shotBase.Stop();
            }

            // Blocks further hits through the invulnerability check at the top of Damage.
            DamageDisabled();

			// apply a death animation
			if (_animator != null)
			{
				_animator.SetTrigger("Death");	
			}			

			// we make it ignore the collisions from now on
			if (DisableCollisionsOnDeath)
			{
				if (_collider2D != null)
				{
					_collider2D.enabled = false;
				}
				if (_collider3D != null){
					_collider3D.enabled = false;
				}
				if (_controller != null)
				{
					_controller.CollisionsOff();
				}
			}		

			// triggers a death event
			OnDeath?.Invoke();

			// Also makes the controller kinematic and switches its rigidbody off.
			if(DisableControllerOnDeath)
			{
				if (_controller != null) 
				{
					_controller.enabled = false;
					_controller.SetKinematic(true);
					_controller.RigidbodyOff();
				}
				if (_characterController != null) 
				{
					_characterController.enabled = false;
				}
			}

			// if needed, we make our model disappear
			if (DisableModelOnDeath)
			{
				if (Model != null)
					Model.SetActive(false);
			}
			
			// we desactivate the gameObject, unless specified otherwise

			if (DelayBeforeDestruction > 0)
			{
				// Name-based Invoke. If the object is disabled first, CancelInvoke in OnDisable
				// drops the pending call.
				Invoke("DestroyObject",DelayBeforeDestruction);
				return;
			}
			DestroyObject();
		}

		/// <summary>
		/// Called when the object respawns after a death.
		/// </summary>
		public virtual void Revive()
		{
			// Requires the component references cached by Initialization.
			if (!_initialized) { return; }
			
			if (_collider2D != null)
			{
				_collider2D.enabled = true;
			}

			if (_collider3D != null)
			{
				_collider3D.enabled = true;
			}

			if (_characterController != null) 
			{
				_characterController.enabled = true;
			}
			
			if (_controller != null)
			{
				_controller.enabled = true;
				_controller.CollisionsOn();
				_controller.Reset();
				_controller.SetKinematic(false);
				_controller.RigidbodyOn();
			}

			if (_character != null) 
			{
				_character.ConditionState.ChangeState (CharacterStates.CharacterConditions.Normal);
			}

			if (RespawnAtInitialLocation) 
			{
				transform.position = _initialPosition;
			}

			if (_healthBar != null) 
			{
				_healthBar.Initialization ();
			}
			// Saves full health and armor under the keys Initialization reads, so the reload below
			// restores them instead of the pre-death values.
			ES3.Save<int>("CurrentHealth",MaximumHealth);
			ES3.Save<int>("MaximumHealth",MaximumHealth);
			ES3.Save<int>("MaximumArmor",InitialArmor);
			ES3.Save<int>("CurrentArmor",InitialArmor);
            Initialization ();

            UpdateHealthBar (false);
			OnRevive?.Invoke();

			// we exit our dead state
			DamageDisabled();
			// Initialization cleared invulnerability; this gives 2 seconds of grace after revival.
			StartCoroutine(DamageEnabled(2));
		}

		/// <summary>
		/// Disables damage and every collider, including the touch collider, without changing
		/// health or state.
		/// </summary>
		public void PreSelfDestruction()
		{
			DamageDisabled();
			if (_collider2D != null)
			{
				_collider2D.enabled = false;
			}
			if (_collider3D != null)
			{
				_collider3D.enabled = false;
			}
			if (_collider2DTouch != null)
			{
				_collider2DTouch.enabled = false;
			}
			if (_controller != null)
			{
				_controller.CollisionsOff();
			}
		}
		
		/// <summary>
		/// A death without rewards, killer perks, death feedbacks, the animator trigger or
		/// RigidbodyOff. AI objects still raise "EnemyDeath".
		/// </summary>
		public void SelfDestruction()
		{
			if (_character != null) 
			{
				_character.ConditionState.ChangeState (CharacterStates.CharacterConditions.Dead);
				_character.Reset();

			}
			
			CurrentHealth = 0;
			
			if (_aiBrain != null) 
			{
				MMGameEvent.Trigger("EnemyDeath");
			}

			DamageDisabled();

			// we make it ignore the collisions from now on
			if (DisableCollisionsOnDeath)
			{
				if (_collider2D != null)
				{
					_collider2D.enabled = false;
				}
				if (_collider3D != null){
					_collider3D.enabled = false;
				}
				if (_controller != null)
				{
					_controller.CollisionsOff();
				}
			}		

			// triggers a death event
			OnDeath?.Invoke();

			if(DisableControllerOnDeath)
			{
				if (_controller != null) 
				{
					_controller.enabled = false;
					_controller.SetKinematic(true);
				}
				if (_characterController != null) 
				{
					_characterController.enabled = false;
				}
			}

			// if needed, we make our model disappear
			if (DisableModelOnDeath)
			{
				if (Model != null)
					Model.SetActive(false);
			}
			
			// we desactivate the gameObject, unless specified otherwise

			if (DelayBeforeDestruction > 0)
			{
				Invoke("DestroyObject",DelayBeforeDestruction);
				return;
			}
			DestroyObject();
		}
		
		/// <summary>
		/// Called when the character dies. Sets itself inactive if it's a player, 
		/// or sends it to the enemy manager for diseappearance if not
		/// </summary>
		protected virtual void DestroyObject()
		{
			
			// Enemies are hidden and play their death feedback at its default position before the
			// DestroyOnDeath branch.
			if (_character != null)
			{
				if (_character.CharacterType == Character.CharacterTypes.Enemy)
				{
					gameObject.SetActive(false);
					DeathMMFeedbacks?.PlayFeedbacks();
				}
			}
			if (DestroyOnDeath)
			{
				// Non-enemies play the death feedback at their own position instead.
				if (_character == null || _character.CharacterType != Character.CharacterTypes.Enemy)
				{
					DeathMMFeedbacks?.PlayFeedbacks(transform.position);
				}
				// Removal order of preference: FxBase hides the object, ShotBase repools or
				// destroys it, otherwise the object is deactivated unless AutoRespawn is present
				// to handle it.
				if (_fxBase)
				{
					_fxBase.OnHide(true);
				}
				else if(_shotBase)
				{
					_shotBase.RePoolOrDestroy();
				}
				else if (_autoRespawn == null)
				{
					gameObject.SetActive(false);
				}
				else
				{ 
					_autoRespawn.Kill();
				}
			}
		}
		
		public void Save()
		{
			// A dead character clears the "SavedData" flag instead of writing values. This reads
			// _character, so a Character must be present.
			if (CurrentHealth == 0 || _character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
			{
				ES3.Save<bool>("SavedData",false);
				return;
			}
			
			ES3.Save<int>("CurrentHealth",CurrentHealth);
			ES3.Save<int>("MaximumHealth",MaximumHealth);
			ES3.Save<int>("CurrentArmor",CurrentArmor);
			ES3.Save<int>("MaximumArmor",InitialArmor);
		}
		
		/// <summary>
		/// Adds health to the character
		/// </summary>
		/// <param name="health">The health to add.</param>
		public virtual void AddHealth(int health)
		{
			// we make sure we don't overheal
			CurrentHealth = Mathf.Min(CurrentHealth + health, MaximumHealth);
			// Capped at MaximumHealth: 9 + 3 with a max of 10 gives 10. A negative amount
			// subtracts with no floor.
			UpdateHealthBar (true);
		}

		/// <summary>
		/// remove health 
		/// </summary>
		public virtual void RemoveHealth(int health)
		{
			// Neither floors health nor calls Kill; only Damage triggers death.
			CurrentHealth -= health;
			UpdateHealthBar (true);
		}

		public virtual void GetArmor(int armor)
		{
			// Adds with no upper limit applied here.
			CurrentArmor += armor;
            UpdateHealthBar (true);
		}

		/// <summary>
		///  remove armor
		/// </summary>
		public virtual void RemoveArmor(int armor)
		{
			CurrentArmor -= armor;
			UpdateHealthBar (true);
		}
		

		/// <summary>
		/// Adds health to the character
		/// </summary>
		/// <param name="health">The health to add.</param>
		public virtual void AddMaximumHealth(int health)
		{
			// Raises both values, keeping the gap to the maximum. AddEmptyMaximumHealth below
			// raises only the cap, leaving the new capacity empty.
			MaximumHealth += health;
			CurrentHealth += health;
			UpdateHealthBar (true);
		}

		public virtual void AddEmptyMaximumHealth(int health)
		{
			MaximumHealth += health;
			UpdateHealthBar (true);
		}

		/// <summary>
		/// Restores the character's health to its max.
		/// </summary>
		public virtual bool ResetHealthToMaxHealth()
		{
			// Returns false when already full, so callers can tell whether anything changed.
			if (CurrentHealth >= MaximumHealth) 
			{
				return false;
				// we already have max health, we do nothing and exit
			}
			CurrentHealth = MaximumHealth;
			UpdateHealthBar (false);
			return true;
		}
		
		/// <summary>
		/// Updates the healthbar, if there's one
		/// </summary>
		/// <param name="show">If set to <c>true</c> show healthbar.</param>
		protected virtual void UpdateHealthBar(bool show)
		{
			if (_healthBar != null)
			{
				// The bar always runs from 0 to MaximumHealth.
				_healthBar.UpdateBar(this.CurrentHealth,0f,this.MaximumHealth,show);
			}

			if (_character != null && _character.CharacterType == Character.CharacterTypes.Player)
			{
				// Keeps the player HUD in step with every change that goes through this method.
				Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePlayerHp,CurrentHealth,MaximumHealth,CurrentArmor);
			}
		}

		/// <summary>
		/// When getting damage, we cancel the colliders
		/// </summary>
		public virtual void DamageDisabled()
		{
			// Only sets the flag checked at the top of Damage; colliders stay as they are.
			Invulnerable = true;
		}
		
		/// <summary>
		/// Puts back all the collisions on the character
		/// </summary>
		public virtual void DamageEnabled()
		{
			Invulnerable = false;
		}
		
		public virtual IEnumerator DamageEnabled(float delay)
		{
			// As a coroutine, this stops if the object is deactivated before the delay ends.
			// OnEnable then clears the flag itself.
			yield return new WaitForSeconds(delay);
			Invulnerable = false;
		}
		
		public virtual void ColliderEnabled()
		{
			// Restores only the 2D collider.
			if(_collider2D)
			{
				_collider2D.enabled = true;
			}
		}
		
		protected virtual void OnDisable()
		{
			// Cancels pending name-based invokes, such as DestroyObject and the spawn
			// DamageEnabled, so they cannot fire on a disabled object.
			this.CancelInvoke();
		}
	}	
}
