/// <summary>
/// Pairs a file path with the raw bytes held for it.
/// </summary>
public class ClientCacheFileInfo
{
	public string filePath;
	public byte[] bytes;
}
