using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What BundleLoadManager.Load hands back: the loaded asset (a live instance for a prefab) and the
/// id that releases it.
/// </summary>
public class LoadData
{
    public object assets;
    public int loaderId;
}

/// <summary>
/// Loads assets by Resources path. A prefab comes back as a live instance named after the path's
/// last segment; every load takes the next id of the shared counter, which callers that
/// instantiate by themselves advance too.
/// </summary>
public class BundleLoadManager : Singleton<BundleLoadManager>
{
    public static int index;

    private Dictionary<int, Object> _loaded = new Dictionary<int, Object>();

    public LoadData Load(string path, bool isSync = true)
    {
        Object asset = Resources.Load(path);
        if (asset == null)
        {
            Debug.LogError("BundleLoadManager: nothing to load at " + path);
        }

        GameObject prefab = asset as GameObject;
        if (prefab != null)
        {
            string[] segments = path.Split('/');
            asset = Object.Instantiate(prefab);
            asset.name = segments[segments.Length - 1];
        }

        LoadData data = new LoadData { assets = asset, loaderId = index++ };
        if (asset != null)
        {
            _loaded.Add(data.loaderId, asset);
        }

        return data;
    }

    /// <summary>
    /// Destroys the instance a load handed out; an id it did not hand out is ignored.
    /// </summary>
    public void ReleaseLoader(int loaderId)
    {
        Object asset;
        if (_loaded.TryGetValue(loaderId, out asset))
        {
            _loaded.Remove(loaderId);
            if (asset is GameObject)
            {
                Object.Destroy(asset);
            }
        }
    }
}
