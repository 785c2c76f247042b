/*
 * Fills a clickable card with an item's icon, quality frame, name, stars, description and a fixed
 * type label, and forwards button clicks to a callback supplied by the caller. Awake caches the
 * child widgets once. Each filled UpdateIcon overload rewrites them, so one card can be reused for
 * different items. Quality is 1-based and indexes the quality sprite and color tables as
 * Quality-1. Below 6 the name shadows are recolored per quality; at 6 and above a shining name
 * effect and the colorful background material are switched on.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardView : BaseView
{
    /// <summary>
    /// Re-anchored on every UpdateIcon call.
    /// </summary>
    private RectTransform rectTransform;
    /// <summary>
    /// Direct child shown or hidden by requireHide; the type label lives under it.
    /// </summary>
    private GameObject hide;

    private Image cardicon;
    private Image cardquality;
    private Text cardname;
    private Shadow[] cardnameshadow;
    private NovaShiningColor cardnameshiningcolor;
    private Transform cardstars;
    private Text cardinfo;
    private Text cardtype;
    private GameObject cardfx;

    private Button button;
    private Image cardbg;
    private Action onSelect;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        hide = transform.Find("hide").gameObject;
        cardbg = GetChildComponent<Image>("icon", true);

        cardicon = GetChildComponent<Image>("icon", true);
        cardquality = GetChildComponent<Image>("quality", true);
        cardname = GetChildComponent<Text>("name", true);
        // GetComponents collects every Shadow on the name text, so stacked shadows are all
        // recolored together.
        cardnameshadow = cardname.GetComponents<Shadow>();
        cardnameshiningcolor = cardname.GetComponent<NovaShiningColor>();
        cardstars = transform.Find("stars");
        cardinfo = GetChildComponent<Text>("info", true);
        // The type label is looked up as a direct child of hide, not of the card root.
        cardtype = GetChildComponent<Text>("type", hide, true);
        cardfx = transform.Find("cardfx").gameObject;

        button = GetChildComponent<Button>("base", true);
        // The lambda calls Select, which reads onSelect at click time, so the callback set by the
        // latest UpdateIcon call is the one used.
        button.onClick.AddListener(() => { Select(); });
        cardbg = button.GetComponent<Image>();
    }

    /// <summary>
    /// requireHide true hides both the hide group and cardfx. canSelected only sets the button's
    /// interactable flag.
    /// </summary>
    public void UpdateIcon(AnchorPresets anchorPresets, ArtifactData artifactData, bool canSelected, Action onSelect, bool requireHide)
    {
        rectTransform.SetAnchor(anchorPresets);
        hide.SetActive(!requireHide);
        cardfx.SetActive(!requireHide);
        this.onSelect = onSelect;
        button.interactable = canSelected;
        cardicon.sprite = artifactData.Icon;
        cardicon.SetNativeSize();
        cardicon.transform.localEulerAngles = Vector3.zero;
        // Rotation and scale are reset after SetNativeSize, so a reused card starts from the same
        // icon size, 0.7 of native.
        cardicon.transform.localScale = Vector3.one * 0.7f;

        // Quality must be at least 1; for example, Quality 3 reads element 2.
        cardquality.sprite = Singleton<UIManager>.Get().UIDefine.ItemQualitySprites[artifactData.Quality-1];
        cardname.text = artifactData.ItemName;

        // Quality 4 sets every shadow to color entry 3 and turns shining off. Quality 6 turns
        // shining on and leaves the shadows as they were.
        if (artifactData.Quality < 6)
        {
            for (int i = 0; i < cardnameshadow.Length; i++)
            {
                cardnameshadow[i].effectColor = UIConstants.Color_UI_CardTitle_Quality[artifactData.Quality-1];
            }
            cardnameshiningcolor.enabled = false;
        }
        else
        {
            cardnameshiningcolor.enabled = true;
        }

        // With Star 3 and five star children, children 0–2 are shown and 3–4 are hidden.
        for (int i = 0; i < cardstars.childCount; i++)
        {
            cardstars.GetChild(i).gameObject.SetActive(i < artifactData.Star);
        }
        cardinfo.text = artifactData.UIDescription;
        cardtype.text = "遗物";
        cardbg.color = UIConstants.Color_UI_CardBg_Quality[artifactData.Quality-1];
        // A null material makes the Image fall back to the default UI material.
        cardbg.material = artifactData.Quality < 6 ? null : Singleton<UIManager>.Get().UIDefine.CardBgColorfulMat;
    }

    public void UpdateIcon(InventoryWeapon inventoryWeapon, bool canSelected)
    {
    }

    public void UpdateIcon(BaseItem baseItem, bool canSelected)
    {
    }

    public void UpdateIcon(SkillData skillData, bool canSelected)
    {
    }

    /// <summary>
    /// Same steps as the artifact overload, except that stars follow Quality and the background
    /// color is left unchanged.
    /// </summary>
    public void UpdateIcon(AnchorPresets anchorPresets, BaseItem lootData, bool canSelected, Action onSelect, bool requireHide)
    {
        rectTransform.SetAnchor(anchorPresets);
        hide.SetActive(!requireHide);
        cardfx.SetActive(!requireHide);
        this.onSelect = onSelect;
        button.interactable = canSelected;
        cardicon.sprite = lootData.Icon;
        cardicon.SetNativeSize();
        cardicon.transform.localEulerAngles = Vector3.zero;
        cardicon.transform.localScale = Vector3.one * 0.7f;

        cardquality.sprite = Singleton<UIManager>.Get().UIDefine.ItemQualitySprites[lootData.Quality - 1];
        cardname.text = lootData.ItemName;

        if (lootData.Quality < 6)
        {
            for (int i = 0; i < cardnameshadow.Length; i++)
            {
                cardnameshadow[i].effectColor = UIConstants.Color_UI_CardTitle_Quality[lootData.Quality - 1];
            }
            cardnameshiningcolor.enabled = false;
        }
        else
        {
            cardnameshiningcolor.enabled = true;
        }

        for (int i = 0; i < cardstars.childCount; i++)
        {
            cardstars.GetChild(i).gameObject.SetActive(i < lootData.Quality);
        }
        cardinfo.text = lootData.Description;
        cardtype.text = "材料";
        cardbg.material = lootData.Quality < 6 ? null : Singleton<UIManager>.Get().UIDefine.CardBgColorfulMat;
    }

    /// <summary>
    /// With no callback set, only the click sound plays.
    /// </summary>
    public void Select()
    {
        onSelect?.Invoke();
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
    }
}
