/*
 * Runs the online-time reward panel, which has four rewards unlocked by play time. OnInit loads
 * the saved buff levels, the essence, the claimed flags and the timing values. Update then calls
 * UpdateReward about once per second to unlock rewards and refresh their markers. Confirm and Ad
 * build the same list of unlocked, unclaimed rewards: Confirm grants one unit at once, and Ad
 * grants four units after a reward video. Slots 0 to 2 raise buff levels, slot 3 adds essence, and
 * DestroyEvent gives input back to the player.
 */
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineView : BaseView
{
    private Text spaceessence, onlinetime;
    private Button adbtn, confirmbtn, cancelbtn;
    /// <summary>
    /// These four-slot arrays are filled in Awake and share their indexes with rewardGained and
    /// rewardUnlock, so slot i means the same reward everywhere.
    /// </summary>
    private Transform[] reward = new Transform[4];
    private GameObject[] rewardunlock = new GameObject[4];
    private GameObject[] rewardgained = new GameObject[4];
    private DOTweenAnimation[] rewarddotween = new DOTweenAnimation[4];
    private Text[] bufflevel = new Text[3];
    private int[] lv = new int[3];
    /// <summary>
    /// Maps buff slot i to its key in Datas.AdventureLv: slot 0 uses key 3, slot 1 uses key 1, slot
    /// 2 uses key 2.
    /// </summary>
    private int[] lvoffset = new int[] { 3, 1, 2 };
    /// <summary>
    /// Set once a reward's pulse loop has started or the reward was already claimed, so
    /// UpdateReward starts each loop at most once.
    /// </summary>
    private bool[] rewardTweening = new bool[4];
    private int spaceEssence;
    private bool[] rewardGained, rewardUnlock;
    private DateTime dateTime;
    /// <summary>
    /// startTime and updateTime limit Update to calling UpdateReward about once per second.
    /// </summary>
    private float startTime, updateTime = 1.0F;
    private int onlinetotaltime;
    private void Awake()
    {
        var reward = GetChild("root/reward", false).transform;
        // root/reward may have at most four children, because the arrays are fixed at four.
        for (int i = 0; i < reward.childCount; i++)
        {
            this.reward[i] = reward.GetChild(i);
            rewardunlock[i] = this.reward[i].Find("mark").gameObject;
            rewardgained[i] = this.reward[i].Find("got").gameObject;
            rewarddotween[i] = this.reward[i].Find("itemicon").GetComponent<DOTweenAnimation>();
        }
        var bufflev = GetChild("buffgrid", true).transform;
        // buffgrid may have at most three children, to match bufflevel and lv.
        for (int i = 0; i < bufflev.childCount; i++)
        {
            bufflevel[i] = bufflev.GetChild(i).Find("level").GetComponent<Text>();
        }
        spaceessence = GetChildComponent<Text>("topright/coin/coinvalue", false);
        onlinetime = GetChildComponent<Text>("root/onlinetime", false);
        adbtn = GetChildComponent<Button>("btns/adbtn", false);
        adbtn.onClick.AddListener(() => Ad());
        confirmbtn = GetChildComponent<Button>("btns/confirmbtn", false);
        confirmbtn.onClick.AddListener(() => Confirm());
        cancelbtn = GetChildComponent<Button>("root/cancelbtn", false);
        cancelbtn.onClick.AddListener(() => Destroy(true));
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Blocks input and zeroes movement while the panel is open; DestroyEvent undoes both.
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;
        startTime = Time.time;
        for (int i = 0; i < bufflevel.Length; i++)
        {
            lv[i] = ES3.Load<int>(Datas.AdventureLv[lvoffset[i]]);
            bufflevel[i].text = lv[i].ToString();
        }
        spaceEssence = ES3.Load<int>("SpaceEssence");
        spaceessence.text = spaceEssence.ToString();
        rewardGained = ES3.Load<bool[]>("OnlineReward");
        // Unlock flags are not saved; they start false on every open and are rebuilt from the
        // time.
        rewardUnlock = new bool[4];
        // Copying the claimed flags stops UpdateReward from pulsing rewards that were already
        // collected.
        rewardGained.CopyTo(rewardTweening, 0);
        dateTime = ES3.Load<DateTime>("PlayTime");
        onlinetotaltime = ES3.Load<int>("OnlineTime");
        UpdateReward();
    }

    private void UpdateReward()
    {
        // When LastPlayDay differs from the day of the saved PlayTime, the wall clock is shown and
        // its hour or minute is tested. Otherwise the elapsed seconds since PlayTime, plus the
        // saved OnlineTime, are tested.
        if (ES3.Load<int>("LastPlayDay") != dateTime.DayOfYear)
        {
            onlinetime.text = DateTime.Now.ToString("hh:mm:ss");
            if (!rewardUnlock[3])
            {
                if (DateTime.Now.Hour >= 1)
                {
                    rewardUnlock[3] = true;
                }
            }
            if (!rewardUnlock[2])
            {
                if (DateTime.Now.Minute >= 45)
                {
                    rewardUnlock[2] = true;
                }
            }
            if (!rewardUnlock[1])
            {
                if (DateTime.Now.Minute >= 30)
                {
                    rewardUnlock[1] = true;
                }
            }
            if (!rewardUnlock[0])
            {
                if (DateTime.Now.Minute >= 15)
                {
                    rewardUnlock[0] = true;
                }
            }
        }
        else
        {
            var span = DateTime.Now.Subtract(dateTime);
            // Example: PlayTime 600 s ago and OnlineTime 1300 give 1900, which unlocks slot 0
            // (900) and slot 1 (1800) but not slot 2 (2700).
            var sumSecond = (int)span.TotalSeconds + onlinetotaltime;
            onlinetime.text = MyTools.ParseSecondsToHHMMSS(sumSecond);
            // Each flag only turns from false to true within one open, so a reward stays unlocked
            // once reached.
            if (!rewardUnlock[3])
            {
                if (sumSecond >= 3600)
                {
                    rewardUnlock[3] = true;
                }
            }
            if (!rewardUnlock[2])
            {
                if (sumSecond >= 2700)
                {
                    rewardUnlock[2] = true;
                }
            }
            if (!rewardUnlock[1])
            {
                if (sumSecond >= 1800)
                {
                    rewardUnlock[1] = true;
                }
            }
            if (!rewardUnlock[0])
            {
                if (sumSecond >= 900)
                {
                    rewardUnlock[0] = true;
                }
            }
        }
        for (int i = 0; i < rewardGained.Length; i++)
        {
            if (!rewardGained[i] && rewardUnlock[i])
            {
                if (!rewardTweening[i])
                {
                    rewardTweening[i] = true;
                    // Starts an endless yoyo between the current scale and 1.05 over one second;
                    // Confirm and Ad stop it with DOKill.
                    reward[i].DOScale(Vector3.one * 1.05F, 1.0F).SetLoops(-1, LoopType.Yoyo);
                }
            }
            // The mark shows for a reward that is unlocked but unclaimed; the got marker shows
            // once it is claimed.
            rewardunlock[i].SetActive(!rewardGained[i] && rewardUnlock[i]);
            rewardgained[i].SetActive(rewardGained[i]);
        }
    }

    private void Confirm()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        var rewardIndex = new List<int>();
        // The list is built before any state changes, so each eligible reward is granted exactly
        // once per click.
        for (int i = 0; i < rewardunlock.Length; i++)
        {
            if (!rewardGained[i] && rewardUnlock[i])
            {
                rewardIndex.Add(i);
            }
        }
        if (rewardIndex.Count > 0)
        {
            for (int i = 0; i < rewardIndex.Count; i++)
            {
                // Clears the listeners left by an earlier claim, so only this claim's label update
                // runs when the icon tween ends.
                rewarddotween[rewardIndex[i]].onComplete.RemoveAllListeners();
                if (rewardIndex[i] < 3)
                {
                    // Buff slots gain one level and are saved at once; the label changes only when
                    // the icon tween completes.
                    lv[rewardIndex[i]]++;
                    ES3.Save(Datas.AdventureLv[lvoffset[rewardIndex[i]]], lv[rewardIndex[i]]);
                    // pos copies the index so the closure keeps this slot's value.
                    int pos = rewardIndex[i];
                    rewarddotween[rewardIndex[i]].onComplete.AddListener(() =>
                    {
                        bufflevel[pos].text = lv[pos].ToString();
                    });
                }
                else
                {
                    // Slot 3 adds 500 essence, saves it and tells other views the new coin value.
                    spaceEssence += 500;
                    ES3.Save("SpaceEssence", spaceEssence);

                    rewarddotween[rewardIndex[i]].onComplete.AddListener(() =>
                    {
                        spaceessence.text = spaceEssence.ToString();
                    });
                    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
                }
                // Stops the pulse and resets the scale before the icon tween plays, so the reward
                // settles at its normal size.
                reward[rewardIndex[i]].DOKill();
                reward[rewardIndex[i]].localScale = Vector3.one;
                rewarddotween[rewardIndex[i]].DOPlay();
                rewardGained[rewardIndex[i]] = true;
                rewardunlock[rewardIndex[i]].SetActive(false);
                rewardgained[rewardIndex[i]].SetActive(true);
            }
            // Claimed flags are saved together after every granted reward has been marked.
            ES3.Save("OnlineReward", rewardGained);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateAdventureBuff);
        }
        else
        {
            // When nothing is ready, the tweens tagged with this id are replayed in place of a
            // grant.
            DOTween.Restart("timeisnotenough");
        }
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        var rewardIndex = new List<int>();
        for (int i = 0; i < rewardunlock.Length; i++)
        {
            if (!rewardGained[i] && rewardUnlock[i])
            {
                rewardIndex.Add(i);
            }
        }
        if (rewardIndex.Count > 0)
        {           
            // The rewards are granted only inside the video callback, using the list captured at
            // click time.
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
            {
                for (int i = 0; i < rewardIndex.Count; i++)
                {
                    rewarddotween[rewardIndex[i]].onComplete.RemoveAllListeners();
                    if (rewardIndex[i] < 3)
                    {
                        // A video claim grants four times the normal amount: four levels, or 2000
                        // essence for slot 3.
                        lv[rewardIndex[i]] += 4;
                        ES3.Save(Datas.AdventureLv[lvoffset[rewardIndex[i]]], lv[rewardIndex[i]]);
                        int pos = rewardIndex[i];
                        rewarddotween[rewardIndex[i]].onComplete.AddListener(() =>
                        {
                            bufflevel[pos].text = lv[pos].ToString();
                        });
                    }
                    else
                    {
                        spaceEssence += 500 * 4;
                        ES3.Save("SpaceEssence", spaceEssence);

                        rewarddotween[rewardIndex[i]].onComplete.AddListener(() =>
                        {
                            spaceessence.text = spaceEssence.ToString();
                        });
                        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
                        // Spawns 20 gain effects under this view, moving from the reward area
                        // toward the coin display.
                        Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, transform, //父类
                                            new Vector3(850, -220),   //初始位置
                                            new Vector3(900, 535),    //结束位置                              
                                            20                                    //特效数量
                                           ); 
                    }
                    reward[rewardIndex[i]].DOKill();
                    reward[rewardIndex[i]].localScale = Vector3.one;
                    rewarddotween[rewardIndex[i]].DOPlay();
                    rewardGained[rewardIndex[i]] = true;
                    rewardunlock[rewardIndex[i]].SetActive(false);
                    rewardgained[rewardIndex[i]].SetActive(true);
                }
                ES3.Save("OnlineReward", rewardGained);
                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateAdventureBuff);
            });
        }
        else
        {
            DOTween.Restart("timeisnotenough");
        }
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Lifts the input block, frees player movement and asks other views to show again.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }

    private void Update()
    {
        // Example: opened at 10.0 s, the first refresh runs at 11.0 s and the timer restarts from
        // then.
        if(Time.time - startTime >= updateTime)
        {
            startTime = Time.time;
            UpdateReward();
        }
    }
}
