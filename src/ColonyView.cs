/*
 * Runs the colony screen's heads-up display. Awake looks up every widget by path and wires its
 * buttons. OnInit loads saved currencies, the guide step, the buff levels and the NPC unlock flags
 * from ES3, then hides the main UI root. Other code pushes state in through the public Update and
 * Building methods. The circle menu and the support panel open as overlays, and most buttons just
 * open another view through UIManager. guidexIndex links Next and OnGuideTriggerEnter into one
 * tutorial sequence that unblocks input and shows the UI root when it finishes.
 */
using UnityEngine;
using TMPro;
using System;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using DG.Tweening;
using UnityEngine.UI;

public class ColonyView : BaseView
{
    private GameObject uiroot;
    private Text coin;
    private Text soul;
    private Button adbtn;
    private Button freecoinbtn;
    private Button onlinerewardbtn;
    private Button dodgebtn;
    private Image dodgebtnMask;
    private GameObject dodgebtnIcon;
    private Button pickupbtn;

    private Button circlebtn;
    private GameObject circle;
    private DOTweenAnimation circleroot;
    private Button circlecancelbtn;
    private Button temporaryweaponbtn;
    private Button temporaryweaponupgradebtn;
    private Button extrapropertybtn;
    private Button temporaryartifactbtn;
    private GameObject temporaryartifactbtnTips;
    private Button temporaryartifactupgradebtn;
    private GameObject temporaryartifactupgradebtnTips;
    private Button extraartifactbtn;
    private GameObject extraartifactbtnTips;
    private Button wikibtn;
    private Button skinbtn;
    private Button skillupgradebtn;
    private Text time;

    private Transform guide;
    private Button guide1btn;
    private Button guide2btn;
    private Button guide4btn;

    private Button characterbtn;
    private Transform charactericongrid;

    /// <summary>
    /// The four buff arrays are parallel and indexed by buff slot. Slot 0 is the only one shown as
    /// a percentage. Awake fills them from the children of buffgrid, so that grid needs exactly
    /// four children: more would index past the arrays, and fewer would leave null entries that
    /// UpdateAdventureBuff then reads.
    /// </summary>
    private NovaButton[] buffbtn = new NovaButton[4];
    private Text[] bufflevel = new Text[4];
    private GameObject[] bufftip = new GameObject[4];
    private Text[] bufftipcontent = new Text[4];
    /// <summary>
    /// Cached buff levels read by OnBuffBtnDown for its tooltip text. UpdateAdventureBuff refills
    /// them from save data, while UpdateAdBuff raises slot 0 in memory only.
    /// </summary>
    private int[] bufflv = new int[4];

    private Button supportbtn;
    private GameObject privacyBtn;
    private GameObject moregamesBtn;
    private GameObject support;
    private DOTweenAnimation supportroot;
    private Button supportcancelbtn;

    private DOTweenAnimation buildingMaterialNotEnough;
    private DOTweenAnimation buildingStart;
    private DOTweenAnimation buildingComplete;

    /// <summary>
    /// Local mirrors of the saved currencies. AdGift adds to spaceEssence and writes it back, so
    /// UpdateCoin must keep it current or a later gift would save a stale total.
    /// </summary>
    private int spaceEssence;
    private int soulEssence;
    /// <summary>
    /// Tutorial step counter loaded from "GuideIndex". Only steps 9, 10 and 11 have handling here,
    /// and Next advances it on every click whatever its value.
    /// </summary>
    private int guidexIndex;

    /// <summary>
    /// Both are set together by Circle. Update uses them to refresh the clock text about once a
    /// second while the circle menu is open.
    /// </summary>
    private bool updateTime;
    private float updateTimer;

