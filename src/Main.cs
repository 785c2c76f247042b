/*
 * Forwards Unity's lifecycle callbacks from a singleton component to App.Get(), so App is driven
 * entirely by this object's frame updates. Awake keeps the object across scene loads before
 * App.Start runs.
 */
using UnityEngine;
using UnityEngine.U2D;

public class Main : SingletonMonoBehaviour<Main>
{

    public void Awake()
    {
        DontDestroyOnLoad(this);
        App.Get().Start();
    }

    public void Update()
    {
        App.Get().Update();
    }

    public void FixedUpdate()
    {
        App.Get().FixedUpdate();
    }

    public void LateUpdate()
    {
        App.Get().LateUpdate();
    }

    public void OnApplicationPause(bool isPause)
    {
        App.Get().OnApplicationPause(isPause);
    }

    private void OnApplicationQuit()
    {
        App.Get().OnApplicationQuit();
    }
}
