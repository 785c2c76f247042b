using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// This component allows a character to enter a charging state, moving forward at a constant speed while colliding with other objects. 
	/// You can set how that speed evolves based on time, and what additional feedbacks (on start, on stop) to play when charging starts/stops
	/// </summary>
	[AddComponentMenu("TopDown Engine/Character/Abilities/Character Charge 2D")]
	public class CharacterCharge2D : CharacterAbility 
	{
		[Header("Charge")]
		/// the maximum speed the character will reach when charging
		public float ChargeSpeed = 6f;
		/// the duration (in seconds) of the charge	
		public float ChargeDuration = 0.2f;
		/// the curve that will be followed when evaluating speed along the charge
		public AnimationCurve ChargeCurve = new AnimationCurve(new Keyframe(0f,0f), new Keyframe(1f,1f));

		[MMReadOnly]
		/// True if charging, false otherwise
		public bool _charging;

		protected float _chargeTimer;
		protected Vector3 _newPosition;

		protected const string _chargingAnimationParameterName = "Running";
		protected int _chargingAnimationParameter;

		protected override void OnEnable()
		{
			base.OnEnable();
			_chargeTimer = 0f;		
			_charging = false;
			if (_movement != null) 
			{
				_movement.ChangeState(CharacterStates.MovementStates.Idle);
				_controller.FreeMovement = true;
			}
		}
		/// <summary>
		/// Causes the character to start charging
		/// </summary>
		public virtual void ChargeStart()
		{
			_movement.ChangeState (CharacterStates.MovementStates.Charging);
			_charging = true;
			_chargeTimer = 0f;
			// With free movement off, only MovePosition in FixedUpdate moves the character during
			// the charge.
			_controller.FreeMovement = false;
			PlayAbilityStartFeedbacks();

			// Damage is blocked for ChargeDuration. With a zero duration there is no
			// invulnerability, and the first FixedUpdate stops the charge.
			if (ChargeDuration > 0f)
			{
				_health.DamageDisabled ();
				StartCoroutine(_health.DamageEnabled (ChargeDuration));
			}

			
		
		}

		/// <summary>
		/// Causes the character to stop charging
		/// </summary>
		public virtual void ChargeStop()
		{
			StopStartFeedbacks ();
			PlayAbilityStopFeedbacks();
			// Damage is re-enabled at once when the charge ends, even if it ended early.
			_health.DamageEnabled ();
			StopCoroutine (_health.DamageEnabled (ChargeDuration));
			_movement.ChangeState (CharacterStates.MovementStates.Idle);


			_charging = false;
			_controller.FreeMovement = true;
			// This clears the shared input block flag on every stop.
			InputManager.AttackDashJumpBlock = false;



		}

		private void FixedUpdate()
		{
			if (_charging)
			{

				if (_chargeTimer < ChargeDuration)
				{
					// The step is scaled by the curve at normalized time. With the default linear
					// curve, speed 6 and a 0.02 step, halfway through it moves 6 × 0.5 × 0.02 =
					// 0.06 units. A zero direction means no movement.
					_newPosition = transform.position + _controller.CurrentDirection.normalized * ChargeSpeed * ChargeCurve.Evaluate(_chargeTimer / ChargeDuration) * Time.fixedDeltaTime;
					// Inside FixedUpdate, Time.deltaTime equals the fixed step.
					_chargeTimer += Time.deltaTime;
					_controller.MovePosition(_newPosition);
				}
				else
				{
					ChargeStop();	
				}
			}
		}

		/// <summary>
		/// Adds required animator parameters to the animator parameters list if they exist
		/// </summary>
		protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter (_chargingAnimationParameterName, AnimatorControllerParameterType.Bool, out _chargingAnimationParameter);
		}

		/// <summary>
		/// At the end of the cycle, we send our Running status to the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			// Running stays true for as long as the movement state is Charging.
			MMAnimatorExtensions.UpdateAnimatorBool(_animator, _chargingAnimationParameter, (_movement.CurrentState == CharacterStates.MovementStates.Charging),_character._animatorParameters);
		}
	}
}
