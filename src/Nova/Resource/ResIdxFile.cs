using System.Collections.Generic;
using System.IO;

namespace Nova.Resource
{
	/// <summary>
	/// An index file on disk: comma-separated lines, one entry each, keyed by one field. Merging
	/// adds the other file's entries; with overwrite its entries also replace those with the same
	/// key.
	/// </summary>
	public abstract class ResLineFile
	{
		private List<string> _keys = new List<string>();
		private Dictionary<string, string> _lines = new Dictionary<string, string>();

		protected virtual int KeyField { get { return 0; } }

		public bool Load(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return false;
			}

			foreach (string line in File.ReadAllLines(filePath))
			{
				Add(line.Trim(), false);
			}
			return true;
		}

		public void MergeWith(ResLineFile other, bool overwrite)
		{
			foreach (string key in other._keys)
			{
				Add(other._lines[key], overwrite);
			}
		}

		public bool Save(string filePath)
		{
			List<string> lines = new List<string>();
			foreach (string key in _keys)
			{
				lines.Add(_lines[key]);
			}
			File.WriteAllLines(filePath, lines);
			return true;
		}

		private void Add(string line, bool overwrite)
		{
			string[] fields = line.Split(',');
			if (line.Length == 0 || fields.Length <= KeyField)
			{
				return;
			}

			string key = fields[KeyField].Trim();
			if (!_lines.ContainsKey(key))
			{
				_keys.Add(key);
			}
			else if (!overwrite)
			{
				return;
			}
			_lines[key] = line;
		}
	}

	/// <summary>
	/// The resource index: "md5,size,version,path" lines, keyed by path (see ResUpdateMgr.LoadIndexFile).
	/// </summary>
	public class ResIdxFile : ResLineFile
	{
		protected override int KeyField { get { return 3; } }
	}

	/// <summary>
	/// The asset map: "asset,bundle" lines.
	/// </summary>
	public class ResAssetMapFile : ResLineFile
	{
	}

	/// <summary>
	/// The bundle map: "bundle,dep1,dep2,..." lines.
	/// </summary>
	public class ResBundleMapFile : ResLineFile
	{
	}

	/// <summary>
	/// The bundle metadata: "bundle,md5,size" lines.
	/// </summary>
	public class ResBundleMetFile : ResLineFile
	{
	}
}
