/*
 * Drives a loading screen whose progress value advances on a timer while LoadingManager loads the
 * next scene, then closes the view and reports completion once progress reaches 1.
 */
using DG.Tweening;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingView : BaseView
{
    private Image loadingCharacter;

    private float progress = 0;

    private AsyncOperation async;

    private bool isLoading = true;

    private void Awake()
    {
        // Enables the child whose position equals the saved world when heading to scene_game, and
        // child 0 otherwise.
        int currentWorld = ES3.Load<int>("CurrentWorld");
        transform.GetChild(Singleton<LoadingManager>.Get().nextSceneName.Equals("scene_game") ? currentWorld : 0).gameObject.SetActive(true);
    }

    private void Update()
    {
        if (isLoading)
        {
            if(progress >= 1)
            {
                isLoading = false;
                Destroy(false);
                Singleton<LoadingManager>.Get().LoadComplete();
            }
            else
            {
                // The scene load starts on the first frame it is needed, and only once.
                if (async == null)
                {
                    async = Singleton<LoadingManager>.Get().LoadNextScene();
                }

                // Progress fills at 1/2.5 per second until the load reaches 0.9 and progress
                // reaches 0.8, then at 1 per second; progress reaches 0.8 after 2 seconds at the
                // earliest, and the last 0.2 takes 0.2 seconds.
                if (async.progress < 0.9f || progress < 0.8f)
                {
                    progress += Time.deltaTime / 2.5f;
                }
                else
                {
                    progress += Time.deltaTime;
                }
            }
        }
    }
}