    private void Awake()
    {
        privacyBtn = GameObject.Find("root/topleft/privacybtn");
        privacyBtn.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Privacy();
        });

        moregamesBtn = GameObject.Find("root/topleft/moregamesbtn");
        // The more-games button is shown for only one ad channel.
        moregamesBtn.SetActive(SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Oppo);
        moregamesBtn.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            MoreGames();
        });

        uiroot = GetChild("root", true);

        coin = GetChildComponent<Text>("root/topright/coin/coinvalue");
        soul = GetChildComponent<Text>("root/topright/soul/soulvalue");

        Transform bufftrans = GetChild("root/topright/buffgrid").transform;
        for(int i = 0; i < bufftrans.childCount; i++)
        {
            // buffIndex is copied per iteration because the lambdas capture the variable itself.
            // Capturing i directly would leave every handler seeing the loop's final value.
            int buffIndex = i;
            buffbtn[i] = bufftrans.GetChild(i).GetComponent<NovaButton>();
            // The tip appears while the pointer is held down and hides on release, since both
            // callbacks route to OnBuffBtnDown with the press state.
            buffbtn[i].onPointDown = ()=> 
            {
                OnBuffBtnDown(buffIndex, true);
            };
            buffbtn[i].onPointUp = () =>
            {
                OnBuffBtnDown(buffIndex, false);
            };

            bufflevel[i] = GetChildComponent<Text>("level", buffbtn[i].gameObject);
            bufftip[i] = GetChild("tips", buffbtn[i].gameObject);
            bufftipcontent[i] = GetChildComponent<Text>("info", bufftip[i]);
        }

        adbtn = GetChildComponent<Button>("root/topright/noobbtn");
        adbtn.onClick.AddListener(() => { AdGift(); });

        freecoinbtn = GetChildComponent<Button>("root/topright/freecoinbtn");
        freecoinbtn.onClick.AddListener(() => { FreeCoin(); });

        onlinerewardbtn = GetChildComponent<Button>("root/topright/onlinerewardbtn");
        onlinerewardbtn.onClick.AddListener(() => { OnlineReward(); });

        dodgebtn = GetChildComponent<Button>("root/bottomright/dodge");
        // The dodge button forwards to the input manager's dash. DashStart and UpdateDashMask then
        // drive its cooldown look.
        dodgebtn.onClick.AddListener(()=> { MMSingleton<InputManager>.Instance.DashButtonDown(); });
        dodgebtnMask = GetChildComponent<Image>("dodgemask", dodgebtn.gameObject);
        dodgebtnIcon = GetChild("dodgeicon_enable", dodgebtn.gameObject);

        pickupbtn = GetChildComponent<Button>("root/bottomright/pickup");
        pickupbtn.onClick.AddListener(() => { Talking(); });
        // Hidden until UpdatePickUpButton(true) reports something to talk to.
        pickupbtn.gameObject.SetActive(false);

        circlebtn = GetChildComponent<Button>("root/bottomright/circle");
        circlebtn.onClick.AddListener(()=> { Circle(); });

        circle = transform.Find("circle").gameObject;
        circleroot = GetChildComponent<DOTweenAnimation>("root", circle);
        circlecancelbtn = GetChildComponent<Button>("cancelbtn", circleroot.gameObject);
        circlecancelbtn.onClick.AddListener(()=> { CloseCircle(); });

        GameObject btns = GetChild("btns", circleroot.gameObject);
        temporaryweaponbtn = GetChildComponent<Button>("temporaryweaponbtn", btns);
        temporaryweaponbtn.onClick.AddListener(()=> { TemporaryWeapon(); });
        temporaryweaponupgradebtn = GetChildComponent<Button>("temporaryweaponupgradebtn", btns);
        temporaryweaponupgradebtn.onClick.AddListener(()=> { TemporaryWeaponUpgrade(); });
        extrapropertybtn = GetChildComponent<Button>("extrapropertybtn", btns);
        extrapropertybtn.onClick.AddListener(()=> { ExtraProperty(); });
        temporaryartifactbtn = GetChildComponent<Button>("temporaryartifactbtn", btns);
        temporaryartifactbtn.onClick.AddListener(()=> { TemporaryArtifact(); });
        temporaryartifactbtnTips = GetChild("tips",temporaryartifactbtn.gameObject);
        temporaryartifactupgradebtn = GetChildComponent<Button>("temporaryartifactupgradebtn", btns);
        temporaryartifactupgradebtn.onClick.AddListener(()=> { TemporaryArtifactUpgrade(); });
        temporaryartifactupgradebtnTips = GetChild("tips", temporaryartifactupgradebtn.gameObject);
        extraartifactbtn = GetChildComponent<Button>("extraartifactbtn", btns);
        extraartifactbtn.onClick.AddListener(()=> { ExtraArtifact(); });
        extraartifactbtnTips = GetChild("tips", extraartifactbtn.gameObject);
        wikibtn = GetChildComponent<Button>("wikibtn", btns);
        wikibtn.onClick.AddListener(()=> { Wiki(); });
        skinbtn = GetChildComponent<Button>("skinbtn", btns);
        skinbtn.onClick.AddListener(()=> { Skin(); });
        skillupgradebtn = GetChildComponent<Button>("skillupgradebtn", btns);
        skillupgradebtn.onClick.AddListener(()=> { SkillUpgrade(); });

        // The clock text sits inside the circle menu. Circle, CloseCircle and Update are what
        // change it.
        time = GetChildComponent<Text>("dtl/time", circleroot.gameObject, false);

        guide = GetChild("guide", true).transform;
        // All three next buttons call the same Next. Which guide panel changes depends only on
        // guidexIndex, not on which button was pressed.
        guide1btn = GetChildComponent<Button>("guide/1/btnnext");
        guide1btn.onClick.AddListener(() => { Next(); });
        guide2btn = GetChildComponent<Button>("guide/2/btnnext");
        guide2btn.onClick.AddListener(() => { Next(); });
        guide4btn = GetChildComponent<Button>("guide/4/btnnext");
        guide4btn.onClick.AddListener(() => { Next(); });

        characterbtn = GetChildComponent<Button>("root/topleft/characterbtn");
        characterbtn.onClick.AddListener(() => { OpenCharacterPanel(); });
        // Holds one child icon per character, toggled by UpdateCharacterIcon.
        charactericongrid = GetChild("root/topleft/characterbtn/character").transform;

        supportbtn = GetChildComponent<Button>("root/topleft/supportbtn");
        supportbtn.onClick.AddListener(()=> { Support(); });

        support = GetChild("support", true);
        supportroot = GetChildComponent<DOTweenAnimation>("root", support);
        supportcancelbtn = GetChildComponent<Button>("cancelbtn", supportroot.gameObject);
        supportcancelbtn.onClick.AddListener(()=> { CloseSupport(); });

        // Three tip popups that Building... methods replay by restarting their tweens.
        buildingMaterialNotEnough = transform.Find("tips1").GetComponent<DOTweenAnimation>();
        buildingStart = transform.Find("tips2").GetComponent<DOTweenAnimation>();
        buildingComplete = transform.Find("tips3").GetComponent<DOTweenAnimation>();
}

