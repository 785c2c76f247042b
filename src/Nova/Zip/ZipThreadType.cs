namespace Nova
{
	/// <summary>
	/// How Ziper runs unpacking: ONE unpacks the jobs one after another on a worker thread.
	/// </summary>
	public enum ZipThreadType
	{
		ONE = 0,
	}
}
