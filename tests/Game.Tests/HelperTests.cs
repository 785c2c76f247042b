/*
 * Exercises the shared helpers: event queueing and dispatch, time and text formatting, gzip
 * decoding, file copying and moving, loose-data conversion, transform parenting, and the resource
 * and atlas caches. Tests that need engine services boot to the logo scene first; the rest run as
 * plain calls. File tests work only inside DataDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CommonUtilities;
using Nova;
using UnityEngine;
using Xunit;

public class HelperTests : GameTest
{
    [Fact]
    public void EventMgrQueuesSentEventsUntilTheNextFrameAndHandlesAtOnce()
    {
        // The event manager and resource caches need the engine running, which BootToLogo
        // provides.
        BootToLogo();
        var events = Singleton<EventMgr>.Get();
        var seen = new List<string>();
        // Kept in a variable so the same delegate can later be passed to UnRegisterHandler.
        EventMgr.EventHandler first = e => seen.Add("first " + e.Name);
        events.RegisterHandler("coin", first);
        events.RegisterHandler("coin", e => seen.Add("second " + e.Name));

        events.SendEvent(new Nova.Event("coin"));
        // SendEvent only queues: no handler has run until the next frame.
        Assert.Empty(seen);
        EngineLoop.Step(1);
        // Handlers run in the order they were registered.
        Assert.Equal(new[] { "first coin", "second coin" }, seen);

        events.UnRegisterHandler("coin", first);
        // HandleEvent runs at once without a frame step; only the second handler is left, so the
        // count goes from 2 to 3.
        events.HandleEvent(new Nova.Event("coin"));
        Assert.Equal("second coin", seen.Last());
        Assert.Equal(3, seen.Count);

        // RegisterHandlerSingle replaces the handlers already on "coin": the count reaches only 4,
        // not 5, so "second" did not run.
        events.RegisterHandlerSingle("coin", e => seen.Add("only"));
        events.HandleEvent(new Nova.Event("coin"));
        Assert.Equal("only", seen.Last());
        Assert.True(events.IsEventExist(new Nova.Event("coin")));
        events.UnRegisterAllHandler("coin");
        Assert.False(events.IsEventExist(new Nova.Event("coin")));
        events.SendEvent(new Nova.Event("coin"));
        EngineLoop.Step(1);
        // After UnRegisterAllHandler a sent event reaches nobody, and the count stays at 4.
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void UtilsFormatTimesAndTextAndDecompressGzip()
    {
        // 90061 s is 1 day 1 h 1 min 1 s; ts2HMS drops the day and gives 1:01:01.
        Assert.Equal("1:01:01", Utils.ts2HMS(90061));
        // 3725 s is 1 h 2 min 5 s; the separator goes between parts, and passing false drops the
        // zero padding.
        Assert.Equal("1H 02M 05S", Utils.ts2HSMWithUnit(3725, " "));
        Assert.Equal("1H2M5S", Utils.ts2HSMWithUnit(3725, "", false));
        Assert.Equal("1h 02m", Utils.ts2HM(3725));
        Assert.Equal("1d 1h 1m", Utils.ts2DHM(90061));
        // The out values give the same day, hour and minute parts as the string.
        Assert.Equal("1d 1h 1m", Utils.ts2SeperateDHM(90061, out int d, out int h, out int m));
        Assert.Equal((1, 1, 1), (d, h, m));
        var date = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        // A UTC date turns into seconds since the Unix epoch and back to the same DateTime.
        Assert.Equal(1767323045, date.ToUnixTime());
        Assert.Equal(date, 1767323045.FromUnixTime());
        int unix = DateTime.UtcNow.ToUnixTime();
        Assert.True(unix.IsInToday());
        // Two days back is never today, whatever the local hour.
        Assert.False((unix - 2 * 86400).IsInToday());
        Assert.Equal("3,1,2", Utils.IntArrayToStr(new List<int> { 3, 1, 2 }));
        // Text longer than the limit is cut to 3 characters plus "...", while text of that length
        // or shorter is returned unchanged.
        Assert.Equal("abc...", Utils.dotString("abcdef", 3));
        Assert.Equal("abc", Utils.dotString("abc", 3));

        // A long, repeated, multi-byte UTF-8 text, so decoding is checked across many bytes.
        var text = string.Concat(Enumerable.Repeat("游戏数据 ", 2000));
        var packed = new MemoryStream();
        // leaveOpen is true so the MemoryStream can still be read after the GZipStream is
        // disposed, and disposing it first writes the gzip footer.
        using (var gzip = new GZipStream(packed, CompressionMode.Compress, true)) gzip.Write(Encoding.UTF8.GetBytes(text));
        // The packed length is passed along with the bytes.
        Assert.Equal(text, Utils.DecompressToStr(packed.ToArray(), (int)packed.Length));
    }

    [Fact]
    public void FileUtilityCopiesAndMovesFilesAndDirectories()
    {
        string src = Path.Combine(DataDir, "src"), dst = Path.Combine(DataDir, "dst");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        File.WriteAllText(Path.Combine(src, "a.txt"), "new a");
        File.WriteAllText(Path.Combine(src, "b.log"), "new b");
        File.WriteAllText(Path.Combine(src, "sub", "c.txt"), "new c");
        Directory.CreateDirectory(dst);
        File.WriteAllText(Path.Combine(dst, "a.txt"), "old a");

        // With overwrite false and a .txt filter, a.txt keeps "old a", b.log is skipped, and
        // sub/c.txt is copied, so subfolders are included.
        FileUtility.CopyDirectory(src, dst, false, f => f.EndsWith(".txt"));
        Assert.Equal("old a", File.ReadAllText(Path.Combine(dst, "a.txt")));
        Assert.False(File.Exists(Path.Combine(dst, "b.log")));
        Assert.Equal("new c", File.ReadAllText(Path.Combine(dst, "sub", "c.txt")));
        // With the default arguments, existing files are overwritten and every file is copied.
        FileUtility.CopyDirectory(src, dst);
        Assert.Equal("new a", File.ReadAllText(Path.Combine(dst, "a.txt")));
        Assert.True(File.Exists(Path.Combine(dst, "b.log")));

        string moved = Path.Combine(DataDir, "moved");
        // Moving removes the source folder and keeps its subfolders.
        FileUtility.MoveDirectory(dst, moved);
        Assert.False(Directory.Exists(dst));
        Assert.Equal("new c", File.ReadAllText(Path.Combine(moved, "sub", "c.txt")));

        FileUtility.CopyBinFile(Path.Combine(src, "a.txt"), Path.Combine(DataDir, "copy.bin"));
        // MoveFile replaces the b.log already in the target, as the "new a" read back shows.
        FileUtility.MoveFile(Path.Combine(DataDir, "copy.bin"), Path.Combine(moved, "b.log"));
        Assert.Equal("new a", File.ReadAllText(Path.Combine(moved, "b.log")));
        // The lambda transforms the text on its way to the copy.
        FileUtility.CopyFile(Path.Combine(src, "a.txt"), Path.Combine(DataDir, "upper.txt"), s => s.ToUpper());
        Assert.Equal("NEW A", File.ReadAllText(Path.Combine(DataDir, "upper.txt")));
        // The path is given relative to the base and with forward slashes.
        Assert.Equal("sub/c.txt", FileUtility.GetRelativePath(Path.Combine(src, "sub", "c.txt"), src));
    }

    public class WebRecord
    {
        /// <summary>
        /// WebValue names the key read from web data; Column names the key read from local data,
        /// and here both are "lv".
        /// </summary>
        [WebValue(webValueName = "lv")] public int Level { get; set; }
        [WebValue(webValueName = "tags")] public string[] Tags { get; set; }
        /// <summary>
        /// Defaults to 7, which shows when the web parse leaves this property alone.
        /// </summary>
        [Column(columnName = "lv")] public int LocalLevel { get; set; } = 7;
    }

    [Fact]
    public void ValueToolConvertsLooseDataToRecordsAndBack()
    {
        // The boxed long 3 becomes an int, and a List<object> becomes a string[].
        var web = ValueTool.PraseWebToClass<WebRecord>(new Dictionary<string, object> { ["lv"] = 3L, ["tags"] = new List<object> { "a", "b" } });
        Assert.Equal(3, web.Level);
        Assert.Equal(new[] { "a", "b" }, web.Tags);
        // The web parse reads only WebValue properties, so LocalLevel keeps its default 7.
        Assert.Equal(7, web.LocalLevel);
        // A double 5.0 is turned into the int Column property, and the list becomes an array.
        var local = ValueTool.PraseLocalToClass<WebRecord[]>(new List<object> { new Dictionary<string, object> { ["lv"] = 5.0 } });
        Assert.Equal(5, local[0].LocalLevel);
        // The JSON dictionary is keyed by the Column name "lv".
        Assert.Equal(5, ((System.Collections.IDictionary)ValueTool.ParseClassToJson(local[0]))["lv"]);
    }

    [Fact]
    public void MyToolsFormatsParsesAndParents()
    {
        // 75.25 s formats as 01:15.250, with milliseconds.
        Assert.Equal("01:15.250", MyTools.FormatSecondsToMMSS(75.25f));
        Assert.Equal("00:00.000", MyTools.FormatSecondsToMMSS(200f));
        // With the int 6000 the minutes pass 99, giving 100:00 without milliseconds.
        Assert.Equal("100:00", MyTools.FormatSecondsToMMSS(6000));
        // Hours do not wrap at a day: 90061 s gives 25:01:01.
        Assert.Equal("25:01:01", MyTools.ParseSecondsToHHMMSS(90061));
        // Each part is divided by 255, so 128 becomes 128/255.
        Assert.Equal(new Color(1, 128 / 255f, 0), MyTools.ParseStringToColor("255,128,0"));
        Assert.Equal(new Vector3(1, 2, 3), MyTools.ParseStringToVector3("1,2,3"));
        Assert.Equal(2.35, MyTools.Round(2.345, 2), 6);
        Assert.Equal(new Vector2(1, 0), MyTools.CalcTangentPointByCircleAngle(1, 4, 1));

        var parent = new GameObject("parent").transform;
        parent.position = new Vector3(5, 0, 0);
        var child = new GameObject("child").transform;
        child.position = new Vector3(7, 0, 0);
        // The world position is kept: local x = 7 - 5 = 2, and the false argument leaves the child
        // inactive.
        child.AddChild_ClearNothing(parent, false);
        Assert.Equal(new Vector3(2, 0, 0), child.localPosition);
        Assert.False(child.gameObject.activeSelf);
        // ClearAll resets the local position to zero and makes the child active.
        child.AddChild_ClearAll(parent);
        Assert.Equal(Vector3.zero, child.localPosition);
        Assert.True(child.gameObject.activeSelf);
    }

    [Fact]
    public void ResourceCachesAndAtlasSpritesLoadFromResources()
    {
        BootToLogo();
        var resources = Singleton<ResourceLoadManager>.Get();
        var mesh = resources.GetMesh("crate");
        Assert.Equal("crate", mesh.name);
        // The mesh comes back as an inactive object, and the next call returns the same cached
        // instance.
        Assert.False(mesh.activeSelf);
        Assert.Same(mesh, resources.GetMesh("crate"));
        Assert.Equal("crate_texture", resources.GetTexture("crate_texture").name);
        Assert.Same(resources.GetShader("Mobile/Diffuse"), resources.GetShader("Mobile/Diffuse"));
        // A name with no material gives a result whose Value is false.
        Assert.False(resources.GetMaterial("none").Value);
        resources.Clear();
        EngineLoop.Step(1);
        // Clear destroys cached objects by the next frame, so Unity's == null is true for the old
        // reference.
        Assert.True(mesh == null);

        Assert.Equal("icon_key", Singleton<UIAtlasManager>.Get().GetSprite(UIAtlasType.UIAtlas_All, "icon_key").name);
        // A sprite name not in the atlas gives null instead of throwing.
        Assert.Null(Singleton<UIAtlasManager>.Get().GetSprite(UIAtlasType.UIAtlas_All, "missing"));
    }
}
