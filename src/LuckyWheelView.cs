/*
 * Runs a lucky wheel where spending a key spins to one of six skill slots, and the landed skill
 * can be equipped as Skill1. Awake wires children and buttons, and OnInit locks player control and
 * rebuilds the slot visuals from the saved SkillList. Roll starts a spin that Update drives
 * through a timed acceleration phase and then an easing phase; landing sets skillIndex and
 * canEquip. Equip flies the icon out, saves and equips the skill, and OnEquipFinished refills the
 * slot with a newly rolled skill. The block flag stops SelectSkill, Equip, Roll and Refresh while
 * a spin or equip tween runs.
 */
using System;
using DG.Tweening;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class LuckyWheelView : BaseView
{
    private Text keycount;
    private Button backbtn;
    private DOTweenAnimation keydotween;
    private Image curskillicon;
    private Text curskillinfo;
    private Text curskillname;
    private Image equipedskillicon;
    private Text equipedskillinfo;
    private Text equipedskillname;
    private Button equipbtn;
    private Button refreshbtn;
    private Transform skillroot;
    private Image[] skillicon = new Image[6];
    private Button[] skillbtn = new Button[6];
    private Image[] skillbg = new Image[6];
    private GameObject[] skillselect = new GameObject[6];
    private Button rollbtn;
    private int keyCount;
    /// <summary>
    /// Skill id per slot, loaded from the SkillList save; skillIds[i] is drawn in slot i.
    /// </summary>
    private int[] skillIds;
    /// <summary>
    /// Slot picked by Roll before the animation starts; it is copied into skillIndex only once the
    /// wheel settles.
    /// </summary>
    private int rolledIndex;
    /// <summary>
    /// Slot whose select marker is on and whose details fill the current-skill panel, or -1 for
    /// none.
    /// </summary>
    private int selectedSkillIndex;
    /// <summary>
    /// Slot the wheel last landed on, or -1 before any landing; Equip and OnEquipFinished act on
    /// this slot.
    /// </summary>
    private int skillIndex;
    private bool block;
    private bool rotating;
    /// <summary>
    /// False during the timed spin phase, and true once Update switches to easing toward
    /// TargetAngle.
    /// </summary>
    private bool stopRotating;
    /// <summary>
    /// Set only when a spin lands and cleared by Equip and Refresh, so each landing can be equipped
    /// at most once.
    /// </summary>
    private bool canEquip;
    private float targetAngle;
    private float currentAngle;
    private float spinElapsed;
    private float acceleateFactor;
    /// <summary>
    /// Tween target for the icon being equipped, which shrinks to 0.6 scale on the way.
    /// </summary>
    private Vector3 targetPos = new Vector3(933, -12, 0); //目标位置
    private Vector3 originalPos = new Vector3(0, 290, 0); //原始位置

    /// <summary>
    /// Peak spin speed in degrees per second, reached after acceleateTime seconds of linear ramp.
    /// </summary>
    private int rotateSpeed = 1080;
    private float acceleateTime = 0.4f;
    /// <summary>
    /// Seconds of driven spin, ramp included, before easing starts.
    /// </summary>
    private float rotateTime = 1;

    /// <summary>
    /// Distance in degrees at which the easing spin counts as arrived and snaps to the slot angle.
    /// </summary>
    private float angleOffset = 0.2f;

    //旋转角度
    private float TargetAngle
    {
        // Folds any angle into 0..360, then adds two full clockwise turns as a negative angle:
        // rolledIndex 2 gives 120, so the target is -120 - 720 = -840, which matches the -120 snap
        // in Update.
        set
        {
            targetAngle = Mathf.Abs(value);
            targetAngle %= 360;
            targetAngle = -targetAngle - 720;
        }
        get { return targetAngle; }
    }
    /// <summary>
    /// Three onboarding overlays shown in turn: on first open, after the first landing, and after
    /// the first equip.
    /// </summary>
    private GameObject[] guide = new GameObject[3];
    /// <summary>
    /// Onboarding step: 1 after the first overlay shows, 2 after a landing, 3 after an equip. A
    /// loaded 999 keeps every step condition false.
    /// </summary>
    private int guideindex;

    #region 生命周期

    private void Awake()
    {
        keycount = GetChildComponent<Text>("top/key/value");
        backbtn = GetChildComponent<Button>("top/backbtn");
        backbtn.onClick.AddListener(() =>
        {
            Resume();
        });

        keydotween = GetChildComponent<DOTweenAnimation>("top/key/tween_keyicon");

        var curskill = GetChild("right/curskill");
        curskillicon = GetChildComponent<Image>("icon", curskill, true);
        curskillinfo = GetChildComponent<Text>("info", curskill, true);
        curskillname = GetChildComponent<Text>("name", curskill, true);

        var equipedskill = GetChild("right/equipedskill");
        equipedskillicon = GetChildComponent<Image>("icon", equipedskill, true);
        equipedskillinfo = GetChildComponent<Text>("info", equipedskill, true);
        equipedskillname = GetChildComponent<Text>("name", equipedskill, true);

        equipbtn = GetChildComponent<Button>("right/equipbtn");
        equipbtn.onClick.AddListener(() =>
        {
            Equip();
        });
        refreshbtn = GetChildComponent<Button>("right/refreshbtn");
        refreshbtn.onClick.AddListener(() =>
        {
            Refresh();
        });

        skillroot = GetChild("center/wheelitems").transform;
        // Child 0 of wheelitems is not a slot; children 1 to 6 fill slots 0 to 5.
        for (int i = 1; i < skillroot.childCount; i++)
        {
            // Copy of the slot index for the closure, because i keeps changing after the listener
            // is added.
            var temp = i - 1;
            skillicon[i - 1] = GetChildComponent<Image>("skill", skillroot.GetChild(i), true);
            skillbtn[i - 1] = skillicon[i - 1].GetComponent<Button>();
            skillbtn[i - 1].onClick.AddListener(() =>
            {
                SelectSkill(temp);
            });
            skillbg[i - 1] = GetChildComponent<Image>("fx", skillroot.GetChild(i), true);
            skillselect[i - 1] = GetChild("select", skillroot.GetChild(i), true);
        }

        rollbtn = GetChildComponent<Button>("center/rollbtn");
        rollbtn.onClick.AddListener(() =>
        {
            Roll();
        });

        guide[0] = transform.Find("guide1").gameObject;
        guide[1] = transform.Find("guide2").gameObject;
        guide[2] = transform.Find("guide3").gameObject;
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(LuckyWheelViewAction).Name);
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Stops input, movement and the current weapon while the wheel is open; DestroyEvent
        // restores input and movement.
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<LevelManager>.Instance.Player.Controller.FreeMovement = false;
        MMSingleton<LevelManager>.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
        keyCount = MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.GetQuantity("key");

        skillIds = ES3.Load<int[]>("SkillList");
        keycount.text = "x" + keyCount.ToString();
        // Cleared before ResetLuckyWheel runs, so its per-slot restore branches are skipped on
        // open.
        skillIndex = -1;
        selectedSkillIndex = -1;
        skillroot.localEulerAngles = Vector3.zero;

        canEquip = false;
        ResetLuckyWheel();

        // Slot sprites are reloaded from skillIds only when SkillManager flags the list as
        // changed; otherwise the images keep their current sprites.
        if (SkillManager.refreshSkillList)
        {
            for (int i = 0; i < skillicon.Length; i++)
            {
                var data = SkillManager.GetSkillList1Data(skillIds[i]);
                skillicon[i].sprite = data.Icon;
            }

            SkillManager.refreshSkillList = false;
        }

        // Returns every slot to a visible, unselected icon at rest, which also undoes an icon
        // hidden by OnEquipFinished.
        for (int i = 0; i < skillicon.Length; i++)
        {
            skillicon[i].enabled = true;
            skillicon[i].transform.localPosition = originalPos;
            skillicon[i].transform.localScale = Vector3.one;
            skillbg[i].DOKill();
            skillbg[i].color = UIConstants.Color_UI_Skill_UnSelected;
            skillselect[i].SetActive(false);
        }

        if (SkillManager.CurSkill1Id != -1)
        {
            equipedskillicon.enabled = true;
            // CurSkill1Id is the level-packed SkillDataList index, -1 when nothing is equipped.
            var data = SkillManager.GetSkillListData(SkillManager.CurSkill1Id);
            equipedskillicon.sprite = data.Icon;
            equipedskillinfo.text = data.Description;
            equipedskillname.text = data.ItemName;
        }
        else
        {
            equipedskillicon.enabled = false;
            equipedskillinfo.text = "点击转盘中的技能图标展示信息<color=#66d2fa>信息</color>";
            equipedskillname.text = "未选择";
        }

        // When the saved value is 0, overlay 0 shows, the step moves to 1, and 999 is stored so
        // later opens skip the onboarding.
        guideindex = ES3.Load<int>("LuckyWheelGuideIndex");
        if (guideindex == 0)
        {
            guide[0].gameObject.SetActive(true);
            guideindex++;
            ES3.Save("LuckyWheelGuideIndex", 999);
        }

        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
    }

    public void UpdateKey(int key)
    {
        // Updates only the counter and its label; the inventory is not changed here.
        keyCount = key;
        keycount.text = "x" + keyCount.ToString();
    }

    #endregion


    #region 按钮

    private void Resume()
    {
        // OnInit does not reset block or rotating, so closing the view clears them here.
        block = false;
        rotating = false;
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        Destroy();
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }

    private void SelectSkill(int index)
    {
        if (block)
        {
            return;
        }

        if (selectedSkillIndex != -1)
        {
            //上一个技能
            skillselect[selectedSkillIndex].SetActive(false);
        }

        //选择当前技能
        selectedSkillIndex = index;
        skillselect[selectedSkillIndex].SetActive(true);
        curskillicon.enabled = true;
        // Wheel slots look up data with the raw skill id through GetSkillList1Data, while the
        // equipped panel uses the level-packed id.
        var data = SkillManager.GetSkillList1Data(skillIds[selectedSkillIndex]);
        curskillicon.sprite = data.Icon;
        curskillinfo.text = data.Description;
        curskillname.text = data.ItemName;
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
    }

    private void Equip()
    {
        if (block)
        {
            return;
        }

        // True only after a landing, until Equip or Refresh clears it.
        if (!canEquip)
        {
            return;
        }

        block = true;
        // Moves the landed icon to targetPos while shrinking it, on unscaled time. OnEquipFinished
        // runs when the move ends and clears block.
        skillicon[skillIndex].transform.DOLocalMove(targetPos, 0.5f).SetUpdate(true).SetEase(Ease.OutQuad)
            .OnComplete(OnEquipFinished);
        skillicon[skillIndex].transform.DOScale(Vector3.one * 0.6f, 0.5f).SetUpdate(true).SetEase(Ease.OutQuad);
        canEquip = false;
        // The save keeps the ItemID and CurSkill1Id packs it with its level, as CharacterSkill does.
        ES3.Save("Skill1", skillIds[skillIndex] + 1);
        // Packs id and level together: id 4 at level 2 gives 39 * 1 + 4 + 1 = 44, and at level 1
        // the result is just id + 1.
        SkillManager.CurSkill1Id = 39 * (SkillManager.SkillLv[skillIds[skillIndex]] - 1) + skillIds[skillIndex] + 1;

        // The equipped slot gets a new random skill right away, but its sprite is only swapped in
        // OnEquipFinished, so the old icon is the one that flies out.
        skillIds[skillIndex] = SkillManager.RandomSkillId(skillIndex);
        // Saves SkillManager.RandomSkillList under SkillList, not the local skillIds array.
        ES3.Save("SkillList", SkillManager.RandomSkillList.ToArray());

        var data = SkillManager.GetSkillListData(SkillManager.CurSkill1Id);
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSkill1, data.Icon);
        MMSingleton<LevelManager>.Instance.Player.CharacterSkill.EquipSkill1(data);

        // Onboarding step 2 to 3: after the first equip, overlay 1 is replaced by overlay 2.
        if (guideindex == 2)
        {
            guide[1].gameObject.SetActive(false);
            guide[2].gameObject.SetActive(true);
            guideindex++;
        }

        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_LuckyWheel_Equip);
    }

    private void OnEquipFinished()
    {
        block = false;
        // The slot icon stays hidden until ResetLuckyWheel (on the next roll or refresh) or OnInit
        // enables it again.
        skillicon[skillIndex].enabled = false;

        equipedskillicon.enabled = true;
        var data = SkillManager.GetSkillListData(SkillManager.CurSkill1Id);
        equipedskillicon.sprite = data.Icon;
        equipedskillinfo.text = data.Description;
        equipedskillname.text = data.ItemName;

        data = SkillManager.GetSkillList1Data(skillIds[skillIndex]);
        skillicon[skillIndex].sprite = data.Icon;
        skillicon[skillIndex].transform.localPosition = originalPos;
        skillicon[skillIndex].transform.localScale = Vector3.one;
        skillbg[skillIndex].DOKill();
        skillbg[skillIndex].color = UIConstants.Color_UI_Skill_UnSelected;
        // Stops the equip button's endless pulse that started at landing.
        equipbtn.transform.DOKill();
        equipbtn.transform.localScale = Vector3.one;
    }

    private void Roll()
    {
        if (block)
        {
            return;
        }

        // With no keys, the free-key view opens instead and nothing is spent.
        if (keyCount <= 0)
        {
            //没钥匙
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeKey);
            return;
        }

        // Clears the previous landing's highlight and panel before the new spin.
        ResetLuckyWheel();
        block = true;
        rotating = true;
        stopRotating = false;
        // The integer Range excludes its upper bound, so the result is a slot from 0 to 5, chosen
        // before the animation starts.
        rolledIndex = UnityEngine.Random.Range(0, 6);
        // Slot n rests at -60 * n degrees; TargetAngle adds the extra turns.
        TargetAngle = rolledIndex * 60;
        spinElapsed = 0;
        acceleateFactor = 0;

        // The key is spent when the spin starts, on both the label and the inventory.
        keyCount--;
        keycount.text = "x" + keyCount.ToString();
        MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.UseItem("key", 1);

        keydotween.DORestart();
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_LuckyWheel_Roll);
    }

    private void Refresh()
    {
        // The click sound plays even when the refresh is then ignored.
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (block)
        {
            return;
        }

        // The wheel is rerolled only inside the reward video callback; if that callback never
        // runs, nothing changes.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            ResetLuckyWheel();
            skillIds = SkillManager.RandomSkillContent().ToArray();
            ES3.Save("SkillList", skillIds);
            for (int i = 0; i < skillicon.Length; i++)
            {
                var data = SkillManager.GetSkillList1Data(skillIds[i]);
                skillicon[i].sprite = data.Icon;
                skillbg[i].color = UIConstants.Color_UI_Skill_UnSelected;
            }

            SkillManager.refreshSkillList = false;
            // A landing that was not equipped is discarded by the refresh.
            canEquip = false;
        });
    }

    #endregion


    #region 方法


    //重置转盘（刷新转盘时调用）
    private void ResetLuckyWheel()
    {
        // Restores the last landed slot: shows its icon, brings it back from a half-finished
        // fly-out, and stops its highlight pulse.
        if (skillIndex != -1)
        {
            skillicon[skillIndex].enabled = true;
            skillicon[skillIndex].transform.localPosition = originalPos;
            skillicon[skillIndex].transform.localScale = Vector3.one;
            skillbg[skillIndex].DOKill();
            skillbg[skillIndex].color = UIConstants.Color_UI_Skill_UnSelected;
        }

        if (selectedSkillIndex != -1)
        {
            skillselect[selectedSkillIndex].SetActive(false);
        }

        equipbtn.transform.DOKill();
        equipbtn.transform.localScale = Vector3.one;
        curskillicon.enabled = false;
        curskillinfo.text = "点击转盘中的技能图标展示信息<color=#66d2fa>信息</color>";
        curskillname.text = "未选择";
    }

    #endregion

    private void Update()
    {
        // All motion here uses unscaled time, so the wheel keeps turning while the game is paused.
        if (rotating)
        {
            if (stopRotating) //匀速旋转完毕 开始计算缓速
            {
                // Lerping by a per-frame fraction gives an exponential slowdown: each frame closes
                // about 2 × deltaTime of the remaining gap, so at 1/60 s roughly 3.3 percent.
                currentAngle = Mathf.Lerp(currentAngle, TargetAngle, Time.unscaledDeltaTime * 2); //缓慢转动
                skillroot.rotation = Quaternion.Euler(0, 0, currentAngle);

                //到目标角度
                if (angleOffset >= Mathf.Abs(currentAngle - TargetAngle))
                {
                    skillIndex = rolledIndex;
                    skillroot.localEulerAngles = Vector3.forward * -60 * skillIndex;
                    rotating = false;
                    // Starts endless yoyo pulses on the slot background and the equip button;
                    // ResetLuckyWheel and OnEquipFinished kill them.
                    skillbg[skillIndex].DOColor(UIConstants.Color_UI_Skill_Selected, 0.5f).SetLoops(-1, LoopType.Yoyo)
                        .SetEase(Ease.Linear).SetUpdate(true);
                    equipbtn.transform.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
                    block = false;
                    canEquip = true;
                    // Fills the current-skill panel with the landed skill; block is already false,
                    // so SelectSkill does not return early.
                    SelectSkill(skillIndex);

                    // Onboarding step 1 to 2 after the first landing.
                    if (guideindex == 1)
                    {
                        guide[0].gameObject.SetActive(false);
                        guide[1].gameObject.SetActive(true);
                        guideindex++;
                    }

                    return;
                }
            }
            else //旋转周加速
            {
                spinElapsed += Time.unscaledDeltaTime;
                // Speed ramps linearly from 0 to rotateSpeed over acceleateTime: at 0.2 s the
                // factor is 0.5, so the wheel turns 540 degrees per second clockwise about z.
                acceleateFactor = spinElapsed / acceleateTime;
                acceleateFactor = Mathf.Clamp01(acceleateFactor);
                skillroot.Rotate(Vector3.back, acceleateFactor * rotateSpeed * Time.unscaledDeltaTime, Space.Self);

                if (spinElapsed > rotateTime)
                {
                    stopRotating = true;
                    // Maps the Euler z (0..360) into (-360, 0]: z 300 gives -60, so easing toward
                    // -840 keeps turning clockwise for 780 more degrees.
                    currentAngle = -1f * (360 - skillroot.localEulerAngles.z) % 360;
                }
            }
        }
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        // Undoes the input block and movement lock from OnInit and hides the last onboarding
        // overlay.
        InputManager.InputBlock = false;
        MMSingleton<LevelManager>.Instance.Player.Controller.FreeMovement = true;
        guide[2].gameObject.SetActive(false);
    }
}
