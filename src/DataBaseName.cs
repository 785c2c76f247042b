public enum DataBaseName
{
    /// <summary>
    /// staticdb is 0, the default value.
    /// </summary>
    staticdb = 0,
    userdb = 1
}
