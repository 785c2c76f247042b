/// <summary>
/// Atlas choices; Nothing is 0, All 1 and All_New 2.
/// </summary>
public enum UIAtlasType
{
    UIAtlas_Nothing = 0,
    UIAtlas_All,
    UIAtlas_All_New
}
