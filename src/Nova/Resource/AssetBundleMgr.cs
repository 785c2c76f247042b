/*
 * Loads assets out of AssetBundles and counts references to both the bundles and the assets taken
 * from them. An asset name is resolved to its bundle through the owner's index map. Each opened
 * bundle gets an AssetBundleInfo in a static map, and its dependency bundles are opened through
 * the avatar bundle manager before the asset is read. Every loaded asset is wrapped in an
 * AssetRef, which registers itself in the static AssetRef.AssetList, so a later request for the
 * same name reuses it and raises the counts. Asynchronous work is finished by coroutines and by
 * Update, which the owner must call each frame to deliver pending asset requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Nova.Resource
{
	/// <summary>
	/// AssetBundle管理
	/// </summary>
	public class AssetBundleMgr
	{
		public const string TYPE_ROLE = "lomo";
		public const string TYPE_WEAPEN = "weapen";

		/// <summary>
		/// Debug snapshot of one bundle entry, filled by GetAliveBundles; ToString reads
		/// bundle.name, so it needs a non-null bundle.
		/// </summary>
		public class BundleInfo
		{
			public override string ToString()
			{
				return "name: " + name + ", ref count: " + count + ", bundle: " + bundle.name;
			}

			public string name;
			public int count;
			public AssetBundle bundle;
		}

		/// <summary>
		/// Bookkeeping for a main bundle: count rises with each asset reference handed out from it,
		/// and SubAssetRef unloads the bundle when the count drops to zero or below. createRequest
		/// is set while the bundle opens asynchronously, and bundle stays null until that open
		/// finishes.
		/// </summary>
		private class AssetBundleInfo
		{
			public string name = "";
			public AssetBundleCreateRequest createRequest;
			public AssetBundle bundle;
			public int count;
			public string[] childBundles;
			public bool isUnloadOnSwitchScene = true;
		}

		/// <summary>
		/// Entry for a dependency bundle; ReleaseBaseBundle lowers count and unloads the bundle at
		/// zero.
		/// </summary>
		private class BaseBundleInfo
		{
			public string name = "";
			public AssetBundle bundle;
			public int count;
		}

		/// <summary>
		/// Static, so bundle state is shared by every AssetBundleMgr instance; keyed by bundle
		/// name, and an entry exists from the moment an asynchronous load starts, before the bundle
		/// is open.
		/// </summary>
		static Dictionary<string, AssetBundleInfo> _assetBundleMap = new Dictionary<string, AssetBundleInfo>();

		/// <summary>
		/// Dependency bundles by name, released through ReleaseBaseBundle when a main bundle that
		/// lists them is unloaded.
		/// </summary>
		static Dictionary<string, BaseBundleInfo> _baseBundleMap = new Dictionary<string, BaseBundleInfo>();

		private ResMgr _owner;

		private ResLoader Loader { get { return _owner.Loader; } }

		private ResIdxMap IdxMap { get { return _owner.ResIdxMap; } }

		private ResMetMap MetMap { get { return _owner.ResMetMap; } }

		private BundleDepMap DepMap { get { return _owner.BundleDepMap; } }

		private AvatarBundleMgr _avatarBundleMgr { get { return _owner.AvatarBundleMgr; } }

		public AssetBundleMgr(ResMgr owner)
		{
			_owner = owner;
		}

		public void Start()
		{

		}

		public void Shutdown()
		{
			Clear();
		}

		public void Update()
		{
			UpdateLoadAsset();
		}

		/// <summary>
		/// Unloads every bundle together with its loaded objects and empties both maps and the
		/// shared asset list. Entries still opening have a null bundle and are only dropped from
		/// the map.
		/// </summary>
		public void Clear()
		{
			foreach (var info in _assetBundleMap.Values)
			{
				if (info.bundle == null)
				{
					continue;
				}
				info.bundle.Unload(true);
				Object.Destroy(info.bundle);
			}

			_assetBundleMap.Clear();

			foreach (var info in _baseBundleMap.Values)
			{
				info.bundle.Unload(true);
				Object.Destroy(info.bundle);
			}

			_baseBundleMap.Clear();
			AssetRef.AssetList.Clear();
		}
		public AssetRef LoadAssetSync(string name)
		{
			// Blocking load. The asset name is resolved to its bundle, and a name with no mapping
			// is logged and gives null.
			string bundleName = IdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				Debug.LogWarning("no bundle for asset: " + name);
				return null;
			}

			AssetRef assetRef = null;

			if (_assetBundleMap.ContainsKey(bundleName))   // 已加载
			{
				AssetBundleInfo info = _assetBundleMap[bundleName];

				// 加载子bundle
				CreateSubAssets(info.childBundles);

				// Reuse goes through AddRef, which also raises the bundle count. A second AssetRef
				// cannot be made for the same name, because the constructor adds to a dictionary
				// that rejects duplicate keys.
				if (AssetRef.AssetList.ContainsKey(name))
				{
					assetRef = AssetRef.AssetList[name];
					assetRef.AddRef();
				}
				else
				{
					// The bundle may still be opening from LoadAssetAsync; reading assetBundle on
					// the request finishes the open synchronously, and the result is stored for
					// later calls.
					if (info.bundle == null && info.createRequest != null)
					{
						info.bundle = info.createRequest.assetBundle;
					}
					if (info.bundle == null)
					{
						return null;
					}
					Object asset = info.bundle.LoadAsset(name);

					if (asset != null)
					{
						// A new AssetRef starts at count 1 and adds one to the bundle count; a
						// null asset creates no AssetRef, and null is returned.
						assetRef = new AssetRef(this, name, asset);
						info.count++;
					}
				}
			}
			else   // 没有加载过
			{
				// First use of the bundle: it is opened from file, and the new entry starts at
				// count 1 for the AssetRef returned below.
				AssetBundle bundle = CreateBundle(bundleName);
				if (bundle == null)
				{
					return null;
				}

				AssetBundleInfo info = new AssetBundleInfo();
				info.name = bundleName;
				info.count = 1;
				info.childBundles = DepMap.GetDepBundles(bundleName);
				CreateSubAssets(info.childBundles);
				info.bundle = bundle;
				_assetBundleMap.Add(bundleName, info);

				Object obj = info.bundle.LoadAsset(name);

				assetRef = new AssetRef(this, name, obj);
			}

			return assetRef;
		}

		public void LoadAssetAsync(string name, AssetLoadListener listener, bool isSyncLoad = false)
		{
			// Asynchronous counterpart of LoadAssetSync. The listener receives the name, the
			// AssetRef or null, and a code: -1 on failure or when an existing AssetRef is reused
			// here, 0 when an asset was loaded for this call.
			if (listener == null)
			{
				UnityEngine.Debug.LogWarning("GetAsset listener is null : " + name);
				return;
			}

			if (string.IsNullOrEmpty(name))
			{
				UnityEngine.Debug.LogWarning("asset name is ileagal");
				listener.Invoke(name, null, -1);
				return;
			}

			string bundleName = IdxMap.GetBundle(name);

			if (string.IsNullOrEmpty(bundleName))
			{
				UnityEngine.Debug.LogWarning("no bundle for asset: " + name);
				listener.Invoke(name, null, -1);
				return;
			}

			if (_assetBundleMap.ContainsKey(bundleName))   // 已加载
			{
				AssetBundleInfo info = _assetBundleMap[bundleName];

				// 加载子bundle
				CreateSubAssets(info.childBundles);

				if (AssetRef.AssetList.ContainsKey(name))
				{
					var assetRef = AssetRef.AssetList[name];
					assetRef.AddRef();
					listener.Invoke(name, assetRef, -1);
					return;
				}
				else if (info.bundle != null)
				{
					// The bundle is open: the asset is loaded from it.
					CreateAsset(name, info.bundle, listener, isSyncLoad);
					return;
				}
				else
				{
					// The bundle is still opening: queued until CreateAssetCor finishes an
					// isSyncLoad load from the same bundle and calls CallLoadAsset.
					LoadAssetInfo loadAssetInfo = new LoadAssetInfo();
					loadAssetInfo.name = name;
					loadAssetInfo.listener = listener;
					_JobsystemLoadingAssets.Add(loadAssetInfo);
					return;
				}
			}

			// 没有加载过
			else
			{
				// First request for this bundle. The entry goes into the map before the bundle
				// opens, so a second request for any asset in it reaches the already-loaded branch
				// and is queued instead of opening the bundle twice.
				AssetBundleInfo info = new AssetBundleInfo();
				info.name = bundleName;
				info.count = 1;
				info.childBundles = DepMap.GetDepBundles(bundleName);

				// 加载子bundle
				CreateSubAssets(info.childBundles);

				info.createRequest = CreateBundleAsync(bundleName, name, info, listener, isSyncLoad);

				_assetBundleMap.Add(bundleName, info);

				// The coroutine waits for the open, stores the bundle and calls the listener; a
				// failed open removes this entry.
				Coroutines.Run(CreateAssetCor(name, info, listener, isSyncLoad));
			}
		}


		public Object LoadLocalAssetDatabase(string assetPath)
		{
			return null;
		}



		/// <summary>
		/// An already loaded bundle is served through LoadAssetSync.
		/// </summary>
		public AssetRef GetUIAsset(string name)
		{
			// For a bundle opened here, dependencies are only recorded in childBundles. They are
			// opened the next time LoadAssetSync or LoadAssetAsync runs for an asset of this
			// bundle.
			string bundleName = IdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				Debug.LogWarning(name + " is not exist in IdxMap!, please make sure then bundle you get is exist or map eixst!");
				return null;
			}
			if (_assetBundleMap.ContainsKey(bundleName))
			{
				return LoadAssetSync(name);
			}
			AssetBundleInfo info = new AssetBundleInfo();
			info.name = bundleName;
			info.count = 1;
			info.childBundles = DepMap.GetDepBundles(bundleName);
			info.bundle = CreateBundle(bundleName);
			if (info.bundle == null) return null;
			_assetBundleMap.Add(bundleName, info);
			Object asset = info.bundle.LoadAsset(name);

			return new AssetRef(this, name, asset);
		}

		/// <summary>
		/// Opens each dependency bundle that the avatar bundle manager does not report as available
		/// and hands it to that manager; a null list means there are no dependencies.
		/// </summary>
		private void CreateSubAssets(string[] childBundles)
		{
			if (childBundles == null)
			{
				return;
			}

			for (int i = 0; i < childBundles.Length; ++i)
			{
				// 创建依赖bundle，并加载avatar element
				if (!_avatarBundleMgr.IsCharacterElementAvalible(childBundles[i]))
				{
					AssetBundle bundle = CreateBundle(childBundles[i]);
					_avatarBundleMgr.AddCharacterElement(childBundles[i], bundle);
				}
			}
		}

		#region debug

		/// <summary>
		/// Debug listing: copies name, count and bundle of every dependency entry, then of every
		/// main entry, into new BundleInfo objects.
		/// </summary>
		public List<BundleInfo> GetAliveBundles()
		{
			List<BundleInfo> infos = new List<BundleInfo>();
			foreach (var info in _baseBundleMap.Values)
			{
				BundleInfo subInfo = new BundleInfo();
				subInfo.name = info.name;
				subInfo.count = info.count;
				subInfo.bundle = info.bundle;
				infos.Add(subInfo);
			}

			foreach (var info in _assetBundleMap.Values)
			{
				BundleInfo subInfo = new BundleInfo();
				subInfo.name = info.name;
				subInfo.count = info.count;
				subInfo.bundle = info.bundle;
				infos.Add(subInfo);
			}

			return infos;
		}

		public string GetBundleMemSnapshot()
		{
			// Text dump with one line per main bundle. For example, bundle a with count 2,
			// depending on b (count 3) and on c (not in the dependency map), gives
			// a#2:b#exist#3|c#miss#0|.
			string snap = "bundle_mem_snap_shot_begin\n";
			foreach (var info in _assetBundleMap.Values)
			{
				string memInfo = info.name + "#" + info.count + ":";
				if (info.childBundles != null)
				{
					for (int i = 0; i < info.childBundles.Length; ++i)
					{
						var depInfo = info.childBundles[i];
						if (_baseBundleMap.ContainsKey(depInfo))
						{
							memInfo += depInfo + "#exist#" + _baseBundleMap[depInfo].count + "|";
						}
						else
						{
							memInfo += depInfo + "#miss#" + 0 + "|";
						}
					}
				}

				snap = snap + memInfo + "\n";
			}

			snap += "bundle_mem_snap_shot_end\n";

			return snap;
		}

		#endregion

		// asset管理相关接口
		#region about asset

		internal void AddAssetRef(string name)
		{
			// Called by AssetRef.AddRef to raise the count of the bundle that holds the asset; a
			// name with no mapping, or whose bundle has left the map, is logged and ignored.
			if (string.IsNullOrEmpty(name))
			{
				UnityEngine.Debug.LogWarning("illegal asset name");
				return;
			}

			string bundleName = IdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				Debug.LogWarning("can not find bundle for asset: " + name);
				return;
			}


			if (!_assetBundleMap.ContainsKey(bundleName))
			{
				Debug.LogWarning("bundle not cache: " + bundleName);
				return;
			}

			AssetBundleInfo info = _assetBundleMap[bundleName];
			info.count++;
		}

		internal void SubAssetRef(string name, bool isUnloadOnSwitchScene)
		{
			// Called by AssetRef.Release to lower the bundle count. The bundle is unloaded with
			// all its objects, removed from the map and its dependencies released only when the
			// count reaches zero or below with isUnloadOnSwitchScene set. Otherwise the entry
			// stays, with a count that can be zero or negative.
			if (string.IsNullOrEmpty(name))
			{
				UnityEngine.Debug.LogWarning("illegal asset name");
				return;
			}

			string bundleName = IdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				Debug.LogWarning("can not find bundle for asset: " + name);
				return;
			}

			if (!_assetBundleMap.ContainsKey(bundleName))
			{
				Debug.LogWarning("bundle not cache: " + bundleName);
				return;
			}

			AssetBundleInfo info = _assetBundleMap[bundleName];
			info.count--;
			if (info.count <= 0 && isUnloadOnSwitchScene)
			{
				info.bundle.Unload(true);
				Object.Destroy(info.bundle);
				info.bundle = null;
				_assetBundleMap.Remove(bundleName);

				// release childbundle
				if (info.childBundles != null)
				{
					foreach (var child in info.childBundles)
					{
						ReleaseBaseBundle(child);
					}
				}
			}
		}

		internal bool IsAssetAlive(string name)
		{
			// True while the asset's bundle has an entry, including one still opening; the asset
			// itself is not checked.
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			string bundleName = IdxMap.GetBundle(name);
			if (string.IsNullOrEmpty(bundleName))
			{
				return false;
			}

			return _assetBundleMap.ContainsKey(bundleName);
		}

		#endregion

		// bundle管理相关接口
		#region about bundle

		internal void CreateAsset(string name, AssetBundle bundle, AssetLoadListener listener, bool isSyncLoad = false)
		{
			// Loads an asset from an open bundle; a null bundle reports -1. With isSyncLoad set,
			// the asset is requested with LoadAssetAsync and finished later by UpdateLoadAsset.
			// Otherwise LoadAsset runs at once and the listener is called before this method
			// returns.
			if (bundle == null)
			{
				UnityEngine.Debug.LogError("bundle is null for res: " + name);
				listener.Invoke(name, null, -1);
				return;
			}
			sw.Reset();
			sw.Start();

			// 加载资源
			if (isSyncLoad)
			{
				LoadAssetInfo loadAssetInfo = new LoadAssetInfo();
				loadAssetInfo.name = name;
				loadAssetInfo.listener = listener;
				loadAssetInfo.bundle = bundle;
				// 扩展属性 要单独设置
				if (loadAssetInfo.name.Contains("@") || loadAssetInfo.name.Contains("Texture") || loadAssetInfo.name.Contains("Material"))
				{
					// These names are loaded at once from the part after the first '@'. For
					// example, role@sword becomes sword, and a name without '@' is kept whole
					// because IndexOf returns -1 and the substring starts at 0. An existing
					// AssetRef for the result is reused.
					loadAssetInfo.name = loadAssetInfo.name.Substring(loadAssetInfo.name.IndexOf('@') + 1);
					AssetRef assetRef = null;
					if (AssetRef.AssetList.ContainsKey(loadAssetInfo.name))
					{
						assetRef = AssetRef.AssetList[loadAssetInfo.name];
						assetRef.AddRef();
					}
					else
					{
						assetRef = new AssetRef(this, loadAssetInfo.name, bundle.LoadAsset(loadAssetInfo.name));
					}
					loadAssetInfo.listener.Invoke(loadAssetInfo.name, assetRef, 0);

					sw.Stop();
					return;
				}

				// The listener is called from UpdateLoadAsset once this request reports isDone.
				loadAssetInfo.request = bundle.LoadAssetAsync(loadAssetInfo.name, typeof(UnityEngine.Object));
				_loadingAssets.Add(loadAssetInfo);


			}
			else
			{
				Object asset = bundle.LoadAsset(name);
				// This path needs that no AssetRef exists yet for the name, since the constructor
				// adds the name to AssetList.
				listener.Invoke(name, new AssetRef(this, name, asset), 0);
			}

			sw.Stop();
		}

		private IEnumerator CreateAssetCor(string name, AssetBundleInfo info, AssetLoadListener listener, bool isSyncLoad = false)
		{
			// Coroutine started by LoadAssetAsync for a bundle that it began opening; null info or
			// a missing create request reports -1.
			if (info == null)
			{
				UnityEngine.Debug.LogError("bundle is null for res: " + name);
				listener.Invoke(name, null, -1);
				yield break;
			}

			AssetRef ar = null;

			if (info.createRequest == null)
			{
				UnityEngine.Debug.LogError("info.createRequest == null : " + name);
				listener.Invoke(name, null, -1);
				yield break;
			}

			// Suspends until the bundle open finishes.
			yield return info.createRequest;

			if (info.createRequest.assetBundle == null)
			{
				UnityEngine.Debug.LogError("info.createRequest.assetBundle == null : " + name);
				// Removing the entry lets a later request open the bundle again.
				_assetBundleMap.Remove(info.name);
				listener.Invoke(name, null, -1);
				yield break;
			}

			// From here on, requests for this bundle take the open-bundle branch of
			// LoadAssetAsync.
			info.bundle = info.createRequest.assetBundle;

			// With isSyncLoad, the asset is also read asynchronously; otherwise it is read at
			// once. Either way the listener is called at the end with 0, and with null when no
			// AssetRef was made.
			if (isSyncLoad)
			{
				AssetBundleRequest assetBundleRequest = info.createRequest.assetBundle.LoadAssetAsync(name);
				yield return assetBundleRequest;

				if (assetBundleRequest.asset == null)
				{
					UnityEngine.Debug.LogError($"cant load name = {name} from bundleName = ");
				}

				if (assetBundleRequest.isDone)
				{
					if (AssetRef.AssetList.ContainsKey(name))
					{
						ar = AssetRef.AssetList[name];
						ar.AddRef();
					}
					else
					{
						ar = new AssetRef(this, name, assetBundleRequest.asset);
					}

					// Completes the requests that were queued for this bundle while it was
					// loading.
					CallLoadAsset(name);
				}
				else
				{
					UnityEngine.Debug.LogError($"cant load name = {name}from {info.createRequest.assetBundle.name}");
				}
			}
			else
			{
				Object asset = info.createRequest.assetBundle.LoadAsset(name);
				if (asset != null)
				{
					ar = new AssetRef(this, name, asset);
				}
				else
				{
					UnityEngine.Debug.LogError($"cant load name = {name}from {info.createRequest.assetBundle.name}");
				}
			}

			listener.Invoke(name, ar, 0);
		}

		private void CallLoadAsset(string name)
		{
			// Serves every queued request whose asset maps to the same bundle as name, reusing
			// AssetList entries or loading from the bundle, which is now open, and calls each
			// listener with 0. Served entries are gathered in the shared dels list and removed
			// after the loop.
			if (dels.Count > 0)
			{
				dels.Clear();
			}
			string bundleName = IdxMap.GetBundle(name);
			for (int i = _JobsystemLoadingAssets.Count - 1; i >= 0; --i)
			{
				LoadAssetInfo asset = _JobsystemLoadingAssets[i];
				if (IdxMap.GetBundle(asset.name) == bundleName)
				{
					sw.Reset();
					sw.Start();

					AssetRef ar = null;
					if (AssetRef.AssetList.ContainsKey(asset.name))
					{
						ar = AssetRef.AssetList[asset.name];
						ar.AddRef();
					}
					else
					{
						ar = new AssetRef(this, asset.name, _assetBundleMap[bundleName].bundle.LoadAsset(asset.name));
					}
					sw.Stop();
				
					asset.listener.Invoke(asset.name, ar, 0);

					dels.Add(asset);
				}
			}

			for (int i = dels.Count - 1; i >= 0; --i)
			{
				_JobsystemLoadingAssets.Remove(dels[i]);
			}
			dels.Clear();
		}

		/// <summary>
		/// 依赖bundle只加载avatar element
		/// 依赖bundle不受AssetRef管理
		/// 业务层面需要确保bundle依赖是不会被卸掉的
		/// </summary>
		internal AssetBundle CreateBundle(string bdName)
		{

			// Blocking open from the path the loader gives for the bundle name; it logs and
			// returns null on failure. The bundle is not stored here: callers put it in a map or
			// hand it to the avatar manager.
			string assetPath = Loader.GetAssetPath(bdName);

			sw.Reset();
			sw.Start();

			AssetBundle bundle = AssetBundle.LoadFromFile(assetPath);

			sw.Stop();

			if (bundle == null)
			{
				UnityEngine.Debug.LogError("create bundle failed: " + bdName);
				return null;
			}

			return bundle;
		}

		/// <summary>
		/// 依赖bundle只加载avatar element
		/// 依赖bundle不受AssetRef管理
		/// 业务层面需要确保bundle依赖是不会被卸掉的
		/// </summary>
		private AssetBundleCreateRequest CreateBundleAsync(string bdName, string name, AssetBundleInfo bdInfo, AssetLoadListener listener, bool isSyncLoad = false)
		{
			// Starts an asynchronous open; only the bundle name is used to build the path.
			string assetPath = Loader.GetAssetPath(bdName);

			return AssetBundle.LoadFromFileAsync(assetPath);
		}

		// 卸载bundle
		private void DoUnloadBundle()
		{
			// Sweeps main bundles whose count is zero or less: unloads them and releases their
			// dependencies. Keys are removed after the loop because the map cannot change while it
			// is being enumerated.
			List<string> dels = new List<string>();
			foreach (var name in _assetBundleMap.Keys)
			{
				AssetBundleInfo info = _assetBundleMap[name];
				if (info.count <= 0)
				{
					info.bundle.Unload(true);
					Object.Destroy(info.bundle);
					info.bundle = null;
					dels.Add(name);
					// release childbundle
					if (info.childBundles != null)
					{
						foreach (var child in info.childBundles)
						{
							ReleaseBaseBundle(child);
						}
					}
				}
			}

			foreach (var name in dels)
			{
				_assetBundleMap.Remove(name);
			}
		}



		// bundle 相关函数
		// 释放basebundle
		private void ReleaseBaseBundle(string name)
		{
			// Empty or unknown names are ignored. The count is lowered first, and the bundle is
			// unloaded and removed only when the count reaches zero; for example, a count of 2
			// survives one release and is unloaded on the second.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			if (!_baseBundleMap.ContainsKey(name))
			{
				return;
			}

			BaseBundleInfo info = _baseBundleMap[name];
			if (--info.count > 0)
			{
				return;
			}

			info.bundle.Unload(true);
			Object.Destroy(info.bundle);
			info.bundle = null;
			_baseBundleMap.Remove(name);
		}

		// 资源加载接口相关函数
		private void UpdateLoadAsset()
		{
			if (dels.Count > 0)
			{
				dels.Clear();
			}
			// Polls the requests queued by CreateAsset, walking backwards and calling each
			// listener with 0 once its request is done. An exception in one entry is logged so the
			// rest still run; that entry is not removed and is checked again on the next Update.
			for (int i = _loadingAssets.Count - 1; i >= 0; --i)
			{
				try
				{
					LoadAssetInfo asset = _loadingAssets[i];
					if (asset.request.isDone)
					{
						sw.Reset();
						sw.Start();

						AssetRef ar = null;
						if (AssetRef.AssetList.ContainsKey(asset.name))
						{
							ar = AssetRef.AssetList[asset.name];
							ar.AddRef();
						}
						else
						{
							ar = new AssetRef(this, asset.name, asset.request.asset);
						}
						sw.Stop();

						asset.listener.Invoke(asset.name, ar, 0);

						dels.Add(asset);
					}
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError("UpdateLoadAsset Exception : " + e);
				}
			}

			for (int i = dels.Count - 1; i >= 0; --i)
			{
				_loadingAssets.Remove(dels[i]);
			}
			dels.Clear();
		}

		private IEnumerator LoadAssetAsync(string name, AssetBundle bundle, AssetLoadListener listener)
		{
			UnityEngine.Debug.Log("load asset async");
			// Coroutine that waits for an asset request and hands a new AssetRef to the listener
			// with 0.
			AssetBundleRequest req = bundle.LoadAssetAsync(name, typeof(Object));
			do
			{
				yield return req;
			}
			while (req.isDone == false);

			UnityEngine.Debug.Log("asset: " + req.asset.name);
			listener.Invoke(name, new AssetRef(this, name, req.asset), 0);
		}

		#endregion

		#region debug

		/// <summary>
		/// Reset and started around each bundle open and each asset wrap.
		/// </summary>
		Stopwatch sw = new Stopwatch();

		#endregion

		#region asset load

		/// <summary>
		/// A pending asset request. request and bundle are set only for entries that CreateAsset
		/// puts in _loadingAssets.
		/// </summary>
		class LoadAssetInfo
		{
			public string name;
			public AssetBundle bundle;
			public AssetBundleRequest request;
			public AssetLoadListener listener;
		}

		/// <summary>
		/// Requests holding an AssetBundleRequest, polled by UpdateLoadAsset.
		/// </summary>
		List<LoadAssetInfo> _loadingAssets = new List<LoadAssetInfo>();
		/// <summary>
		/// Requests waiting for their bundle to finish opening, served by CallLoadAsset.
		/// </summary>
		List<LoadAssetInfo> _JobsystemLoadingAssets = new List<LoadAssetInfo>();

		#endregion

		/// <summary>
		/// Scratch list of served entries, shared by UpdateLoadAsset and CallLoadAsset, each of
		/// which clears it before and after use.
		/// </summary>
		List<LoadAssetInfo> dels = new List<LoadAssetInfo>();
	}


	/// <summary>
	/// Listener whose target method must take a string, an AssetRef and an int, in that order.
	/// </summary>
	public class AssetLoadListener : LoadListener
	{
		public AssetLoadListener(object target, string methodName) : base(target, methodName)
		{
		}

		public AssetLoadListener(object target, System.Reflection.MethodInfo method) : base(target, method)
		{
		}

		protected override bool CheckParam(System.Reflection.MethodInfo info)
		{
			// Rejects a method unless it has exactly three parameters of those types, then defers
			// to the base check.
			System.Reflection.ParameterInfo[] paras = info.GetParameters();
			if (null == paras || 3 != paras.Length)
			{
				LogParamError();
				return false;
			}

			if (paras[0].ParameterType != typeof(string) || paras[1].ParameterType != typeof(AssetRef) || paras[2].ParameterType != typeof(int))
			{
				LogParamError();
				return false;
			}

			return base.CheckParam(info);
		}

		private void LogParamError()
		{
			UnityEngine.Debug.LogError("method parameter error!\nwe need 2 parameter: 1st is string, 2nd is UnityEngine.Object");
		}
	}

	/// <summary>
	/// Listener for sprites: AtlasMgr calls OnLoadCallback when it is set and the reflected method
	/// otherwise.
	/// </summary>
	public class AtlasLoadListener : LoadListener
	{
		public AtlasLoadListener(object target, string methodName, Action<string, Object, int> actionCallback = null) : base(target, methodName)
		{
			OnLoadCallback = actionCallback;
		}

		public AtlasLoadListener(object target, System.Reflection.MethodInfo method) : base(target, method)
		{
		}

		protected override bool CheckParam(System.Reflection.MethodInfo info)
		{
			// Same check as AssetLoadListener, except that the second parameter must be
			// UnityEngine.Object.
			System.Reflection.ParameterInfo[] paras = info.GetParameters();
			if (null == paras || 3 != paras.Length)
			{
				LogParamError();
				return false;
			}

			if (paras[0].ParameterType != typeof(string) || paras[1].ParameterType != typeof(Object) || paras[2].ParameterType != typeof(int))
			{
				LogParamError();
				return false;
			}

			return base.CheckParam(info);
		}

		public Action<string, Object, int> OnLoadCallback;

		private void LogParamError()
		{
			UnityEngine.Debug.LogError("method parameter error!\nwe need 2 parameter: 1st is string, 2nd is UnityEngine.Object");
		}
	}

	/// <summary>
	///  AssetBundle中asset的引用，支持gameobject，也可以支持其他类型的资源
	///  可以用来优先检查资源是否已加载，也可以控制资源的生命周期
	/// </summary>
	public class AssetRef
	{
		public string Name { get; private set; }

		public Object Asset { get; private set; }

		protected AssetBundleMgr owner;

		internal AssetRef(AssetBundleMgr owner, string name, Object asset)
		{
			// Each new AssetRef starts at count 1 and registers under its name in AssetList;
			// Dictionary.Add throws on a name already present, which is why loaders look the name
			// up first.
			this.owner = owner;

			Name = name;
			Asset = asset;
			count = 1;

			AssetList.Add(name, this);
		}

		public void AddRef()
		{
			// Raises this reference's count and, through the owner, the count of its bundle.
			++count;

			owner.AddAssetRef(Name);
		}

		public void Release(bool isUnloadOnSwitchScene)
		{
			// Both counts are lowered even when isUnloadOnSwitchScene is false. The asset is
			// destroyed and dropped from AssetList only when this count reaches zero or below with
			// the flag set.
			--count;

			owner.SubAssetRef(Name, isUnloadOnSwitchScene);

			// 如果引用计数为0了,那么就尝试卸载bundle
			if (count <= 0 && isUnloadOnSwitchScene)
			{
				Object.Destroy(Asset);
				Asset = null;

				AssetList.Remove(Name);
			}
		}

		public static bool IsSame(AssetRef ar0, AssetRef ar1)
		{
			// Two references match when their names match; null on either side gives false.
			if (ar0 == null || ar1 == null)
			{
				return false;
			}

			return ar0.Name == ar1.Name;
		}

		public bool IsAlive()
		{
			// Reports whether the asset's bundle is still in the manager's map.
			return owner.IsAssetAlive(Name);
		}

		public bool IsRawAsset(Object asset)
		{
			// Any asset that is not a GameObject counts as raw; the argument is checked, not this
			// reference's Asset.
			return !(asset is GameObject);
		}

		/// <summary>
		/// Shared cache of live references by asset name, used by every manager.
		/// </summary>
		public static Dictionary<string, AssetRef> AssetList = new Dictionary<string, AssetRef>();
		private int count;
	}
}
