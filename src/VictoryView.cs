/*
 * Runs the victory screen and pays out space essence. OnInit rolls a rate per room, per boss and
 * per artifact, saves the stored essence plus the reward right away, fills the artifact and loot
 * grids, and starts ScoreAnimation. That coroutine reveals the three counts and scores in turn,
 * then passes the sum to TotalScoreAnimation, which counts the total up and shows the ad button.
 * Ad plays a reward video, and its callback saves a multiplied payout and runs
 * AdTotalScoreAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class VictoryView : BaseView
{
    private Image character;
    private Text level;

    private Text roomcount;
    private Text roomscore;

    private Text bosscount;
    private Text bossscore;

    private Text artifactcount;
    private Text artifactscore;

    private Text totalscore;
    private DOTweenAnimation totalscoreDotween;
    /// <summary>
    /// Floating "+N" label that tracks the running score, then drifts up and fades when the total
    /// starts counting.
    /// </summary>
    private Text totalscoretemp;

    private Button quitbtn;
    private Button ad;

    /// <summary>
    /// Row height and gap between rows, used to size both icon grids at four icons per row.
    /// </summary>
    private float heightDelta = 100;
    private float heightSpacing = 10;
    private RectTransform artifactGrid;
    private RectTransform lootGrid;

    private RectTransform rect;

    private CharacterData characterData;
    /// <summary>
    /// Running sum built by ScoreAnimation; it adds the same three products as reward, so with
    /// unchanged counts it ends equal to reward.
    /// </summary>
    private int score;
    /// <summary>
    /// Essence stored before this run's reward; both total animations and the ad payout start from
    /// it.
    /// </summary>
    private int temptotalscore;
    private int reward;
    /// <summary>
    /// Per-unit rates rolled once in OnInit and reused by the animation and the ad payout.
    /// </summary>
    private int reward_passroom;
    private int reward_defeatboss;
    private int reward_gainartifact;

    /// <summary>
    /// Caches labels, buttons and grids by child path, wires both buttons, and asks AdManager for a
    /// full-screen video each time this object wakes.
    /// </summary>
    private void Awake()
    {
        character = GetChildComponent<Image>("main/progress/player");
        level = GetChildComponent<Text>("main/progress/level");

        roomcount = GetChildComponent<Text>("main/score/room/value");
        roomscore = GetChildComponent<Text>("main/score/room/score");

        bosscount = GetChildComponent<Text>("main/score/boss/value");
        bossscore = GetChildComponent<Text>("main/score/boss/score");

        artifactcount = GetChildComponent<Text>("main/score/artifact/value");
        artifactscore = GetChildComponent<Text>("main/score/artifact/score");

        totalscore = GetChildComponent<Text>("main/score/total/score");
        totalscoreDotween = totalscore.GetComponent<DOTweenAnimation>();
        totalscoretemp = GetChildComponent<Text>("main/score/total/tempscore");

        quitbtn = GetChildComponent<Button>("btns/confirmbtn");
        quitbtn.onClick.AddListener(() =>
        {
            Quit();
        });

        ad = GetChildComponent<Button>("btns/ad");
        ad.onClick.AddListener(() =>
        {
            Ad();
        });

        artifactGrid = transform.Find("main/artifact/scrollview/viewport/artifactgrid").GetComponent<RectTransform>();
        lootGrid = transform.Find("main/loot/scrollview/viewport/lootgrid").GetComponent<RectTransform>();

        rect = GetComponent<RectTransform>();

        doTweenId = "victory";

        SingletonMonoBehaviour<AdManager>.Get().PlayFullScreenVideo();
    }

    protected override void OnInit()
    {
        base.OnInit();

        characterData = LevelManager.Instance.Player.Data as CharacterData;
        character.sprite = characterData.UIIcon;
        character.SetNativeSize();
        // The marker moves 100 units right per level, starting from x = -700; for
        // CurrentTotalLevel 4 it sits at -400.
        character.transform.localPosition = new Vector2(-700 + (TilemapManager.Instance.CurrentTotalLevel - 1) * 100, 265);
        // The stage number cycles 1 to 3 within a world: CurrentTotalLevel 4 gives (3 % 3) + 1 = 1
        // and 5 gives 2, so the label reads CurrentWorld-1, then CurrentWorld-2.
        level.text = TilemapManager.Instance.CurrentWorld + "-" + ((TilemapManager.Instance.CurrentTotalLevel - 1) % 3 + 1);

        ES3.Save("HardModeUnlcok", true);

        // The essence held before this run is shown first and kept as the base for every later
        // count-up and save.
        temptotalscore = ES3.Load<int>("SpaceEssence");
        totalscore.text = temptotalscore.ToString();
        // The artifact count is taken from what ArtifactManager holds now, overwriting the
        // GameManager value before reward and the animation use it.
        MMPersistentSingleton<GameManager>.Instance.GainArtifactCount = ArtifactManager.Instance.Content.Count;

        // Random.Range with ints excludes its upper bound, hence the + 1 that makes each Max
        // reachable.
        reward_passroom = UnityEngine.Random.Range(GameConstants.Score_PassRoom_Min, GameConstants.Score_PassRoom_Max + 1);//22-33
        reward_defeatboss = UnityEngine.Random.Range(GameConstants.Score_DefeatBoss_Min, GameConstants.Score_DefeatBoss_Max + 1);//4-6
        reward_gainartifact = UnityEngine.Random.Range(GameConstants.Score_GainArtifact_Min, GameConstants.Score_GainArtifact_Max + 1);//2-3

        // Example: 3 rooms at 25, 1 boss at 5 and 2 artifacts at 2 give 75 + 5 + 4 = 84.
        reward = MMPersistentSingleton<GameManager>.Instance.PassRoomCount * reward_passroom
            + MMPersistentSingleton<GameManager>.Instance.DefeatBossCount * reward_defeatboss
            + MMPersistentSingleton<GameManager>.Instance.GainArtifactCount * reward_gainartifact;
        // The reward is saved immediately, before any animation or ad; a zero reward leaves the
        // stored value untouched.
        if (reward > 0)
            ES3.Save("SpaceEssence", temptotalscore + reward);

        StartCoroutine(ScoreAnimation());

        int iconCount = ArtifactManager.Get().Content.Count;
        for (int i = 0; i < iconCount; i++)
        {
            var icon = UIManager.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
            icon.transform.SetParent(artifactGrid, false);
            icon.UpdateIcon(ArtifactManager.Get().Content[i], rect);
        }
        // Four icons per row: rows = (n - 1) / 4 + 1 and height = 100 * rows + 10 * (rows - 1).
        // Five icons give 2 rows and a height of 210. Zero icons give (-1) / 4 = 0 under C#
        // integer division, so the grid gets one empty row of 100.
        artifactGrid.sizeDelta = new Vector2(460, heightDelta * ((iconCount - 1) / 4 + 1) + heightSpacing * ((iconCount - 1) / 4));

        var inventory = LevelManager.Instance.Player.CharacterInventory;
        iconCount = 0;
        // Only non-empty slots of the Loot class are shown, and iconCount counts just those for the grid
        // height.
        for (int i = 0; i < inventory.MainInventory.Content.Length; i++)
        {
            if (inventory.MainInventory.Content[i] != null)
            {
                if (inventory.MainInventory.Content[i].ItemClass == ItemClasses.Loot)
                {
                    var icon = UIManager.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
                    icon.transform.SetParent(lootGrid, false);
                    icon.UpdateIcon(inventory.MainInventory.Content[i], inventory.MainInventory.Content[i].Quantity, rect);
                    iconCount++;
                }
            }
        }
        lootGrid.sizeDelta = new Vector2(460, heightDelta * ((iconCount - 1) / 4 + 1) + heightSpacing * ((iconCount - 1) / 4));
    }

    /// <summary>
    /// Reveals rooms, bosses and artifacts in that fixed order. A zero count just shows 0 after two
    /// half-second pauses. Otherwise the count ticks up by one per frame, the score then climbs to
    /// count times rate over ten frames, and the +score label updates.
    /// </summary>
    private IEnumerator ScoreAnimation()
    {
        score = 0;
        float times;
        float delta;
        float temp;
        if (MMPersistentSingleton<GameManager>.Instance.PassRoomCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            roomcount.text = "0";
            yield return new WaitForSeconds(0.5f);
            roomscore.text = "0";
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += MMPersistentSingleton<GameManager>.Instance.PassRoomCount * reward_passroom;

            times = MMPersistentSingleton<GameManager>.Instance.PassRoomCount;
            delta = 1;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;
                roomcount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.5f);
            times = 10;
            // Because times is a float, the integer product is divided as a float: 75 / 10 gives
            // 7.5 per frame, shown rounded. The line after the loop then writes the exact product.
            delta = MMPersistentSingleton<GameManager>.Instance.PassRoomCount * reward_passroom / times;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;
                roomscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }
            roomscore.text = (MMPersistentSingleton<GameManager>.Instance.PassRoomCount * reward_passroom).ToString();
            totalscoretemp.text = "+" + score;
        }

        if (MMPersistentSingleton<GameManager>.Instance.DefeatBossCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            bosscount.text = "0";
            yield return new WaitForSeconds(0.5f);
            bossscore.text = "0";
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += MMPersistentSingleton<GameManager>.Instance.DefeatBossCount * reward_defeatboss;

            times = MMPersistentSingleton<GameManager>.Instance.DefeatBossCount;
            delta = 1;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;

                bosscount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.5f);
            times = 10;
            delta = MMPersistentSingleton<GameManager>.Instance.DefeatBossCount * reward_defeatboss / times;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;
                bossscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }
            bossscore.text = (MMPersistentSingleton<GameManager>.Instance.DefeatBossCount * reward_defeatboss).ToString();
            totalscoretemp.text = "+" + score;
        }

        if (MMPersistentSingleton<GameManager>.Instance.GainArtifactCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            artifactcount.text = "0";
            yield return new WaitForSeconds(0.5f);
            artifactscore.text = "0";
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += MMPersistentSingleton<GameManager>.Instance.GainArtifactCount * reward_gainartifact;

            times = MMPersistentSingleton<GameManager>.Instance.GainArtifactCount;
            delta = 1;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;
                artifactcount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.5f);
            times = 10;
            delta = MMPersistentSingleton<GameManager>.Instance.GainArtifactCount * reward_gainartifact / times;
            temp = 0;
            for (int x = 0; x < times; x++)
            {
                temp += delta;
                artifactscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }
            artifactscore.text = (MMPersistentSingleton<GameManager>.Instance.GainArtifactCount * reward_gainartifact).ToString();
            totalscoretemp.text = "+" + score;
        }

        // Only a positive sum plays the total count-up, which shows the ad button when it ends;
        // with nothing earned, the ad button appears at once.
        if (score > 0)
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(TotalScoreAnimation(score));
        }
        else
        {
            ad.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts the total from the base to base + deltascore over ten frames while the +N label moves
    /// to local Y 40 and fades over one second. It then snaps to the exact sum, disables the
    /// total's tween component and shows the ad button.
    /// </summary>
    private IEnumerator TotalScoreAnimation(int deltascore)
    {
        totalscoreDotween.enabled = true;
        totalscoretemp.transform.DOLocalMoveY(40, 1);
        totalscoretemp.DOFade(0, 1);
        float temp = temptotalscore;
        float times = 10;
        float delta = deltascore / times;
        for (int x = 0; x < times; x++)
        {
            temp += delta;
            totalscore.text = Mathf.RoundToInt(temp).ToString();
            yield return new WaitForEndOfFrame();
        }
        totalscore.text = (temptotalscore + deltascore).ToString();
        totalscoreDotween.enabled = false;

        ad.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts from the already shown base + deltascore and adds deltascore again over ten frames,
    /// so base 100 with 84 counts from 184 to 268. It then sets the text to base + deltascore *
    /// Victory_SpaceEssence_Ad_Increase, the value Ad saves.
    /// </summary>
    private IEnumerator AdTotalScoreAnimation(int deltascore)
    {
        float temp = temptotalscore + deltascore;
        float times = 10;
        float delta = deltascore / times;
        for (int x = 0; x < times; x++)
        {
            temp += delta;
            totalscore.text = Mathf.RoundToInt(temp).ToString();
            yield return new WaitForEndOfFrame();
        }
        totalscore.text = (temptotalscore + deltascore * GameConstants.Victory_SpaceEssence_Ad_Increase).ToString();
    }

    /// <summary>
    /// Plays the click sound, destroys this view, sends CloseView, fires the TopDownEngine Quit
    /// event and loads scene_colony through the loading scene, in that order.
    /// </summary>
    private void Quit()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        Destroy();
        UINotify.Get().SendNotification(UIEvent.CloseView);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Quit);
        LoadingManager.Get().LoadLoadingScene("scene_colony");
    }

    /// <summary>
    /// Nothing is granted unless the reward video's callback runs. The saved essence becomes base +
    /// reward * Victory_SpaceEssence_Ad_Increase, which replaces rather than adds to the base +
    /// reward saved in OnInit. With reward 0 nothing is saved, and the button is hidden in either
    /// case.
    /// </summary>
    public void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            if (reward > 0)
            {
                StartCoroutine(AdTotalScoreAnimation(reward));
                ES3.Save("SpaceEssence", temptotalscore + reward * GameConstants.Victory_SpaceEssence_Ad_Increase);
            }
            ad.gameObject.SetActive(false);
        });
    }
}
