/*
 * Fires the weapon in one of two modes chosen by the base weapon state machine. CaseWeaponUse
 * hides the no-ammo indicator and calls WeaponUse, which rescales damage and cooldown and then
 * spawns one or two pooled ScaleLaser objects that raycast at once. CaseWeaponNoAmmoUse shows the
 * indicator and calls NoAmmoUse, which adds no-ammo multipliers and fires weak bullets from the
 * level's GamePool instead, each extra pattern gated by its own chance roll. Both cases copy the
 * freshly computed TimeBetweenUses into the delay counter. Lasers need the pooler found in
 * Initialization; weak bullets do not.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using ND_VariaBULLET;

namespace MoreMountains.TopDownEngine
{
	public class ScaleLaserWeapon : Weapon
	{
		[Header("Spawn")]
		public int ProjectilesPerShot = 1;
		public Vector3 Spread = Vector3.zero;
		public Vector3 OriginalSpread = Vector3.zero;
		public bool RandomSpread = true;
		[MMReadOnly]
		public float SpreadRatio = 0f;
		public bool RotateWeaponOnSpread = false;

		/// <summary>
		/// Spread angles in Euler degrees for the bullet being spawned, overwritten for each bullet
		/// in SpawnWeakProjectile.
		/// </summary>
		protected Vector3 _randomSpreadDirection;
		protected bool _poolInitialized = false;
		/// <summary>
		/// When set, this transform's position replaces the passed spawn position for every weak
		/// bullet.
		/// </summary>
		protected Transform _projectileSpawnTransform;
		public MMObjectPooler ObjectPooler { get; set; }

		[MMInspectorButton("TestShoot")]
		public bool TestShootButton;
		/// <summary>
		/// Bound to the inspector button above; it starts input when the weapon is idle and stops
		/// it in any other state.
		/// </summary>
		protected virtual void TestShoot()
		{
			if (WeaponState.CurrentState == WeaponStates.WeaponIdle)
			{
				WeaponInputStart();
			}
			else
			{
				WeaponInputStop();
			}
		}

		public override void Initialization()
		{
			base.Initialization();
			_aimableWeapon = this.GetComponent<WeaponAim>();

			if (NeedLauncher)
			{
				if (FireScripts == null || FireScripts.Length == 0)
				{
					// Searched only when nothing was assigned in the inspector, so an assigned
					// array is kept.
					FireScripts = this.GetComponentsInChildren<ND_VariaBULLET.BasePattern>();
				}
			}
			if (!_poolInitialized)
			{
					// If both pooler types are present, the simple pooler wins because it is
					// checked second.
					if (this.GetComponent<MMMultipleObjectPooler>() != null)
					{
							ObjectPooler = this.GetComponent<MMMultipleObjectPooler>();
					}
					if (this.GetComponent<MMSimpleObjectPooler>() != null)
					{
							ObjectPooler = this.GetComponent<MMSimpleObjectPooler>();
					}
					// Returning here leaves _poolInitialized false, so a later Initialization call
					// searches again.
					if (ObjectPooler == null) { return; }

					// the projectiles' spawn offset is flipped depending on the direction the weapon is facing
					if (FlipWeaponOnCharacterFlip)
					{
						_flippedProjectileSpawnOffset = ProjectileSpawnOffset;
						// Mirrors the spawn offset vertically for use when the weapon is flipped.
						_flippedProjectileSpawnOffset.y = -_flippedProjectileSpawnOffset.y;
					}
					_poolInitialized = true;
			}

		}
		public override void WeaponUse()
		{
			// Ratios add together, while the skill ratio multiplies. Example: base 10, weapon
			// ratio 0.2, handler ratio 0.1, skill 1.5 gives 10 × 1.3 × 1.5 = 19.5, which rounds to
			// 20.
			DamageCaused = Mathf.RoundToInt(OriginalDamageCaused * (1f + DamageCausedRatio + CharacterHandleWeapon.DamageCausedRatio) * SkillDamageCausedRatio);
			// Example: base 0.4 s with AttackSpeedRatio 0.25 gives 0.3 s; a ratio of 1 gives a
			// zero cooldown.
			TimeBetweenUses = OriginalTimeBetweenUses * (1f - AttackSpeedRatio);
			base.WeaponUse();
			DetermineSpawnPosition();

			if(SplitShot)
			{
				// A split shot places two lasers 0.35 units on either side of the spawn point
				// along the weapon's up axis.
				SpawnLaser(SpawnPosition + transform.up.normalized * 0.35f);
				SpawnLaser(SpawnPosition + transform.up.normalized * -0.35f);
			} else SpawnLaser(SpawnPosition);
		}

		public void NoAmmoUse()
		{
			// Same formula as WeaponUse, with the extra no-ammo damage factor and its attack-speed
			// counterpart on the next line.
			DamageCaused = Mathf.RoundToInt(OriginalDamageCaused * (1f + DamageCausedRatio + CharacterHandleWeapon.DamageCausedRatio) * NoAmmoDamageCausedRatio * SkillDamageCausedRatio);
			TimeBetweenUses = OriginalTimeBetweenUses * (1f - AttackSpeedRatio) * NoAmmoAttackSpeedRatio;
			base.WeaponUse();

			DetermineSpawnPosition();

			// The index lets SpawnWeakProjectile spread bullets evenly when RandomSpread is off.
			for (int i = 0; i < ProjectilesPerShot; i++)
			{
				SpawnWeakProjectile(SpawnPosition, i, ProjectilesPerShot);
			}

			if(FlipBullet)
			{
				// A single roll decides the whole burst: either every flip bullet for this shot
				// spawns or none does.
				if(Random.Range(0.0f, 1.0f) < FlipBulletRatio)
				for (int i = 0; i < ProjectilesPerShot; i++)
				{
					SpawnWeakFlipProjectile(SpawnPosition);
				}
			}

			if(FourDirectionsBullet)
			{
				if(Random.Range(0.0f, 1.0f) < FourDirectionsBulletRatio)
				for (int i = 0; i < ProjectilesPerShot; i++)
				{
					// Each projectile index yields four bullets, so ProjectilesPerShot 2 gives
					// eight.
					for (int j = 0; j < 4; j++)
					{
						SpawnWeakFourDirectionsProjectile(SpawnPosition, j);
					}
				}
			}
			
			if(BackwardSectorBullet)
			{
				if(Random.Range(0.0f, 1.0f) < BackwardSectorBulletRatio)
				for (int i = 0; i < ProjectilesPerShot; i++)
				{
					for (int j = 0; j < 2; j++)
					{
						SpawnWeakBackwardSectorProjectile(SpawnPosition, j);
					}
				}
			}

			if(ForwardSectorBullet)
			{
				if(Random.Range(0.0f, 1.0f) < ForwardSectorBulletRatio)
				for (int i = 0; i < ProjectilesPerShot; i++)
				{
					for (int j = 0; j < 2; j++)
					{
						SpawnWeakForwardSectorProjectile(SpawnPosition, j);
					}
				}
			}

			if(WrenchBullet)
			{
				// An integer roll from 0 to 99, so WrenchBulletRatio acts as a percent, unlike the
				// 0 to 1 rolls above.
				if(Random.Range(0, 100) < WrenchBulletRatio)
				{
					SpawnWrench(SpawnPosition);
				}
			}
		}

		public override void CaseWeaponUse()
		{
			// A normal shot hides the no-ammo indicator that CaseWeaponNoAmmoUse shows.
			if(CharacterHandleWeapon.NoAmmo != null && CharacterHandleWeapon.NoAmmo.activeSelf)
			{
				CharacterHandleWeapon.NoAmmo.SetActive(false);
			}

			// With a spawn delay configured, this call only plays the feedback and switches state.
			// It returns before WeaponUse, so no laser fires here.
			if (TimeDelaySpawnFx > 0f)
			{
				WeaponUsedMMFeedback?.PlayFeedbacks();
				_delaySpawnFxCounter = TimeDelaySpawnFx;
				WeaponState.ChangeState(WeaponStates.ProjectileWeaponDelaySpawnFx);
				return;
			}

			// Feedback plays here only for player owners; SpawnLaser also plays it for each laser.
			if (Owner.CharacterType == Character.CharacterTypes.Player)
			{
				WeaponUsedMMFeedback?.PlayFeedbacks();
			}
			// we trigger the weapon's use
			WeaponUse();
			// Reads the TimeBetweenUses that WeaponUse just recomputed, so WeaponUse must run
			// first.
			_delayBetweenUsesCounter = TimeBetweenUses;
			WeaponState.ChangeState(WeaponStates.WeaponDelayBetweenUses);
		}

		public override void CaseWeaponNoAmmoUse()
		{
			if(CharacterHandleWeapon.NoAmmo != null && !CharacterHandleWeapon.NoAmmo.activeSelf)
			{
				CharacterHandleWeapon.NoAmmo.SetActive(true);
			}

			NoAmmoUse();
			// Reads the no-ammo TimeBetweenUses that NoAmmoUse just set.
			_delayBetweenUsesCounter = TimeBetweenUses;
			WeaponState.ChangeState(WeaponStates.WeaponDelayBetweenUses);


		}

		/// <summary>
		/// The position is applied as a local position, and the rotation comes from the WeaponAim
		/// found in Initialization.
		/// </summary>
		public virtual void SpawnLaser(Vector3 pos)
		{
			GameObject nextGameObject = ObjectPooler.GetPooledGameObject();

			// An exhausted pool makes the shot fire nothing, without an error.
			if (nextGameObject == null) { return; }
			if (nextGameObject.GetComponent<MMPoolableObject>() == null)
			{
					throw new System.Exception(gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
			}
			nextGameObject.gameObject.SetActive(true);
			ScaleLaser scaleLaser = nextGameObject.GetComponent<ScaleLaser>();
			if (scaleLaser != null)
			{
				// Weapon and owner are set before positioning so the laser knows its source when
				// it raycasts.
				scaleLaser.SetWeapon(this);

				if (Owner != null)
				{
					scaleLaser.SetOwner(Owner.gameObject);
				}
			}

			scaleLaser.transform.localPosition = pos;
			// Spins the laser about the z axis to the aim's absolute angle.
			scaleLaser.transform.localEulerAngles = Vector3.forward * _aimableWeapon.CurrentAngleAbsolute;
			// Runs after position and rotation are set, so the cast follows the current aim.
			scaleLaser.RayCast();
										
			WeaponUsedMMFeedback?.PlayFeedbacks();
		}

		public virtual void SpawnWrench(Vector3 spawnPosition)
		{
			// Wrench damage scales from DamageCaused, which in NoAmmoUse already includes the
			// no-ammo factor.
			Singleton<FxManager>.Get().SpawnFx(WrenchBulletFx, spawnPosition, transform.eulerAngles, transform.localScale, Mathf.RoundToInt(DamageCaused * WrenchBulletDamage), 0f, Owner);
		}

		public virtual GameObject SpawnWeakProjectile(Vector3 spawnPosition, int projectileIndex, int totalProjectiles, bool triggerObjectActivation = true)
		{
			// we get the next object in the pool and make it move.
			GameObject nextGameObject = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;

			// Bullets come from the level's shared GamePool under a fixed prefab key, not from
			// this weapon's pooler.
			nextGameObject.transform.position = spawnPosition;

			if (_projectileSpawnTransform != null)
			{
				nextGameObject.transform.position = _projectileSpawnTransform.position;
			}
			Projectile projectile = nextGameObject.GetComponent<Projectile>();
			if (projectile != null)
			{
				if(BigBullet)
				{
					// BigBulletRatio is a percent. A big bullet gets a 1.25 factor passed to
					// SetWeapon and a 1.5 scale.
					if(Random.Range(0, 100) < BigBulletRatio)
					{
						projectile.SetWeapon(this, 1.25f);
						projectile.Speed = projectile.OriginalSpeed * BulletSpeed;
						nextGameObject.transform.localScale = Vector3.one * 1.5f;
					} else
					{
						projectile.SetWeapon(this, 1f);
						projectile.Speed = projectile.OriginalSpeed * BulletSpeed;
						// Scale is reset explicitly because a pooled bullet may still carry the
						// 1.5 scale from an earlier big shot.
						nextGameObject.transform.localScale = Vector3.one;
					}
				} else 
				{
					projectile.SetWeapon(this, 1f);
					projectile.Speed = projectile.OriginalSpeed * BulletSpeed;
					nextGameObject.transform.localScale = Vector3.one;
				}
				
				if (Owner != null)
				{
					projectile.SetOwner(Owner.gameObject, false);
				}
			}
			nextGameObject.gameObject.SetActive(true);
			if (projectile != null)
			{
				// we set the various directions and angles
				if (RandomSpread)
				{
					// Each axis gets its own independent random angle within plus or minus that
					// axis's spread.
					_randomSpreadDirection.x = UnityEngine.Random.Range(-Spread.x, Spread.x);
					_randomSpreadDirection.y = UnityEngine.Random.Range(-Spread.y, Spread.y);
					_randomSpreadDirection.z = UnityEngine.Random.Range(-Spread.z, Spread.z);
				}
				else
				{
					if (totalProjectiles > 1)
					{
						// Spreads bullets evenly from −Spread to +Spread. Example: three bullets
						// with Spread.z 10 get −10, 0 and 10 degrees.
						_randomSpreadDirection.x = MMMaths.Remap(projectileIndex, 0, totalProjectiles - 1, -Spread.x, Spread.x);
						_randomSpreadDirection.y = MMMaths.Remap(projectileIndex, 0, totalProjectiles - 1, -Spread.y, Spread.y);
						_randomSpreadDirection.z = MMMaths.Remap(projectileIndex, 0, totalProjectiles - 1, -Spread.z, Spread.z);
					}
					else
					{
						// A lone bullet gets no spread, which also avoids remapping over a
						// zero-width range.
						_randomSpreadDirection = Vector3.zero;
					}
				}
				
				Quaternion newRotation = Quaternion.Euler(_randomSpreadDirection);

				if (Owner == null)
				{
					projectile.SetDirection(newRotation * transform.forward, transform.rotation);
				}
				else
				{
					if (Owner.CharacterDimension == Character.CharacterDimensions.Type3D)
					{
						// if we're in 3D and the character is not facing left, we just fire our projectile forward, with the spread if any
						projectile.SetDirection(newRotation * transform.forward, transform.rotation);
					}
					else
					{
						// if we're in 2D or top down, we "flip" our vector depending on the direction the character is facing
						Vector3 direction = newRotation * transform.right * (Flipped ? -1 : 1);
						if (Owner.Orientation2D != null)
						{
							// In 2D the rotation also carries the spread and the owner's facing;
							// without an Orientation2D, facing right is assumed.
							projectile.SetDirection(direction, transform.rotation * newRotation , Owner.Orientation2D.IsFacingRight);
						}
						else
						{
							projectile.SetDirection(direction, transform.rotation, true);
						}
					}
				}
				if (RotateWeaponOnSpread)
				{
					// The spread rotation adds to the weapon's own rotation, so it builds up over
					// successive bullets.
					transform.rotation = transform.rotation * newRotation;
				}
			}

			return nextGameObject;
		}

		public virtual GameObject SpawnWeakFlipProjectile(Vector3 spawnPosition)
		{
			// we get the next object in the pool and make it move.
			GameObject nextGameObject = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;

			nextGameObject.transform.position = spawnPosition;

			if (_projectileSpawnTransform != null)
			{
				nextGameObject.transform.position = _projectileSpawnTransform.position;
			}
			nextGameObject.gameObject.SetActive(true);
			Projectile projectile = nextGameObject.GetComponent<Projectile>();
			if (projectile != null)
			{
				
				projectile.SetWeapon(this, 1f);
				projectile.Speed = projectile.OriginalSpeed * BulletSpeed;

				if (Owner != null)
				{
					projectile.SetOwner(Owner.gameObject, false);
				}

				{
					// we "flip" our vector depending on the direction the character is facing
					Vector3 direction = transform.right * (Flipped ? 1 : -1);
						// Facing right is assumed when there is no owner or no Orientation2D.
						projectile.SetDirection(direction, transform.rotation, (Owner != null && Owner.Orientation2D != null) ? Owner.Orientation2D.IsFacingRight : true);
				}

				// Applied after the direction is set so the flip acts on the final heading.
				projectile.Flip();
			}

			return nextGameObject;
		}

		public virtual GameObject SpawnWeakFourDirectionsProjectile(Vector3 spawnPosition, int projectileIndex)
		{
			GameObject nextGameObject = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;

			nextGameObject.transform.position = spawnPosition;

			if (_projectileSpawnTransform != null)
			{
				nextGameObject.transform.position = _projectileSpawnTransform.position;
			}
			nextGameObject.gameObject.SetActive(true);
			Projectile projectile = nextGameObject.GetComponent<Projectile>();
			if (projectile != null)
			{
				
				projectile.SetWeapon(this, 1f);
				projectile.Speed = projectile.OriginalSpeed * BulletSpeed;

				if (Owner != null)
				{
					projectile.SetOwner(Owner.gameObject, false);
				}

				// Indices 0 to 3 map to up, down, left and right, each with a matching z rotation.
				// Any other index leaves the bullet's direction unchanged.
				switch (projectileIndex)
				{
					case 0:
						projectile.SetDirection(Vector3.up, Vector3.forward * 90f);
						break;
					case 1:
						projectile.SetDirection(Vector3.down, Vector3.forward * -90f);
						break;
					case 2:
						projectile.SetDirection(Vector3.left, Vector3.forward * 180f);
						break;
					case 3:
						projectile.SetDirection(Vector3.right, Vector3.zero);
						break;
				}
			}

			return nextGameObject;
		}

		public virtual GameObject SpawnWeakBackwardSectorProjectile(Vector3 spawnPosition, int projectileIndex)
		{
			GameObject nextGameObject = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;

			nextGameObject.transform.position = spawnPosition;

			if (_projectileSpawnTransform != null)
			{
				nextGameObject.transform.position = _projectileSpawnTransform.position;
			}
			nextGameObject.gameObject.SetActive(true);
			Projectile projectile = nextGameObject.GetComponent<Projectile>();
			if (projectile != null)
			{
				
				projectile.SetWeapon(this, 1f);
				projectile.Speed = projectile.OriginalSpeed * BulletSpeed;

				if (Owner != null)
				{
					projectile.SetOwner(Owner.gameObject, false);
				}

				switch (projectileIndex)
				{
					case 0:
						// Backward sector: the weapon's z angle minus 160 and minus 200 degrees,
						// which is 20 degrees on either side of straight back. Example: at 0
						// degrees the bullets take −160 and −200.
						projectile.SetDirection(transform.eulerAngles - Vector3.forward * 160f);
						break;
					case 1:
						projectile.SetDirection(transform.eulerAngles - Vector3.forward * 200f);
						break;
				}
			}

			return nextGameObject;
		}

		public virtual GameObject SpawnWeakForwardSectorProjectile(Vector3 spawnPosition, int projectileIndex)
		{
			GameObject nextGameObject = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;

			nextGameObject.transform.position = spawnPosition;

			if (_projectileSpawnTransform != null)
			{
				nextGameObject.transform.position = _projectileSpawnTransform.position;
			}
			nextGameObject.gameObject.SetActive(true);
			Projectile projectile = nextGameObject.GetComponent<Projectile>();
			if (projectile != null)
			{
				
				projectile.SetWeapon(this, 1f);
				projectile.Speed = projectile.OriginalSpeed * BulletSpeed;

				if (Owner != null)
				{
					projectile.SetOwner(Owner.gameObject, false);
				}

				switch (projectileIndex)
				{
					case 0:
						// Forward sector: 20 degrees on either side of the weapon's current z
						// angle.
						projectile.SetDirection(transform.eulerAngles + Vector3.forward * 20f);
						break;
					case 1:
						projectile.SetDirection(transform.eulerAngles - Vector3.forward * 20f);
						break;
				}
			}

			return nextGameObject;
		}
		/// <summary>
		/// Assigns a new transform defining where projectiles should be spawned
		/// </summary>
		/// <param name="newSpawnTransform">New spawn transform.</param>
		public virtual void SetProjectileSpawnTransform(Transform newSpawnTransform)
		{
			_projectileSpawnTransform = newSpawnTransform;
		}

		protected virtual void OnDrawGizmosSelected()
		{
			// Recomputes the spawn position so the editor sphere follows the current offsets.
			DetermineSpawnPosition();
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(SpawnPosition, 0.2f);
		}
	}
}
