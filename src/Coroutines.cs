using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, on a CoreCoroutines object kept across
/// scene loads.
/// </summary>
public static class Coroutines
{
    private static CoreCoroutines _host;

    public static Coroutine Run(IEnumerator routine)
    {
        if (_host == null)
        {
            GameObject go = new GameObject("CoreCoroutines");
            Object.DontDestroyOnLoad(go);
            _host = go.AddComponent<CoreCoroutines>();
        }

        return _host.StartCoroutine(routine);
    }
}
