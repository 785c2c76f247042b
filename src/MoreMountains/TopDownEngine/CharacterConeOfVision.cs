using UnityEngine;
using UnityEngine.Tilemaps;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	/// <summary>
	/// Add this component to your target character and it'll dynamically align its cone of vision with the target's current orientation
	/// </summary>
	[RequireComponent(typeof(MMConeOfVision))]
	[AddComponentMenu("TopDown Engine/Character/Abilities/Character Cone of Vision")]
	public class CharacterConeOfVision : MonoBehaviour
	{
		protected MMConeOfVision _coneOfVision;
		protected CharacterOrientation3D _characterOrientation;

		/// <summary>
		/// On Awake we grab our components
		/// </summary>
		protected virtual void Awake()
		{
			// This is looked up once, so a CharacterOrientation3D added later is never used.
			_characterOrientation = this.gameObject.GetComponent<CharacterOrientation3D >();
			_coneOfVision = this.gameObject.GetComponent<MMConeOfVision>();
		}

		/// <summary>
		/// On Update we update our direction 
		/// </summary>
		protected virtual void Update()
		{
			UpdateDirection();
		}

		/// <summary>
		/// Updates the direction of the cone of vision
		/// </summary>
		protected virtual void UpdateDirection()
		{
			// Without an orientation component, the cone follows the transform's forward and Euler
			// angles.
			if (_characterOrientation== null)
			{
				_coneOfVision.SetDirectionAndAngles (transform.forward, transform.eulerAngles);
				return;
			}
			_coneOfVision.SetDirectionAndAngles (_characterOrientation.ModelDirection, _characterOrientation.ModelAngles);
		}
	}
}
