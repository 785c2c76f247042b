using System.Reflection;

namespace Nova.Resource
{
	/// <summary>
	/// Calls back a method of target, found by name or given, private ones included. A method whose
	/// parameters CheckParam refuses is not kept, and Invoke then does nothing.
	/// </summary>
	public class LoadListener
	{
		private object _target;
		private MethodInfo _method;

		public LoadListener(object target, string methodName)
			: this(target, target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
		}

		public LoadListener(object target, MethodInfo method)
		{
			_target = target;
			if (method == null)
			{
				UnityEngine.Debug.LogError("listener method not found on " + target);
			}
			else if (CheckParam(method))
			{
				_method = method;
			}
		}

		protected virtual bool CheckParam(MethodInfo info)
		{
			return true;
		}

		public void Invoke(params object[] args)
		{
			if (_method != null)
			{
				_method.Invoke(_target, args);
			}
		}
	}

	/// <summary>
	/// Calls back (string bundle, int errno); errno 0 means the bundle is there.
	/// </summary>
	public class BundleLoadListener : LoadListener
	{
		public BundleLoadListener(object target, string methodName) : base(target, methodName)
		{
		}

		public BundleLoadListener(object target, MethodInfo method) : base(target, method)
		{
		}

		protected override bool CheckParam(MethodInfo info)
		{
			return HasParams(info) && base.CheckParam(info);
		}

		public void Invoke(string name, int errno)
		{
			base.Invoke(name, errno);
		}

		internal static bool HasParams(MethodInfo info)
		{
			ParameterInfo[] paras = info.GetParameters();
			if (paras.Length != 2 || paras[0].ParameterType != typeof(string) || paras[1].ParameterType != typeof(int))
			{
				UnityEngine.Debug.LogError("method parameter error!\nwe need 2 parameter: 1st is string, 2nd is int");
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Calls back (string scene, int errno); errno 0 means the scene is loaded.
	/// </summary>
	public class SceneLoadListener : LoadListener
	{
		public SceneLoadListener(object target, string methodName) : base(target, methodName)
		{
		}

		public SceneLoadListener(object target, MethodInfo method) : base(target, method)
		{
		}

		protected override bool CheckParam(MethodInfo info)
		{
			return BundleLoadListener.HasParams(info) && base.CheckParam(info);
		}

		public void Invoke(string name, int errno)
		{
			base.Invoke(name, errno);
		}
	}
}
