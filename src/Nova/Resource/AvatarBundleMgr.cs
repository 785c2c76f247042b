/*
 * Callers register bundles by name and can test for a name. Shutdown calls Unload(true) on every
 * non-null bundle, so objects loaded from it are destroyed as well, and then empties the map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nova.Resource
{
	/// <summary>
	/// Keeps the dependency bundles (character elements) open, by bundle name, until Shutdown.
	/// </summary>
	public class AvatarBundleMgr
	{
		private ResMgr _owner;
		private Dictionary<string, AssetBundle> _elements = new Dictionary<string, AssetBundle>();

		public AvatarBundleMgr(ResMgr owner)
		{
			_owner = owner;
		}

		public void Start()
		{
		}

		public void Shutdown()
		{
			foreach (AssetBundle bundle in _elements.Values)
			{
				if (bundle != null)
				{
					bundle.Unload(true);
				}
			}
			_elements.Clear();
		}

		public void Update()
		{
		}

		public bool IsCharacterElementAvalible(string name)
		{
			return _elements.ContainsKey(name);
		}

		public void AddCharacterElement(string name, AssetBundle bundle)
		{
			// Adding a name again replaces its entry, and the bundle it replaces is then never
			// reached by Shutdown.
			_elements[name] = bundle;
		}
	}
}
