namespace ICSharpCode.SharpZipLib
{
    /// <summary>
    /// How an archive operation ended.
    /// </summary>
    public enum ZipStatus
    {
        Success = 0,
        Fail = 1,
    }

    /// <summary>
    /// Called when unpacking ends; arg is the operation's SharpZipResult.
    /// </summary>
    public delegate void UnZipCompletedHandler(object arg);
}
