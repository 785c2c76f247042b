using System.Collections.Generic;
using UnityEngine;

namespace Nova.Resource
{
	/// <summary>
	/// Shaders by name, found once and kept.
	/// </summary>
	public static class ShaderCache
	{
		private static Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static Shader GetShader(string name)
		{
			if (!_shaders.ContainsKey(name))
			{
				_shaders.Add(name, Shader.Find(name));
			}
			return _shaders[name];
		}
	}
}
