/*
 * Loads sprites from atlas bundles and caches them for reuse. A sprite name is resolved through
 * the atlas map to its atlas and prefixed with a type, and that key is resolved to a bundle
 * through the resource index map. Opened bundles and loaded sprites are kept in dictionaries, and
 * blocking loads mark both DontDestroyOnLoad. Asynchronous requests for one sprite name share one
 * AssetBundleRequest and collect listeners, and Update delivers the sprite once the request
 * finishes, so the owner must call Update each frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace Nova.Resource
{
	/// <summary>
	/// sprite管理
	/// </summary>
	public class AtlasMgr
	{
		private ResMgr _owner;

		private ResIdxMap AtlasMap { get { return _owner.AtlasMap; } }

		private ResIdxMap IdxMap { get { return _owner.ResIdxMap; } }

		private ResLoader Loader { get { return _owner.Loader; } }

		public AtlasMgr(ResMgr resMgr)
		{
			_owner = resMgr;
		}

		#region debug

		Stopwatch _sw = new Stopwatch();

		#endregion

		#region about bundle

		internal AssetBundle CreateBundle(string bdName)
		{

			// Blocking open of an atlas bundle; a bundle that opens survives scene loads and the
			// time taken is logged, while a failure logs and returns null.
			string assetPath = Loader.GetAssetPath(bdName);

			#region debug

			_sw.Reset();
			_sw.Start();

			#endregion

			AssetBundle bundle = AssetBundle.LoadFromFile(assetPath);
			if (bundle != null) Object.DontDestroyOnLoad(bundle);


			#region debug

			_sw.Stop();

			UnityEngine.Debug.Log("create bundle time: " + bdName + ", " + _sw.ElapsedMilliseconds);
			#endregion

			if (bundle == null)
			{
				UnityEngine.Debug.LogError("create bundle failed: " + bdName);
				return null;
			}

			return bundle;
		}

		#endregion

		/// <summary>
		/// Loaded sprites by name; GetAtlas checks this first, so a cached sprite is returned
		/// without touching any bundle.
		/// </summary>
		private Dictionary<string, UnityEngine.Object> _spriteDic = new Dictionary<string, UnityEngine.Object>();

		/// <summary>
		/// One pending sprite load with every listener waiting for it.
		/// </summary>
		class LoadAssetInfo
		{
			public string name;
			public AssetBundleRequest request;
			public List<AtlasLoadListener> listeners = new List<AtlasLoadListener>();
		}

		/// <summary>
		/// Opened atlas bundles by bundle name, kept open for later sprites.
		/// </summary>
		private Dictionary<string, AssetBundle> _atlasAssetBundleDic = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Pending asynchronous loads, keyed by sprite name.
		/// </summary>
		private Dictionary<string, LoadAssetInfo> _loadingAssets = new Dictionary<string, LoadAssetInfo>();

		private List<string> _dels = new List<string>();

		public void GetAtlas(string name, string type, AtlasLoadListener listener, bool isSyncLoad = false)
		{
			// Delivers a sprite to the listener, preferring OnLoadCallback. An empty name, a
			// missing bundle or a failed open reports null with -1, and a cached sprite is
			// reported at once with -1.
			if (listener == null)
			{
				UnityEngine.Debug.LogWarning("GetAtlas listener is null : " + name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				UnityEngine.Debug.LogWarning("atlas name is ileagal");

				if (listener.OnLoadCallback != null)
				{
					listener.OnLoadCallback(name, null, -1);
				}
				else
				{
					listener.Invoke(name, null, -1);
				}

				return;
			}

			if (_spriteDic.ContainsKey(name))
			{
				var temp = _spriteDic[name];

				if (listener.OnLoadCallback != null)
				{
					listener.OnLoadCallback(name, temp, -1);
				}
				else
				{
					listener.Invoke(name, temp, -1);
				}

				return;
			}

			// Example: sprite icon_a in atlas atlas1 with type role gives the key role_atlas1,
			// which the index map turns into a bundle name.
			string key = type + "_" + AtlasMap.GetBundle(name);
			string bundleName = IdxMap.GetBundle(key);

			if (string.IsNullOrEmpty(bundleName))
			{
				UnityEngine.Debug.LogWarning("no bundle for asset: " + name);

				if (listener.OnLoadCallback != null)
				{
					listener.OnLoadCallback.Invoke(name, null, -1);
				}
				else
				{
					listener.Invoke(name, null, -1);
				}

				return;
			}

			AssetBundle bundle = null;
			if (_atlasAssetBundleDic.ContainsKey(bundleName))
			{
				bundle = _atlasAssetBundleDic[bundleName];
			}
			else
			{
				bundle = CreateBundle(bundleName);
				// A failed open is not cached, so a later call tries to open the bundle again.
				if (bundle != null)
				{
					_atlasAssetBundleDic.Add(bundleName, bundle);
				}
			}

			if (bundle == null)
			{
				if (listener.OnLoadCallback != null)
				{
					listener.OnLoadCallback(name, null, -1);
				}
				else
				{
					listener.Invoke(name, null, -1);
				}

				return;
			}

			if (!isSyncLoad)
			{
				// A second request for a sprite that is already loading joins the first request's
				// listener list instead of issuing another load.
				if (_loadingAssets.ContainsKey(name))
				{
					_loadingAssets[name].listeners.Add(listener);
				}
				else
				{
					LoadAssetInfo info = new LoadAssetInfo();
					info.request = bundle.LoadAssetAsync<Sprite>(name);

					info.listeners.Add(listener);

					info.name = name;

					_loadingAssets.Add(name, info);
				}
			}
			else
			{
				// Blocking path: the sprite is loaded now, kept across scene loads, cached and
				// reported before returning.
				Sprite sprite = bundle.LoadAsset<Sprite>(name);
				Object.DontDestroyOnLoad(sprite);

				_spriteDic.Add(name, sprite);

				if (listener.OnLoadCallback != null)
				{
					listener.OnLoadCallback(name, sprite, -1);
				}
				else
				{
					listener.Invoke(name, sprite, 0);
				}
			}
		}

		public void GetAtlas(string name, Image image, string type, AtlasLoadListener listener, bool isSyncLoad = false)
		{
			// Variant that puts the sprite on an Image. With isSyncLoad the listener may be null
			// and is never called, so every listener call below is guarded; the image gets a
			// cached or newly loaded sprite directly. Without isSyncLoad the listener receives the
			// sprite and the image is left alone.
			if (!isSyncLoad && listener == null)
			{
				UnityEngine.Debug.LogWarning("isSyncLoad == false, the listener can't be null");
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				UnityEngine.Debug.LogWarning("atlas name is ileagal");

				if (!isSyncLoad)
				{
					if (listener.OnLoadCallback != null)
					{
						listener.OnLoadCallback(name, null, -1);
					}
					else
					{
						listener.Invoke(name, null, -1);
					}
				}

				return;
			}

			if (_spriteDic.ContainsKey(name))
			{
				if (isSyncLoad)
				{
					image.sprite = _spriteDic[name] as Sprite;
				}
				else
				{
					Object temp = _spriteDic[name];
					if (listener.OnLoadCallback != null)
					{
						listener.OnLoadCallback(name, temp, -1);
					}
					else
					{
						listener.Invoke(name, temp, -1);
					}
				}

				return;
			}

			string key = type + "_" + AtlasMap.GetBundle(name);
			string bundleName = IdxMap.GetBundle(key);

			if (string.IsNullOrEmpty(bundleName))
			{
				UnityEngine.Debug.LogWarning("no bundle for asset: " + name);
				// The image is hidden when the sprite has no bundle, in either mode.
				image.enabled = false;

				if (!isSyncLoad)
				{
					if (listener.OnLoadCallback != null)
					{
						listener.OnLoadCallback(name, null, -1);
					}
					else
					{
						listener.Invoke(name, null, -1);
					}
				}

				return;
			}

			AssetBundle bundle = null;
			if (_atlasAssetBundleDic.ContainsKey(bundleName))
			{
				bundle = _atlasAssetBundleDic[bundleName];
			}
			else
			{
				bundle = CreateBundle(bundleName);
				if (bundle != null)
				{
					_atlasAssetBundleDic.Add(bundleName, bundle);
				}
			}

			if (bundle == null)
			{
				if (!isSyncLoad)
				{
					if (listener.OnLoadCallback != null)
					{
						listener.OnLoadCallback(name, null, -1);
					}
					else
					{
						listener.Invoke(name, null, -1);
					}
				}

				return;
			}

			if (!isSyncLoad)
			{
				if (_loadingAssets.ContainsKey(name))
				{
					_loadingAssets[name].listeners.Add(listener);
				}
				else
				{
					LoadAssetInfo info = new LoadAssetInfo();
					info.request = bundle.LoadAssetAsync<Sprite>(name);

					info.listeners.Add(listener);

					info.name = name;

					_loadingAssets.Add(name, info);
				}
			}
			else
			{
				Sprite sprite = bundle.LoadAsset<Sprite>(name);
				Object.DontDestroyOnLoad(sprite);

				_spriteDic.Add(name, sprite);

				image.sprite = sprite;
			}
		}

		public void Update()
		{
			// Must run each frame for asynchronous requests to reach their listeners.
			UpdateLoadAsset();
		}

		private void UpdateLoadAsset()
		{
			if (_dels.Count > 0)
			{
				_dels.Clear();
			}

			if (_loadingAssets.Count == 0)
			{
				return;
			}

			// Completed names are collected in _dels and removed after the loop, because the
			// dictionary cannot change during enumeration. The loop walks a copy of the keys, so
			// listeners may add new requests while this runs.
			foreach (var name in new List<string>(_loadingAssets.Keys))
			{
				LoadAssetInfo info = _loadingAssets[name];

				if (info.request.isDone)
				{
					#region debug

					_sw.Reset();
					_sw.Start();

					#endregion

					Object asset = info.request.asset;
					// A blocking GetAtlas for the same name may have cached the sprite while this
					// request ran; the guard keeps Add from throwing on that duplicate and keeps
					// the earlier entry.
					if (!_spriteDic.ContainsKey(info.name))
					{
						_spriteDic.Add(info.name, asset);
					}

					#region debug

					_sw.Stop();


					#endregion

					// Every waiting listener gets the same asset with -1.
					for (int i = 0; i < info.listeners.Count; i++)
					{
						if (info.listeners[i].OnLoadCallback != null)
						{
							info.listeners[i].OnLoadCallback(info.name, asset, -1);
						}
						else
						{
							info.listeners[i].Invoke(info.name, asset, -1);
						}
					}

					_dels.Add(info.name);
				}
			}

			for (int i = _dels.Count - 1; i >= 0; --i)
			{
				_loadingAssets.Remove(_dels[i]);
			}

			_dels.Clear();
		}
	}
}
