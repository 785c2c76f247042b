// The program: plays the engine's part. It loads the boot scene as Unity would (the objects the
// code finds by name), then steps frames and takes typed commands from standard input:
//   frames N     step N frames
//   click PATH   click the Button or pointer handler at that hierarchy path
//   tree [PATH]  print the live hierarchy with active flags and texts
//   quit         raise OnApplicationQuit, then exit
// With no input it steps a fixed number of frames, prints the tree and exits.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const int DefaultFrames = 300;

    static void Main()
    {
        Boot();
        int commands = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            commands++;
            var arg = parts.Length > 1 ? parts[1].Trim() : null;
            switch (parts[0])
            {
                case "frames": EngineLoop.Step(int.TryParse(arg, out var n) ? n : 1); break;
                case "click": Click(arg); break;
                case "tree": Tree(arg); break;
                case "quit": EngineLoop.Quit(); return;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
            if (Application.QuitRequested) { EngineLoop.Quit(); return; }
        }
        if (commands == 0)
        {
            EngineLoop.Step(DefaultFrames);
            Tree(null);
        }
    }

    /// <summary>The boot scene: "Main" with Main, "UIRoot" with "UICamera" and "CanvasRoot", "AdManager".</summary>
    public static void Boot()
    {
        var uiRoot = new GameObject("UIRoot");
        var camera = new GameObject("UICamera");
        camera.AddComponent<Camera>();
        camera.transform.SetParent(uiRoot.transform, false);
        var canvasRoot = new GameObject("CanvasRoot");
        canvasRoot.AddComponent<RectTransform>();
        canvasRoot.transform.SetParent(uiRoot.transform, false);
        AddIfBuilt("AdManager", "AdManager");
        AddIfBuilt("Main", "Main");
    }

    /// <summary>Adds the scene object with its script once the script is in the build.</summary>
    static void AddIfBuilt(string objectName, string typeName)
    {
        var type = typeof(EngineLoop).Assembly.GetType(typeName);
        if (type != null) new GameObject(objectName).AddComponent(type);
    }

    public static GameObject FindPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        var parts = path.Trim('/').Split(new[] { '/' }, 2);
        foreach (var root in SceneRoots().Where(r => r.name == parts[0]))
        {
            var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            if (t != null) return t.gameObject;
        }
        return null;
    }

    static GameObject[] SceneRoots() =>
        UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject).ToArray();

    public static bool Click(string path)
    {
        var go = FindPath(path);
        if (go == null || !go.activeInHierarchy) { Console.WriteLine("click: no active object at " + path); return false; }
        var data = new PointerEventData(EventSystem.current) { pointerPress = go };
        var clickers = go.GetComponents<IPointerClickHandler>();
        var downs = go.GetComponents<IPointerDownHandler>();
        var ups = go.GetComponents<IPointerUpHandler>();
        if (clickers.Length == 0 && downs.Length == 0 && ups.Length == 0) { Console.WriteLine("click: nothing clickable at " + path); return false; }
        foreach (var h in downs) h.OnPointerDown(data);
        foreach (var h in ups) h.OnPointerUp(data);
        foreach (var h in clickers) h.OnPointerClick(data);
        Console.WriteLine("clicked " + path);
        return true;
    }

    public static void Tree(string path)
    {
        if (path == null) Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var roots = path == null ? SceneRoots() : new[] { FindPath(path) };
        if (roots.Length == 1 && roots[0] == null) { Console.WriteLine("tree: nothing at " + path); return; }
        foreach (var root in roots) Print(root.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        var go = t.gameObject;
        var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
        var text = go.GetComponent<Text>();
        Console.WriteLine(new string(' ', depth * 2) + go.name + (go.activeInHierarchy ? "" : " (inactive)")
            + (comps.Any() ? " [" + string.Join(", ", comps) + "]" : "") + (text != null && text.text.Length > 0 ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t) Print(child, depth + 1);
    }
}
