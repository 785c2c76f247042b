/*
 * Runs a colony donation screen where Space Essence or reward videos raise a saved progress value
 * toward a cap of 200, unlocking three artifact entries at set thresholds. OnInit blocks player
 * input, loads the essence balance and progress from ES3, and paints the slider, progress markers
 * and artifact frames. Donate and Ad each add 10 progress, save it, repaint the same elements and
 * unlock the entries reached. Donate also spends 2000 essence and broadcasts the new balance, or
 * opens the free-essence view when the balance is short. DestroyEvent hands input back to the
 * player.
 */
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExtraArtifactView : BaseView
{
    private Text coin;
    private Button backbtn;

    private Slider slider;
    private Transform sliderfg;

    /// <summary>
    /// Two frame images per artifact slot, found under item1 to item3; both are tinted together
    /// from the same threshold.
    /// </summary>
    private Image[] artifactFrame1 = new Image[3];
    private Image[] artifactFrame2 = new Image[3];

    /// <summary>
    /// Marker images and labels under bottom/progress, matched by index; progressText is indexed
    /// over progressImage's length, so it needs at least as many entries.
    /// </summary>
    private Image[] progressImage;
    private Text[] progressText;

    private Text donate;

    private Button donatebtn;
    private Text donatePrice;
    
    private Button adbtn;
    
    /// <summary>
    /// Progress cap, kept as a float so that progress / limit gives a fractional slider value, for
    /// example 50 / 200 = 0.25.
    /// </summary>
    private float temporaryArtifactProgressLimit = 200;
    /// <summary>
    /// Width of the bar in local units; the fill marker is placed from -955 when empty to +955 when
    /// full.
    /// </summary>
    private float temporaryArtifactProgressWidth = 1910;
    /// <summary>
    /// Progress needed for each of the three artifact slots, paired by index with
    /// temporaryArtifactIndex.
    /// </summary>
    private int[] temporaryArtifactProgressPoint = new[] {25, 100, 200};
    private int temporaryArtifactDonatePrice = 2000;

    /// <summary>
    /// Entries passed to ArtifactObserver.UnlockWiki when the matching threshold is reached.
    /// </summary>
    private int[] temporaryArtifactIndex = new[] {73, 74, 75};
    
    private int spaceEssence;
    private int temporaryArtifactProgress;

    private void Awake()
    {
        coin = this.GetChildComponent<Text>("top/coin/coinvalue");
        backbtn = this.GetChildComponent<Button>("top/backbtn");
        backbtn.onClick.AddListener(() => { Destroy(); });
        slider = this.GetChildComponent<Slider>("bottom/slider");
        sliderfg = GetChild("bottom/sliderfg").transform;
        progressImage = GetChild("bottom/progress").GetComponentsInChildren<Image>();
        progressText = GetChild("bottom/progress").GetComponentsInChildren<Text>();
        donate = this.GetChildComponent<Text>("bottom/donate/num");

        for (int i = 0; i < artifactFrame1.Length; i++)
        {
            GameObject view = GetChild($"bottom/item{i + 1}");
            artifactFrame1[i] = this.GetChildComponent<Image>("frame1", view);
            artifactFrame2[i] = this.GetChildComponent<Image>("frame2", view);
        }

        donatebtn = this.GetChildComponent<Button>("bottom/donatebtn");
        donatebtn.onClick.AddListener(() => { Donate(); });
        donatePrice = this.GetChildComponent<Text>("value", donatebtn.gameObject, true);
        
        adbtn = this.GetChildComponent<Button>("bottom/adbtn");
        adbtn.onClick.AddListener(() => { Ad(); });

        doTweenId = "extraartifact";
    }

    protected override void OnInit()
    {
        // Input is blocked and the player is halted while the view is open; DestroyEvent restores
        // both.
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;

        // Both values are cached here; Donate and Ad update them in memory and in ES3 together.
        spaceEssence = ES3.Load<int>("SpaceEssence");
        temporaryArtifactProgress = ES3.Load<int>("ExtraArtifactProgress");

        coin.text = spaceEssence.ToString();
        slider.value = temporaryArtifactProgress / temporaryArtifactProgressLimit;
        // Example: progress 100 gives a slider value of 0.5 and x = -955 + 955 = 0, the middle of
        // the bar.
        sliderfg.localPosition = new Vector3(-temporaryArtifactProgressWidth / 2 + temporaryArtifactProgressWidth * slider.value, 150);

        for (int i = 0; i < progressImage.Length; i++)
        {
            // Marker i lights up at progress i × 25, so marker 0 is always lit; progress 60 lights
            // markers 0, 1 and 2.
            progressImage[i].color = temporaryArtifactProgress >= i * 25
                ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
            progressText[i].color = temporaryArtifactProgress >= i * 25
                ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
        }

        donate.text = temporaryArtifactProgress.ToString();

        for (int i = 0; i < artifactFrame1.Length; i++)
        {
            artifactFrame1[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;
            artifactFrame2[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;
        }

        // Both buttons are hidden at the limit.
        donatebtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);
        // The price takes the not-enough color whenever the balance is below 2000; pressing the
        // button then opens the free-essence view instead.
        donatePrice.color = spaceEssence >= temporaryArtifactDonatePrice
            ? UIConstants.Color_UI_SpaceEssence_Enough
            : UIConstants.Color_UI_SpaceEssence_NotEnough;
        
        adbtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);
    }

    private void Donate()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // At the cap nothing is spent or saved.
        if (temporaryArtifactProgress >= temporaryArtifactProgressLimit)
        {
            return;
        }

        if (spaceEssence >= temporaryArtifactDonatePrice)
        {
            // Essence is saved right after spending, before progress is saved.
            spaceEssence -= temporaryArtifactDonatePrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);

            // Each donation adds 10, clamped so that progress never passes 200.
            temporaryArtifactProgress = (int) Mathf.Clamp(temporaryArtifactProgress + 10, 0,
                temporaryArtifactProgressLimit);
            ES3.Save("ExtraArtifactProgress", temporaryArtifactProgress);

            coin.text = spaceEssence.ToString();
            slider.value = temporaryArtifactProgress / temporaryArtifactProgressLimit;
            sliderfg.localPosition = new Vector3(
                -temporaryArtifactProgressWidth / 2 + temporaryArtifactProgressWidth * slider.value, 150);

            for (int i = 0; i < progressImage.Length; i++)
            {
                progressImage[i].color = temporaryArtifactProgress >= i * 25
                    ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
                progressText[i].color = temporaryArtifactProgress >= i * 25
                    ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
            }

            donate.text = temporaryArtifactProgress.ToString();

            for (int i = 0; i < artifactFrame1.Length; i++)
            {
                artifactFrame1[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                    ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;
                artifactFrame2[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                    ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;

                // UnlockWiki is called for every threshold already reached, not only the one
                // crossed by this donation.
                if (temporaryArtifactProgress >= temporaryArtifactProgressPoint[i])
                {
                    ArtifactObserver.UnlockWiki(temporaryArtifactIndex[i]);
                }
            }

            donatebtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);
            donatePrice.color = spaceEssence >= temporaryArtifactDonatePrice
                ? UIConstants.Color_UI_SpaceEssence_Enough
                : UIConstants.Color_UI_SpaceEssence_NotEnough;
            
            adbtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);

            // Broadcasts the new balance so that listeners showing coins can refresh.
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            // With too little essence nothing changes here; the free-essence view is opened
            // instead.
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    private void Ad()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Checked before the video plays, so no ad is requested at the cap.
        if (temporaryArtifactProgress >= temporaryArtifactProgressLimit)
        {
            return;
        }

        // The callback repeats Donate's progress step and repaint but spends no essence, so the
        // coin text, price color and UpdateCoin message are left as they are.
        AdManager.Get().PlayRewardVideo(() =>
        {
            temporaryArtifactProgress = (int) Mathf.Clamp(temporaryArtifactProgress + 10, 0,
                temporaryArtifactProgressLimit);
            ES3.Save("ExtraArtifactProgress", temporaryArtifactProgress);

            slider.value = temporaryArtifactProgress / temporaryArtifactProgressLimit;
            sliderfg.localPosition = new Vector3(
                -temporaryArtifactProgressWidth / 2 + temporaryArtifactProgressWidth * slider.value, 150);

            for (int i = 0; i < progressImage.Length; i++)
            {
                progressImage[i].color = temporaryArtifactProgress >= i * 25
                    ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
                progressText[i].color = temporaryArtifactProgress >= i * 25
                    ? UIConstants.Color_UI_ArtifactDonate_Text_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Text_Lock;
            }

            donate.text = temporaryArtifactProgress.ToString();

            for (int i = 0; i < artifactFrame1.Length; i++)
            {
                artifactFrame1[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                    ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;
                artifactFrame2[i].color = temporaryArtifactProgress >= temporaryArtifactProgressPoint[i]
                    ? UIConstants.Color_UI_ArtifactDonate_Frame_Unlock
                    : UIConstants.Color_UI_ArtifactDonate_Frame_Lock;
                
                if (temporaryArtifactProgress >= temporaryArtifactProgressPoint[i])
                {
                    ArtifactObserver.UnlockWiki(temporaryArtifactIndex[i]);
                }
            }

            donatebtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);
            
            adbtn.gameObject.SetActive(temporaryArtifactProgress < temporaryArtifactProgressLimit);
        });
    }

    /// <summary>
    /// Base teardown runs first, then the input block and free movement set in OnInit are restored.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);

        InputManager.InputBlock = false;
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
    }
}
