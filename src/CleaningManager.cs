/// <summary>
/// The OTA server's addresses: asset packs are fetched from syncServerURL + reqAssetBundle + file
/// name. The server is the game's server setting (ApplicationVO.apiServer).
/// </summary>
public static class CleaningManager
{
    public static string syncServerURL { get { return ApplicationVO.apiServer; } }

    public const string reqAssetBundle = "/assetbundle/";
}
