public enum DataBaseName
{
    /// <summary>
    /// staticdb is the only member and is 0, the default value.
    /// </summary>
    staticdb = 0
}
