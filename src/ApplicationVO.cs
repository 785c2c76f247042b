using System;

/// <summary>
/// The game's server: the GAME_SERVER_URL setting (environment variable), else
/// http://127.0.0.1:8080 on this machine. Relative request URLs are appended to it.
/// </summary>
public static class ApplicationVO
{
    public const string DefaultServer = "http://127.0.0.1:8080";

    public static string apiServer
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(url) ? DefaultServer : url.TrimEnd('/');
        }
    }
}
