/*
 * Runs the in-game heads-up display. Awake looks up the widgets by hierarchy path once and wires
 * the buttons, either to InputManager calls or to local handlers. Gameplay code then pushes state
 * in through the public Update…, Play…Fx, Init… and Generate… methods. Hearts and armor are child
 * views created or removed under one grid so their count follows the player's maximum HP and
 * armor. The minimap is built once and then revealed room by room. Several overlays pause the
 * engine with a TopDownEngineEvent and unpause from a DOTween completion callback or from the
 * unscaled-time check that Update runs every frame.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Febucci.UI;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only widget references and a little display state; the game rules live in the managers it
/// calls, such as InputManager, LevelManager, GameManager, TilemapManager and SkillManager.
/// </summary>
public class GameView : BaseView
{
    /// <summary>
    /// Shared parent for heart views and armor views; armor is kept after the hearts by giving it
    /// sibling index hpViews.Count.
    /// </summary>
    private Transform hpRoot;
    private List<HpView> hpViews;
    private List<ArmorView> armorViews;
    /// <summary>
    /// Zero means the heart views have not been built yet, and UpdatePlayerHp uses that to run its
    /// first-time branch.
    /// </summary>
    private int curMaxHp = 0;
    /// <summary>
    /// Number of armor views currently shown; zero combined with a positive incoming armor value
    /// triggers the first-time creation branch.
    /// </summary>
    private int curArmor = 0;

    private GameObject bosshpRoot;
    /// <summary>
    /// Trailing slider that SliderSmoothDamp eases toward hpRate each frame, while bosshpSlider
    /// jumps straight to the new value.
    /// </summary>
    private Slider bosshpTempSlider;
    private Slider bosshpSlider;
    private Text bossname;
    private Text bosshpvalue;
    private float maxBossHp;
    /// <summary>
    /// Boss current HP divided by maximum HP, in the range 0 to 1; it is the target the trailing
    /// slider eases toward.
    /// </summary>
    private float hpRate;
    /// <summary>
    /// Velocity state that Mathf.SmoothDamp reads and writes by ref on each call in
    /// SliderSmoothDamp.
    /// </summary>
    private float refHpRate;
    /// <summary>
    /// Approximate time in seconds, passed to SmoothDamp, for a slider to reach its target.
    /// </summary>
    private float sliderSmoothTime = .1f;

    private Text coin;

    private Transform minimapRoot;
    private List<RoomView> roomViews;
    private List<PathView> pathViews;
    /// <summary>
    /// Index into roomViews of the room the player stands in, or -1 while the player is in a
    /// corridor.
    /// </summary>
    private int currentRoom;
    /// <summary>
    /// Index into pathViews of the corridor the player stands in, or -1 while the player is in a
    /// room.
    /// </summary>
    private int currentPath;

    private Text level;

    private Button pausebtn;

    private Text key;

    /// <summary>
    /// Four buff slots; Awake fills them from the children of topright/buffgrid, so that grid can
    /// hold at most four children before indexing goes out of range.
    /// </summary>
    private NovaButton[] buffbtn = new NovaButton[4];
    /// <summary>
    /// Slot 0 is shown as a percentage, while slots 1 to 3 are shown as plain numbers (see OnInit
    /// and UpdateAdBuff).
    /// </summary>
    private int[] bufflv = new int[4];
    private Text[] bufflevel = new Text[4];
    private GameObject[] bufftip = new GameObject[4];
    private Text[] bufftipcontent = new Text[4];

    private Button secgunbtn;
    private Slider secgunAmmoSlider;
    private Text secgunAmmo;
    private Image secgunIcon;

    private NovaButton shootbtn;
    private Image shootgunIcon;
    
    private Button skill1btn;
    private Image skill1btnMask;
    private Image skill1btnIcon;
    private Text skill1Timer;

    private Button skill2btn;
    private Image skill2btnMask;
    private Image skill2btnIcon;
    private Text skill2Timer;

    private Button dodgebtn;
    private Image dodgebtnMask;
    private GameObject dodgebtnIcon;
    
    private Button pickupbtn;

    private Slider ammoSlider;
    private Text ammo;
    
    private Button luckywheelbtn;
    private Button freehpbtn;

    private DOTweenAnimation hurt;
    private DOTweenAnimation pickhp;
    private DOTweenAnimation pickshield;

    private GameObject openingmask;

    private Text scenename;
    private Text scenelv;
    private Slider progress;
    private Image[] levelpoints;
    private Transform bossroot;
    private Transform characterroot;
    private Image character;
    
    /// <summary>
    /// Three chest tweens stepped through in order by ArtifactRewardChestAnimation.
    /// </summary>
    private DOTweenAnimation[] chestdotween = new DOTweenAnimation[3];
    
    private Image artifacticon;
    private Text artifactname;
    private Shadow[] artifactnameshadow;
    private NovaShiningColor artifactnameshiningcolor;
    private Text artifactinfo;
    private Transform artifactstars;
    private Image artifactquality;
    private Image artifactbg;
    private GameObject newartifactmask;

    private GameObject roomClearRoot;
    private GameObject sceneClearRoot;
    private Text areaname;
    private Text arealv;
    private DOTweenAnimation roomClear;
    private DOTweenAnimation sceneClear;

    private GameObject missionCompleteRoot;
    private DOTweenAnimation missionComplete;

    private GameObject bossshowup;
    private Transform bossbaseroot;
    private Transform bossspriteroot;
    private Transform bossnameroot;

    /// <summary>
    /// Five chapter slots under bossroot, each with index0, index1 and unknown variants that
    /// GenerateMiniMap switches on.
    /// </summary>
    private GameObject[] bossIndex1List = new GameObject[5];
    private GameObject[] bossIndex2List = new GameObject[5];
    private GameObject[] bossUnknownList = new GameObject[5];

    private GameObject skillcloseuproot;
    private Image skillcloseupcolor;
    private Image skillcloseupbg;
    private Transform skillcloseupcharacter;
    private Text skillcloseupname;
    /// <summary>
    /// Length of the skill close-up in unscaled seconds.
    /// </summary>
    private float skillcloseupTime = .5f;
    /// <summary>
    /// Unscaled start time of the running close-up; 0 means no close-up is active.
    /// </summary>
    private float skillcloseupTimer;
    /// <summary>
    /// While true, the skill buttons ignore clicks.
    /// </summary>
    private bool skillcloseuping;

    private GameObject[] guides = new GameObject[6];
    private Button[] guidebtns = new Button[6];
    
    /// <summary>
    /// Stays false until the opening title tween completes, which holds the opening progress bar at
    /// its start value.
    /// </summary>
    private bool progressSliding;
    private float targetProgress;

    /// <summary>
    /// Each entry holds the indices of the two rooms a corridor joins; entry i matches
    /// pathViews[i].
    /// </summary>
    private List<Vector2Int> paths;

    private Character player;

    /// <summary>
    /// These strings are tween ids passed to DOTween.Restart to replay the tweens that carry the
    /// same id.
    /// </summary>
    private string newartifact = "newartifact";
    private string roomclear = "roomclear";
    private string sceneclear = "sceneclear";
    private string missionfinish = "missionfinish";
    private string skillcloseup = "skillcloseup";

    /// <summary>
    /// Lucky wheel button position once skill 1 is assigned; the temporary position is used while
    /// the saved LuckyWheelGuide flag is true.
    /// </summary>
    private Vector2 luckywheelOriginalPos = new Vector2(-90, 290);
    private Vector2 luckywheelTempPos = new Vector2(-559, 321);

    /// <summary>
    /// Caches every widget reference and registers listeners; the other methods read these fields.
    /// A child looked up with transform.Find that does not exist makes the .gameObject access throw
    /// here.
    /// </summary>
    private void Awake()
    {
        hpRoot = GetChild("topleft/hp/hpgrid", false).transform;
        hpViews = new List<HpView>();
        armorViews = new List<ArmorView>();

        bosshpRoot = GetChild("top/bosshp", false);
        bosshpTempSlider = GetChildComponent<Slider>("bosstemphpslider", bosshpRoot);
        bosshpSlider = GetChildComponent<Slider>("bosshpslider", bosshpRoot);
        bossname = GetChildComponent<Text>("bossname", bosshpRoot);
        bosshpvalue = GetChildComponent<Text>("bosshpvalue", bosshpRoot);
        // Stays hidden until InitBossHp shows it.
        bosshpRoot.SetActive(false);

        coin = GetChildComponent<Text>("topright/coin/coinvalue", false);

        minimapRoot = GetChild("mapmask/maps", false).transform;
        roomViews = new List<RoomView>();
        pathViews = new List<PathView>();
        // Starting at -1 makes the first UpdateMiniMap call treat any index as a new room or
        // corridor.
        currentRoom = -1;
        currentPath = -1;

        level = GetChildComponent<Text>("topright/minimap/level", false);

        pausebtn = GetChildComponent<Button>("topright/pause", false);
        pausebtn.onClick.AddListener(() => { Pause(); });

        key = GetChildComponent<Text>("topright/key/value", false);

        // buff按钮初始化
        Transform buffgrid = GetChild("topright/buffgrid", false).transform;
        for (int i = 0; i < buffgrid.childCount; i++)
        {
            // Copies the loop variable because a C# for-loop variable is shared across iterations;
            // capturing i directly would give every lambda the final count.
            int buffIndex = i;
            buffbtn[i] = buffgrid.GetChild(i).GetComponent<NovaButton>();
            // Pressing a buff shows its tip and releasing hides it; both calls also refresh the
            // tip text.
            buffbtn[i].onPointDown = () => { OnBuffBtnDown(buffIndex, true); };
            buffbtn[i].onPointUp = () => { OnBuffBtnDown(buffIndex, false); };
            bufflevel[i] = GetChildComponent<Text>("level", buffbtn[i].gameObject);
            bufftip[i] = GetChild("tips", buffbtn[i].gameObject);
            bufftipcontent[i] = GetChildComponent<Text>("info", bufftip[i].gameObject);
        }

        // chest动画初始化
        Transform chestRoot = GetChild("topright/minimap/chest", false).transform;
        for (int i = 0; i < chestRoot.childCount; i++)
        {
            // Assumes the chest node has at most three children, which is the size of
            // chestdotween.
            chestdotween[i] = chestRoot.GetChild(i).GetComponent<DOTweenAnimation>();
        }

        // 副武器按钮
        secgunbtn = GetChildComponent<Button>("bottomright/secgun", false);
        secgunbtn.onClick.AddListener(() =>
        {
            this.PlaySound(Audio_Type_Enum.Audio_Type_UI_SwitchWeapon);
            InputManager.Instance.SwitchWeaponButtonDown();
        });
        // Hidden until UpdateSecondWeapon is called with active set to true.
        secgunbtn.gameObject.SetActive(false);

        secgunAmmoSlider = GetChildComponent<Slider>("secgunammoslider", secgunbtn.gameObject);
        secgunAmmo = GetChildComponent<Text>("secgunammovalue", secgunbtn.gameObject);
        secgunIcon = GetChildComponent<Image>("secgunicon", secgunbtn.gameObject);

        //射击按钮
        shootbtn = GetChildComponent<NovaButton>("bottomright/shoot", false);
        // All three pointer phases are forwarded so that holding the button keeps firing through
        // ShootButtonPressed.
        shootbtn.onPointDown = () => { InputManager.Instance.ShootButtonDown(); };
        shootbtn.onPointPressed = () => { InputManager.Instance.ShootButtonPressed(); };
        shootbtn.onPointUp = () => { InputManager.Instance.ShootButtonUp(); };

        shootgunIcon = GetChildComponent<Image>("shootgunicon", shootbtn.gameObject);

        //技能1按钮
        skill1btn = GetChildComponent<Button>("bottomright/skill1", false);
        // Clicks are ignored while the skill close-up overlay is playing.
        skill1btn.onClick.AddListener(() => { if(!skillcloseuping) InputManager.Instance.Skill1ButtonDown(); });
        skill1btnMask = GetChildComponent<Image>("skillmask", skill1btn.gameObject);
        // Endless yoyo pulse toward gray marks the skill as ready; Skill1Start kills it, and
        // UpdateSkill1Mask starts it again when the cooldown ends.
        skill1btnMask.DOColor(Color.gray, 1)
            .SetEase(Ease.InOutBack)
            .SetLoops(-1, LoopType.Yoyo);
        skill1btnIcon = GetChildComponent<Image>("mask/skillicon", skill1btn.gameObject, false);
        skill1Timer = GetChildComponent<Text>("timer", skill1btn.gameObject);

        //技能2按钮
        skill2btn = GetChildComponent<Button>("bottomright/grid/skill2", false);
        skill2btn.onClick.AddListener(() => { if (!skillcloseuping) InputManager.Instance.Skill2ButtonDown(); });
        skill2btnMask = GetChildComponent<Image>("skillmask", skill2btn.gameObject);
        skill2btnMask.DOColor(Color.gray, 1)
            .SetEase(Ease.InOutBack)
            .SetLoops(-1, LoopType.Yoyo);
        skill2btnIcon = GetChildComponent<Image>("mask/skillicon", skill2btn.gameObject, false);
        skill2Timer = GetChildComponent<Text>("timer", skill2btn.gameObject);

        //闪避按钮
        dodgebtn = GetChildComponent<Button>("bottomright/dodge", false);
        dodgebtn.onClick.AddListener(() => { InputManager.Instance.DashButtonDown(); });
        dodgebtnMask = GetChildComponent<Image>("dodgemask", dodgebtn.gameObject);
        dodgebtnIcon = GetChild("dodgeicon_enable", dodgebtn.gameObject);
        
        // 拾取按钮
        pickupbtn = GetChildComponent<Button>("bottomright/pickup", false);
        pickupbtn.onClick.AddListener(() =>
        {
            PickUp();
        });
        // Hidden at start; UpdatePickUpButton shows it in place of the shoot button.
        pickupbtn.gameObject.SetActive(false);

        // 弹药
        ammoSlider = GetChildComponent<Slider>("bottomright/ammo/ammoslider", false);
        ammo = GetChildComponent<Text>("bottomright/ammo/ammovalue", false);
        
        // 幸运轮盘按钮
        luckywheelbtn = GetChildComponent<Button>("bottomright/luckywheel", false);
        luckywheelbtn.onClick.AddListener(() => { LuckyWheel(); });

        freehpbtn = GetChildComponent<Button>("bottomright/grid/freehp", false);
        freehpbtn.onClick.AddListener(() => { FreeHp(); });

        // screenfx
        hurt = GetChildComponent<DOTweenAnimation>("screenfx/hurt", false);

        pickhp = GetChildComponent<DOTweenAnimation>("screenfx/pickhp", false);
        pickshield = GetChildComponent<DOTweenAnimation>("screenfx/pickshield", false);

        // 开场动画
        GameObject opening = transform.Find("opening").gameObject;
        openingmask = GetChild("mask", opening);
        // When the opening mask finishes, the whole opening panel (the mask's parent) is turned
        // off and the lucky wheel check runs.
        openingmask.GetComponent<DOTweenAnimation>().onComplete.AddListener(() =>
        {
            this.openingmask.transform.parent.gameObject.SetActive(false);
            LuckyWheel();
        });
        scenename = GetChildComponent<Text>("opening/areaname", false);
        scenelv = GetChildComponent<Text>("opening/level", false);
        // The progress bar only begins easing once the opening title tween has finished.
        GetChildComponent<DOTweenAnimation>("opening/base/title", false).onComplete.AddListener(() =>
        {
            this.progressSliding = true;
        });
        progress = GetChildComponent<Slider>("opening/progress/slider", false);
        levelpoints = GetChild("opening/progress/points", false).GetComponentsInChildren<Image>();
        bossroot = GetChild("opening/progress/bossroot", false).transform;

        for (int i = 0; i < bossroot.childCount; i++)
        {
            // Each child of bossroot must contain index0, index1 and unknown objects, and there
            // can be at most five children.
            bossIndex1List[i] =bossroot.GetChild(i).Find("index0").gameObject;
            bossIndex2List[i] = bossroot.GetChild(i).Find("index1").gameObject;
            bossUnknownList[i] = bossroot.GetChild(i).Find("unknown").gameObject;
        }

        characterroot = GetChild("opening/progress/characterroot", false).transform;
        character = GetChildComponent<Image>("character", characterroot);

        GameObject newartifact = GetChild("newartifact", false);
        GameObject card = GetChild("card", newartifact, false);
        // The fourth DOTweenAnimation on the card (index 3) marks the end of the new-artifact
        // card, so changing the component order changes which tween unpauses the game.
        card.GetComponents<DOTweenAnimation>()[3].onComplete.AddListener(()=> { AddArtifactFinished(); });
        artifacticon = GetChildComponent<Image>("icon", card);
        artifactname = GetChildComponent<Text>("name", card);
        artifactnameshadow = artifactname.GetComponents<Shadow>();
        artifactnameshiningcolor = artifactname.GetComponent<NovaShiningColor>();
        artifactinfo = GetChildComponent<Text>("info", card);
        artifactstars = GetChild("stars", card).transform;
        artifactquality = GetChildComponent<Image>("quality", card);
        artifactbg = GetChildComponent<Image>("base1", card);
        newartifactmask = GetChild("mask", newartifact, false);

        // 房间通关动画
        roomClearRoot = GetChild("roomfinish", true);
        sceneClearRoot = GetChild("levelfinish", true);
        areaname = GetChildComponent<Text>("scale/areaname", sceneClearRoot, false);
        arealv = GetChildComponent<Text>("scale/level", sceneClearRoot, false);
        roomClear= GetChildComponent<DOTweenAnimation>("base", roomClearRoot);
        // After the room-clear banner, the overlay closes and OpenRoomReward decides between a
        // reward view and unlocking the doors.
        roomClear.onComplete.AddListener(()=> 
        {
            roomClearRoot.SetActive(false);
            OpenRoomReward();
        });
        sceneClear = GetChildComponent<DOTweenAnimation>("scale", sceneClearRoot);
        // The scene-clear banner takes the same reward-or-doors path as the room clear.
        sceneClear.onComplete.AddListener(() =>
        {
            sceneClearRoot.SetActive(false);
            OpenRoomReward();
        });

        // 挑战任务完成动画
        missionCompleteRoot = GetChild("missionfinish", true);
        missionComplete = GetChildComponent<DOTweenAnimation>("finish", missionCompleteRoot);
        missionComplete.onComplete.AddListener(() =>
        {
            missionCompleteRoot.SetActive(false);
        });

        // 指引初始化
        Transform guideroot = GetChild("guides", true).transform;
        for (int i = 0; i < guideroot.childCount; i++)
        {
            guides[i] = guideroot.GetChild(i).gameObject;
            guidebtns[i] = guides[i].transform.Find("btnnext").GetComponent<Button>();
            // Copied per iteration for the same closure reason as buffIndex.
            int guideIndex = i;
            // Undoes what RoomGuide set when it showed the guide: input is unblocked and free
            // movement is restored. The guide named luckywheel continues into the lucky wheel
            // check.
            guidebtns[i].onClick.AddListener(() =>
            {
                guides[guideIndex].SetActive(false);
                InputManager.InputBlock = false;
                LevelManager.Instance.Player.Controller.FreeMovement = true;
                if (guides[guideIndex].name.Equals("luckywheel"))
                {
                    LuckyWheel();
                }
            });
        }

        // boss登场
        bossshowup = GetChild("bossshowup", true);
        bossbaseroot = GetChild("bases", bossshowup).transform;
        bossspriteroot = GetChild("bosses", bossshowup).transform;
        bossnameroot = GetChild("names", bossshowup).transform;
        // The boss entrance ends when the name tween completes, which hides the overlay and
        // unpauses the engine that BossShowingUp paused.
        bossnameroot.GetComponent<DOTweenAnimation>().onComplete.AddListener(() =>
        {
            bossshowup.SetActive(false);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        });

        // 技能特写
        skillcloseuproot = transform.Find("skillcloseup").gameObject;
        skillcloseupcolor = GetChildComponent<Image>("base/bg", skillcloseuproot, false);
        skillcloseupbg = GetChildComponent<Image>("base/fx", skillcloseuproot, false);
        skillcloseupcharacter = GetChild("base/character", skillcloseuproot, false).transform;
        skillcloseupname = GetChildComponent<Text>("base/skillname", skillcloseuproot, false);
    }

    /// <summary>
    /// Runs every frame: it eases the sliders and checks whether the skill close-up has run its
    /// time.
    /// </summary>
    private void Update()
    {
        // 平滑进度条
        SliderSmoothDamp();
        // 技能特写
        SkillCloseUp();
    }

    // 刷新道具等级
    protected override void OnInit()
    {
        // Reads the saved buff levels under the Datas.AdventureLv keys; slot 0 gets a percent sign
        // and the other slots are shown as plain numbers.
        bufflv[0] = ES3.Load<int>(Datas.AdventureLv[0]);
        bufflevel[0].text = bufflv[0] + "%";
        for (int i = 1; i < bufflevel.Length; i++)
        {
            bufflv[i] = ES3.Load<int>(Datas.AdventureLv[i]);
            bufflevel[i].text = bufflv[i].ToString();
        }
        // While the saved LuckyWheelGuide flag is true, the button is moved to luckywheelTempPos
        // until UpdateSkill1 moves it back.
        if (ES3.Load<bool>("LuckyWheelGuide"))
        {
            luckywheelbtn.transform.localPosition = luckywheelTempPos;
        }
    }

    // 产生事件
    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(GameViewAction).Name);
    }

    /// <summary>
    /// 暂停
    /// </summary>
    private void Pause()
    {
        // Opens the pause view, pauses the engine and hides this view; none of these steps is
        // reversed in this method.
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Pause);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
        HideView();
    }

    /// <summary>
    /// 更新coin
    /// </summary>
    /// <param name="coin"></param>
    public void UpdateCoin(int coin)
    {
        this.coin.text = coin.ToString();
    }

    /// <summary>
    /// 更新key
    /// </summary>
    /// <param name="key"></param>
    public void UpdateKey(int key)
    {
        this.key.text = key.ToString();
    }

    /// <summary>
    /// 更新玩家血量
    /// </summary>
    /// <param name="curHp"></param>
    /// <param name="maxHp"></param>
    public void UpdatePlayerHp(int curHp, int maxHp, int curArmor)
    {
        // 第一次
        if (curMaxHp == 0)
        {
            // Recording maxHp here leaves the resize branch below with nothing to do on the first
            // call.
            curMaxHp = maxHp;
            for (int i = 0; i < Mathf.CeilToInt(maxHp / 2f); i++)
            {
                HpView hpview = Singleton<UIManager>.Get().CreateView<HpView>(UI_Type_Enum.E_Hp);
                hpview.transform.SetParent(hpRoot, false);
                hpview.transform.localScale = Vector3.one;
                hpViews.Add(hpview);
            }
        }
        // 第一次护盾更新
        if (this.curArmor == 0 && curArmor > 0)
        {
            this.curArmor = curArmor;
            for (int i = 0; i < curArmor; i++)
            {
                ArmorView armorView = Singleton<UIManager>.Get().CreateView<ArmorView>(UI_Type_Enum.E_Armor);
                armorView.transform.SetParent(hpRoot, false);
                armorView.transform.localScale = Vector3.one;
                // Sibling index hpViews.Count puts each armor view right after the last heart.
                armorView.transform.SetSiblingIndex(hpViews.Count);
                armorViews.Add(armorView);
            }
        }
        // 生命值最大
        if (curMaxHp != maxHp)
        {
            // The change is applied in whole hearts, one view per two points rounded up. For
            // example, max 6 to 10 adds 2 views, 6 to 7 adds 1, and 10 to 6 removes the last 2.
            int offset = Mathf.Abs(Mathf.CeilToInt(maxHp / 2f) - hpViews.Count);
            //增加最大生命值
            if (curMaxHp < maxHp)
            {
                //生成新的生命值
                for (int i = 0; i < offset; i++)
                {
                    HpView hpview = Singleton<UIManager>.Get().CreateView<HpView>(UI_Type_Enum.E_Hp);
                    hpview.transform.SetParent(hpRoot, false);
                    hpview.transform.localScale = Vector3.one;
                    // Inserted at the current heart count so the new heart goes after the existing
                    // hearts and before any armor views.
                    hpview.transform.SetSiblingIndex(hpViews.Count);
                    hpViews.Add(hpview);
                }
            }
            else// 减少
            {
                for (int i = 0; i < offset; i++)
                {
                    // Removes from the end, and the list is trimmed in the same step so hpViews
                    // stays matched to the views still on screen.
                    Singleton<UIManager>.Get().RemoveView(hpViews[hpViews.Count- 1], true);
                    hpViews.RemoveAt(hpViews.Count - 1);
                }
            }
            curMaxHp = maxHp;
        }
        // Walks each HP point up to maxHp: point i goes to view i/2, half i%2, and is filled when
        // i is below curHp.
        for (int i = 0; i < maxHp; i++)
        {
            hpViews[i/2].UpdateHp(i % 2 , i < curHp);
        }
        // Armor uses one view per point. For example, going from 1 to 3 appends two views after
        // the hearts, and going from 3 to 1 removes the last two.
        if (this.curArmor != curArmor)
        {
            int offset = Mathf.Abs(this.curArmor - curArmor);
            if (this.curArmor < curArmor)
            {
                for (int i = 0; i < offset; i++)
                {
                    ArmorView armorView = Singleton<UIManager>.Get().CreateView<ArmorView>(UI_Type_Enum.E_Armor);
                    armorView.transform.SetParent(hpRoot, false);
                    armorView.transform.localScale = Vector3.one;
                    armorView.transform.SetSiblingIndex(hpViews.Count);
                    armorViews.Add(armorView);
                }
            }
            else
            {
                for (int i = 0; i < offset; i++)
                {
                    Singleton<UIManager>.Get().RemoveView(armorViews[armorViews.Count -1], true);
                    armorViews.RemoveAt(armorViews.Count - 1);
                }
            }
            this.curArmor = curArmor;
        }
    }

    /// <summary>
    /// 更新一级武器子弹数量
    /// </summary>
    /// <param name="curAmmo"></param>
    /// <param name="maxAmmo"></param>
    public void UpdateFirstWeaponAmmo(int curAmmo, int maxAmmo)
    {
        // 近战武器
        if (curAmmo == 0 && maxAmmo == 0)
        {
            ammoSlider.value = 1;
            ammo.text = "∞/∞";
            return;
        }
        // Fill is the fraction of ammo left; for example, 12 of 30 gives 0.4.
        ammoSlider.value = (float)curAmmo / maxAmmo;
        ammo.text = curAmmo + "/" + maxAmmo;
    }

    /// <summary>
    /// 更新一级武器图片
    /// </summary>
    /// <param name="icon"></param>
    public void UpdateFirstWeapon(Sprite icon)
    {
        shootgunIcon.sprite = icon;
    }

    /// <summary>
    /// 更新二级武器子弹数量
    /// </summary>
    /// <param name="curAmmo"></param>
    /// <param name="maxAmmo"></param>
    public void UpdateSecondWeaponAmmo(int curAmmo, int maxAmmo)
    {
        // Only the current count is shown as text, unlike the primary weapon's current/max label.
        secgunAmmoSlider.value = (float)curAmmo / maxAmmo;
        secgunAmmo.text = curAmmo.ToString();
    }

    /// <summary>
    /// 更新二级武器图片
    /// </summary>
    /// <param name="icon"></param>
    public void UpdateSecondWeapon(bool active, Sprite icon, int curAmmo, int maxAmmo)
    {
        // When active is false the button is hidden and the other arguments are not used.
        secgunbtn.gameObject.SetActive(active);
        if (active)
        {
            // The same zero-and-zero case as the primary weapon, shown as a full bar and a single
            // ∞.
            if (curAmmo == 0 && maxAmmo == 0)
            {
                secgunAmmoSlider.value = 1;
                secgunAmmo.text = "∞";
            }
            else
            {
                secgunAmmoSlider.value = (float)curAmmo / maxAmmo;
                secgunAmmo.text = curAmmo.ToString();
            }
            secgunIcon.sprite = icon;
        }
    }

    /// <summary>
    /// 生成小地图
    /// </summary>
    /// <param name="world">第几章节</param>
    /// <param name="level">第几关</param>
    /// <param name="rectangles"></param>
    /// <param name="paths"></param>
    /// <param name="InitialSpawnPointIndex"></param>
    public void GenerateMiniMap(int scene, int world, int level, int[] currentBuildScene, List<Vector2Int> rectangles, List<Vector2Int> paths, int InitialSpawnPointIndex)
    {
        // Builds the opening screen and the whole minimap in one pass. The objects it turns on are
        // never turned off here, so each view instance expects a single call.
        player = LevelManager.Instance.Player;
        this.scenename.text = GameConstants.Game_Scene_Name[scene];
        // Level numbers are shown in cycles of three: level 1 shows world-1, level 4 shows world-1
        // again, and level 6 shows world-3.
        this.scenelv.text = world + "-" + ((level - 1) % 3 + 1);
        this.level.text = scenelv.text;
        this.paths = paths;
        this.areaname.text = GameConstants.Game_Scene_Name[scene];
        this.arealv.text = this.scenelv.text;
        // The bar starts at the previous level's position and eases to this one. For example,
        // level 5 starts at 3/14 ≈ 0.21 and moves to 4/14 ≈ 0.29. Level 1 stays at 0, and level 15
        // reaches 1.
        progress.value = level == 1 ? 0 : (level - 2) / 14f;
        targetProgress = level == 1 ? 0 : (level - 1) / 14f;

        for (int i = 0; i < levelpoints.Length; i++)
        {
            // The first level points are coloured as cleared; for example, level 3 colours points
            // 0, 1 and 2.
            levelpoints[i].color = i < level ? UIConstants.Color_UI_Progress_Clear : UIConstants.Color_UI_Progress_NoClear;
        }

        for (int i = 0; i < bossroot.childCount; i++)
        {
            // The current chapter shows a living boss, using the index1 variant when scene is 5 or
            // above. Earlier chapters show a dead boss whose variant comes from
            // currentBuildScene[i]. Later chapters show the unknown icon.
            if (world - 1 == i)
            {
                if (scene < 5)
                {
                    bossIndex1List[i].SetActive(true);
                    bossIndex1List[i].transform.Find("boss_alive").gameObject.SetActive(true);
                } 
                else
                {
                    bossIndex2List[i].SetActive(true);
                    bossIndex2List[i].transform.Find("boss_alive").gameObject.SetActive(true);
                }
            }
            else if(world - 1 > i)
            {
                if(currentBuildScene[i] < 5)
                {
                    bossIndex1List[i].SetActive(true);
                    bossIndex1List[i].transform.Find("boss_dead").gameObject.SetActive(true);
                }
                else
                {
                    bossIndex2List[i].SetActive(true);
                    bossIndex2List[i].transform.Find("boss_dead").gameObject.SetActive(true);
                }
            }
            else
            {
                bossUnknownList[i].SetActive(true);
            }
        }
        
        character.sprite = ((CharacterData)player.Data).UIIcon;
        character.SetNativeSize();
        // The character marker moves 150 units per level; level 4 places it at x = 450.
        characterroot.localPosition = new Vector2(150 * (level - 1), 0);

        // 生成房间
        for (int i = 0; i < rectangles.Count; i++)
        {
            RoomView roomview = Singleton<UIManager>.Get().CreateView<RoomView>(UI_Type_Enum.E_Room);
            roomview.transform.SetParent(minimapRoot, false);
            // Room grid coordinates are scaled by 53 units per cell, so a room at (2, -1) sits at
            // (106, -53). Rooms start hidden and are revealed as they are reached.
            roomview.transform.localPosition = new Vector2(rectangles[i].x * 53, rectangles[i].y * 53);
            roomViews.Add(roomview);
            roomview.gameObject.SetActive(false);
        }

        // 生成道路
        for (int i = 0; i < paths.Count; i++)
        {
            PathView pathView = Singleton<UIManager>.Get().CreateView<PathView>(UI_Type_Enum.E_Path);
            pathView.transform.SetParent(minimapRoot, false);

            // When both rooms share an x position the corridor is vertical. It is placed half a
            // cell (26.5) from room x toward room y and rotated 90 degrees. For example, a room at
            // grid y 0 joined to one at y 1 puts the corridor at y + 26.5.
            if (roomViews[paths[i].x].transform.localPosition.x == roomViews[paths[i].y].transform.localPosition.x)
            {
                pathView.transform.localPosition = new Vector2(roomViews[paths[i].x].transform.localPosition.x, roomViews[paths[i].x].transform.localPosition.y + 26.5f * Mathf.Sign(rectangles[paths[i].y].y - rectangles[paths[i].x].y));
                pathView.transform.localEulerAngles = Vector3.forward * 90;
            }
            else
            {
                // Otherwise the corridor is horizontal, offset half a cell along x toward room y,
                // with no rotation.
                pathView.transform.localPosition = new Vector2(roomViews[paths[i].x].transform.localPosition.x + 26.5f * Mathf.Sign(rectangles[paths[i].y].x - rectangles[paths[i].x].x), roomViews[paths[i].x].transform.localPosition.y);
                pathView.transform.localEulerAngles = Vector3.zero;
            }

            pathViews.Add(pathView);
            pathView.gameObject.SetActive(false);
        }

        // InitialSpawnPointIndex indexes both rectangles and roomViews.
        currentRoom = InitialSpawnPointIndex;
        roomViews[currentRoom].Locate(true);
        roomViews[currentRoom].gameObject.SetActive(true);

        // Only the corridors touching the start room are revealed; the rooms at their far ends
        // appear once a corridor is entered.
        for (int i = 0; i < paths.Count; i++)
        {
            if (paths[i].x != currentRoom && paths[i].y != currentRoom)
            {
                continue;
            }
            pathViews[i].gameObject.SetActive(true);
        }

        // Shifts the map container by the negated room position so the current room sits at the
        // container's origin.
        minimapRoot.localPosition = new Vector3(-roomViews[currentRoom].transform.localPosition.x, -roomViews[currentRoom].transform.localPosition.y);
    }

    /// <summary>
    /// 更新小地图
    /// </summary>
    /// <param name="index">更新地图index</param>
    /// <param name="tilemapTerrainType">当前位置tilemap类型</param>
    public void UpdateMiniMap(int index, TilemapTerrainType tilemapTerrainType)
    {
        switch(tilemapTerrainType)
        {
            case TilemapTerrainType.TilemapTerrainType_Room:
                // Repeat calls for the same room skip the reveal and recentre, and only clear a
                // corridor highlight.
                if(currentRoom != index)
                {
                    currentRoom = index;
                    roomViews[currentRoom].Locate(true);
                    roomViews[currentRoom].gameObject.SetActive(true);
                    for (int i = 0; i < paths.Count; i++)
                    {
                        if (paths[i].x != currentRoom && paths[i].y != currentRoom)
                        {
                            continue;
                        }
                        pathViews[i].gameObject.SetActive(true);
                    }
                    // Stops any centring move still running so two DOLocalMove tweens do not fight
                    // over the position.
                    minimapRoot.DOKill();
                    minimapRoot.DOLocalMove(new Vector3(-roomViews[currentRoom].transform.localPosition.x, -roomViews[currentRoom].transform.localPosition.y), 0.5f);
                }
                if(currentPath != -1)
                {
                    pathViews[currentPath].Locate(false);
                    currentPath = -1;
                }
                break;
            case TilemapTerrainType.TilemapTerrainType_Path:
                if (currentPath != index)
                {
                    currentPath = index;
                    pathViews[currentPath].Locate(true);
                    // Entering a corridor reveals the rooms at both of its ends.
                    roomViews[paths[currentPath].x].gameObject.SetActive(true);
                    roomViews[paths[currentPath].y].gameObject.SetActive(true);
                    minimapRoot.DOKill();
                    minimapRoot.DOLocalMove(new Vector3(-pathViews[currentPath].transform.localPosition.x, -pathViews[currentPath].transform.localPosition.y), 0.5f);
                }
                if (currentRoom != -1)
                {
                    roomViews[currentRoom].Locate(false);
                    currentRoom = -1;
                }
                break;
        }
    }

    /// <summary>
    /// 冲刺开始
    /// </summary>
    public void DashStart()
    {
        // Disables the dodge button and empties its fill until UpdateDashMask reports a full
        // cooldown.
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        dodgebtn.interactable = false;
        dodgebtnMask.fillAmount = 0f;
        dodgebtnIcon.SetActive(false);
    }

    /// <summary>
    /// 冲刺cd进度条
    /// </summary>
    /// <param name="value"></param>
    public void UpdateDashMask(float value)
    {
        dodgebtnMask.fillAmount = value;
        // A fill of 1 or more means the cooldown has finished, so the button and its icon are
        // restored.
        if(value >= 1)
        {
            dodgebtn.interactable = true;
            dodgebtnIcon.SetActive(true);
        }
    }

    /// <summary>
    /// 更新技能1
    /// </summary>
    /// <param name="icon"></param>
    public void UpdateSkill1(Sprite icon)
    {
        skill1btn.gameObject.SetActive(true);
        skill1btnIcon.sprite = icon;
        // Getting skill 1 returns the lucky wheel button to its normal position.
        luckywheelbtn.transform.localPosition = luckywheelOriginalPos;
    }

    /// <summary>
    /// 更新技能2
    /// </summary>
    /// <param name="icon"></param>
    public void UpdateSkill2(Sprite icon)
    {
        skill2btn.gameObject.SetActive(true);
        skill2btnIcon.sprite = icon;
    }

    /// <summary>
    /// 技能1开始
    /// </summary>
    public void Skill1Start()
    {
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        skill1btn.interactable = false;
        skill1btnMask.fillAmount = 0;
        // Kills the ready pulse, completing it first, then forces white so the mask is not left
        // mid-fade.
        skill1btnMask.DOKill(true);
        skill1btnMask.color = Color.white;
    }

    /// <summary>
    /// 技能2开始
    /// </summary>
    public void Skill2Start()
    {
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        skill2btn.interactable = false;
        skill2btnMask.fillAmount = 0;
        skill2btnMask.DOKill(true);
        skill2btnMask.color = Color.white;
    }

    /// <summary>
    /// 技能特写
    /// </summary>
    public void SkillCloseUp(int skillId)
    {
        SkillData skillData = SkillManager.GetSkillListData(skillId);
        skillcloseupcolor.color = skillData.FxColor;
        skillcloseupbg.sprite = skillData.FxTex;
        for (int i = 0; i < skillcloseupcharacter.childCount; i++)
        {
            // Turns on only the child at CharacterId - 1, so character ids are expected to start
            // at 1.
            skillcloseupcharacter.GetChild(i).gameObject.SetActive(i == GameManager.Instance.CharacterId - 1);
        }
        skillcloseupname.text = skillData.ItemName;

        skillcloseuping = true;
        // Unscaled time keeps this timer running no matter what Time.timeScale is set to.
        skillcloseupTimer = Time.unscaledTime;

        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
        skillcloseuproot.SetActive(true);
        DOTween.Restart(skillcloseup);
    }

    private void SkillCloseUpFinish()
    {
        // Resetting the timer to 0 marks the close-up inactive, so SkillCloseUp() stops checking.
        skillcloseuping = false;
        skillcloseupTimer = 0;
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        skillcloseuproot.SetActive(false);
    }

    private void SkillCloseUp()
    {
        // A timer of 0 means no close-up is running; otherwise the overlay closes once more than
        // 0.5 unscaled seconds have passed.
        if(skillcloseupTimer > 0 && Time.unscaledTime - skillcloseupTimer > skillcloseupTime)
        {
            SkillCloseUpFinish();
        }
    }

    /// <summary>
    /// 技能1图片进度条
    /// </summary>
    /// <param name="value"></param>
    public void UpdateSkill1Mask(int timer, float value)
    {
        skill1btnMask.fillAmount = value;
        // Shows timer + 1, so a timer value of 2 displays "3".
        skill1Timer.text = (timer + 1).ToString();
        // A fill of 0 or below means skill 1 is ready again: the button is re-enabled, the pulse
        // restarts and the countdown text is cleared.
        if(value <= 0)
        {
            skill1btn.interactable = true;
            skill1btnMask.color = Color.white;
            skill1btnMask.DOColor(Color.gray, 1)
            .SetEase(Ease.InOutBack)
            .SetLoops(-1, LoopType.Yoyo);
            skill1Timer.text = "";
        }
    }

    /// <summary>
    /// 技能2图片进度条
    /// </summary>
    /// <param name="value"></param>
    public void UpdateSkill2Mask(int timer, float value)
    {
        skill2btnMask.fillAmount = value;
        skill2Timer.text = (timer + 1).ToString();
        // Same ready rule as skill 1: the button is re-enabled, the pulse restarts and the text is
        // cleared.
        if (value <= 0)
        {
            skill2btn.interactable = true;
            skill2btnMask.color = Color.white;
            skill2btnMask.DOColor(Color.gray, 1)
            .SetEase(Ease.InOutBack)
            .SetLoops(-1, LoopType.Yoyo);
            skill2Timer.text = "";
        }
    }

    public void AddArtifact(ArtifactData artifactData)
    {
        // Pauses the engine while the card plays; AddArtifactFinished unpauses it when the card's
        // fourth tween completes.
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
        DOTween.Restart(this.newartifact);

        artifacticon.sprite = artifactData.Icon;
        artifactname.text = artifactData.ItemName;
        // Quality 1 to 5 picks the shadow colour at index quality - 1 (quality 3 uses entry 2).
        // Quality 6 and above switches to the shining colour effect and the colorful card material
        // instead.
        if (artifactData.Quality < 6)
        {
            for (int i = 0; i < artifactnameshadow.Length; i++)
            {
                artifactnameshadow[i].effectColor = UIConstants.Color_UI_CardTitle_Quality[artifactData.Quality - 1];
            }
            artifactnameshiningcolor.enabled = false;
        }
        else
        {
            artifactnameshiningcolor.enabled = true;
        }
        artifactinfo.text = artifactData.ShortDescription;
        artifactquality.sprite = Singleton<UIManager>.Get().UIDefine.ItemQualitySprites[artifactData.Quality - 1];
        for (int i = 0; i < artifactstars.childCount; i++)
        {
            // Turns on the first Star children, so Star 3 shows stars 0, 1 and 2.
            artifactstars.GetChild(i).gameObject.SetActive(i < artifactData.Star);
        }
        artifactbg.material = artifactData.Quality < 6?null:Singleton<UIManager>.Get().UIDefine.CardBgColorfulMat;

        newartifactmask.SetActive(true);
    }

    private void AddArtifactFinished()
    {
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        // Returns the player's condition to Normal along with unpausing the engine.
        LevelManager.Instance.Player.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);

        newartifactmask.SetActive(false);
    }
    
    /// <summary>
    /// 初始化boss血条
    /// </summary>
    /// <param name="bossname"></param>
    /// <param name="hp"></param>
    public void InitBossHp(string bossname, int hp)
    {
        // Resets the trail target and both sliders to full so a new boss does not inherit the last
        // fight's values.
        hpRate = 1;
        this.bosshpTempSlider.value = 1;
        this.bosshpSlider.value = 1;
        this.bossname.text = bossname;
        maxBossHp = hp;
        bosshpvalue.text = hp + "/" + hp;
        bosshpRoot.SetActive(true);
    }

    /// <summary>
    /// 更新boss血条
    /// </summary>
    /// <param name="curhp"></param>
    public void UpdateBossHp(int curhp)
    {
        // maxBossHp is a float, so this is float division: 300 of 1200 gives 0.25.
        hpRate = curhp / maxBossHp;
        bosshpSlider.value = hpRate;
        bosshpvalue.text = curhp + "/" + maxBossHp;
        if(curhp <= 0)
        {
            // Hides the bar half a second later using Invoke, which runs on scaled time.
            Invoke("HideBossHp",.5f);
        }
    }

    private void HideBossHp()
    {
        bosshpRoot.SetActive(false);
    }

    /// <summary>
    /// 拾取武器
    /// </summary>
    private void PickUp()
    {
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Raises the PickUp game event instead of calling a pickup method directly.
        MMGameEvent.Trigger("PickUp");
    }

    /// <summary>
    /// 更新拾取按钮状态
    /// </summary>
    /// <param name="active"></param>
    public void UpdatePickUpButton(bool active)
    {
        // The pickup and shoot buttons share a spot, so exactly one of them is visible.
        pickupbtn.gameObject.SetActive(active);
        shootbtn.gameObject.SetActive(!active);
    }

    /// <summary>
    /// 幸运轮盘
    /// </summary>
    private void LuckyWheel()
    {
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Opens the wheel only when no skill 1 is set (id -1) or when GetSkillCoolDownState
        // returns true; otherwise the click only plays a sound.
        if (SkillManager.CurSkill1Id == -1 || player.CharacterSkill.GetSkillCoolDownState())
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_LuckyWheel);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
            HideView();
        }
    }

    /// <summary>
    /// 免费血量
    /// </summary>
    private void FreeHp()
    {
        this.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeHp);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
        HideView();
    }

    private void SliderSmoothDamp()
    {
        // 更新boss血条
        if(bosshpRoot.activeSelf)
        {
            // Runs only while the boss bar is visible, easing the trail slider toward hpRate.
            bosshpTempSlider.value = Mathf.SmoothDamp(bosshpTempSlider.value, hpRate, ref refHpRate, sliderSmoothTime);
        }
        // 更新开场进度条
        if (progress.value != targetProgress && progressSliding)
        {
            progress.value = Mathf.SmoothDamp(progress.value, targetProgress, ref refHpRate, sliderSmoothTime);
        }
    }

    /// <summary>
    /// 受击特效
    /// </summary>
    public void PlayHurtFx()
    {
        hurt.DORestart();
    }

    /// <summary>
    /// 拾取血量动画
    /// </summary>
    public void PlayPickHpFx()
    {
        pickhp.DORestart();
    }

    /// <summary>
    /// 拾取护盾动画
    /// </summary>
    public void PlayPickShieldFx()
    {
        pickshield.DORestart();
    }

    /// <summary>
    /// 房间通关动画
    /// </summary>
    public void PlayRoomClearFx()
    {
        roomClearRoot.SetActive(true);
        DOTween.Restart(roomclear);
    }

    /// <summary>
    /// 关卡通关动画
    /// </summary>
    public void PlaySceneClearFx()
    {
        sceneClearRoot.SetActive(true);
        DOTween.Restart(sceneclear);
    }

    /// <summary>
    /// 获得神器动画
    /// </summary>
    public void ArtifactRewardChestAnimation(int index)
    {
        // The three chests are shown one at a time. Index 0 hides the last chest (2) and shows the
        // first; any other index hides the previous chest and shows its own.
        if(index == 0)
        {
            chestdotween[2].gameObject.SetActive(false);
            chestdotween[0].gameObject.SetActive(true);
            chestdotween[0].DORestart();
        }
        else
        {
            chestdotween[index-1].gameObject.SetActive(false);
            chestdotween[index].gameObject.SetActive(true);
            chestdotween[index].DORestart();
        }
    }

    private void OpenRoomReward()
    {
        // Every second counted reward opens the room reward view, but only while the scene still
        // has rewards left; the counter and the remaining count are both updated before the view
        // opens. Any other case raises UnlockDoors.
        if (GameManager.Instance.ArtifactRewardCounter == 2 && TilemapManager.Instance.RoomRewardCountPerScene > 0)
        {
            GameManager.Instance.ArtifactRewardCounter = 0;
            TilemapManager.Instance.RoomRewardCountPerScene--;
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_RoomReward);
            HideView();
        }
        else
        {
            MMGameEvent.Trigger("UnlockDoors");
        }
    }

    /// <summary>
    /// 挑战任务完成动画
    /// </summary>
    public void PlayMissionCompleteFx()
    {
        missionCompleteRoot.SetActive(true);
        DOTween.Restart(missionfinish);
    }

    /// <summary>
    /// 房间指引
    /// </summary>
    /// <param name="tilemapRoomType"></param>
    public void RoomGuide(TilemapRoomType tilemapRoomType)
    {
        switch (tilemapRoomType)
        {
            case TilemapRoomType.TilemapRoomType_Challenge:
                // Each room type's guide appears once: the saved flag is written before the guide
                // is shown. Input, movement and the current weapon are stopped until the guide's
                // button restores them.
                if (!ES3.Load<bool>("ChallengeGuide"))
                {
                    ES3.Save<bool>("ChallengeGuide", true);
                    guides[0].SetActive(true);
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    player.Controller.FreeMovement = false;
                    player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
                }
                break;
            case TilemapRoomType.TilemapRoomType_Coin:
                if (!ES3.Load<bool>("CoinGuide"))
                {
                    ES3.Save<bool>("CoinGuide", true);
                    guides[1].SetActive(true);
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    player.Controller.FreeMovement = false;
                    player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
                }
                break;
            case TilemapRoomType.TilemapRoomType_Shop:
                if (!ES3.Load<bool>("ShopGuide"))
                {
                    ES3.Save<bool>("ShopGuide", true);
                    guides[2].SetActive(true);
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    player.Controller.FreeMovement = false;
                    player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
                }
                break;
            case TilemapRoomType.TilemapRoomType_Treasure:
                if (!ES3.Load<bool>("TreasureGuide"))
                {
                    ES3.Save<bool>("TreasureGuide", true);
                    guides[3].SetActive(true);
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    player.Controller.FreeMovement = false;
                    player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
                }
                break;
            case TilemapRoomType.TilemapRoomType_Weapon:
                if (!ES3.Load<bool>("WeaponGuide"))
                {
                    ES3.Save<bool>("WeaponGuide", true);
                    guides[4].SetActive(true);
                    InputManager.InputBlock = true;
                    InputManager.Instance.SetMovement(Vector2.zero);
                    player.Controller.FreeMovement = false;
                    player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
                }
                break;
        }
    }

    /// <summary>
    /// boss登场播放
    /// </summary>
    /// <param name="bossIndex"></param>
    public void BossShowingUp(int bossIndex)
    {
        this.PlaySound( Audio_Type_Enum.Audio_Type_UI_Boss_Showup);
        bossshowup.SetActive(true);
        // Turns on the base, sprite and name children at bossIndex. The name tween's completion,
        // wired in Awake, hides the overlay and unpauses the engine.
        bossbaseroot.GetChild(bossIndex).gameObject.SetActive(true);
        bossspriteroot.GetChild(bossIndex).gameObject.SetActive(true);
        bossnameroot.GetChild(bossIndex).gameObject.SetActive(true);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);
    }

    /// <summary>
    /// 道具按钮事件
    /// </summary>
    /// <param name="index"></param>
    private void OnBuffBtnDown(int index, bool pressed)
    {
        // The tip text is formatted with the slot's level and the level multiplied by that slot's
        // Buff_Additional value.
        bufftip[index].SetActive(pressed);
        bufftipcontent[index].text = string.Format(UIConstants.Text_UI_Game_Buff_Tips[index], bufflv[index], bufflv[index] * GameConstants.Buff_Additional[index]);
    }

    /// <summary>
    /// 更新开局道具 +1%
    /// </summary>
    public void UpdateAdBuff()
    {
        // Raises the percentage buff by one and refreshes the current weapon's damage so the new
        // bonus takes effect.
        bufflv[0]++;
        bufflevel[0].text = bufflv[0] + "%";
        LevelManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.UpdateDamageCaused();
    }
}
