using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Nova.Resource
{
	/// <summary>
	/// Loads scenes out of their bundles: the bundle is opened (and kept open until Shutdown), then
	/// the scene loads, additively unless ResMgr.NoAdditiveSceneDict names it. Listeners get
	/// (scene, 0) once their scene has loaded, or (scene, -1) when its bundle does not open.
	/// </summary>
	public class SceneBundleMgr
	{
		private class LoadingScene
		{
			public string name;
			public SceneLoadListener listener;
			public AsyncOperation op;
		}

		private ResMgr _owner;
		private Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
		private List<LoadingScene> _loading = new List<LoadingScene>();

		public SceneBundleMgr(ResMgr owner)
		{
			_owner = owner;
		}

		public void Start()
		{
		}

		public void Shutdown()
		{
			foreach (AssetBundle bundle in _bundles.Values)
			{
				bundle.Unload(false);
			}
			_bundles.Clear();
			_loading.Clear();
		}

		public void Update()
		{
		}

		public void GetScene(string name, SceneLoadListener listener)
		{
			string bundleName = _owner.ResIdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				Debug.LogWarning("no bundle for scene: " + name);
				listener.Invoke(name, -1);
				return;
			}

			if (!_bundles.ContainsKey(bundleName))
			{
				AssetBundle bundle = AssetBundle.LoadFromFile(_owner.Loader.GetAssetPath(bundleName));
				if (bundle == null)
				{
					listener.Invoke(name, -1);
					return;
				}
				_bundles.Add(bundleName, bundle);
			}

			LoadingScene scene = new LoadingScene();
			scene.name = name;
			scene.listener = listener;
			scene.op = SceneManager.LoadSceneAsync(name, _owner.NoAdditiveSceneDict.ContainsKey(name) ? LoadSceneMode.Single : LoadSceneMode.Additive);
			scene.op.completed += delegate { OnLevelLoaded(); };
			_loading.Add(scene);

			if (_owner.AsyncLoadCallback != null)
			{
				_owner.AsyncLoadCallback(scene.op);
			}
		}

		/// <summary>
		/// Calls back the listeners of the scenes that have finished loading.
		/// </summary>
		public void OnLevelLoaded()
		{
			foreach (LoadingScene scene in _loading.ToArray())
			{
				if (scene.op.isDone)
				{
					_loading.Remove(scene);
					scene.listener.Invoke(scene.name, 0);
				}
			}
		}
	}
}
