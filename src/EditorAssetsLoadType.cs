	/// <summary>
	/// 编辑器模式加载资源的方式
	/// </summary>
	public enum EditorAssetsLoadType
	{
		/// <summary>
		/// 直接从Resources文件夹中读取资源
		/// </summary>
		Resource = 0,
		/// <summary>
		/// 最接近真机效果，打包AB包之后再加载
		/// </summary>
		AssetBundle = 1,
	}
