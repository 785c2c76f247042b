/*
 * A continuous weapon that, when used, pulls a Laser from an attached object pool, keeps it on the
 * spawn point and aim angle every LateUpdate, and plays a looping sound until the weapon goes idle
 * or stops. Every spawned beam is tracked in _lasers so idle, stop and player death can return
 * them all to the pool and stop the current sound. Initialization must run first to find the
 * pooler and create the list.
 */
using System;
using System.Collections.Generic;
using FTRuntime;
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class LaserWeapon : Weapon, MMEventListener<TopDownEngineEvent>
{
	[Header("Audio")]
	public AudioClip LaserAudio;

	[MMReadOnly]
	public Vector3 SpawnRotation = Vector3.zero;

	protected Vector3 _randomSpreadDirection;

	protected bool _poolInitialized;

	protected Transform _projectileSpawnTransform;

	protected List<Laser> _lasers;

	protected Laser _currentLaser;

	protected AudioSource _currentLaserAudio;

	public MMObjectPooler ObjectPooler { get; set; }

	public override void Initialization()
	{
		base.Initialization();
		_aimableWeapon = GetComponent<WeaponAim>();
		if (!_poolInitialized)
		{
			// When both pooler kinds are present the simple one wins, since it is checked last.
			if (GetComponent<MMMultipleObjectPooler>() != null)
			{
				ObjectPooler = GetComponent<MMMultipleObjectPooler>();
			}
			if (GetComponent<MMSimpleObjectPooler>() != null)
			{
				ObjectPooler = GetComponent<MMSimpleObjectPooler>();
			}
			if (ObjectPooler == null)
			{
				Debug.LogWarning(base.name + " : no object pooler (simple or multiple) is attached to this Projectile Weapon, it won't be able to shoot anything.");
				return;
			}
			if (FlipWeaponOnCharacterFlip)
			{
				// Mirror of the spawn offset with y negated, for flipped characters.
				_flippedProjectileSpawnOffset = ProjectileSpawnOffset;
				_flippedProjectileSpawnOffset.y = 0f - _flippedProjectileSpawnOffset.y;
			}
			_poolInitialized = true;
		}
		_lasers = new List<Laser>();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (_currentLaser)
		{
			// The spawn position is recomputed each frame so the beam follows the weapon as it
			// moves and aims.
			DetermineSpawnPosition();
			_currentLaser.transform.localPosition = SpawnPosition;
			_currentLaser.transform.localEulerAngles = Vector3.forward * _aimableWeapon.CurrentAngleAbsolute;
		}
	}

	public override void CaseWeaponIdle()
	{
		base.CaseWeaponIdle();
		WeaponStopMMFeedback?.PlayFeedbacks();
		if (_currentLaser)
		{
			_currentLaser.Destroy();
			_currentLaser = null;
			MMPersistentSingleton<SoundManager>.Instance.StopLoopingSound(_currentLaserAudio);
		}
		// Walks backward and skips null entries before emptying the list.
		for (int i = _lasers.Count - 1; i >= 0; i--)
		{
			_lasers[i]?.Destroy();
		}
		_lasers.Clear();
	}

	public override void CaseWeaponUse()
	{
		// Damage is recomputed before spawning because SetWeapon passes it to the beam: with
		// OriginalDamageCaused 10, ratios 0.2 and 0.3 and SkillDamageCausedRatio 2 it is 10 × 1.5
		// × 2 = 30.
		DamageCaused = Mathf.RoundToInt(OriginalDamageCaused * (1f + DamageCausedRatio + CharacterHandleWeapon.DamageCausedRatio) * SkillDamageCausedRatio);
		SpawnLaser();
		WeaponState.ChangeState(Weapon.WeaponStates.WeaponContinuousAttacking);
	}

	public virtual void SpawnLaser()
	{
		GameObject pooledGameObject = ObjectPooler.GetPooledGameObject();
		// An exhausted pool spawns nothing and leaves _currentLaser unchanged.
		if (pooledGameObject == null)
		{
			return;
		}
		if (pooledGameObject.GetComponent<MMPoolableObject>() == null)
		{
			throw new Exception(base.gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
		}
		pooledGameObject.gameObject.SetActive(value: true);
		_currentLaser = pooledGameObject.GetComponent<Laser>();
		if (_currentLaser != null)
		{
			_currentLaser.SetWeapon(this);
			if (Owner != null)
			{
				_currentLaser.SetOwner(Owner.gameObject);
			}
		}
		_currentLaser.transform.localPosition = SpawnPosition;
		_currentLaser.transform.localEulerAngles = Vector3.forward * _aimableWeapon.CurrentAngleAbsolute;
		WeaponUsedMMFeedback?.PlayFeedbacks();
		// The handle is kept so the loop can be stopped when the beam is torn down.
		_currentLaserAudio = MMPersistentSingleton<SoundManager>.Instance.PlaySound(LaserAudio, Vector3.zero, loop: true);
		_lasers.Add(_currentLaser);
	}

	public override void WeaponStop()
	{
		WeaponStopMMFeedback?.PlayFeedbacks();
		if (_currentLaser)
		{
			_currentLaser.Destroy();
			_currentLaser = null;
			MMPersistentSingleton<SoundManager>.Instance.StopLoopingSound(_currentLaserAudio);
		}
		for (int i = _lasers.Count - 1; i >= 0; i--)
		{
			_lasers[i]?.Destroy();
		}
		_lasers.Clear();
	}

	protected virtual void OnDrawGizmosSelected()
	{
		DetermineSpawnPosition();
		Gizmos.color = UnityEngine.Color.white;
		Gizmos.DrawWireSphere(SpawnPosition, 0.2f);
	}

	public virtual void OnMMEvent(TopDownEngineEvent engineEvent)
	{
		if (engineEvent.EventType == TopDownEngineEventTypes.PlayerDeath)
		{
			// Player death shuts the beam down through the normal stop path.
			CaseWeaponStop();
		}
	}

	protected virtual void OnEnable()
	{
		this.MMEventStartListening();
	}

	protected virtual void OnDisable()
	{
		this.MMEventStopListening();
	}
}
