/*
 * Base class for pooled visual effects. OnSpawn places an effect under FxManager's root, OnUpdate
 * expires it after lifeTime, and OnHide returns it to FxManager. With needDelayHide, emission
 * stops first and the effect is removed only after its longest particle start lifetime has passed,
 * so particles already alive can finish. With isRealTime, timing uses Time.realtimeSinceStartup
 * and particles are stepped by hand with Simulate, so the effect ignores Time.timeScale.
 */
using System;
using System.Collections;
using UnityEngine;

public class FxBase : MonoBehaviour
{
	public int loaderId { get; set; }

	protected LayerMask layerMask;

	protected float lifeTimer;
	protected float lifeTimerRealTime;
	/// <summary>
	/// A lifeTime of -1 disables expiry, and the effect then lasts until something calls OnHide.
	/// </summary>
	public float lifeTime = -1f;

	/// <summary>
	/// Set once a delayed hide begins, so the realtime expiry check doesn't start a second one.
	/// </summary>
	protected bool isDestroyed;

	public bool needDelayHide;
	public float delayHideTime;
	protected bool haveParticleSystems;
	float maxFxLifeTime;
	protected ParticleSystem[] particleSystems;
	protected ParticleSystem.EmissionModule[] emissionModules;
	public bool isRealTime;
	float _deltaTime;
	protected float _timeAtLastFrame;
	protected float _hideTimeAtLastFrame;

	public bool delayAction = false;
	public float delayActionTime;
	protected float delayActionTimer;
	public Action onDelay;
	protected bool delayActionIsExcuted = false;

	/// <summary>
	/// Particle systems are collected only when needDelayHide is set. Otherwise haveParticleSystems
	/// stays false and emission is never toggled.
	/// </summary>
	public virtual void Awake()
	{
		if (needDelayHide)
		{
			particleSystems = GetComponentsInChildren<ParticleSystem>();
			emissionModules = new ParticleSystem.EmissionModule[particleSystems.Length];
			for (int i = 0; i < particleSystems.Length; i++)
			{
				// Only the constant part of startLifetime is used. Example: systems with lifetimes
				// 0.5 and 1.2 give a final wait of 1.2 s.
				maxFxLifeTime = Mathf.Max(particleSystems[i].main.startLifetime.constant, maxFxLifeTime);
				emissionModules[i] = particleSystems[i].emission;
				haveParticleSystems = true;
			}
		}
	}

	/// <summary>
	/// param[0] must be a Vector3 position. The parameterless OnSpawn then re-enables emission,
	/// which a delayed hide turned off.
	/// </summary>
	public virtual void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		isDestroyed = false;
		lifeTimerRealTime = Time.realtimeSinceStartup;
		_timeAtLastFrame = Time.realtimeSinceStartup;
		_hideTimeAtLastFrame = 0;
		if (delayAction )
		{
			delayActionTimer = delayActionTime;
			delayActionIsExcuted = false;
		}
		transform.position = (Vector3)param[0];

		MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

		OnSpawn();
	}

	protected virtual void OnSpawn()
	{
		if (haveParticleSystems)
		{
			for (int i = 0; i < emissionModules.Length; i++)
			{
				emissionModules[i].enabled = true;
			}
		}
	}

	public virtual void OnHide(bool isDespawnToPool = true)
	{
		StartCoroutine(OnHideDelay(isDespawnToPool));
	}

	IEnumerator OnHideDelay(bool isDespawnToPool = true)
	{
		if (needDelayHide)
		{
			isDestroyed = true;

			// In real time, the coroutine only records the hide moment. Update finishes the
			// removal once delayHideTime plus maxFxLifeTime have passed.
			if (isRealTime)
			{
				_hideTimeAtLastFrame = Time.realtimeSinceStartup;
			}
			else
			{
				// Waits in scaled game time before cutting emission, then waits maxFxLifeTime more
				// before removal.
				float stopTime = Time.time + delayHideTime;
				while (Time.time < stopTime)
				{
					yield return null;
				}
			}

			if (haveParticleSystems)
			{
				for (int i = 0; i < emissionModules.Length; i++)
				{
					emissionModules[i].enabled = false;
				}
			}

			if (!isRealTime)
			{
				yield return new WaitForSeconds(maxFxLifeTime);

				OnHideImmediate(isDespawnToPool);
			}
		}
		else
		{
			OnHideImmediate(isDespawnToPool);
		}
	}

	/// <summary>
	/// Clears isRealTime so a pooled instance starts in scaled time unless its spawner sets the
	/// flag again.
	/// </summary>
	public virtual void OnHideImmediate(bool isDespawnToPool = true)
	{
		isRealTime = false;
		Singleton<FxManager>.Get().RemoveFx(this, isDespawnToPool, EntityType.Fx);
	}

	protected virtual void OnUpdate()
	{
		if (lifeTime != -1)
		{
			if (isRealTime)
			{
				if (delayAction)
				{
					if( Time.realtimeSinceStartup - lifeTimerRealTime >= delayActionTime && !delayActionIsExcuted)
					{
						delayActionIsExcuted = true;
						onDelay?.Invoke();
					}
				}

				// Fires OnHide once after expiry; later frames skip it while the hide is pending.
				if (Time.realtimeSinceStartup - lifeTimerRealTime >= lifeTime && !isDestroyed)
				{
					OnHide(true);
				}
			}
			else
			{
				if (delayAction)
				{
					if (!delayActionIsExcuted)
					{
						delayActionTimer -= Time.deltaTime;

						if (delayActionTimer <= 0)
						{
							delayActionIsExcuted = true;
							onDelay?.Invoke();
						}
					}
				}

				if (lifeTimer <= 0)
				{
					OnHide(true);
				}
				else
				{
					lifeTimer -= Time.deltaTime;
				}
			}
		}
	}

	protected void Update()
	{
		OnUpdate();

		if (isRealTime)
		{
			// Unscaled frame time drives Simulate with restart false, so particles keep moving
			// while the game is paused.
			_deltaTime = Time.realtimeSinceStartup - _timeAtLastFrame;
			_timeAtLastFrame = Time.realtimeSinceStartup;
			if (needDelayHide)
			{
				for (int i = 0; i < particleSystems.Length; i++)
				{
					particleSystems[i].Simulate(_deltaTime, false, false);
				}
			}

			if (_hideTimeAtLastFrame != 0 && Time.realtimeSinceStartup - _hideTimeAtLastFrame >= delayHideTime + maxFxLifeTime)
			{
				OnHideImmediate();
			}
		}
	}
}
