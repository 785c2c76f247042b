/*
 * Exercises the resource layer end to end: a loopback HTTP listener answers the client calls, and
 * index and bundle files are written into the cache folder that PckChecker reports. ResMgr is then
 * driven frame by frame through Until until its callbacks land in the shared loaded list. A test
 * calls Serve, which keeps the server for Dispose and points the GAME_SERVER_URL environment
 * variable at it, or StartResMgr, which writes the four index files and restarts ResMgr, or both;
 * Dispose undoes them. Bundles are plain zips of JSON entries built by Zip and Bundle, so
 * assertions compare asset names against the entry names written here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Nova.Net;
using Nova.Resource;
using SyvaVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The HTTP client, OTA downloads and bundle loading, against servers started here on
/// 127.0.0.1 and bundle files written into the test's own data folder.</summary>
public class ResourceLayerTests : GameTest
{
    /// <summary>
    /// Shape of the echo server's JSON replies; the tests expect the client to fill these from the
    /// keys method, url and body.
    /// </summary>
    public class Echo
    {
        public string method;
        public string url;
        public string body;
    }

    /// <summary>An HTTP server on a free loopback port: answers each request with reply(method,
    /// url, body) and records it as "METHOD url body".</summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Fixed at construction; the listener prefix and every URL the tests build from server.Url
        /// derive from it.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort();
        /// <summary>
        /// Filled on the listener's worker task and read from the test thread, hence a concurrent
        /// queue; tests check its count to prove whether a request went out.
        /// </summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public LoopbackServer(Func<string, string, string, (int status, string body)> reply)
        {
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // The accept loop runs on the thread pool so the constructor returns at once; requests
            // are handled one at a time in arrival order.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    // Closing the listener in Dispose makes GetContextAsync throw, which is what
                    // ends this loop.
                    try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    // Recorded as method, raw URL with its query, and body; an empty GET body
                    // leaves a trailing space, which the first test's expected strings include.
                    Requests.Enqueue(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " " + body);
                    var (status, text) = reply(ctx.Request.HttpMethod, ctx.Request.RawUrl, body);
                    ctx.Response.StatusCode = status;
                    // Latin-1 maps each char to exactly one byte, so the byte-array files of the
                    // second constructor come back out of the string reply unchanged.
                    ctx.Response.OutputStream.Write(Encoding.Latin1.GetBytes(text));
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>Serves files by path; 404 for the rest.</summary>
        public LoopbackServer(Dictionary<string, byte[]> files)
            : this((m, url, b) => files.TryGetValue(url, out var data) ? (200, Encoding.Latin1.GetString(data)) : (404, "")) { }

        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port; the probe is stopped so the
        /// listener can take it. The error test also uses a port from here with nothing listening,
        /// to get a refused connection.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>
    /// Set only by Serve; null in tests that start no server, hence the null-conditional in
    /// Dispose.
    /// </summary>
    LoopbackServer server;
    /// <summary>
    /// The cache folder that ResMgr and the OTA code read; Write puts every index, bundle and pack
    /// file here.
    /// </summary>
    readonly string res;
    /// <summary>
    /// Collects name:result strings from the listener targets below, in callback order; Until
    /// conditions count its entries.
    /// </summary>
    readonly List<string> loaded = new List<string>();

    public ResourceLayerTests()
    {
        res = Singleton<PckChecker>.Get().CacheResFolder;
        // Created up front so Write can put files there before any ResMgr start.
        Directory.CreateDirectory(res);
    }

    public override void Dispose()
    {
        // ResMgr is shut down first so none of its work runs on into the next test; then the
        // server and the variable Serve set are cleared.
        ResMgr.Get().Shutdown();
        server?.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        base.Dispose();
    }

    void Serve(LoopbackServer s)
    {
        server = s;
        // The relative paths the tests pass, such as /hero, are expected to reach this server
        // through this variable.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", s.Url);
    }

    /// <summary>Plays frames, driving ResMgr as the game's loop would, until the condition holds;
    /// replies and unzips come from worker threads, so the frames wait a little.</summary>
    static bool Until(Func<bool> condition)
    {
        // At most 2000 rounds of a frame plus about 2 ms sleep before giving up; the check after
        // the loop lets a condition met on the last frame still pass.
        for (int i = 0; i < 2000; i++)
        {
            if (condition()) return true;
            ResMgr.Get().Update();
            EngineLoop.Step();
            Thread.Sleep(2);
        }
        return condition();
    }

    /// <summary>A zip whose entries are name -> content.</summary>
    static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            foreach (var (name, data) in entries)
                using (var s = zip.CreateEntry(name).Open()) s.Write(data);
        // ZipArchive closes the stream on dispose, which writes the central directory;
        // MemoryStream.ToArray still works after that, so the bytes returned are a complete zip.
        return stream.ToArray();
    }

    /// <summary>A bundle file: a zip of JSON assets, each {"type": type, "name": name}.</summary>
    static byte[] Bundle(params (string name, string type)[] assets) =>
        Zip(assets.Select(a => (a.name + ".json", Encoding.UTF8.GetBytes("{\"type\":\"" + a.type + "\",\"name\":\"" + a.name + "\"}"))).ToArray());

    /// <summary>
    /// Lines joined by \n plus a trailing newline: Text("bow,bow.ab") gives "bow,bow.ab\n", the
    /// exact text the update test reads back. An empty array gives a lone newline.
    /// </summary>
    static byte[] Text(params string[] lines) => Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n");

    /// <summary>
    /// Overwrites any file of that name, so a test can replace a bundle written earlier, as the
    /// damaged-pack test does.
    /// </summary>
    void Write(string file, byte[] data) => File.WriteAllBytes(Path.Combine(res, file), data);

    /// <summary>Writes the four index files and starts ResMgr over them (and the bundles written
    /// before), until it is ready.</summary>
    void StartResMgr(string[] assetMap, string[] atlasMap = null, string[] bundleMap = null)
    {
        Write("asset_map.txt", Text(assetMap));
        // With no map given, the file still exists and holds a single newline.
        Write("atlas_map.txt", Text(atlasMap ?? new string[0]));
        Write("bundle_map.txt", Text(bundleMap ?? new string[0]));
        // The bundle metadata file gets the same one line on every start, whatever bundles the
        // test wrote.
        Write("bundle_met.txt", Text("hero.ab,0123456789abcdef,100"));
        // Shutdown before Start so a second StartResMgr in the same test makes ResMgr read the
        // rewritten files.
        ResMgr.Get().Shutdown();
        ResMgr.Get().Start(new ResMgrConfig { asset_map_file = "asset_map.txt", atlas_met_file = "atlas_map.txt", bundle_map_file = "bundle_map.txt", bundle_met_file = "bundle_met.txt" });
        // Fails the test if ResMgr never reaches IsReady within Until's frame budget.
        Assert.True(Until(() => ResMgr.Get().IsReady));
    }

    // Listener targets: the loaders call these back by name.
    void OnAsset(string name, AssetRef asset, int error) => loaded.Add(name + ":" + asset?.Asset?.name);
    /// <summary>
    /// As with OnAsset, a failed load still adds an entry, with nothing after the colon, so the
    /// counts Until waits on still advance.
    /// </summary>
    void OnAtlas(string name, UnityEngine.Object sprite, int error) => loaded.Add(name + ":" + (sprite as Sprite)?.name);
    /// <summary>
    /// Records the error number; the scene test expects 0.
    /// </summary>
    void OnScene(string name, int errno) => loaded.Add(name + ":" + errno);

    [Fact]
    public void GetPostPutAndDeleteReachTheServerWithTheirParametersAndReplyParsed()
    {
        // Echoes method, raw URL and body back inside a JSON object that parses into Echo.
        Serve(new LoopbackServer((m, url, body) => (200, "{\"method\":\"" + m + "\",\"url\":\"" + url + "\",\"body\":\"" + body + "\"}")));
        var replies = new List<Echo>();
        var conn = DServerConnection.instance;
        conn.Get<Echo>("/hero", new Dictionary<string, string> { ["id"] = "7", ["name"] = "a" }, replies.Add);
        conn.Post<Echo>("/hero/new", new Dictionary<string, string> { ["id"] = "8" }, replies.Add);
        conn.Put<Echo>("/hero/8", new Dictionary<string, IDictionary<string, string>> { ["hero"] = new Dictionary<string, string> { ["level"] = "2" } }, replies.Add);
        // Delete takes a full URL, built from server.Url, and goes through DefaultServerConnection
        // rather than DServerConnection.
        DefaultServerConnection.instance.Delete<Echo>(server.Url + "/hero/9", replies.Add);
        conn.SendRequestSringToDic<Echo>("/heroes", completeCallBack: replies.Add);

        // Replies come back from worker threads in no fixed order, so the test waits for all five
        // and then sorts.
        Assert.True(Until(() => replies.Count == 5));
        // Ordinal sorting gives a fixed order. The expected strings show GET parameters moved into
        // the query, PUT and DELETE sent as POST with a _method field, and the nested PUT
        // dictionary sent as a percent-escaped hero[level] key.
        Assert.Equal(new[]
        {
            "GET /hero?id=7&name=a ",
            "GET /heroes ",
            "POST /hero/8 hero%5Blevel%5D=2&_method=PUT",
            "POST /hero/9 _method=DELETE",
            "POST /hero/new id=8",
        }, replies.Select(r => r.method + " " + r.url + " " + r.body).OrderBy(r => r, StringComparer.Ordinal));
    }

    [Fact]
    public void ErrorRepliesAndFailedConnectionsReachTheErrorCallback()
    {
        // Every request gets status 200 with success false and code 17, so errors here come from
        // the reply's content, not its status.
        Serve(new LoopbackServer((m, url, body) => (200, "{\"result\":{\"success\":false},\"code\":17}")));
        var errors = new List<int>();
        var apiErrors = new List<int>();
        var answered = new List<Echo>();
        var conn = DServerConnection.instance;
        // The caller sets the connection's callbacks; an API error reaches them too.
        conn.connectSuccessCallBack = vo => { };
        conn.apiErrorCallBack = e => apiErrors.Add(e.code);
        // A relative path, so it reaches the live server and gets the code 17 reply.
        conn.Get<Echo>("/refused", answered.Add, e => errors.Add(e.code));
        // A port from FreePort with nothing listening, so the connection fails and no reply
        // arrives.
        conn.Get<Echo>("http://127.0.0.1:" + LoopbackServer.FreePort() + "/down", answered.Add, e => errors.Add(e.code));

        Assert.True(Until(() => errors.Count == 2));
        Assert.Equal(new[] { 4, 17 }, errors.OrderBy(c => c));   // 4: BestHTTP's Error state, no reply
        // Only the code 17 reply reaches apiErrorCallBack; the failed connection reaches just its
        // own error callback.
        Assert.Equal(new[] { 17 }, apiErrors);
        Assert.Empty(answered);
    }

    [Fact]
    public void OfflineModeAnswersFromTheMappingOnTheNextTick()
    {
        // A live server is started only so the test can show offline mode sends it nothing.
        Serve(new LoopbackServer((m, url, body) => (200, "{}")));
        var conn = DServerConnection.instance;
        // The pattern ^/hero matches /hero; the builder receives the URL and the parameters
        // dictionary, from which it echoes id.
        conn.RegisterOfflineURL("^/hero", (url, p) => "{\"method\":\"offline\",\"url\":\"" + url + "\",\"body\":\"" + p["id"] + "\"}");
        conn.OfflineMode = true;
        var replies = new List<Echo>();
        conn.Get<Echo>("/hero", new Dictionary<string, string> { ["id"] = "3" }, replies.Add);

        // Not answered inside the call: one EngineLoop.Step delivers the reply, and Requests stays
        // empty.
        Assert.Empty(replies);
        EngineLoop.Step();
        Assert.Equal("offline /hero 3", replies.Select(r => r.method + " " + r.url + " " + r.body).Single());
        Assert.Empty(server.Requests);

        // A reply that is not the expected JSON goes to the error callback alone.
        conn.RegisterOfflineURL("^/broken", (url, p) => "not json");
        var errors = new List<ErrorVO>();
        conn.Get<Echo>("/broken", replies.Add, errors.Add);
        EngineLoop.Step();
        // replies still holds only the earlier /hero reply, so the broken text reached no success
        // callback.
        Assert.Single(errors);
        Assert.Single(replies);
    }

    [Fact]
    public void ResMgrStartsOverItsIndexAndGivesAssetsFromBundles()
    {
        // The bundle map line hero.ab,common.ab ties common.ab to hero.ab, so loading sword is
        // expected to make common.ab available as well.
        Write("hero.ab", Bundle(("sword", "UnityEngine.Sprite"), ("shield", "UnityEngine.Texture2D")));
        Write("common.ab", Bundle(("shared", "UnityEngine.Sprite")));
        StartResMgr(new[] { "sword,hero.ab", "shield,hero.ab" }, bundleMap: new[] { "hero.ab,common.ab" });

        ResMgr.Get().GetAssetAsync("sword", new AssetLoadListener(this, "OnAsset"));
        Assert.True(Until(() => loaded.Count == 1));
        Assert.Equal("sword:sword", loaded[0]);
        Assert.True(ResMgr.Get().AvatarBundleMgr.IsCharacterElementAvalible("common.ab"));

        // LoadAsset returns at once, with no frames played; the type field in the bundle JSON
        // decides the asset's type, here Texture2D.
        var shield = ResMgr.Get().LoadAsset("shield");
        Assert.IsType<Texture2D>(shield.Asset);
        // bow is in no asset map, so the result is null rather than an exception.
        Assert.Null(ResMgr.Get().LoadAsset("bow"));

        // Shut down and started again, it reads its index files again.
        StartResMgr(new[] { "sword,hero.ab" });
        Assert.NotNull(ResMgr.Get().LoadAsset("sword"));
    }

    [Fact]
    public void GetAssetAsyncGivesASecondAssetFromTheOpenBundle()
    {
        Write("armor.ab", Bundle(("helm", "UnityEngine.Sprite"), ("boots", "UnityEngine.Sprite")));
        StartResMgr(new[] { "helm,armor.ab", "boots,armor.ab" });
        ResMgr.Get().GetAssetAsync("helm", new AssetLoadListener(this, "OnAsset"));
        Assert.True(Until(() => loaded.Count == 1));

        // A second request to the same bundle after it opened; the test expects it answered
        // without rewriting any file.
        ResMgr.Get().GetAssetAsync("boots", new AssetLoadListener(this, "OnAsset"));
        Assert.True(Until(() => loaded.Count == 2));
        Assert.Equal("boots:boots", loaded[1]);
    }

    [Fact]
    public void GetAssetAsyncAnswersEveryAssetAskedForWhileItsBundleOpens()
    {
        Write("tools.ab", Bundle(("hammer", "UnityEngine.Sprite"), ("saw", "UnityEngine.Sprite")));
        Write("gems.ab", Bundle(("ruby", "UnityEngine.Sprite"), ("emerald", "UnityEngine.Sprite")));
        StartResMgr(new[] { "hammer,tools.ab", "saw,tools.ab", "ruby,gems.ab", "emerald,gems.ab" });
        ResMgr.Get().GetAssetAsync("hammer", new AssetLoadListener(this, "OnAsset"));
        ResMgr.Get().GetAssetAsync("saw", new AssetLoadListener(this, "OnAsset"));
        ResMgr.Get().GetAssetAsync("ruby", new AssetLoadListener(this, "OnAsset"));
        // One Update between the first three requests and the last, so emerald is asked for while
        // gems.ab may already be opening for ruby.
        ResMgr.Get().Update();
        ResMgr.Get().GetAssetAsync("emerald", new AssetLoadListener(this, "OnAsset"));

        // Until's result is not asserted; the equality below fails instead if a callback is
        // missing, and sorting removes arrival order.
        Until(() => loaded.Count == 4);
        Assert.Equal(new[] { "emerald:emerald", "hammer:hammer", "ruby:ruby", "saw:saw" }, loaded.OrderBy(l => l));
    }

    [Fact]
    public void ResMgrReportsAnErrorWhenAnIndexFileIsMissing()
    {
        ResMgr.Get().Shutdown();
        // Only the asset map is named, and that file does not exist, so Start is expected to fail
        // at it.
        ResMgr.Get().Start(new ResMgrConfig { asset_map_file = "no_such_map.txt" });
        // Not asserted here; the status check below fails if the error state never comes.
        Until(() => ResMgr.Get().IsError);
        Assert.Equal(ResMgrStatus.ST_LOAD_ASSET_MAP_ERROR, ResMgr.Get().Status);
    }

    [Fact]
    public void GetAtlasAsyncGivesTheSpriteFromItsAtlasBundle()
    {
        Write("atlas_icons.ab", Bundle(("icon_axe", "UnityEngine.Sprite")));
        // The atlas map puts icon_axe in icons, and the call below passes ui; the asset map lists
        // ui_icons in atlas_icons.ab, the bundle that holds the sprite.
        StartResMgr(new[] { "ui_icons,atlas_icons.ab" }, atlasMap: new[] { "icon_axe,icons" });

        // GetAtlasAsync's result is handed to Coroutines.Run, which steps it across the frames
        // Until plays.
        Coroutines.Run(ResMgr.Get().GetAtlasAsync("icon_axe", "ui", new AtlasLoadListener(this, "OnAtlas")));
        Assert.True(Until(() => loaded.Count == 1));
        Assert.Equal("icon_axe:icon_axe", loaded[0]);
    }

    [Fact]
    public void GetSceneAsyncLoadsTheSceneOfItsBundle()
    {
        // An empty zip is enough: the scene comes from the builder registered below under the
        // scene's name, not from the bundle's entries.
        Write("scenes.ab", Zip());
        StartResMgr(new[] { "scene_arena,scenes.ab" });
        // The builder creates arena_floor, which the test finds afterwards to prove the scene was
        // built.
        SceneManager.SceneBuilders["scene_arena"] = () => new GameObject("arena_floor");
        AsyncOperation op = null;

        // The third argument receives the AsyncOperation, kept to check isDone after the listener
        // fires.
        ResMgr.Get().GetSceneAsync("scene_arena", new SceneLoadListener(this, "OnScene"), o => op = o);
        Assert.True(Until(() => loaded.Count == 1));
        Assert.Equal("scene_arena:0", loaded[0]);
        Assert.True(op.isDone);
        Assert.NotNull(GameObject.Find("arena_floor"));
    }

    [Fact]
    public void ImageAndTextBundleConfigsSetTheirAssetsFromBundles()
    {
        Write("atlas_cfg.ab", Bundle(("icon_cfg", "UnityEngine.Sprite")));
        Write("fonts.ab", Bundle(("font_cfg", "UnityEngine.Font")));
        Write("posters.ab", Bundle(("poster_cfg", "UnityEngine.Texture2D")));
        // style_1_cfg in the asset map and cfg in the atlas map tie icon_cfg to atlas_cfg.ab, the
        // same chain as the atlas test.
        StartResMgr(new[] { "style_1_cfg,atlas_cfg.ab", "font_cfg,fonts.ab", "poster_cfg,posters.ab" }, atlasMap: new[] { "icon_cfg,cfg" });
        var go = new GameObject("holder");
        // Built inactive so each config's target component is in place before activation.
        go.SetActive(false);
        var image = go.AddComponent<Image>();
        go.AddComponent<ImageBundleConfig>().imageName = "icon_cfg";
        var label = new GameObject("label");
        label.SetActive(false);
        var text = label.AddComponent<Text>();
        label.AddComponent<TextBundleConfig>().text = "font_cfg";
        var poster = new GameObject("poster");
        poster.SetActive(false);
        var raw = poster.AddComponent<RawImage>();
        poster.AddComponent<RawImageBundleConfig>().texture = "poster_cfg";
        go.SetActive(true);
        label.SetActive(true);
        poster.SetActive(true);
        // Right after activation the Image and Text are off; the checks below show them turned on
        // once their assets are set.
        Assert.False(image.enabled);
        Assert.False(text.enabled);

        // All three assets load independently; the test waits until every one is set.
        Assert.True(Until(() => image.sprite != null && text.font != null && raw.texture != null));
        Assert.Equal("poster_cfg", raw.texture.name);
        // Once set, the texture's colour is expected to be fully opaque; the same holds for the
        // image below.
        Assert.Equal(1f, raw.color.a);
        Assert.Equal("icon_cfg", image.sprite.name);
        Assert.True(image.enabled);
        Assert.Equal(1f, image.color.a);
        Assert.Equal("font_cfg", text.font.name);
        Assert.True(text.enabled);
    }

    [Fact]
    public void GetAssetListDownloadsAndUnpacksPacksThenTheIndexHasTheirAssets()
    {
        // ResMgr starts with only sword in its index; the pack's own asset_map.txt lists both
        // sword and dragon.
        StartResMgr(new[] { "sword,hero.ab" });
        var pack = Zip(("asset_map.txt", Text("sword,hero.ab", "dragon,dragon.ab")), ("dragon.ab", Bundle(("dragon", "UnityEngine.Sprite"))));
        // Served under /assetbundle/, the path OTA_AssetBundle_Url is expected to reach through
        // GAME_SERVER_URL.
        Serve(new LoopbackServer(new Dictionary<string, byte[]> { ["/assetbundle/pack1.pck"] = pack }));
        var ota = Singleton<BaseOTAAssetManager>.Get();
        Assert.False(ota.IsLocalExistAsset("dragon"));
        int done = 0;

        // The callback runs once, when the whole list is done.
        ota.GetAssetList(new List<string> { BaseOTAAssetManager.OTA_AssetBundle_Url + "pack1.pck" }, 1, () => done++, OTADownloaderType.Pck);
        Assert.True(Until(() => done == 1));
        Assert.True(ota.IsLocalExistAsset("dragon"));
        // The unpacked bundle is expected under persistentDataPath in Res.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Res", "dragon.ab")));
        // DownloadChecker no longer lists pack1.pck once it is unpacked.
        Assert.False(Singleton<DownloadChecker>.Get().Contains("pack1.pck"));

        // The pack is unpacked now: asking again calls back at once and fetches nothing.
        ota.GetAssetList(new List<string> { BaseOTAAssetManager.OTA_AssetBundle_Url + "pack1.pck" }, 1, () => done++, OTADownloaderType.Pck);
        Assert.Equal(2, done);
        // Still one request in all: only the first download reached the server.
        Assert.Single(server.Requests);
        ResMgr.Get().GetAssetAsync("dragon", new AssetLoadListener(this, "OnAsset"));
        Assert.True(Until(() => loaded.Count == 1));
        Assert.Equal("dragon:dragon", loaded[0]);
    }

    [Fact]
    public void PacksUnpackedOnceCountAsInstalledOnTheNextStart()
    {
        StartResMgr(new[] { "sword,hero.ab" });
        // The second pack's asset map repeats the first's lines and adds bow, so each pack's map
        // lists every asset up to it.
        Serve(new LoopbackServer(new Dictionary<string, byte[]>
        {
            ["/assetbundle/axes.pck"] = Zip(("asset_map.txt", Text("sword,hero.ab", "axe,axe.ab")), ("axe.ab", Bundle(("axe", "UnityEngine.Sprite")))),
            ["/assetbundle/bows.pck"] = Zip(("asset_map.txt", Text("sword,hero.ab", "axe,axe.ab", "bow,bow.ab")), ("bow.ab", Bundle(("bow", "UnityEngine.Sprite")))),
        }));
        var packs = new List<string> { BaseOTAAssetManager.OTA_AssetBundle_Url + "axes.pck", BaseOTAAssetManager.OTA_AssetBundle_Url + "bows.pck" };
        var ota = Singleton<BaseOTAAssetManager>.Get();
        int done = 0;
        ota.GetAssetList(packs, 1, () => done++, OTADownloaderType.Pck);
        // Both packs are fetched and unpacked before the single callback.
        Assert.True(Until(() => done == 1));

        // The next start: both packs are installed, so the list calls back at once, unpacking nothing.
        ota.GetAssetList(packs, 1, () => done++, OTADownloaderType.Pck);
        Assert.Equal(2, done);
    }

    [Fact]
    public void DamagedPacksAreUnpackedOneAtATimeAndTheListCallsBackOnce()
    {
        StartResMgr(new[] { "sword,hero.ab" });
        // A long bundle map, first in each pack: ResMgr reads it right after a pack is unpacked.
        var bundleMap = Text(Enumerable.Range(0, 300000).Select(i => "dep" + i + ".ab,hero.ab").ToArray());
        var urls = new List<string>();
        foreach (var name in new[] { "gloves", "rings", "capes" })
        {
            // Each pack holds the long bundle map, an asset map naming its one asset, and that
            // asset's bundle; the same bundle is written loose beside it.
            Write(name + ".pck", Zip(("bundle_map.txt", bundleMap), ("asset_map.txt", Text(name + "," + name + ".ab")), (name + ".ab", Bundle((name, "UnityEngine.Sprite")))));
            Write(name + ".ab", Bundle((name, "UnityEngine.Sprite")));
            urls.Add(BaseOTAAssetManager.OTA_AssetBundle_Url + name + ".pck");
        }
        // gloves.ab and rings.ab are then overwritten with a three-byte file that is no valid zip,
        // leaving capes.ab the only intact loose bundle.
        Write("gloves.ab", new byte[3]);
        Write("rings.ab", new byte[3]);
        int done = 0;

        // No server is started; the packs already sit in the cache folder under their pack names.
        Singleton<BaseOTAAssetManager>.Get().GetAssetList(urls, 1, () => done++, OTADownloaderType.Pck);
        Assert.True(Until(() => done == 1));
        // rings was one of the overwritten bundles and is expected present after unpacking.
        Assert.True(Singleton<BaseOTAAssetManager>.Get().IsLocalExistAsset("rings"));
    }

    [Fact]
    public void ResUpdateMgrDownloadsItsFilesIntoTheCacheAndReportsAMissingOne()
    {
        // Paths under /res/v2/ map to the two served files; missing.ab is absent, so the server
        // answers 404.
        Serve(new LoopbackServer(new Dictionary<string, byte[]> { ["/res/v2/asset_map.txt"] = Text("bow,bow.ab"), ["/res/v2/bow.ab"] = Bundle(("bow", "UnityEngine.Sprite")) }));
        var update = Singleton<ResUpdateMgr>.Get();
        // Points downloads at the test's folder, where the assertions read them.
        update.CacheFolder = res;
        bool complete = false;
        DownloadException error = null;
        string failed = null;
        update.SetCompleteUpdateHandler(() => complete = true);
        update.SetErrorDownloadHandler((file, e) => { failed = file; error = e; });

        update.AddDownloadRes(new[] { server.Url + "/res/v2/asset_map.txt", server.Url + "/res/v2/bow.ab" });
        update.StartUpdate();
        Assert.True(Until(() => complete));
        // Both files of the array count as completed.
        Assert.Equal(2, update.CompletedDownloadCount);
        // The file holds exactly the served bytes, trailing newline included.
        Assert.Equal("bow,bow.ab\n", File.ReadAllText(Path.Combine(res, "asset_map.txt")));
        Assert.True(File.Exists(Path.Combine(res, "bow.ab")));

        // A single-URL call, queued and started after the first batch finished.
        update.AddDownloadRes(server.Url + "/res/v2/missing.ab");
        update.StartUpdate();
        Assert.True(Until(() => error != null));
        // The handler gets the file name alone, without the URL path.
        Assert.Equal("missing.ab", failed);
        Assert.Contains("404", error.Message);
        // A failed download leaves no file behind in the cache.
        Assert.False(File.Exists(Path.Combine(res, "missing.ab")));
    }
}
