/*
 * Fires twelve missiles 0.066 s apart, cycling through four launcher transforms, and gives each
 * missile a Z angle of 150 or 30 degrees depending on the direction flag.
 */
using System.Collections;
using System.Collections.Generic;

using Spine;
using Spine.Unity;
using UnityEngine;
public class FxMissileLauncher : FxBase
{
	public GameObject missile;
	private bool direction;
	private Transform[] launcherPos;
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		transform.position = (Vector3)param[0];
		launcherPos = (Transform[])param[1];
		direction = (bool)param[2];
		StartCoroutine(Launcher());
    }

	private IEnumerator Launcher()
	{
		for (int i = 0; i < 12; ++i)
		{ 
			// i % 4 reads only launcherPos entries 0 to 3, and missile 5 uses entry 1; the Z angle
			// is passed as the missile's second spawn parameter, which FxMissile uses as its euler
			// angles.
			Singleton<FxManager>.Get().SpawnFx(missile, launcherPos[i % 4].position, Vector3.forward *(direction?150:30));
			yield return new WaitForSeconds(0.066f);
		}
    }
}
