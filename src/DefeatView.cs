/*
 * Shows the end-of-run results screen. OnInit places the player's icon on the level track and
 * rolls a random essence reward from rooms passed, bosses defeated and artifacts held. It saves
 * that reward at once under the SpaceEssence key and fills the artifact and loot icon grids.
 * ScoreAnimation then counts up each category in turn and hands the sum to TotalScoreAnimation,
 * which rolls the total upward. The ad button is activated after that, or at once when nothing was
 * earned; Ad saves the reward again on top, and Restart or Quit close the view and load a scene.
 */
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DefeatView : BaseView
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
    /// <summary>
    /// Animation on the total score text, enabled only while TotalScoreAnimation rolls the number.
    /// </summary>
    private DOTweenAnimation totalscoreDotween;
    /// <summary>
    /// Floating "+N" label holding the running sum of this run's reward; TotalScoreAnimation moves
    /// it up to local y 40 and fades it out over one second.
    /// </summary>
    private Text totalscoretemp;
    private Button restartbtn;
    private Button quitbtn;
    private Button ad;
    private RectTransform artifactGrid;
    private RectTransform lootGrid;

    /// <summary>
    /// Row height and row gap used in OnInit to size the four-column icon grids.
    /// </summary>
    private float heightDelta = 100f;
    private float heightSpacing = 10f;
    private RectTransform rect;

    private CharacterData characterData;
    private int score;
    /// <summary>
    /// Essence balance loaded before this run's reward is added; both total animations and Ad count
    /// from this base.
    /// </summary>
    private int temptotalscore;
    /// <summary>
    /// Sum of the three category rewards, and the amount Ad adds once more after a reward video.
    /// </summary>
    private int reward;
    /// <summary>
    /// Per-unit rates, rolled once in OnInit so that ScoreAnimation shows the same figures that
    /// were saved.
    /// </summary>
    private int reward_passroom;
    private int reward_defeatboss;
    private int reward_gainartifact;

    private void Awake()
    {
        character = this.GetChildComponent<Image>("main/progress/player");
        level = this.GetChildComponent<Text>("main/progress/level");
        roomcount = this.GetChildComponent<Text>("main/score/room/value");
        roomscore = this.GetChildComponent<Text>("main/score/room/score");
        bosscount = this.GetChildComponent<Text>("main/score/boss/value");
        bossscore = this.GetChildComponent<Text>("main/score/boss/score");
        artifactcount = this.GetChildComponent<Text>("main/score/artifact/value");
        artifactscore = this.GetChildComponent<Text>("main/score/artifact/score");
        totalscore = this.GetChildComponent<Text>("main/score/total/score");
        totalscoreDotween = totalscore.GetComponent<DOTweenAnimation>();
        totalscoretemp = this.GetChildComponent<Text>("main/score/total/tempscore");

        restartbtn = this.GetChildComponent<Button>("btns/cancelbtn");
        restartbtn.onClick.AddListener(() => Restart());
        quitbtn = this.GetChildComponent<Button>("btns/confirmbtn");
        quitbtn.onClick.AddListener(() => Quit());
        ad = this.GetChildComponent<Button>("btns/ad");
        ad.onClick.AddListener(() => Ad());

        artifactGrid = transform.Find("main/artifact/scrollview/viewport/artifactgrid").GetComponent<RectTransform>();
        lootGrid = transform.Find("main/loot/scrollview/viewport/lootgrid").GetComponent<RectTransform>();
        rect = GetComponent<RectTransform>();

        doTweenId = "defeat";

        // A full-screen video is requested as soon as the view is created, before OnInit fills in
        // the results.
        AdManager.Get().PlayFullScreenVideo();
    }

    protected override void OnInit()
    {
        base.OnInit();

        characterData = (CharacterData) LevelManager.Instance.Player.Data;
        character.sprite = characterData.UIIcon;
        character.SetNativeSize();
        // Each completed level moves the icon 100 units right of -700; with CurrentTotalLevel 5
        // the icon sits at x = -300.
        character.transform.localPosition =
            new Vector2(-700f + (TilemapManager.Instance.CurrentTotalLevel - 1) * 100, 265f);
        // Shows the world and the stage within it, cycling through 1 to 3; CurrentTotalLevel 5
        // gives (4 % 3) + 1 = 2.
        level.text = $"{TilemapManager.Instance.CurrentWorld}-{(TilemapManager.Instance.CurrentTotalLevel - 1) % 3 + 1}";

        temptotalscore = ES3.Load<int>("SpaceEssence");
        totalscore.text = temptotalscore.ToString();

        // The artifact count is taken from what is held now; it must be set before reward is
        // computed below and before ScoreAnimation reads it.
        GameManager.Instance.GainArtifactCount = ArtifactManager.Instance.Content.Count;

        // Unity's integer Random.Range excludes the upper bound, so rates are 22–33 per room, 4–6
        // per boss and 2–3 per artifact. Example: 3 rooms at 25, 1 boss at 5 and 2 artifacts at 3
        // give a reward of 86.
        reward_passroom = Random.Range(22, 34);
        reward_defeatboss = Random.Range(4, 7);
        reward_gainartifact = Random.Range(2, 4);

        reward = GameManager.Instance.PassRoomCount * reward_passroom + GameManager.Instance.DefeatBossCount *
            reward_defeatboss + GameManager.Instance.GainArtifactCount * reward_gainartifact;
        if (reward > 0)
        {
            // The reward is stored before any animation runs, so leaving the screen early still
            // keeps it.
            ES3.Save<int>("SpaceEssence", temptotalscore + reward);
        }

        StartCoroutine(ScoreAnimation());

        int count = ArtifactManager.Get().Content.Count;

        for (int i = 0; i < count; i++)
        {
            IconView iconView = Singleton<UIManager>.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
            iconView.transform.SetParent(artifactGrid, false);
            iconView.UpdateIcon(ArtifactManager.Get().Content[i], rect);
        }

        // Four icons per row: 5 icons give (4 / 4 + 1) = 2 rows, so 2 × 100 + 1 × 10 = 210 high.
        // With 0 icons, -1 / 4 truncates to 0 and the height is one row of 100.
        artifactGrid.sizeDelta = new Vector2(460,
            heightDelta * ((count - 1) / 4 + 1) + heightSpacing * ((count - 1) / 4));

        CharacterInventory characterInventory = LevelManager.Instance.Player.CharacterInventory;

        // count is reused to hold only the loot icons actually created, because the loot grid
        // height depends on it.
        count = 0;
        for (int i = 0; i < characterInventory.MainInventory.Content.Length; i++)
        {
            // Empty inventory slots are null and skipped; only Loot items get an icon, shown with
            // their quantity.
            if (characterInventory.MainInventory.Content[i] != null)
            {
                if (characterInventory.MainInventory.Content[i].ItemClass == ItemClasses.Loot)
                {
                    IconView iconView = Singleton<UIManager>.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
                    iconView.transform.SetParent(lootGrid, false);
                    iconView.UpdateIcon(characterInventory.MainInventory.Content[i],
                        characterInventory.MainInventory.Content[i].Quantity, rect);
                    count++;
                }
            }
        }

        lootGrid.sizeDelta = new Vector2(460,
            heightDelta * ((count - 1) / 4 + 1) + heightSpacing * ((count - 1) / 4));
    }

    /// <summary>
    /// Runs the three categories one after another in the same pattern. score accumulates their
    /// products and ends equal to reward, because both use the same counts and rates.
    /// </summary>
    IEnumerator ScoreAnimation()
    {
        score = 0;
        float times, delta, temp;

        // A category with nothing earned still takes two half-second pauses, so the pacing stays
        // even.
        if (GameManager.Instance.PassRoomCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            roomcount.text = 0.ToString();
            yield return new WaitForSeconds(0.5f);
            roomscore.text = 0.ToString();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += GameManager.Instance.PassRoomCount * reward_passroom;
            times = GameManager.Instance.PassRoomCount;
            delta = 1;
            temp = 0;
            // The count climbs by one per frame, so this part takes as many frames as the count
            // itself.
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                roomcount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.5f);
            // The score line always takes ten frames: 3 rooms at 25 give 75, rising by 7.5 per
            // frame and shown rounded. The exact product is written afterwards to clear any
            // rounding.
            times = 10;
            delta = GameManager.Instance.PassRoomCount * reward_passroom / times;
            temp = 0;
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                roomscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }

            roomscore.text = (GameManager.Instance.PassRoomCount * reward_passroom).ToString();
            // The floating label shows the running sum after each category that earned something.
            totalscoretemp.text = "+" + score;
        }


        if (GameManager.Instance.DefeatBossCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            bosscount.text = 0.ToString();
            yield return new WaitForSeconds(0.5f);
            bossscore.text = 0.ToString();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += GameManager.Instance.DefeatBossCount * reward_defeatboss;
            times = GameManager.Instance.DefeatBossCount;
            delta = 1;
            temp = 0;
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                bosscount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.5f);
            times = 10;
            delta = GameManager.Instance.DefeatBossCount * reward_defeatboss / times;
            temp = 0;
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                bossscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }

            bossscore.text = (GameManager.Instance.DefeatBossCount * reward_defeatboss).ToString();
            totalscoretemp.text = "+" + score;
        }


        if (GameManager.Instance.GainArtifactCount == 0)
        {
            yield return new WaitForSeconds(0.5f);
            artifactcount.text = 0.ToString();
            yield return new WaitForSeconds(0.5f);
            artifactscore.text = 0.ToString();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            score += GameManager.Instance.GainArtifactCount * reward_gainartifact;
            times = GameManager.Instance.GainArtifactCount;
            delta = 1;
            temp = 0;
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                artifactcount.text = temp.ToString();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.5f);
            times = 10;
            delta = GameManager.Instance.GainArtifactCount * reward_gainartifact / times;
            temp = 0;
            for (int i = 0; i < times; i++)
            {
                temp += delta;
                artifactscore.text = Mathf.RoundToInt(temp).ToString();
                yield return new WaitForEndOfFrame();
            }

            artifactscore.text = (GameManager.Instance.GainArtifactCount * reward_gainartifact).ToString();
            totalscoretemp.text = "+" + score;
        }


        // The ad button is activated only after the total roll finishes, or at once when the run
        // earned nothing.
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
    /// Rolls the visible total from the saved base up to base + deltascore in ten frame steps,
    /// while the floating label drifts up and fades.
    /// </summary>
    IEnumerator TotalScoreAnimation(int deltascore)
    {
        totalscoreDotween.enabled = true;
        totalscoretemp.transform.DOLocalMoveY(40, 1);
        totalscoretemp.DOFade(0, 1);
        float temp = temptotalscore;
        float times = 10;
        float delta = deltascore / times;
        for (int i = 0; i < times; i++)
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
    /// Starts where TotalScoreAnimation ended, at base + reward, and adds the reward once more over
    /// ten frames. It ends at base + 2 × reward, the value that Ad saves.
    /// </summary>
    IEnumerator AdTotalScoreAnimation(int deltascore)
    {
        float temp = temptotalscore + deltascore;
        float times = 10;
        float delta = deltascore / times;
        for (int i = 0; i < times; i++)
        {
            temp += delta;
            totalscore.text = Mathf.RoundToInt(temp).ToString();
            yield return new WaitForEndOfFrame();
        }

        totalscore.text = (temptotalscore + deltascore * 2).ToString();
    }

    private void Restart()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        Destroy();
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Restart);

        Singleton<LoadingManager>.Get()
            .LoadLoadingScene("scene_game", null);
    }

    private void Quit()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        Destroy(false);
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Quit);

        // Quit loads the colony scene, whereas Restart reloads the game scene.
        Singleton<LoadingManager>.Get()
            .LoadLoadingScene("scene_colony", null);
    }

    public void Ad()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // The lambda is handed to PlayRewardVideo and runs when the ad manager invokes it; with a
        // reward of 0 it only hides the button.
        AdManager.Get().PlayRewardVideo(() =>
        {
            if (reward > 0)
            {
                StartCoroutine(AdTotalScoreAnimation(reward));
                // Writes the base plus double the reward, replacing the single reward saved in
                // OnInit rather than adding to it; the button is hidden afterwards.
                ES3.Save<int>("SpaceEssence", temptotalscore + reward * 2);
            }

            ad.gameObject.SetActive(false);
        });
    }
}
