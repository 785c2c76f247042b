/*
 * Plays a cutscene as a row of child objects, showing one at a time and stepping on each
 * PlayNextClip call. After the last child it hides the skip object, saves the CG flag and loads
 * the logo scene, then creates the logo view.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class CGManager : SingletonMonoBehaviour<CGManager>
{
    [MMReadOnly]
    public int cgIndex = 0;
    public GameObject skip;

    private void Start()
    {
        transform.GetChild(cgIndex).gameObject.SetActive(true);
    }

    public void PlayNextClip()
    {
        if (cgIndex == transform.childCount - 1)
        {
            skip.SetActive(false);
            ES3.Save("CG", true);
            LoadingManager.Get().LoadLoadingScene("scene_logo", () =>
            {
                UIManager.Get().CreateView(UI_Type_Enum.E_Logo);
            });

            return;
        }

        //退出当前片段
        transform.GetChild(cgIndex).gameObject.SetActive(false);

        //播放下个片段
        cgIndex++;
        transform.GetChild(cgIndex).gameObject.SetActive(true);
    }
}
