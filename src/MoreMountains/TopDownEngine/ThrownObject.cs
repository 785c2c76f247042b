using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this component to a physical object and it'll get thrown when the Damage Area component hits it
	/// </summary>
	[RequireComponent(typeof(Rigidbody2D))]
	[AddComponentMenu("TopDown Engine/Weapons/ThrownObject")]
	public class ThrownObject : Projectile
	{
		protected Vector2 _throwingForce;
		protected bool _forceApplied;

		/// <summary>
		/// On start, we store our rigidbody2d
		/// </summary>
		protected override void Initialization()
		{
			base.Initialization();
			// Fetched after base.Initialization, which Movement relies on.
			_rigidBody2D = this.GetComponent<Rigidbody2D>();
		}

		/// <summary>
		/// On enable, resets the throw force state
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			// Reset so a pooled object is thrown again each time it is reused.
			_forceApplied = false;
		}

		/// <summary>
		/// Throws the object once
		/// </summary>
		public override void Movement()
		{
			// Waits until a direction is set, then pushes once. Example: Direction (1, 0) with
			// Speed 10 gives a force of (10, 0) for a single step.
			if (!_forceApplied && (Direction != Vector3.zero))
			{
				_throwingForce = Direction * Speed;
				_rigidBody2D.AddForce(_throwingForce);
				_forceApplied = true;
			}
		}
	}
}
