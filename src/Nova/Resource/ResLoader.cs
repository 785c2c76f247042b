using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Nova.Resource
{
	/// <summary>
	/// Where ResLoader finds resource files: the cache folder that OTA downloads fill, then the
	/// folder shipped with the game.
	/// </summary>
	public class ResLoaderConfig
	{
		public string cache_folder 		= Singleton<PckChecker>.Get().CacheResFolder;
		public string package_folder 	= Path.Combine(Application.streamingAssetsPath, "Res");
	}

	/// <summary>
	/// status 0: res_path is the local file; -1: the file is in neither folder.
	/// </summary>
	public class ResLoadStatus
	{
		public int 		status;
		public string 	res_path;
	}

	/// <summary>
	/// Finds resource files (index files and bundles) by name. A file in the cache folder wins over
	/// the shipped one; the cache index lists the cache folder's files.
	/// </summary>
	public class ResLoader
	{
		public const int ST_NOT_STARTED = 1;

		private ResLoaderConfig _conf;
		private HashSet<string> _cacheIndex = new HashSet<string>();
		private List<KeyValuePair<string, System.Action<string, ResLoadStatus>>> _missing = new List<KeyValuePair<string, System.Action<string, ResLoadStatus>>>();

		public int 	LoadStatus 	{ get; private set; } = ST_NOT_STARTED;
		public bool IsReady 	{ get { return LoadStatus == 0; } }
		public bool IsError 	{ get { return LoadStatus < 0; } }

		public void Start(ResLoaderConfig conf)
		{
			_conf = conf;
			LoadCacheIndex();
			LoadStatus = 0;
		}

		public void Shutdown()
		{
			Clear();
			_missing.Clear();
			LoadStatus = ST_NOT_STARTED;
		}

		public void Clear()
		{
			_cacheIndex.Clear();
		}

		/// <summary>
		/// Lists the cache folder's files; before Start there is no folder to list.
		/// </summary>
		public void LoadCacheIndex()
		{
			if (_conf == null || !Directory.Exists(_conf.cache_folder))
			{
				return;
			}

			foreach (string file in Directory.GetFiles(_conf.cache_folder, "*", SearchOption.AllDirectories))
			{
				_cacheIndex.Add(file.Substring(_conf.cache_folder.Length + 1).Replace('\\', '/'));
			}
		}

		/// <summary>
		/// Answers the requests for files in neither folder with status -1.
		/// </summary>
		public void Update()
		{
			List<KeyValuePair<string, System.Action<string, ResLoadStatus>>> missing = _missing;
			_missing = new List<KeyValuePair<string, System.Action<string, ResLoadStatus>>>();
			foreach (var it in missing)
			{
				it.Value(it.Key, new ResLoadStatus { status = -1, res_path = GetAssetPath(it.Key) });
			}
		}

		/// <summary>
		/// A local file is answered at once; a file in neither folder, which there is no server to
		/// fetch from, is answered as failed on the next Update. An empty name asks for nothing and
		/// gets no answer: ResMgr leaves an index file's name empty when there is no such file.
		/// </summary>
		public void LoadRes(string file, System.Action<string, ResLoadStatus> callback)
		{
			if (string.IsNullOrEmpty(file))
			{
				return;
			}

			ResLoadStatus st = new ResLoadStatus();
			st.res_path = GetAssetPath(file);
			if (!File.Exists(st.res_path))
			{
				_missing.Add(new KeyValuePair<string, System.Action<string, ResLoadStatus>>(file, callback));
				return;
			}
			callback(file, st);
		}

		public string GetAssetPath(string bundle)
		{
			return Path.Combine(_cacheIndex.Contains(bundle) ? _conf.cache_folder : _conf.package_folder, bundle);
		}
	}
}
