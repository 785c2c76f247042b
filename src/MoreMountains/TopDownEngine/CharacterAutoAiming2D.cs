/*
 * Finds the nearest enemy the character can see and, when aim assist is on, turns the current
 * ranged weapon toward it. Update limits ScanForTargets to one call per ScanFrequencyInSeconds,
 * while UpdateOrientation runs every frame using the NearestVisibleTarget chosen by the last scan.
 * A scan collects colliders on TargetMask within VisionRadius and keeps enemy-tagged ones whose
 * obstacle ray first hits a non-stealthed enemy; the closest of these is picked. Non-replica
 * characters toggle OnTarget on the new and previous targets and switch the input manager's forced
 * aim mode between Script and PrimaryMovement.
 */
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;


namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this component on a character and it'll automatically aim at the closest target
	/// </summary>
	[AddComponentMenu("TopDown Engine/Character/Abilities/Character Auto Aiming 2D")]
		public class CharacterAutoAiming2D : MonoBehaviour
		{
			protected Character _character;
			protected CharacterHandleWeapon _characterHandleWeapon;
			protected WeaponAim _weaponAim;
			protected Vector3 _weaponAimDirection;
			[Header("Target scanning")]
			public bool AutoAiming = true;
			public bool AimAtTarget;
			public float ScanFrequencyInSeconds = 1f;
			public LayerMask TargetMask;
			protected float _lastScanTimestamp;
			protected Collider2D[] _targetsWithinDistance;
			protected Transform _target;
			[MMReadOnly]
			public List<Transform> VisibleTargets = new List<Transform>();
			protected Vector3 _directionToTarget;
			protected float _distanceToTarget;
			[MMReadOnly]
			public Character NearestVisibleTarget;
			protected Character LastNearestVisibleTarget;
			protected Transform TempNearestVisibleTarget;
			/// <summary>
			/// This offset is added to both endpoints, so it cancels out: the ray direction is just
			/// the normalized position difference.
			/// </summary>
			protected Vector3 posOffset = Vector3.up * 0.5f;
			/// <summary>
			/// Lengthens the obstacle ray by half a unit beyond the measured distance to the
			/// target's pivot.
			/// </summary>
			protected float disOffset = .5f;
			[Header("Vision")]
			public LayerMask ObstacleMask;
		//The vision distance of the character, objects not within this distance will not be visible 
		public float VisionRadius = 5f;
		//The enemy warning cone angle is best to be 2 times of weapon spreadrange
		[Range(0, 360)]
		public float VisionAngle = 20f;
		[MMReadOnly]
			public Vector3 Direction;



			/// <summary>
			/// On Awake, grab our components
			/// </summary>
			protected virtual void Awake()
			{
				_character = GetComponent<Character>();
				_characterHandleWeapon = GetComponent<CharacterHandleWeapon>();
			}

			/// <summary>
			/// On Update, we scan our surroundings every frame and aim at the current target
			/// </summary>
			protected virtual void Update()
			{
				// Scanning and aiming only run with a ranged weapon equipped; while a melee weapon
				// is current, NearestVisibleTarget keeps its value from the last scan.
				if ((AutoAiming) && (_characterHandleWeapon.CurrentWeapon != null) && (_characterHandleWeapon.CurrentMeleeWeapon == null))
				{
					// With the default of 1 second, a scan runs at most once per second;
					// _lastScanTimestamp starts at 0, so the first scan happens once Time.time
					// passes 1.
					if (Time.time - _lastScanTimestamp > ScanFrequencyInSeconds)
					{
						ScanForTargets();
					}
					UpdateOrientation();
				}
			}

			/// <summary>
			/// Scans the surroundings to determine if there's a target in the area
			/// </summary>
			protected virtual void ScanForTargets()
			{
				// Zero stands for "nothing found yet" in the nearest-target comparison below.
				float Mindistance = 0f;

				_lastScanTimestamp = Time.time;
				VisibleTargets.Clear();
				_targetsWithinDistance = Physics2D.OverlapCircleAll (transform.position, VisionRadius, TargetMask);
				for (int i=0; i < _targetsWithinDistance.Length; i++)
				{
					if(_targetsWithinDistance [i].CompareTag ("Enemy"))
					{
						_target = _targetsWithinDistance[i].transform;
						_directionToTarget = (_target.position+posOffset - (transform.position+posOffset)).normalized;
						_distanceToTarget = Vector3.Distance(transform.position,_target.position);
						
						// The ray only tests ObstacleMask, so a target counts as visible only when
						// the first collider hit is itself tagged Enemy; a wall in between is hit
						// first and the target is skipped.
						RaycastHit2D Hit = MMDebug.RayCast(transform.position, _directionToTarget, _distanceToTarget+disOffset, ObstacleMask, MMColors.Gold, true);
						if(Hit)
						{
							if (Hit.collider.CompareTag("Enemy")&& !Hit.collider.GetComponent<AIBrain>().IsStealth)
							{ 
								// The first visible target sets Mindistance, and later ones
								// replace it only when strictly closer: distances 4, 2 and 3 leave
								// 2.
								if ((Mindistance == 0) || (Mindistance != 0 && _distanceToTarget < Mindistance))
								{
									Mindistance = _distanceToTarget;
									TempNearestVisibleTarget = _target;

								}
								VisibleTargets.Add(_target);
							}
						}
					}
				}
					
				// With nothing visible, the previous target is told it is no longer targeted
				// (unless this is a replica) and both references are cleared.
				if (VisibleTargets.Count <= 0)
				{
					NearestVisibleTarget = null;
					// is the character self is a replica character
					if ((_character.CharacterType != Character.CharacterTypes.Replica) && (LastNearestVisibleTarget != null))
					{
						LastNearestVisibleTarget.OnTarget(false);
					}
					LastNearestVisibleTarget = null;
					return;
				}
				
				// When the same target is still the nearest, nothing changes and OnTarget is not
				// called again.
				if (NearestVisibleTarget != null)
				{
					if (NearestVisibleTarget.transform != TempNearestVisibleTarget)
					{
						NearestVisibleTarget = TempNearestVisibleTarget.GetComponent<Character>();
						if (_character.CharacterType != Character.CharacterTypes.Replica)
						{
							NearestVisibleTarget.OnTarget(true);
							if (LastNearestVisibleTarget!=null)
							{
								LastNearestVisibleTarget.OnTarget(false);
							}
						}
						
						LastNearestVisibleTarget = NearestVisibleTarget;
						return;
					}
				}	
				else
				{
					NearestVisibleTarget = TempNearestVisibleTarget.GetComponent<Character>();
					if (_character.CharacterType != Character.CharacterTypes.Replica)
					{
						NearestVisibleTarget.OnTarget(true);
						if (LastNearestVisibleTarget!=null)
						{
							LastNearestVisibleTarget.OnTarget(false);
						}
					}
					LastNearestVisibleTarget = NearestVisibleTarget;
				}

			}

			/// <summary>
			/// Orients the character in the direction of the target on X and Y
			/// </summary>
			protected virtual void UpdateOrientation()
			{		
			// With AimAtTarget off, neither the weapon aim nor the forced aim mode is touched.
			if (!AimAtTarget)
			{
				return;
			}
			// While a non-replica character is charging, aim follows movement and aim assist is
			// suspended.
			if ((_character.CharacterType != Character.CharacterTypes.Replica) && (_character.MovementState.CurrentState == CharacterStates.MovementStates.Charging))
			{
				if (_character.LinkedInputManager.WeaponForcedMode != WeaponAim.AimControls.PrimaryMovement)
				{
					_character.LinkedInputManager.WeaponForcedMode  = WeaponAim.AimControls.PrimaryMovement;
				}
				return;
			}

			// Aim assist needs both a current target and the global setting; otherwise
			// non-replicas go back to movement-based aiming.
			if ((NearestVisibleTarget) && (GameManager.Instance.Settings.AimAssist))
				{
				// Replica characters never write to LinkedInputManager here; only their weapon aim
				// is set.
				if (_character.CharacterType != Character.CharacterTypes.Replica)
				{
					if (_character.LinkedInputManager.WeaponForcedMode!=WeaponAim.AimControls.Script)
					{
						_character.LinkedInputManager.WeaponForcedMode  = WeaponAim.AimControls.Script;
					}
				}
				
				// The spawn position is refreshed before the aim is set; the aim vector runs from
				// the character's position to the target, not from the weapon.
				_characterHandleWeapon.CurrentWeapon.DetermineSpawnPosition();
				_characterHandleWeapon.CurrentWeapon._aimableWeapon.SetCurrentAim(NearestVisibleTarget.transform.position - _character.transform.position);
			}
			else
			{
				if (_character.CharacterType != Character.CharacterTypes.Replica)
				{
					if (_character.LinkedInputManager.WeaponForcedMode != WeaponAim.AimControls.PrimaryMovement)
					{
						_character.LinkedInputManager.WeaponForcedMode = WeaponAim.AimControls.PrimaryMovement;
					}
				}
			}
			
		
		}

		}
}
