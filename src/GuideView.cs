/*
 * Runs the tutorial overlay with a step counter, guidexIndex, that moves through numbered guide
 * panels under this transform. The first child holds the live joystick, pickup, dodge and shoot
 * controls. OnGuideTriggerEnter is called from outside when the player reaches a guide spot, and
 * it usually freezes the player and opens a panel. Next is wired to each panel's continue button;
 * it closes that panel, releases input and advances the counter. At step 6, Confirm can stand in
 * for Next to apply a chosen artifact.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using MoreMountains.Feedbacks;

public class GuideView : BaseView
{
    /// <summary>
    /// The first child of this view, where the in-play controls are looked up. The guide panels are
    /// later children, reached by path or by child index.
    /// </summary>
    private Transform root;

    #region 摇杆
    private GameObject joypad;
    private VariableJoystick joypadScript;
    #endregion

    #region 拾取
    private Button pickupbtn;
    #endregion

    #region 闪避
    private Button dodgebtn;
    private Image dodgebtnMask;
    private GameObject dodgebtnIcon;
    #endregion

    #region  射击
    private NovaButton shootbtn;

    private GameObject ammoroot;
    private Slider ammoSlider;
    private Text ammo;
    #endregion

    #region 倒计时
    private Button guide1btn;
    #endregion

    #region 摇杆
    private Button guide3btn;
    #endregion

    #region 闪避
    private Button guide4btn;
    #endregion

    #region  射击
    private Button guide5btn;
    #endregion

    #region 武器
    private Button guide6btn;
    #endregion

    #region 神器
    private Button guide7selectbtn;
    private Button guide7cancelbtn;
    private Button[] selectbtns = new Button[3];
    private GameObject[] select = new GameObject[3];
    private Image artifacticon;
    private Text artifactname;
    private Text artifactinfo;
    private Transform artifactstars;
    private Image artifactquality;
    #endregion

    #region 时间绿球
    private Button guide8btn;
    #endregion

    #region 结束
    private Button guide9btn;
    #endregion

    private void Awake()
    {
        root = transform.GetChild(0);

        #region 摇杆
        joypad = GetChild("joypad", root.gameObject, true).gameObject;
        joypadScript = joypad.GetComponent<VariableJoystick>();

        pickupbtn = GetChildComponent<NovaButton>("pickup", root.gameObject, true);
        pickupbtn.onClick.AddListener(() => Talking());
        #endregion

        #region 闪避
        dodgebtn = GetChildComponent<Button>("dodge", root.gameObject, true);
        dodgebtn.onClick.AddListener(() => InputManager.Instance.DashButtonDown());
        dodgebtnMask = GetChildComponent<Image>("dodgemask", dodgebtn.gameObject, true);
        dodgebtnIcon = GetChild("dodgeicon_enable", dodgebtn.gameObject, true);
        #endregion

        #region  射击
        shootbtn = GetChildComponent<NovaButton>("shoot", root.gameObject, true);
        shootbtn.onPointDown = () => InputManager.Instance.ShootButtonDown();
        shootbtn.onPointPressed = () => InputManager.Instance.ShootButtonPressed();
        shootbtn.onPointUp = () => InputManager.Instance.ShootButtonUp();

        ammoroot = GetChild("ammo", root.gameObject, true);
        ammoSlider = GetChildComponent<Slider>("ammoslider", ammoroot.gameObject, true);
        ammo = GetChildComponent<Text>("ammovalue", ammoroot.gameObject, true);
        #endregion

        #region 倒计时
        // These btnnext buttons only call Next. Which panel closes depends on guidexIndex at that
        // moment, not on which button was pressed.
        guide1btn = transform.Find("1/btnnext").GetComponent<Button>();
        guide1btn.onClick.AddListener(() => Next());
        #endregion

        #region 摇杆
        guide3btn = transform.Find("3/btnnext").GetComponent<Button>();
        guide3btn.onClick.AddListener(() => Next());
        #endregion

        #region 闪避
        guide4btn = transform.Find("4/btnnext").GetComponent<Button>();
        guide4btn.onClick.AddListener(() => Next());
        #endregion

        #region  射击
        guide5btn = transform.Find("5/btnnext").GetComponent<Button>();
        guide5btn.onClick.AddListener(() => Next());
        #endregion

        #region 武器
        guide6btn = transform.Find("6/btnnext").GetComponent<Button>();
        guide6btn.onClick.AddListener(() => Next());
        #endregion

        #region 神器
        // In panel 7, cancel runs Next (case 6, which only closes the panel). Select runs Confirm,
        // which applies the artifact and advances the counter itself.
        guide7selectbtn = GetChildComponent<Button>("7/bottom/selectbtn", false);
        guide7selectbtn.onClick.AddListener(() => Confirm());
        guide7cancelbtn = GetChildComponent<Button>("7/bottom/cancelbtn", false);
        guide7cancelbtn.onClick.AddListener(() => Next());

        Transform grid = GetChild("7/bottom/grid", false).transform;
        for (int i = 0; i < grid.childCount; i++)
        {
            selectbtns[i] = GetChildComponent<Button>("prefab_ui_card/hide/base1", grid.GetChild(i), false);
            // This copies the loop variable so each lambda keeps its own card number. Capturing i
            // directly would give every card the value i has after the loop.
            int cardIndex = i;
            selectbtns[i].onClick.AddListener(() => Select(cardIndex));
            select[i] = GetChild("select", grid.GetChild(i), true);
        }

        GameObject artifact = GetChild("root/newartifact", false);
        artifacticon = GetChildComponent<Image>("card/icon", artifact, false);
        artifactname = GetChildComponent<Text>("card/name", artifact, false);
        artifactinfo = GetChildComponent<Text>("card/info", artifact, false);
        artifactstars = GetChild("card/stars", artifact, false).transform;
        artifactquality = GetChildComponent<Image>("card/quality", artifact, false);
        #endregion

        #region 时间绿球
        guide8btn = GetChildComponent<Button>("8/btnnext", false);
        guide8btn.onClick.AddListener(() => Next());
        #endregion

        #region 结束
        guide9btn = GetChildComponent<Button>("9/btnnext", false);
        guide9btn.onClick.AddListener(() => Next());
        #endregion
    }

    protected override void ViewBind()
    {
        base.ViewBind();

        RegisterAction(nameof(GuideViewAction));
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Loads the stored step, so the guide resumes wherever that value points. It overwrites
        // the field's initial 0.
        guidexIndex = ES3.Load<int>("GuideIndex");

        // The first three ArtifactsList entries become the card choices, in card order. The card
        // arrays and artifactIndex index into this list in that same order.
        artifacts.Add(ArtifactObserver.ArtifactsList[0].data);
        artifacts.Add(ArtifactObserver.ArtifactsList[1].data);
        artifacts.Add(ArtifactObserver.ArtifactsList[2].data);
    }

    /// <summary>
    /// Traced order: Next at 0 gives 1; a trigger at 1 gives 2; a trigger at 2 opens panel 3 and
    /// Next gives 3; a trigger opens 4 and Next swaps in 5, giving 4; Next gives 5; a trigger opens
    /// 6 and Next gives 6; a trigger opens 7 and Next or Confirm gives 7; a trigger opens 8 and
    /// Next swaps in 9, giving 8; Next gives 9.
    /// </summary>
    private int guidexIndex = 0;

    private void Next()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // The increment after the switch runs on every call, including steps that have no case
        // here.
        switch (guidexIndex)
        {
            case 0:
                transform.GetChild(1).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(true);

                joypad.SetActive(true);
                joypadScript.enabled = true;

                GameManager.isGuiding = true;
                break;
            case 2:
                transform.GetChild(3).gameObject.SetActive(false);

                InputManager.InputBlock = false;
                break;
            // Step 3 replaces panel 4 with panel 5 and leaves input blocked. The block is cleared
            // only by the next Next, at step 4.
            case 3:
                transform.GetChild(4).gameObject.SetActive(false);
                transform.GetChild(5).gameObject.SetActive(true);
                break;
            case 4:
                transform.GetChild(5).gameObject.SetActive(false);

                dodgebtn.gameObject.SetActive(true);
                InputManager.Instance.DashButtonDown();

                InputManager.InputBlock = false;
                break;
            case 5:
                transform.GetChild(6).gameObject.SetActive(false);

                shootbtn.gameObject.SetActive(true);
                ammoroot.SetActive(true);

                InputManager.InputBlock = false;
                //游戏事件
                MMGameEvent.Trigger("ActiveZone");
                break;
            // Only panel 7's cancel button reaches this case. The select path handles step 6
            // inside Confirm instead.
            case 6:
                transform.GetChild(7).gameObject.SetActive(false);

                InputManager.InputBlock = false;
                break;
            case 7:
                transform.GetChild(8).gameObject.SetActive(false);
                transform.GetChild(9).gameObject.SetActive(true);
                break;
            case 8:
                transform.GetChild(9).gameObject.SetActive(false);

                InputManager.InputBlock = false;
                break;
        }

        guidexIndex++;
        // This runs for every step, so the freeze from OnGuideTriggerEnter ends even when the case
        // leaves FreeMovement alone.
        GuideManager.Instance.Player.Controller.FreeMovement = true;
    }

    /// <summary>
    /// Steps 0, 4 and any step from 8 up have no case, so a trigger at those steps does nothing.
    /// Only step 1 advances the counter here; the other cases wait for Next or Confirm.
    /// </summary>
    public void OnGuideTriggerEnter()
    {
        switch (guidexIndex)
        {
            case 1:
                {
                    transform.GetChild(2).gameObject.SetActive(false);

                    guidexIndex++;
                }
                break;
            case 2:
                {
                    // Steps 2, 3, 5, 6 and 7 use the same freeze: block input, clear the stored
                    // movement so no leftover stick direction remains, and turn off FreeMovement.
                    // Next or Confirm undoes it.
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    GuideManager.Instance.Player.Controller.FreeMovement = false;

                    transform.GetChild(3).gameObject.SetActive(true);
                }
                break;
            case 3:
                {
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    GuideManager.Instance.Player.Controller.FreeMovement = false;

                    transform.GetChild(4).gameObject.SetActive(true);
                }
                break;
            case 5:
                {
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    GuideManager.Instance.Player.Controller.FreeMovement = false;

                    transform.GetChild(6).gameObject.SetActive(true);

                    //游戏事件
                    MMGameEvent.Trigger("Setup");
                }
                break;
            case 6:
                {
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    GuideManager.Instance.Player.Controller.FreeMovement = false;
                    GuideManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();

                    transform.GetChild(7).gameObject.SetActive(true);
                }
                break;
            case 7:
                {
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    GuideManager.Instance.Player.Controller.FreeMovement = false;

                    transform.GetChild(8).gameObject.SetActive(true);
                }
                break;
        }
    }

    public void UpdatePickUpButton(bool active)
    {
        pickupbtn.gameObject.SetActive(active);
    }
    private void Talking()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        MMGameEvent.Trigger("Talking");
    }

    /// <summary>
    /// DashStart empties the mask and disables the button. UpdateDashMask is then fed a value from
    /// 0 to 1 and re-enables the button at 1 or above, so 0.5 shows half fill and the button stays
    /// off.
    /// </summary>
    public void DashStart()
    {
        dodgebtn.interactable = false;
        dodgebtnMask.fillAmount = 0;
        dodgebtnIcon.SetActive(false);
    }
    public void UpdateDashMask(float value)
    {
        dodgebtnMask.fillAmount = value;
        if (value >= 1)
        {
            dodgebtn.interactable = true;
            dodgebtnIcon.SetActive(true);
        }
    }

    public void UpdateAmmo(int curAmmo, int maxAmmo)
    {
        // The cast makes this a float division: 3 of 12 gives 0.25 and the text "3/12".
        ammoSlider.value = (float)curAmmo / maxAmmo;
        ammo.text = curAmmo + "/" + maxAmmo;
    }

    /// <summary>
    /// Starts at 0, so Confirm with no Select picks the first card.
    /// </summary>
    private int artifactIndex = 0;

    private void Select(int index)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Picking the card that is already selected only plays the click. Because this starts at
        // 0, the first card is not highlighted here until another card has been chosen.
        if (artifactIndex == index) return;

        artifactIndex = index;
        for (int i = 0; i < select.Length; i++)
        {
            select[i].SetActive(i == artifactIndex);
            select[i].transform.parent.localScale = i == artifactIndex ? Vector3.one * 1.05f : Vector3.one;
        }
    }

    private List<ArtifactData> artifacts = new List<ArtifactData>();

    private void Confirm()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Both the Use event and Pick read artifacts[artifactIndex], so the selection must be
        // settled before Confirm runs.
        MMArtifactEvent.Trigger(MMArtifactEventType.Use, artifacts[artifactIndex]);

        artifacts[artifactIndex].Pick();

        // Replays every tween with the id "newartifact", delays included, for the card display
        // filled in below.
        DOTween.Restart("newartifact", true, -1f);

        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);

        artifacticon.sprite = artifacts[artifactIndex].Icon;
        artifactname.text = artifacts[artifactIndex].ItemName;
        artifactinfo.text = artifacts[artifactIndex].ShortDescription;
        // Quality is counted from 1: quality 1 uses ItemQualitySprites[0] and quality 3 uses [2].
        artifactquality.sprite = Singleton<UIManager>.Get().UIDefine.ItemQualitySprites[artifacts[artifactIndex].Quality - 1];
        for (int i = 0; i < artifactstars.childCount; i++)
        {
            // Shows the first Star children: a Star of 2 with five children shows children 0 and 1
            // and hides the rest.
            artifactstars.GetChild(i).gameObject.SetActive(i < artifacts[artifactIndex].Star);
        }

        // This repeats Next's release, hides panel 7 and advances the counter, so Next must not
        // also run for this step.
        InputManager.InputBlock = false;
        GuideManager.Instance.Player.Controller.FreeMovement = true;

        transform.GetChild(7).gameObject.SetActive(false);

        guidexIndex++;
    }
}
