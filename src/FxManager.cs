/*
 * Spawns and recycles pooled effects. SpawnFx first pops a pooled instance by name; otherwise it
 * loads one from the bundle path or instantiates a prefab, and in each case it calls OnSpawn and
 * then activates the object. fxMap maps each loader id to its FxBase, so a popped transform can be
 * turned back into its component. RemoveFx either returns an effect to the pool or releases it,
 * Push pools every tracked effect, and Clear releases all loaders and empties the map.
 */
using System.Collections.Generic;

using Nova;
using Nova.Manager;
using UnityEngine;

public class FxManager : Singleton<FxManager>
{
	public Transform fxRoot;
	public void Start()
	{
		// Finds or creates the scene object named Fx, which effects use as their shared parent.
		GameObject root = GameObject.Find("Fx");
		if (!root)
		{
			root = new GameObject("Fx");
		}
		fxRoot = root.transform;
	}
	public FxBase SpawnFx(string name, params object[] param)
	{
		int fxId = 0;
		FxBase fxBase;
		Transform t = Singleton<LoaderPoolManager>.Get().Pop(name, ref fxId);
		if (t)
		{
			fxBase = fxMap[fxId];
			fxBase.OnSpawn(param);
		}
		else
		{
			// Bundle assets are loaded from fxResourcePath plus the name, and the FxBase is taken
			// from the loaded GameObject.
			LoadData loadData = Singleton<BundleLoadManager>.Get().Load(fxResourcePath + name);
			fxBase = ((GameObject)loadData.assets).GetComponent<FxBase>();
			fxBase.loaderId = loadData.loaderId;
			fxBase.OnSpawn(param);
			fxMap.Add(loadData.loaderId, fxBase);
		}
		// OnSpawn runs before activation, so an inactive object is switched on only after it has
		// been set up.
		if (!fxBase.gameObject.activeInHierarchy)
		{
			fxBase.gameObject.SetActive(true);
		}
		return fxBase;
	}
	public FxBase SpawnFx(GameObject prefab, params object[] param)
	{
		int fxId = 0;
		FxBase fxBase;
		Transform t = Singleton<LoaderPoolManager>.Get().Pop(prefab.name, ref fxId);
		if (t)
		{
			fxBase = fxMap[fxId];
			fxBase.OnSpawn(param);
		}
		else
		{
			GameObject instance = GameObject.Instantiate(prefab);
			
			// Removes the 7-character "(Clone)" suffix that Instantiate adds, so the instance name
			// matches prefab.name, which is the pool key.
			instance.name = instance.name.Substring(0, instance.name.Length - 7);
			// Prefab instances take their ids from the counter shared with BundleLoadManager.
			fxId = BundleLoadManager.index++;
			fxBase = instance.GetComponent<FxBase>();
			fxBase.loaderId = fxId;
			fxBase.OnSpawn(param);
			fxMap.Add(fxId, fxBase);
		}
		if (!fxBase.gameObject.activeInHierarchy)
		{
			fxBase.gameObject.SetActive(true);
		}
		return fxBase;
	}


	public void RemoveFx(FxBase fxBase, bool isDespawnToPool, EntityType entityType)
	{
		// An effect missing from the map is registered and pooled whatever isDespawnToPool says.
		if (!fxMap.ContainsKey(fxBase.loaderId))
		{
			fxMap.Add(fxBase.loaderId, fxBase);
			Singleton<LoaderPoolManager>.Get().Push(fxBase.name, fxBase.transform, fxBase.loaderId, entityType);
		}
		else
		{
			if (isDespawnToPool)
			{
				Singleton<LoaderPoolManager>.Get().Push(fxBase.name, fxBase.transform, fxBase.loaderId, entityType);
			}
			else
			{
				// When not pooling, the effect is removed from the map and its loader is released.
				fxMap.Remove(fxBase.loaderId);
				Singleton<BundleLoadManager>.Get().ReleaseLoader(fxBase.loaderId);
			}
		}
	}

	public void Push()
	{
		// Push keeps the map entries, so instances popped later can still be resolved to their
		// FxBase.
		foreach (var item in fxMap)
		{
			Singleton<LoaderPoolManager>.Get().Push(item.Value.name, item.Value.transform, item.Key, EntityType.Fx);
		}
	}

	public void Clear()
	{
		foreach (var item in fxMap)
		{
			Singleton<BundleLoadManager>.Get().ReleaseLoader(item.Key);
		}
		fxMap.Clear();
	}

	private string fxResourcePath = "Fx/";
	private Map<int, FxBase> fxMap = new Map<int, FxBase>();
}
