/*
 * ResMgr sits over a resource loader and several sub-managers. Start records the paths of four map
 * files and starts the loader and most managers. Update is then called repeatedly: it downloads
 * and parses the maps, moves Status to ST_READY once all four are in, and then steps every
 * sub-manager. Most request methods do nothing until IsReady. Async asset and scene requests are
 * grouped by bundle name, so only the first request for a bundle starts a bundle load. The
 * bundle's completion callback queues the result under a lock, and DispatchBundles, at the end of
 * each Update, hands the queued results to the waiting listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Nova.Net;
using UnityEngine.SceneManagement;

namespace Nova.Resource 
{
	public class ResMgr : Singleton<ResMgr> 
	{
		/// <summary>
		/// Threshold in milliseconds that gc_timer is compared against in GC_Res; 600000 ms is ten
		/// minutes.
		/// </summary>
		private const long GC_DELAY_MS = 600000;

		private BundleDepMap		depMap;
		private ResIdxMap			idxMap;
		private ResIdxMap			atlasMap;
		private ResMetMap			metMap;
		private ResLoader			loader;
		private BundleMgr			bundleMgr;
		private AssetBundleMgr		assetMgr;
		private SceneBundleMgr		scnMgr;
		private AvatarBundleMgr		avatarMgr;
		private AtlasMgr			atlasMgr;
		private ResVersion			ver;
		/// <summary>
		/// Milliseconds accumulated from Time.deltaTime since the last reset in GC_Res.
		/// </summary>
		private long				gc_timer;
		/// <summary>
		/// The four loaded flags are set by the map callbacks, or by Update when the matching file
		/// name is empty; all four must be true before Status becomes ST_READY, and Shutdown sets
		/// all four back to false.
		/// </summary>
		private bool				asset_map_loaded;
		private bool				atlas_map_loaded;
		private bool				bundle_map_loaded;
		private bool				bundle_met_loaded;

		public Action<AsyncOperation> AsyncLoadCallback
		{
			get { return asyncLoadCallback; }
			set { asyncLoadCallback = value; }
		}

		public Dictionary<string, bool> NoAdditiveSceneDict
		{
			get
			{
				return noAdditiveSceneDict;
			}
			set
			{
				noAdditiveSceneDict = value;
			}
		}

		public ResVersion			Ver 			{ get { return ver;} }
		public BundleDepMap			BundleDepMap 	{ get { return depMap; } }
		public ResIdxMap			ResIdxMap		{ get { return idxMap; } }
		public ResIdxMap			AtlasMap		{ get { return atlasMap; } }
		public ResMetMap			ResMetMap		{ get { return metMap;	} }
		public ResLoader 			Loader 			{ get { return loader;}	}
		public BundleMgr			BundleMgr 		{ get { return bundleMgr;}	}
		public AssetBundleMgr		AssetBundleMgr	{ get { return assetMgr; } }
		public SceneBundleMgr		SceneBundleMgr	{ get { return scnMgr; } }
		public AvatarBundleMgr		AvatarBundleMgr	{ get { return avatarMgr; } }
		public AtlasMgr				AtlasMgr		{ get { return atlasMgr; } }
		
		/// <summary>
		/// Holds a ResMgrStatus value; IsError treats any negative value as an error.
		/// </summary>
		public int                	Status      	{ get; private set; }
		public bool               	IsReady     	{ get { return Status == ResMgrStatus.ST_READY; } }
		public bool               	IsError     	{ get { return Status < 0; } }

		/// <summary>
		/// Maps bundle name to asset name to the listeners waiting on that asset. A bundle key that
		/// is present means that bundle's load has already been requested. Its entry is removed in
		/// DispatchBundles once the bundle result is handled.
		/// </summary>
		Dictionary<string, Dictionary<string, List<AssetLoadListener>>> asyncAssetMap 	= new Dictionary<string, Dictionary<string, List<AssetLoadListener>>>();
		/// <summary>
		/// The scene counterpart of asyncAssetMap, keyed the same way and emptied per bundle in
		/// OnLoadSceneBundle.
		/// </summary>
		Dictionary<string, Dictionary<string, List<SceneLoadListener>>> asyncSceneMap 	= new Dictionary<string, Dictionary<string, List<SceneLoadListener>>>();
        Dictionary<string, bool> noAdditiveSceneDict = new Dictionary<string, bool>();
        /// <summary>
        /// Guards loadedBundlesTemp, which OnLoadBundle appends to, and the whole drain in
        /// DispatchBundles.
        /// </summary>
        private object loadBundleSyncRoot = new object();
		/// <summary>
		/// Working list filled from loadedBundlesTemp during DispatchBundles and cleared at the end
		/// of each pass.
		/// </summary>
		private List<LoadedBundleInfo> loadedBundles = new List<LoadedBundleInfo>();
        private List<LoadedBundleInfo> loadedBundlesTemp = new List<LoadedBundleInfo>();
        private Action<AsyncOperation> asyncLoadCallback;
		/// <summary>
		/// Map file paths copied from the config in Start; an empty path counts as already loaded
		/// in Update.
		/// </summary>
		private string asset_map_file = "";
		private string atlas_map_file = "";
		private string bundle_map_file = "";
		private string bundle_met_file = "";
		/// <summary>
		/// Shared stopwatch used to time each sub-manager step in Update.
		/// </summary>
		private System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		/// <summary>
		/// Creates every map, the loader and the sub-managers once; the bundle, asset, scene,
		/// avatar and atlas managers all get this instance passed to them.
		/// </summary>
		public ResMgr() 
		{
			ver 		= new ResVersion();
			depMap 		= new BundleDepMap();
			idxMap 		= new ResIdxMap();
			atlasMap    = new ResIdxMap();
			metMap 		= new ResMetMap();
			loader 		= new ResLoader();
			bundleMgr 	= new BundleMgr(this);
			assetMgr 	= new AssetBundleMgr(this);
			scnMgr 		= new SceneBundleMgr(this);
			avatarMgr 	= new AvatarBundleMgr(this);
			atlasMgr	= new AtlasMgr(this);
		}

		// 开始加载资源映射表
		public void Start(ResMgrConfig conf) 
		{
			// With a null config the method only logs, so Status and the file paths keep their
			// previous values.
			if(conf == null)
			{
				HDebug.LogError("res mgr config is null");
				return;
			}
			
			asset_map_file = conf.asset_map_file;
			bundle_map_file = conf.bundle_map_file;
			bundle_met_file = conf.bundle_met_file;
			atlas_map_file = conf.atlas_met_file;
			// ST_WAITING tells Update to start the map downloads once the loader reports ready.
			Status = ResMgrStatus.ST_WAITING;
			
			loader.Start(conf.loaderConf);
			idxMap.Start();
			atlasMap.Start();
			bundleMgr.Start();
			assetMgr.Start();
			scnMgr.Start();
			avatarMgr.Start();
		}

		// 关闭
		public void Shutdown() 
		{
			// Drops pending async asset listeners without invoking them.
			asyncAssetMap.Clear();
			asset_map_loaded = atlas_map_loaded = bundle_map_loaded = bundle_met_loaded = false;
			idxMap.Clear();
			atlasMap.Clear();
			depMap.Clear();
			bundleMgr.Shutdown();
			assetMgr.Shutdown();
			scnMgr.Shutdown();
			avatarMgr.Shutdown();
			loader.Shutdown();
		}
		
		// 重新加载资源映射表
		public void ReloadResIdx() 
		{
			// Resets the loader and its cache index, then requests all four maps again. It leaves
			// Status and the loaded flags as they are; each callback parses its result into the
			// same map object as before.
			loader.Clear();
			loader.LoadCacheIndex();
			loader.LoadRes(bundle_map_file, OnLoadBundleMap);
			loader.LoadRes(asset_map_file, OnLoadAssetMap);
			loader.LoadRes(bundle_met_file, OnLoadBundleMet);	
			loader.LoadRes(atlas_map_file, OnLoadAtlasMap);
		}

		// 更新
		public void Update() 
		{
			// Status moves ST_WAITING to ST_DOWNLOADING_MAP to ST_READY. For example, if only
			// asset_map_file is set, the other three flags turn true here, the four LoadRes calls
			// are made, and READY follows after OnLoadAssetMap succeeds.
			if(Status == ResMgrStatus.ST_WAITING)
			{
				if(loader.IsReady)
				{
					if(string.IsNullOrEmpty(asset_map_file))
						asset_map_loaded = true;
					if(string.IsNullOrEmpty(bundle_map_file))
						bundle_map_loaded = true;
					if(string.IsNullOrEmpty(bundle_met_file))
						bundle_met_loaded = true;
					if(string.IsNullOrEmpty(atlas_map_file))
						atlas_map_loaded = true;

					// When every path is empty, no download is requested and the manager is ready
					// at once.
					if(asset_map_loaded && bundle_map_loaded && bundle_met_loaded && atlas_map_loaded)
						Status = ResMgrStatus.ST_READY;
					else 
					{
						loader.LoadRes(bundle_map_file, OnLoadBundleMap);
						loader.LoadRes(asset_map_file, OnLoadAssetMap);
						loader.LoadRes(bundle_met_file, OnLoadBundleMet);	
						loader.LoadRes(atlas_map_file, OnLoadAtlasMap);
						Status = ResMgrStatus.ST_DOWNLOADING_MAP;
					}
				}else if(loader.IsError)
					Status = ResMgrStatus.ST_RES_LOADER_ERROR;

			}else if (Status == ResMgrStatus.ST_DOWNLOADING_MAP &&
				asset_map_loaded && bundle_map_loaded && bundle_met_loaded && atlas_map_loaded) {
				
				Status = ResMgrStatus.ST_READY;
			}

			// Runs on every Update, whatever the status.
			GC_Res();
			
			// Each sub-manager step has its own try block, so an exception in one is logged
			// (message only) and the remaining steps still run. Steps longer than 60 ms are
			// logged.
			try
			{
				sw.Start();
                loader.Update();
				sw.Stop();
				if (sw.ElapsedMilliseconds > 60)
				{
					UnityEngine.Debug.Log("loader time: " + sw.ElapsedMilliseconds);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("loader.Update execption: " + e.Message);
			}

			try
			{
				// Reset before Start so that the elapsed time covers only the next call.
				sw.Reset();
				sw.Start();
                bundleMgr.Update();
				sw.Stop();
				if (sw.ElapsedMilliseconds > 60)
				{
					UnityEngine.Debug.Log("bundle mgr time: " + sw.ElapsedMilliseconds);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("bundleMgr.Update execption : " + e.Message);
			}

			try
			{
				sw.Reset();
				sw.Start();
                assetMgr.Update();
				sw.Stop();
				if (sw.ElapsedMilliseconds > 60)
				{
					UnityEngine.Debug.Log("asset mgr time: " + sw.ElapsedMilliseconds);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("assetMgr.Update execption : " + e.Message);
			}

			try
			{
				sw.Reset();
				sw.Start();
				atlasMgr.Update();
				sw.Stop();
				if (sw.ElapsedMilliseconds > 60)
				{
					UnityEngine.Debug.Log("atlas mgr time: " + sw.ElapsedMilliseconds);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("atlasMgr.Update execption : " + e.Message);
			}

			try
			{
				sw.Reset();
				sw.Start();
				avatarMgr.Update();
				sw.Stop();
				if (sw.ElapsedMilliseconds > 60)
				{
					UnityEngine.Debug.Log("asset mgr time: " + sw.ElapsedMilliseconds);
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("avatarMgr.Update execption : " + e.Message);
			}

            sw.Reset();
			sw.Start();
			// Runs after the sub-manager updates, so listeners are dispatched within the same
			// Update call.
			DispatchBundles();
            sw.Stop();
			if (sw.ElapsedMilliseconds > 60)
			{
				UnityEngine.Debug.Log("dispatch bundle time: " + sw.ElapsedMilliseconds);
		 	}

		}
		
		// 资源包是否存在
		public bool IsContainBundle(string name) 
        {
            // True when the asset index maps the name to a non-empty bundle name; it does not
            // check IsReady.
            if (string.IsNullOrEmpty(ResIdxMap.GetBundle(name)))
            {
                Debug.LogWarning("no bundle for asset: " + name);
                return false;
            }

            return true;
		}
		
		// 异步加载资源包
		public void GetBundle(string name, BundleLoadListener listener) 
		{
			// Before ready, the request is dropped and the listener is never called.
			if(IsReady == false)			
				return;

			bundleMgr.GetBundle(name, listener);
		}
		
		// 异步加载资产
		public void GetAssetAsync(string name, AssetLoadListener listener) 
		{
			if(IsReady == false)			
				return;
			
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("invalid asset name" + name);
                return;
            }

            // 检查资源包
            string bundle_name = ResIdxMap.GetBundle(name);
            if(string.IsNullOrEmpty(bundle_name))
            {
                Debug.LogWarning("no bundle for asset: " + name);
                return;
            }

            // 资源加载回调列表
            if (asyncAssetMap.ContainsKey(bundle_name))
            {
                Dictionary<string, List<AssetLoadListener>> map = asyncAssetMap[bundle_name];
                if (map.ContainsKey(name))
                {
                    map[name].Add(listener);
                }
                else
                {
                    List<AssetLoadListener> list = new List<AssetLoadListener>();

                    list.Add(listener);
                    map.Add(name, list);
                }
            }
            else
            {
                List<AssetLoadListener> list = new List<AssetLoadListener>();

                list.Add(listener);

                Dictionary<string, List<AssetLoadListener>> map = new Dictionary<string, List<AssetLoadListener>>();
                map.Add(name, list);

                // Registering the bundle key before calling GetBundle makes later requests for
                // this bundle take the append path above instead of starting another load.
                asyncAssetMap.Add(bundle_name, map);

                // 加载资源包
                bundleMgr.GetBundle(bundle_name, new BundleLoadListener(this, "OnLoadBundle"));
            }
		}

        //getresource随時都同步获取， load from local asset database
        public UnityEngine.Object LoadFromLocalAssetDatabase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("invalid asset name" + name);
                return null;
            }

            // Unlike LoadAsset, this path does not wait for IsReady or consult the asset index.
            return assetMgr.LoadLocalAssetDatabase(name);
        }
		
		// 加载资产
		public AssetRef LoadAsset(string name) 
		{
			// Returns null when not ready, when the name is empty, or when no bundle is indexed
			// for it; otherwise it returns the asset manager's synchronous load.
			if(IsReady == false)			
				return null;
			
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("invalid asset name" + name);
                return null;
            }

            if (string.IsNullOrEmpty(ResIdxMap.GetBundle(name)))
            {
                Debug.LogWarning("no bundle for asset: " + name);
                return null;
            }

            return assetMgr.LoadAssetSync(name);
		}
		
		// 异步加载图集
		public IEnumerator GetAtlasAsync(string name, string type, AtlasLoadListener listener, bool isSynLoad = false) 
		{
			// As a coroutine it yields until the maps are ready and only then requests the atlas.
			while(!IsReady)
				yield return 0;

			atlasMgr.GetAtlas(name, type, listener, isSynLoad);
		}

		// 预加载图集
		public void GetAtlasAsyncReady(string name, string type, AtlasLoadListener listener, bool isSynLoad = false) 
		{
			// Same request as GetAtlasAsync, but without waiting for IsReady.
			atlasMgr.GetAtlas(name, type, listener, isSynLoad);
		}
		
		public void GetImageAtlasAsync(string name, UnityEngine.UI.Image image, string type, bool isSynLoad = false) 
		{
			// The synchronous path passes no listener.
			if(isSynLoad)
			{
				atlasMgr.GetAtlas(name, image, type, null, isSynLoad);
			}
			else
			{
				// The image is hidden while loading. The callback restores its earlier enabled
				// state and sets the sprite; a loaded object that is not a Sprite leaves the
				// sprite null.
				bool isEnable = image.enabled;
				//默认图片不显示
				image.enabled = false;
				atlasMgr.GetAtlas(name, image, type, new AtlasLoadListener(this, "OnAssetLoaded", (string callbackname, UnityEngine.Object spriteAsset, int error) =>
				{
					image.enabled = isEnable;
					image.sprite = spriteAsset as Sprite;
				}), isSynLoad);
			}
		}

        private void OnAssetLoaded(string name, UnityEngine.Object spriteAsset, int error)
        {

        }
		
		// 异步加载场景
		public void GetSceneAsync(string name, SceneLoadListener listener, System.Action<AsyncOperation> asyncOpCallBack = null) 
		{
			// Follows GetAssetAsync, with listeners grouped per bundle and scene name.
			if(IsReady == false)			
				return;
			
			if(string.IsNullOrEmpty(name))
			{
                Debug.LogWarning("invalid scene name");
				return;
			}

            // 检查资源包
            string bundle_name = ResIdxMap.GetBundle(name);
            if(string.IsNullOrEmpty(bundle_name))
            {
                Debug.LogWarning("no bundle for scene: " + name);
                return;
            }
			
			// 场景加载回调参数列表
			if(asyncSceneMap.ContainsKey(bundle_name))	
			{
				Dictionary<string,List<SceneLoadListener>> map = asyncSceneMap[bundle_name];
				if(map.ContainsKey(name))
				{
					map[name].Add(listener);
				}else
				{
					List<SceneLoadListener> list = new List<SceneLoadListener>();
					
					list.Add(listener);
					map.Add(name, list);
				}
			}else
			{
				List<SceneLoadListener> list = new List<SceneLoadListener>();
				
				list.Add(listener);
				
				Dictionary<string,List<SceneLoadListener>> map = new Dictionary<string, List<SceneLoadListener>>();
				map.Add(name, list);
				
				asyncSceneMap.Add(bundle_name, map);
				// Stored only when this bundle's entry is new; later requests for the same bundle
				// keep the earlier callback.
				asyncLoadCallback = asyncOpCallBack;
				// 加载场景
				bundleMgr.GetBundle(bundle_name, new BundleLoadListener(this, "OnLoadSceneBundle"));
			}
		}
		
		// 加载场景
		public void GetScene(string name, SceneLoadListener listener) 
		{
			// Synchronous counterpart that goes straight to the scene manager, gated on IsReady.
			if(IsReady == false)			
				return;
			
			scnMgr.GetScene(name, listener);
		}
		
		/// <summary>
		/// Both this and OnLevelLoadFinish forward to the same scene manager call.
		/// </summary>
		public void OnLevelLoaded()
		{
			scnMgr.OnLevelLoaded();
		}
		
		internal void OnLevelLoadFinish()
		{
			scnMgr.OnLevelLoaded();
		}
		
		/// <summary>
		/// Carries a bundle name and its error code from OnLoadBundle to DispatchBundles.
		/// </summary>
		private class LoadedBundleInfo
		{
			public string name;
			public int errno;

            public LoadedBundleInfo(string name, int errno)
            {
                this.name = name;
                this.errno = errno;
            }
		}

		/// <summary>
		/// Only queues the result under the lock; the listeners are served later, in
		/// DispatchBundles.
		/// </summary>
		private void OnLoadBundle(string name, int errno) 
		{
            lock(loadBundleSyncRoot)
			    loadedBundlesTemp.Add(new LoadedBundleInfo(name, errno));
		}

        private void OnLoadSceneBundle(string name, int errno) 
		{
            // A result for a bundle with no pending scene requests is logged and ignored.
            if (!asyncSceneMap.ContainsKey(name))
            {
                HDebug.LogError("unknown bundle: " + name);
                return;
            }

            // On errno 0 each listener is passed to the scene manager's GetScene for its own
            // scene; on failure each is invoked with the bundle name and the error code.
            foreach(string this_scene_name in asyncSceneMap[name].Keys)
			{
				// 场景回调 this_scene_name 是当次场景的名字，name 是 Bundle 的名字
				foreach(SceneLoadListener it in asyncSceneMap[name][this_scene_name])
				{
					if(errno == 0)
					{
						scnMgr.GetScene(this_scene_name, it);
					}else
					{
						it.Invoke(name, errno);
					}
				}
			}
			
            // Removing the entry means a later GetSceneAsync for this bundle starts a new bundle
            // load.
            asyncSceneMap.Remove(name);
		}
		
		private void GC_Res() 
		{
            // deltaTime is in seconds and is truncated to whole milliseconds, e.g. 0.0167 s adds
            // 16.
            gc_timer += (long)(Time.deltaTime * 1000);
            if (gc_timer > GC_DELAY_MS)
            {
                gc_timer = 0;
            }
		}
		
		private void OnLoadBundleMap(string name, ResLoadStatus st)
		{
			// A status of 0 means the file is at res_path; its whole text is read and parsed into
			// depMap.
			if(st.status == 0)
			{
				string text = File.ReadAllText(st.res_path);
				depMap.Parse(text);
				bundle_map_loaded = true;
			}else
			{
				// Failure sets an error status, which stops the ST_DOWNLOADING_MAP to ST_READY
				// step in Update.
				Status = ResMgrStatus.ST_LOAD_BUNDLE_MAP_ERROR;
			}
		}

		private void OnLoadAssetMap(string name, ResLoadStatus st)
		{
			if(st.status == 0)
			{
				// The asset index parsed here is what GetBundle lookups in the request methods
				// rely on.
				string text = File.ReadAllText(st.res_path);
				idxMap.Parse(text);
				asset_map_loaded = true;
			}else
			{
				Status = ResMgrStatus.ST_LOAD_ASSET_MAP_ERROR;
			}
		}

		private void OnLoadAtlasMap(string name,ResLoadStatus st)
		{
			if(st.status == 0)
			{
				// Parsed into atlasMap, which is kept apart from the asset index.
				string text = File.ReadAllText(st.res_path);
				atlasMap.Parse(text);
				atlas_map_loaded = true;
			}else
			{
				Status = ResMgrStatus.ST_LOAD_ATLAS_MAP_ERROR;
			}
		}

		private void OnLoadBundleMet(string name, ResLoadStatus st)
		{
			if(st.status == 0)
			{
				// Parsed into metMap, exposed through ResMetMap.
				string text = File.ReadAllText(st.res_path);
				metMap.Parse(text);
				bundle_met_loaded = true;
			}else
			{
				Status = ResMgrStatus.ST_LOAD_ASSET_MAP_ERROR;
			}
		}

		private void DispatchBundles()
		{
            lock(loadBundleSyncRoot)
            {
                // Queued results are copied into loadedBundles and the queue is cleared, all under
                // the lock, so a result that arrives meanwhile waits for the next pass.
                if (loadedBundlesTemp.Count > 0)
                {
                    for (int i=0; i<loadedBundlesTemp.Count;i++)
                    {
                        loadedBundles.Add(loadedBundlesTemp[i]);
                    }
                    loadedBundlesTemp.Clear();
                }

                // The lock is held for the whole dispatch, so OnLoadBundle waits until it is done.
                // Bundles with no pending asset requests are skipped.
                for (int i=0; i<loadedBundles.Count; i++)
                {
                    string name = loadedBundles[i].name;
                    int errno = loadedBundles[i].errno;
                    if (!asyncAssetMap.ContainsKey(name))
                    {
                        continue;
                    }

                    foreach (var it in asyncAssetMap[name])
                    {
                        for (int j = 0; j < asyncAssetMap[name][it.Key].Count; j++)
                        {
                            AssetLoadListener listener = asyncAssetMap[name][it.Key][j];
                            // The asset is loaded only if both the bundle and the loader report
                            // status 0. For example, with assets a (two listeners) and b (one
                            // listener) in a successful bundle, LoadAssetAsync is called three
                            // times; on failure all three listeners get the bundle name, null and
                            // errno.
                            if (errno == 0 && loader.LoadStatus == 0)
                            {
                                assetMgr.LoadAssetAsync(it.Key, listener, true);
                            }
                            else
                            {
                                listener.Invoke(name, null, errno);
                            }
                        }
                    }
                    // Removing the entry means the next request for this bundle starts a new
                    // bundle load.
                    asyncAssetMap.Remove(name);
                }

                loadedBundles.Clear();
            }
		}
	}
}
