    /// <summary>
    /// Values 3 to 5 repeat modes 0 to 2 with the loading display added: each is its base plus 3,
    /// e.g. Pck 0 becomes Pck_Showloading 3.
    /// </summary>
    public enum OTADownloaderType
    {
        /// <summary>
        /// 不分块、不断点续传
        /// </summary>
        Pck = 0,
        /// <summary>
        /// 分块、不断点续传
        /// </summary>
        NormalEnableResume = 1,
        /// <summary>
        /// 不分块、断点续传
        /// </summary>
        PckEnableResume = 2,
        /// <summary>
        /// 不分块、不断点续传、显示进度
        /// </summary>
        Pck_Showloading = 3,
        /// <summary>
        /// 分块、不断点续传、显示进度
        /// </summary>
        NormalEnableResume_Showloading = 4,
        /// <summary>
        /// 不分块、断点续传、显示进度
        /// </summary>
        PckEnableResume_Showloading = 5,
    }
