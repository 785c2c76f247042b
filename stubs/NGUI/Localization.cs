// Stand-in for the NGUI plug-in: Localization. No language table is loaded, so a key reads as
// itself, as NGUI returns a key it has no text for.
public static class Localization
{
    public static string Get(string key, bool warnIfMissing) => key;
}
