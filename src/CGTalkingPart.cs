/*
 * Steps through a dialogue by switching matching entries of three parallel arrays, and hands
 * control to CGManager once the last entry is reached.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class CGTalkingPart : MonoBehaviour
{
    /// <summary>
    /// All three arrays are read at the same index, so the name and content arrays need at least as
    /// many entries as this one.
    /// </summary>
    public GameObject[] TalkingHeadList;
    public GameObject[] TalkingNameList;
    public GameObject[] TalkingContentList;
    [MMReadOnly]
    public int index = 0;

    /// <summary>
    /// 播放下一段
    /// </summary>
    public void PlayNextClip()
    {
        // The dialog sound plays on every call, including the one that ends the dialogue.
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Dialog, false);

        //全部播完退出、播放下个CG片段
        if (index == TalkingHeadList.Length - 1)
        {
            SingletonMonoBehaviour<CGManager>.Get().PlayNextClip();
            return;
        }

        //退出当前片段
        TalkingHeadList[index].SetActive(false);
        TalkingNameList[index].SetActive(false);
        TalkingContentList[index].SetActive(false);

        //播放下一个片段
        index++;
        TalkingHeadList[index].SetActive(true);
        TalkingNameList[index].SetActive(true);
        TalkingContentList[index].SetActive(true);
    }
}
