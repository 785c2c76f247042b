/*
 * Plays the opening animation on bg; when it completes, the view destroys itself, loads scene_logo
 * and creates the logo view.
 */
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OpeningView:BaseView
{
    DOTweenAnimation text;
    void Awake()
    {
        text = GetChildComponent<DOTweenAnimation>("bg", false);
        text.onComplete.AddListener(()=>Destroy());
    }

    public override void Destroy(bool isPushInPool = true)
    {
        // The isDestroy check keeps the scene from loading twice when Destroy is called again.
        if (isDestroy) return;
        base.Destroy(isPushInPool);
        SceneManager.LoadScene("scene_logo");
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Logo);
    }
}
