/*
 * Holds a radius and, while the object is selected in the editor, draws it as a green wire sphere.
 */
using UnityEngine;

namespace UnityChan
{
public class SpringCollider : MonoBehaviour
{
	public float radius = 0.5f;

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		// The radius is used as-is in world units, so the transform's scale does not resize the
		// sphere.
		Gizmos.DrawWireSphere(transform.position, radius);
	}
}
}
