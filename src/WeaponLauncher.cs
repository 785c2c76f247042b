/*
 * Points every controller transform to the given angles minus 90 degrees on z, so (0, 0, 90)
 * yields (0, 0, 0).
 */
using UnityEngine;

public class WeaponLauncher : MonoBehaviour
{
	public Transform[] controller;

	public void SetDirection(Vector3 eulerAngles)
	{
		for (int i = 0; i < controller.Length; i++)
		{
			controller[i].localEulerAngles = eulerAngles - Vector3.forward * 90f;
		}
	}
}
