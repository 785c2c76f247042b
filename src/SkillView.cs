/*
 * One skill card that shows an icon and a level number, marks itself when selected, and forwards
 * clicks to the callback given in UpdateIcon.
 */
using System;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class SkillView : BaseView
{
    private Button button;
    private Image icon;
    private GameObject select;
    private Text level;
    private int lv;
    private Action onSelect;
    private void Awake()
    {
        button = GetChildComponent<Button>("base", true);
        button.onClick.AddListener(()=> { Select(); });
        icon = GetChildComponent<Image>("mask/icon", false);
        select = GetChild("select", true);
        level= GetChildComponent<Text>("level", true);
    }
    public void UpdateIcon(SkillData skillData, int lv, Action onSelect)
    {
        icon.sprite =skillData.Icon;
        select.SetActive(false);
        this.lv = lv;
        level.text = lv.ToString();
        this.onSelect = onSelect;
    }
    /// <summary>
    /// Runs the callback first, then marks this card whatever the callback did.
    /// </summary>
    public void Select()
    {
        onSelect?.Invoke();
        Select(true);
    }
    public void Select(bool active)
    {
        select.SetActive(active);
    }
    /// <summary>
    /// Raises only this card's level number and its text.
    /// </summary>
    public void Upgrade()
    {
        lv++;
        level.text = lv.ToString();
    }
}
