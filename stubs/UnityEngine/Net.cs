// Stand-in for the engine's web and bundle I/O: UnityWebRequest and WWW read local files and
// send HTTP with System.Net.Http; AssetBundle reads a zip of Resources-style JSON assets.
// AndroidJavaObject is the engine's Java bridge: there is no Android runtime here, so it holds
// nothing and its calls return default values.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Every request and file read goes through WebFetch, which returns data, status, error text
    /// and upper-cased headers; WWW keeps that task and answers from it only once it completes,
    /// while UnityWebRequest, LoadFromFileAsync and LoadAssetAsync do their work before returning
    /// an operation that is already complete.
    /// </summary>
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    internal static class WebFetch
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>Reads a local path or file:// URL, or sends an HTTP request.</summary>
        internal static async Task<(byte[] data, long code, string error, Dictionary<string, string> headers)> Fetch(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            var outHeaders = new Dictionary<string, string>();
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                    return File.Exists(path) ? (File.ReadAllBytes(path), 200, null, outHeaders) : (null, 0, "Cannot open file " + path, outHeaders);
                }
                var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var resp = await client.SendAsync(req).ConfigureAwait(false);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) outHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                var data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (data, (long)resp.StatusCode, resp.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase, outHeaders);
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException || e is UriFormatException)
            {
                return (null, 0, e.Message, outHeaders);
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
    }

    /// <summary>The old request object: sends on construction, done when the reply is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(byte[] data, long code, string error, Dictionary<string, string> headers)> task;
        public WWW(string url) { task = WebFetch.Fetch(url, "GET", null, null); }
        public WWW(string url, byte[] postData) { task = WebFetch.Fetch(url, "POST", postData, null); }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? task.Result.error : null;
        public byte[] bytes => isDone ? task.Result.data ?? new byte[0] : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Dictionary<string, string> responseHeaders => isDone ? task.Result.headers : new Dictionary<string, string>();
        public void Dispose() { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    /// <summary>A bundle file is a zip of JSON assets in the Assets/Resources format.</summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, string> entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                using var zip = ZipFile.OpenRead(path);
                foreach (var e in zip.Entries.Where(e => e.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase)))
                    using (var r = new StreamReader(e.Open())) bundle.entries[e.FullName.Substring(0, e.FullName.Length - 5)] = r.ReadToEnd();
            }
            catch (InvalidDataException) { Debug.LogError("Failed to decompress data for the AssetBundle '" + path + "'."); return null; }
            // No check is made for a bundle already loaded from the same file, so loading it twice
            // adds a second bundle to the list, where Unity logs an error and returns null.
            loaded.Add(bundle);
            return bundle;
        }

        /// <summary>
        /// Unity finishes this operation on a later frame, so code that reads isDone right after
        /// the call sees true in this stub but false in Unity.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            r.Complete();
            return r;
        }

        string Key(string name)
        {
            if (name == null) return null;
            if (name.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 5);
            if (entries.ContainsKey(name)) return name;
            var noExt = Path.ChangeExtension(name, null);
            return entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), Path.GetFileName(noExt), StringComparison.OrdinalIgnoreCase) || string.Equals(k, noExt, StringComparison.OrdinalIgnoreCase));
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            var key = Key(name);
            if (key == null) return null;
            if (!assets.TryGetValue(key, out var asset)) assets[key] = asset = AssetReader.Read(entries[key], Path.GetFileName(key));
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var a = LoadAsset(name, type);
            var r = new AssetBundleRequest { asset = a, allAssets = a != null ? new[] { a } : new Object[0] };
            r.Complete();
            return r;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var a in assets.Values) a.destroyed = true;
            assets.Clear();
            destroyed = true;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        /// <summary>Completes before it returns: local files and the tests' servers answer at once.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var (data, code, err, _) = WebFetch.Fetch(url, method, null, null).GetAwaiter().GetResult();
            downloadHandler.data = data;
            responseCode = code;
            error = err;
            result = err == null ? Result.Success : code >= 400 ? Result.ProtocolError : Result.ConnectionError;
            isDone = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.U2D { }
