/*
 * Shows a modal message with a title, text, an optional cancel button and a confirm button that
 * runs a caller-supplied action. UpdateUI blocks player input and clears movement; confirming or
 * destroying the view releases it.
 */
using System;
using DG.Tweening;
using I2.Loc;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class SubView : BaseView
{
    private Text title;
    private Text content;
    private Button cancelbtn;
    private Button confirmbtn;

    private void Awake()
    {
        GameObject root = GetChild("root");
        title = GetChildComponent<Text>("title", root.gameObject);
        content = GetChildComponent<Text>("content", root.gameObject);
        cancelbtn = GetChildComponent<Button>("cancelbtn", root.gameObject);
        cancelbtn.onClick.AddListener(() => { Destroy(); });
        confirmbtn = GetChildComponent<Button>("btns/confirmbtn");

        doTweenId = "subpanel";
    }

    /// <summary>
    /// Old confirm listeners are removed on each call, so only the latest onConfirm runs, after the
    /// view is destroyed.
    /// </summary>
    public void UpdateUI(string title, string content, bool needCancel, Action onConfirm)
    {
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        this.title.text = title;
        this.content.text = content;
        cancelbtn.gameObject.SetActive(needCancel);
        confirmbtn.onClick.RemoveAllListeners();
        confirmbtn.onClick.AddListener(() =>
        {
            InputManager.InputBlock = false;
            Destroy();
            onConfirm?.Invoke();
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Releases input on every close, including cancel, which skips the confirm handler.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
    }
}