protected override void ViewBind()
    {
        base.ViewBind();
        // Registers the action under the ColonyViewAction type name, not under this view's own
        // name.
        RegisterAction(typeof(ColonyViewAction).Name);
    }

    protected override void OnInit()
    {
        base.OnInit();

        // These reads assume the keys already hold saved values.
        spaceEssence = ES3.Load<int>("SpaceEssence");
        soulEssence = ES3.Load<int>("SoulEssence");
        guidexIndex = ES3.Load<int>("GuideIndex");

        coin.text = spaceEssence.ToString();
        soul.text = soulEssence.ToString();

        // The ad gift button stays visible until AdGift stores CharacterGift as true.
        adbtn.gameObject.SetActive(!ES3.Load<bool>("CharacterGift"));

        UpdateAdventureBuff();

        // CharacterId is treated as one-based here, so character 1 selects icon child 0.
        UpdateCharacterIcon(GameManager.Instance.CharacterId - 1);

        // The main UI starts hidden. It becomes visible when the tutorial finishes in Next case
        // 11, or on a trigger in OnGuideTriggerEnter's default branch.
        uiroot.SetActive(false);

        // The array must have at least 11 entries. Entries 3, 10 and 8 each enable one circle-menu
        // button and hide that button's lock tip, and a locked entry does the reverse.
        bool[] npcActive = ES3.Load<bool[]>("NpcUnlock");
        extraartifactbtn.interactable = npcActive[3];
        extraartifactbtnTips.SetActive(!npcActive[3]);
        temporaryartifactupgradebtn.interactable = npcActive[10];
        temporaryartifactupgradebtnTips.SetActive(!npcActive[10]);
        temporaryartifactbtn.interactable = npcActive[8];
        temporaryartifactbtnTips.SetActive(!npcActive[8]);

        // The support button is shown for two ad channels only.
        supportbtn.gameObject.SetActive(SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Oppo || SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Vivo);
    }

    /// <summary>
    /// Setters called from outside to keep the cached value and its label in step. They do not
    /// save.
    /// </summary>
    public void UpdateCoin(int spaceEssence)
    {
        this.spaceEssence = spaceEssence;
        coin.text = spaceEssence.ToString();
    }

    public void UpdateSoul(int soulEssence)
    {
        this.soulEssence = soulEssence;
        soul.text = soulEssence.ToString();
    }

    /// <summary>
    /// Begins the dodge cooldown look: the button is disabled and its mask fill drops to empty.
    /// </summary>
    public void DashStart()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        dodgebtn.interactable = false;
        dodgebtnMask.fillAmount = 0;
        dodgebtnIcon.SetActive(false);
    }

    /// <summary>
    /// Expects cooldown progress where 1 means ready. Any value of 1 or more re-enables the button
    /// and icon. For example, 0.5 only half-fills the mask and leaves the button disabled.
    /// </summary>
    public void UpdateDashMask(float value)
    {
        dodgebtnMask.fillAmount = value;
        if(value >= 1)
        {
            dodgebtn.interactable = true;
            dodgebtnIcon.SetActive(true);
        }
    }

    public void UpdatePickUpButton(bool active)
    {
        pickupbtn.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shows exactly the child at index and hides the rest. An index outside 0..childCount-1 hides
    /// them all.
    /// </summary>
    public void UpdateCharacterIcon(int index)
    {
        for(int i = 0; i < charactericongrid.childCount; i++)
        {
            if(i == index) charactericongrid.GetChild(i).gameObject.SetActive(true);
            else charactericongrid.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void Talking()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Raises a global "Talking" game event rather than calling a handler directly.
        MMGameEvent.Trigger("Talking");
    }

    /// <summary>
    /// Advances the tutorial. At 9 it swaps panel 0 for panel 1. At 10 it swaps panel 1 for panel 2
    /// and triggers a camera move. At 11 it closes panel 3, restores input and camera following,
    /// saves progress and reveals the UI. The counter goes up by one afterwards in every case.
    /// </summary>
    private void Next()
    {
            MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
            switch (guidexIndex)
            {
                case 9:
                    guide.GetChild(0).gameObject.SetActive(false);
                    guide.GetChild(1).gameObject.SetActive(true);
                    break;
                case 10:
                    guide.GetChild(1).gameObject.SetActive(false);
                    guide.GetChild(2).gameObject.SetActive(true);
                    MMCameraEvent.Trigger(MMCameraEventTypes.CameraMove, null);
                    break;
                case 11:
                    guide.GetChild(3).gameObject.SetActive(false);
                    InputManager.InputBlock = false;
                    MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
                    MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing, null);
                    // Saves guidexIndex + 1 because the increment at the end of Next has not run
                    // yet. For example, at step 11 it saves 12, matching the in-memory value after
                    // Next returns.
                    ES3.Save<int>("GuideIndex", guidexIndex + 1);
                // The offline reward view is skipped the first time through. The flag is then set,
                // so later passes of this branch do open it.
                if (ES3.Load<bool>("OfflineReward"))
                {
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Offline);
                }
                ES3.Save<bool>("OfflineReward", true);
                uiroot.SetActive(true);
                    break;
            }

            guidexIndex++;
    }

    /// <summary>
    /// Called when the player enters a guide trigger. At 9 it shows panel 0 and freezes the player
    /// by blocking input, zeroing movement and disabling free movement, until Next reaches 11. At
    /// 11 it swaps panel 2 for panel 3. At any other step it opens the offline reward view and
    /// shows the UI root.
    /// </summary>
    public void OnGuideTriggerEnter()
    {
            switch (guidexIndex)
            {
                case 9:
                    guide.GetChild(0).gameObject.SetActive(true);
                    InputManager.InputBlock = true;
                    MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
                    MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;
                    break;
                case 11:
                    guide.GetChild(2).gameObject.SetActive(false);
                    guide.GetChild(3).gameObject.SetActive(true);
                    break;
                default:
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Offline);
                    uiroot.SetActive(true);
                    break;
            }
    }

    public void AdGift()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // The reward is granted only inside the callback passed to PlayRewardVideo, not when the
        // button is clicked.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(()=> {
            // Grants 2000 space essence and saves it. For example, a balance of 500 becomes 2500
            // on screen and in ES3.
            spaceEssence += 2000;
            coin.text = spaceEssence.ToString();
            ES3.Save<int>("SpaceEssence", spaceEssence);

            // Character 3 is unlocked both in save data and in the running ColonyManager.
            ES3.Save<bool>(Datas.CharacterUnlock[3], true);
            MMSingleton<ColonyManager>.Instance.UnlockCharacter(3);

            // Saving this flag is what keeps the button hidden in later sessions, through the
            // check in OnInit.
            ES3.Save<bool>("CharacterGift", true);

            adbtn.gameObject.SetActive(false);
        });
    }

    public void FreeCoin()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
    }

    public void OnlineReward()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Online);
        // This view hides itself after opening the online reward view.
        HideView();
    }

    public void OpenCharacterPanel()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Character);
        // The character data index uses a stride of three per character plus the skin id. For
        // example, CharacterId 2 with skin 1 gives (2-1)*3+1 = 4.
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCharacterInfo, CharacterManager.GetCharacterData((GameManager.Instance.CharacterId - 1) * 3 + GameManager.Instance.CharacterSkinId));
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCharacterUI);
    }

    /// <summary>
    /// Rebuilds the tip text on both press and release. The format receives the slot's level and
    /// the level times that slot's Buff_Additional factor. For example, level 5 with a factor of 2
    /// passes 5 and 10.
    /// </summary>
    private void OnBuffBtnDown(int index, bool pressed)
    {
        bufftip[index].SetActive(pressed);
        bufftipcontent[index].text = string.Format(UIConstants.Text_UI_Game_Buff_Tips[index], bufflv[index], bufflv[index]*GameConstants.Buff_Additional[index]);
    }

    /// <summary>
    /// Adds one level to buff slot 0 in memory and on screen, without saving. The next
    /// UpdateAdventureBuff call replaces the value with whatever is stored under that slot's key.
    /// </summary>
    public void UpdateAdBuff()
    {
        bufflv[0] += 1;
        bufflevel[0].text = bufflv[0].ToString() + "%";
    }

    /// <summary>
    /// Reloads every buff level from its AdventureLv key. Slot 0 is labelled with a percent sign
    /// and the others as plain numbers.
    /// </summary>
    public void UpdateAdventureBuff()
    {
        for(int i = 0; i < bufflevel.Length; i++)
        {
            bufflv[i] = ES3.Load<int>(Datas.AdventureLv[i]);
            if (i == 0)
                bufflevel[i].text = bufflv[i].ToString() + "%";
            else
                bufflevel[i].text = bufflv[i].ToString();

        }
    }

    private void Privacy()
    {
        // A new privacy panel instance is made from Resources on each click.
        Instantiate(Resources.Load("prefab_ui_privacypanel"));
    }

    private void MoreGames()
    {
        SingletonMonoBehaviour<AdManager>.Get().MoreGames();
    }

    private void Circle()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Opening the menu restarts its tween and sets the clock straight away. It then turns on
        // the once-a-second refresh in Update.
        circle.SetActive(true);
        circleroot.DORestart();
        // The "t" format is the short time pattern of the current culture, hours and minutes only.
        time.text = DateTime.Now.ToString("t");
        updateTime = true;
        updateTimer = Time.time;
    }

    private void CloseCircle()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        circle.SetActive(false);
        // Stops Update's clock refresh while the menu is closed.
        updateTime = false;
    }

    private void TemporaryWeapon()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_TemporaryWeapon);
    }

    private void TemporaryWeaponUpgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_TemporaryWeaponUpgrade);
    }

    private void ExtraProperty()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_ExtraProperty);
    }

    private void TemporaryArtifact()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_TemporaryArtifact);
    }

    private void TemporaryArtifactUpgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_TemporaryArtifactUpgrade);
    }

    private void ExtraArtifact()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_ExtraArtifact);
    }

    private void Wiki()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Wiki);
    }

    private void Skin()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Skin);
    }

    private void SkillUpgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_SkillUpgrade);
    }

    private void Support()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // The support panel is activated and its tween is restarted on each opening.
        support.SetActive(true);
        supportroot.DORestart();
    }

    private void CloseSupport()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        support.SetActive(false);
    }

    /// <summary>
    /// While the circle menu is open, this rewrites the clock on the first frame at least one
    /// second after the last write. For example, a write at time 10.0 is followed by the next one
    /// on the first frame at or after 11.0.
    /// </summary>
    private void Update()
    {
        if (updateTime)
        {
            if (Time.time - updateTimer >= 1)
            {
                updateTimer = Time.time;
                time.text = DateTime.Now.ToString("t");
            }
        }
    }

    /// <summary>
    /// These three are called from outside to replay one building tip popup by restarting its
    /// tween.
    /// </summary>
    public void BuildingMaterialNotEnough()
    {
        buildingMaterialNotEnough.DORestart();
    }

    public void BuildingStart()
    {
        buildingStart.DORestart();
    }

    public void BuildingComplete()
    {
        buildingComplete.DORestart();
    }
}
