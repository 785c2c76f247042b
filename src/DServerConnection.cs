/*
 * Routes server requests either to the base connection or, in offline mode, to locally registered
 * callbacks keyed by regex patterns. SendRequest matches the URL against those patterns; when
 * offline mode is on and one matches, it subscribes a one-shot handler to Tick, which OnTick
 * raises every millisecond, so the callback's result is processed on a later tick rather than
 * inside SendRequest. The single instance lives on a GameObject kept across scene loads, and Awake
 * fills the server map before starting the repeating invokes.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using HZJson;
using UnityEngine;

/// <summary>
/// Class for all db server connection related ops
/// </summary>
public class DServerConnection : DefaultServerConnection
{
    private static DServerConnection _instance;
    /// <summary>
    /// Maps a server name to its base URL; Init puts only the "Test" entry here, from
    /// ApplicationVO.apiServer.
    /// </summary>
    private Dictionary<string, string> _serverMap;

    public Dictionary<string, string> serverMap
    {
        get { return _serverMap; }
    }

    public string currentServerName { get; set; }

    /// <summary>
    /// Null when the current name has no entry in the map; Awake runs Init, which fills the map.
    /// </summary>
    public string currentServerUri {
        get {
            // If currentServerName is null, ContainsKey throws ArgumentNullException instead of
            // returning null.
            if (_serverMap.ContainsKey(currentServerName))
            {
                return _serverMap[currentServerName] + "/index/server/public/gateway.php";
            }
            return null;
        }
    }

    public event EventHandler Tick;

    public delegate string OfflineRequestResponseCallback(string url, IDictionary<string,string> requestParams = null);
    /// <summary>
    /// Keys are regex patterns, not literal URLs; each is tested against the full request URL.
    /// </summary>
    private Dictionary<string, OfflineRequestResponseCallback> offlineURLMapping = new Dictionary<string, OfflineRequestResponseCallback>();

    private DServerConnection()
    {
    }

    /// <summary>
    /// Replaces the map with a fresh one-entry map, so a second call drops any entries added
    /// through serverMap and resets the current name to "Test".
    /// </summary>
    public void Init()
    {
        _serverMap = new Dictionary<string, string>();
        _serverMap.Add("Test", ApplicationVO.apiServer);
        currentServerName = "Test";
    }

    private void Awake()
    {
        Init();
        // CheckRequest runs at once and then every two seconds; OnTick starts after 1 ms and
        // repeats every 1 ms.
        InvokeRepeating("CheckRequest", .0f, 2f);
        InvokeRepeating("OnTick", .001f, .001f);
    }

    /// <summary>
    /// Hides the base instance; the first access builds the GameObject and adds this component, and
    /// AddComponent runs Awake, which runs Init.
    /// </summary>
    public new static DServerConnection instance
    {
        get
        {
            if (_instance == null)
            {
                var v = new GameObject("DServerConnection");
                DontDestroyOnLoad(v);
                _instance = v.AddComponent<DServerConnection>();
            }

            return _instance;
        }
    }

    public static void ClearInstance()
    {
        // Destroy takes effect at end of frame, but the static field is cleared now, so the next
        // instance access builds a new object; with no instance this line throws
        // NullReferenceException.
        Destroy(_instance.gameObject);
        _instance = null;
    }

    private bool offlineMode;

    public bool OfflineMode
    {
        get { return offlineMode; }
        set { offlineMode = value; }
    }

    public override void SendRequest<T>(string url, IDictionary<string, string> dic = null,
        DRequestMethodType method = DRequestMethodType.GET, Action<T> completeCallBack = null,
        ErrorCallBack errorCallBack = null, bool screenLoadingFlag = true, bool retryFlag = true,
        bool screenLoadingBlackFlag = true)
    {
        var urlOfflineMatch = SearchFinalURLOfflineMatch(url);

        // An unmatched URL still goes to the real server even in offline mode.
        if (OfflineMode && urlOfflineMatch != null)
        {
            EventHandler handler = null;

            // The callback receives the original url and parameters, and its returned string is
            // handed to ProcessReceivedBody; the handler then unsubscribes itself, so each request
            // gets one response.
            handler = (e, c) =>
            {
                this.ProcessReceivedBody<T>(
                    offlineURLMapping[urlOfflineMatch](url, dic), false, completeCallBack, errorCallBack, null
                );

                Tick -= handler;
            };

            Tick += handler;

            // Returning here skips the base request path, including its loading-screen and retry
            // flags.
            return;
        }

        base.SendRequest(url, dic, method, completeCallBack, errorCallBack, screenLoadingFlag, retryFlag, screenLoadingBlackFlag);
    }

    /// <summary>
    /// 返回匹配的URL，没找到则返回null
    /// </summary>
    /// <param name="finalURL"></param>
    /// <returns></returns>
    protected string SearchFinalURLOfflineMatch(string finalURL)
    {
        // Patterns are unanchored, so "login" matches ".../user/login.php"; an invalid pattern
        // throws ArgumentException here, not at registration, and when several match, dictionary
        // order decides.
        foreach (var pattern in offlineURLMapping.Keys)
        {
            if (new Regex(pattern).IsMatch(finalURL))
            {
                return pattern;
            }
        }

        return null;
    }

    public void RegisterOfflineURL(string url, OfflineRequestResponseCallback requestResponseCallback)
    {
        // Overwrites any callback already stored under the same pattern string.
        offlineURLMapping[url] = requestResponseCallback;
    }

    public void UnregisterOfflineURL(string url)
    {
        // Lookup is by exact pattern string, not by regex match.
        if (!IsURLRegistredAsOffline(url)) throw new ArgumentException("Not registred", "url");
        offlineURLMapping.Remove(url);
    }

    public bool IsURLRegistredAsOffline(string url)
    {
        return offlineURLMapping.ContainsKey(url);
    }

    private void OnTick()
    {
        if (Tick != null) Tick(this, EventArgs.Empty);
    }
}
