/*
 * Drives a two-step scene change. LoadLoadingScene records the target and shows the loading scene
 * and view. LoadNextScene clears UI and pools and starts the async load with activation held back.
 * LoadComplete lets the scene activate and runs the stored callback. The calls must come in that
 * order, since LoadComplete uses the operation that LoadNextScene stores.
 */
using Nova.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : Singleton<LoadingManager>
{
    public string nextSceneName = "";
    public string curSceneName = "";
    private AsyncOperation async;

    private System.Action OnLoadCompleted;
    
    public void LoadLoadingScene(string nextSceneName, System.Action onLoadCompleted = null)
    {
        this.nextSceneName = nextSceneName;
        OnLoadCompleted = onLoadCompleted;
        SceneManager.LoadScene("scene_loading");
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Loading);
    }

    public AsyncOperation LoadNextScene()
    {
        Unload();
        curSceneName = nextSceneName;
        async = SceneManager.LoadSceneAsync(nextSceneName);
        // While activation is held back, Unity's load progress stops near 0.9, and the scene does
        // not appear until LoadComplete sets this back to true.
        async.allowSceneActivation = false;
        return async;
    }

    public void LoadComplete()
    {
        async.allowSceneActivation = true;
        async = null;
        
        OnLoadCompleted?.Invoke();
        
        Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideTriggerEnter);
    }
    
    public void Unload()
    {
        Singleton<UIManager>.Get().Clear();
        Singleton<LoaderPoolManager>.Get().Clear();
    }
}
