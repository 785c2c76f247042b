/*
 * Lets the player raise skills by quality tier, paying saved soul essence or watching an ad. Awake
 * groups the skill table by quality, and SelectQuality spawns one SkillView per listed skill at
 * that tier, showing each at its current level. SelectSkill then loads the chosen skill's details
 * and next-level price into shared fields that Upgrade and AdUpgrade read. OnSkillUpgrade advances
 * the level here, on the card and in SkillManager, then saves.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillUpgradeView : BaseView
{
    private Button backbtn;
    private Text soul;
    private Button[] qualitybtn = new Button[5]; 
    private GameObject[] qualityselect = new GameObject[5];
    private Transform skillgrid;
    private DG.Tweening.DOTweenAnimation skillgridDotween;

    /// <summary>
    /// Every table entry grouped by Quality, with Quality 1 to 5 landing in slots 0 to 4.
    /// </summary>
    List<List<SkillData>> skillDatas = new List<List<SkillData>>() { new List<SkillData>(), new List<SkillData>(), new List<SkillData>(), new List<SkillData>(), new List<SkillData>() };
    /// <summary>
    /// Only entries with a table index below 39, grouped the same way; one card is built for each
    /// entry here.
    /// </summary>
    private List<List<SkillData>> skillLv1Datas = new List<List<SkillData>>() { new List<SkillData>(), new List<SkillData>(), new List<SkillData>(), new List<SkillData>(), new List<SkillData>() };
    /// <summary>
    /// The entry currently shown for each card at the skill's present level; it is parallel to
    /// skillViews.
    /// </summary>
    private List<SkillData> tempSkillDatas = new List<SkillData>();
    private List<SkillView> skillViews = new List<SkillView>();

    private Image skillicon;
    private Text skillname;
    private Text curlvinfo;
    private Text nextlvinfo;

    private Button upgradebtn;
    private Button adupgradebtn;
    private Text upgradeprice;
    private GameObject upgrademax;
    private GameObject adupgrademax;
    private DG.Tweening.DOTweenAnimation error;

    private SkillView selectedView;
    /// <summary>
    /// Shown tier; -1 means none, so the first SelectQuality after opening always runs.
    /// </summary>
    private int quality=-1;
    private int index=-1;
    /// <summary>
    /// Level of the selected skill, shared by SelectSkill, Upgrade and OnSkillUpgrade; 3 is treated
    /// as the top level.
    /// </summary>
    private int lv;
    /// <summary>
    /// Cost of the selected skill's next level; it is left unchanged once the skill reaches 3.
    /// </summary>
    private int price_soulEssence;

    private int soulEssence;//灵魂
    private void Awake()
    {
        backbtn = GetChildComponent<Button>("top/backbtn", false);
        backbtn.onClick.AddListener(() => { Destroy(true); });
        soul = GetChildComponent<Text>("top/soul/soulvalue", false);
        Transform qualityParent = GetChild("bottom/quality", false).transform;
        // The arrays hold five entries, so there can be at most five quality buttons.
        for (int i = 0; i < qualityParent.childCount; i++)
        {
            qualitybtn[i] = qualityParent.GetChild(i).GetComponent<Button>();
            int temp = i;
            qualitybtn[i].onClick.AddListener(() => { SelectQuality(temp); });
            qualityselect[i] = GetChild("select", qualitybtn[i].gameObject, true);
        }
        skillgrid = GetChild("bottom/skills/grid", false).transform;
        skillgridDotween=skillgrid.GetComponent<DG.Tweening.DOTweenAnimation>();
        GameObject info = GetChild("bottom/info", false);
        skillicon = GetChildComponent<Image>("skillbase/mask/icon", info, false);
        skillname = GetChildComponent<Text>("name", info, true);
        curlvinfo = GetChildComponent<Text>("curlvinfo", info, true);
        nextlvinfo = GetChildComponent<Text>("nextlvinfo", info, true);
        upgradebtn = GetChildComponent<Button>("bottom/upgradebtn", false);
        upgradebtn.onClick.AddListener(() => { Upgrade(); });
        upgradeprice = GetChildComponent<Text>("value", upgradebtn.gameObject, true);
        upgrademax = GetChild("max", upgradebtn.gameObject, true);
        adupgradebtn = GetChildComponent<Button>("bottom/adupgradebtn", false);
        adupgradebtn.onClick.AddListener(() => { AdUpgrade(); });
        adupgrademax= GetChild("max", adupgradebtn.gameObject, true);
        error = transform.Find("tips").GetComponent<DG.Tweening.DOTweenAnimation>();
        doTweenId = "skillupgrade";
        //数据初始化
        for (int i = 0; i < SkillManager.SkillDataList.Count; i++)
        {
            if (i < 39)
            {
                skillLv1Datas[SkillManager.SkillDataList[i].Quality-1].Add(SkillManager.SkillDataList[i]);
            }
            skillDatas[SkillManager.SkillDataList[i].Quality-1].Add(SkillManager.SkillDataList[i]);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);//控制停下
        ColonyManager.Instance.Player.Controller.FreeMovement=false;//不允许移动
        // Soul essence is read from ES3 storage each time the view opens and written back after
        // each paid upgrade.
        soulEssence = ES3.Load<int>("SoulEssence");
        soul.text = soulEssence.ToString();
        SelectQuality(0);
    }
    private void SelectQuality(int quality)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Reselecting the current tier only plays the click.
        if (this.quality == quality) return;
        this.quality = quality;
        for (int i = 0; i < qualityselect.Length; i++)
        {
            qualityselect[i].SetActive(i == quality);
        }
        // Reset before the cards are rebuilt, so SelectSkill(0) runs and does not try to deselect
        // a destroyed card.
        index = -1;
        tempSkillDatas.Clear();
        for (int i = skillViews.Count -1; i >=0 ; i--)
        {
            skillViews[i].Destroy(true);
        }
        skillViews.Clear();
        for (int i = 0; i < skillLv1Datas[quality].Count; i++)
        {
            // lv is overwritten for each card here; SelectSkill(0) below sets it back to the
            // chosen skill's level.
            lv=SkillManager.SkillLv[skillLv1Datas[quality][i].ItemID - 1];
            // Picks the entry for the skill's current level: ItemID 7 at level 2 gives 39 + 6 =
            // 45.
            tempSkillDatas.Add(SkillManager.SkillDataList[39*(lv-1)+ skillLv1Datas[quality][i].ItemID - 1]);
            skillViews.Add(Singleton<UIManager>.Get().CreateView<SkillView>(UI_Type_Enum.E_Skill));
            // Copied so each card's callback selects its own index.
            int temp = i;
            skillViews[i].UpdateIcon(tempSkillDatas[i], lv, () => { SelectSkill(temp); });
            skillViews[i].transform.SetParent(skillgrid);
            skillViews[i].transform.localPosition = Vector3.zero;
            skillViews[i].transform.localEulerAngles = Vector3.zero;
            skillViews[i].transform.localScale = Vector3.one;
        }
        SelectSkill(0);
        skillgridDotween.DORestart();
    }
    private void SelectSkill(int index)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (this.index == index) return;
        // The previous card is unmarked only when one was selected.
        if (this.index != -1) selectedView.Select(false);
        
        this.index = index;
        selectedView = skillViews[index];
        selectedView.Select(true);
        skillicon.sprite=tempSkillDatas[index].Icon;
        skillname.text = tempSkillDatas[index].ItemName;
        lv=SkillManager.SkillLv[tempSkillDatas[index].ItemID-1];
        curlvinfo.text = tempSkillDatas[index].Description;
        // At level 3 there is no next description or price, and both max markers show.
        if (lv == 3)
        {
            nextlvinfo.text = "";
            upgrademax.SetActive(true);
            adupgrademax.SetActive(true);
        }
        else
        {
            // Reads the entry one level up: ItemID 7 at level 2 gives 39 × 2 + 6 = 84.
            nextlvinfo.text = SkillManager.SkillDataList[39*lv+ skillLv1Datas[this.quality][index].ItemID - 1].Description;
            // Prices are indexed by level minus one, so level 1 uses the first price.
            upgradeprice.text = skillLv1Datas[quality][index].UpgradePrice_SoulEssence[lv-1].ToString();
            upgrademax.SetActive(false);
            adupgrademax.SetActive(false);
            price_soulEssence = skillLv1Datas[quality][index].UpgradePrice_SoulEssence[lv-1];
        }
    }
    private void Upgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Does nothing at level 3; the stored price is stale there, so this guard must come first.
        if (lv == 3) return;
        if (soulEssence < price_soulEssence)
        {
            error.DORestart();
            return;
        }
        soulEssence -= price_soulEssence;
        // The new balance is saved at once and sent out so other views can refresh their soul
        // display.
        ES3.Save<int>("SoulEssence", soulEssence);
        soul.text = soulEssence.ToString();
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSoul, new System.Object[] { soulEssence });
        OnSkillUpgrade();
    }

    private void AdUpgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (lv == 3) return;
        // The ad path skips the essence check and cost; the upgrade happens only when AdManager
        // invokes the callback.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>{
            OnSkillUpgrade();
        });
    }

    private void OnSkillUpgrade()
    {
        // Incremented first, so the entry, texts and price below are read for the new level.
        lv++;
        tempSkillDatas[index] = SkillManager.SkillDataList[39 * (lv - 1) + skillLv1Datas[quality][index].ItemID - 1];
        skillname.text = tempSkillDatas[index].ItemName;
        curlvinfo.text = tempSkillDatas[index].Description;
        if (lv == 3)
        {
            nextlvinfo.text = "";
            adupgrademax.SetActive(true);
            upgrademax.SetActive(true);
        }
        else
        {
            nextlvinfo.text = SkillManager.SkillDataList[39 * lv + skillLv1Datas[quality][index].ItemID - 1].Description;
            upgradeprice.text = skillLv1Datas[quality][index].UpgradePrice_SoulEssence[lv-1].ToString();
            adupgrademax.SetActive(false);
            price_soulEssence = skillLv1Datas[quality][index].UpgradePrice_SoulEssence[lv-1];
        }
        selectedView.Upgrade();
        // SkillManager.SkillLv is raised separately from the local lv, and both must move together
        // for later reads to match.
        SkillManager.SkillLv[skillLv1Datas[quality][index].ItemID-1]++;
        SkillManager.Save();
    }

    public override void OnClose()
    {
        InputManager.InputBlock = false;
        ColonyManager.Instance.Player.Controller.FreeMovement=true;//取消移动限制
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
        for (int i = skillViews.Count - 1; i >= 0; i--)
        {
            skillViews[i].Destroy(true);
        }
        skillViews.Clear();
        // Reset so the SelectQuality(0) in the next OnInit is not skipped.
        quality = -1;
    }
}
