using System.Collections.Generic;

namespace Nova.Resource
{
	/// <summary>
	/// Makes sure bundle files are there before they are opened: a request is answered on the next
	/// Update with errno 0 when the loader finds the file, else its negative status.
	/// </summary>
	public class BundleMgr
	{
		private ResMgr _owner;
		private List<KeyValuePair<string, BundleLoadListener>> _pending = new List<KeyValuePair<string, BundleLoadListener>>();

		public BundleMgr(ResMgr owner)
		{
			_owner = owner;
		}

		public void Start()
		{
		}

		public void Shutdown()
		{
			_pending.Clear();
		}

		public void Update()
		{
			List<KeyValuePair<string, BundleLoadListener>> pending = _pending;
			_pending = new List<KeyValuePair<string, BundleLoadListener>>();
			foreach (var it in pending)
			{
				BundleLoadListener listener = it.Value;
				_owner.Loader.LoadRes(it.Key, (string name, ResLoadStatus st) => listener.Invoke(name, st.status));
			}
		}

		public void GetBundle(string name, BundleLoadListener listener)
		{
			_pending.Add(new KeyValuePair<string, BundleLoadListener>(name, listener));
		}
	}
}
