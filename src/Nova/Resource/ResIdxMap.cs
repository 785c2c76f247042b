using System.Collections.Generic;

namespace Nova.Resource
{
	/// <summary>
	/// A name-to-name index read from "name,value" lines: assets to bundles in the asset map,
	/// sprites to atlas ids in the atlas map. Parse adds to the entries already read, so a newer
	/// file read later overrides them.
	/// </summary>
	public class ResIdxMap
	{
		private Dictionary<string, string> _map = new Dictionary<string, string>();

		public void Start()
		{
			Clear();
		}

		public void Clear()
		{
			_map.Clear();
		}

		public void Parse(string text)
		{
			foreach (string[] fields in ResIdxMap.Lines(text))
			{
				if (fields.Length >= 2)
				{
					_map[fields[0]] = fields[1];
				}
			}
		}

		/// <summary>
		/// Null when the name is not in the index.
		/// </summary>
		public string GetBundle(string name)
		{
			string bundle;
			return name != null && _map.TryGetValue(name, out bundle) ? bundle : null;
		}

		/// <summary>
		/// The non-empty lines of an index file, split at commas and trimmed.
		/// </summary>
		internal static IEnumerable<string[]> Lines(string text)
		{
			foreach (string line in text.Split('\n'))
			{
				if (line.Trim().Length == 0)
				{
					continue;
				}

				string[] fields = line.Split(',');
				for (int i = 0; i < fields.Length; i++)
				{
					fields[i] = fields[i].Trim();
				}
				yield return fields;
			}
		}
	}

	/// <summary>
	/// Bundle dependencies read from "bundle,dep1,dep2,..." lines.
	/// </summary>
	public class BundleDepMap
	{
		private Dictionary<string, string[]> _map = new Dictionary<string, string[]>();

		public void Clear()
		{
			_map.Clear();
		}

		public void Parse(string text)
		{
			foreach (string[] fields in ResIdxMap.Lines(text))
			{
				_map[fields[0]] = fields.Length > 1 ? fields[1..] : null;
			}
		}

		/// <summary>
		/// Null when the bundle depends on nothing.
		/// </summary>
		public string[] GetDepBundles(string bundle)
		{
			string[] deps;
			return _map.TryGetValue(bundle, out deps) ? deps : null;
		}
	}

	/// <summary>
	/// Bundle metadata ("bundle,md5,size" lines). ResMgr hands it the file, but nothing reads the
	/// metadata, so none is kept.
	/// </summary>
	public class ResMetMap
	{
		public void Parse(string text)
		{
		}
	}
}
