/*
 * One cell of the wiki grid. UpdateIcon stores its category, index and lock state and tints the
 * icon to match. Clicking the background plays a sound and sends UpdateSelectedWiki with the cell
 * itself and those values. UpdateSelect toggles its highlight.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class WikiItemView : BaseView
{
    private Image icon;
    private RectTransform iconrect;
    private Button button;
    private GameObject mark;
    private GameObject select;

    private WikiType wikiType;
    private int index;
    private bool unlock;


    private void Awake()
    {
        button = GetChildComponent<Button>("bg", true);
        button.onClick.AddListener(() =>
        {
            Select();
        });

        icon = GetChildComponent<Image>("icon", true);
        iconrect = icon.GetComponent<RectTransform>();
        mark = GetChild("mark", true);
        select = GetChild("select", true);
    }

    public void UpdateIcon(WikiType wikiType, int index, Sprite icon, bool unlock)
    {
        this.wikiType = wikiType;
        this.index = index;
        this.icon.sprite = icon;
        this.icon.color = unlock ? UIConstants.Color_UI_Wiki_Unlock : UIConstants.Color_UI_Wiki_Lock;
        this.icon.SetNativeSize();
        // Keeps the sprite's native height but forces the width to 166, so every cell's icon is
        // the same width.
        iconrect.sizeDelta = new Vector2(166, iconrect.sizeDelta.y);
        this.unlock = unlock;
        // The mark object shows only while the entry is locked.
        mark.SetActive(!unlock);
    }

    public void Select()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        UINotify.Get().SendNotification(UIEvent.UpdateSelectedWiki, this, wikiType, index, unlock);
    }

    public void UpdateSelect(bool active)
    {
        select.SetActive(active);
    }
}
