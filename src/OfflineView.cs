/*
 * Shows the offline reward earned since the saved LastPlayTime and pays it in SpaceEssence. OnInit
 * turns the elapsed time into one unit per full hour, with a minimum of 1 and a maximum of 24.
 * Confirm pays that amount, and Ad pays four times it after a reward video. Both set
 * UpdateLastPlayTime when they pay.
 */
using System;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class OfflineView : BaseView
{
    private Text reward;
    private Text timer;
    private Button adbtn;
    private Button confirmbtn;
    private int curReward;

    #region 生命周期

    private void Awake()
    {
        reward = GetChildComponent<Text>("root/reward");
        timer = GetChildComponent<Text>("root/timer");
        adbtn = GetChildComponent<Button>("btns/adbtn");
        adbtn.onClick.AddListener(() =>
        {
            Ad();
        });
        confirmbtn = GetChildComponent<Button>("btns/confirmbtn");
        confirmbtn.onClick.AddListener(() =>
        {
            Confirm();
        });
    }

    protected override void OnInit()
    {
        base.OnInit();

        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;
        var lastTime = ES3.Load<DateTime>("LastPlayTime");
        TimeSpan ts = DateTime.Now.Subtract(lastTime);

        // A gap of a day or more pays the 24 cap.
        if (ts.Days >= 1)
        {
            curReward = 24;
            timer.text = "24:00:00";
        }
        else if (ts.TotalMilliseconds > 0)
        {
            // Any positive gap under a day pays whole hours, at least 1: 10 minutes gives 1, and 5
            // h 30 min gives 5.
            curReward = Mathf.Clamp((int)ts.TotalHours, 1, 24);
            timer.text = ts.ToString("hh\\:mm\\:ss");
        }
        else
        {
            // A LastPlayTime at or after now pays nothing.
            curReward = 0;
            timer.text = "00:00:00";
        }


        reward.text = curReward + " 绿钻";
    }

    #endregion

    #region 方法

    private void Confirm()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (curReward > 0)
        {
            // The flag is saved only when something is paid.
            ES3.Save("UpdateLastPlayTime", true);
            var coin = ES3.Load<int>("SpaceEssence") + curReward;
            ES3.Save("SpaceEssence", coin);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, coin);
        }

        Destroy();
    }

    private void Ad()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // With no reward, the ad button does nothing and the view stays open.
        if (curReward > 0)
        {
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
            {
                ES3.Save("UpdateLastPlayTime", true);
                // The ad pays four times the amount: 5 becomes 20.
                var coin = ES3.Load<int>("SpaceEssence") + curReward * 4;
                ES3.Save("SpaceEssence", coin);
                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, coin);
                Destroy();
                Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, transform, new Vector3(270, -240), new Vector3(900, 535), 20);
            });
        }
    }

    #endregion

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
    }
}
