namespace Nova.Resource
{
	/// <summary>
	/// The resource version ResMgr carries (ResMgr.Ver). Nothing reads a version yet.
	/// </summary>
	public class ResVersion
	{
	}
}
