/*
 * Extends the UI button with a per-frame press state machine and three callbacks for press start,
 * hold and release. Pointer events set the state. LateUpdate advances ButtonDown to ButtonPressed
 * and ButtonUp to Off. Update repaints targetGraphic and fires the hold callback each frame while
 * the button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NovaButton : Button, IPointerDownHandler, IPointerUpHandler
{
    public enum ButtonStates
    {
        Off,
        ButtonDown,
        ButtonPressed,
        ButtonUp,
        Disabled,
    }

    public Action onPointDown;
    public Action onPointPressed;
    public Action onPointUp;

    public ButtonStates CurrentState
    {
        get;
        protected set;
    }

    /// <summary>
    /// The color is assigned directly every frame, so the graphic shows pressedColor while held and
    /// is reset to normalColor in every other state.
    /// </summary>
    protected virtual void Update()
    {
        switch (CurrentState)
        {
            case ButtonStates.Off:
            case ButtonStates.ButtonDown:
            case ButtonStates.ButtonUp:
            case ButtonStates.Disabled:
                if (targetGraphic)
                {
                    targetGraphic.color = colors.normalColor;
                }
                break;
            case ButtonStates.ButtonPressed:
                // This runs once per frame while the button is held, so onPointPressed acts as a
                // repeating hold callback rather than a single click event.
                OnPointerPressed();
                if (targetGraphic)
                {
                    targetGraphic.color = colors.pressedColor;
                }
                break;
        }
    }

    /// <summary>
    /// A press recorded as ButtonDown becomes ButtonPressed by the end of that same frame, and a
    /// ButtonUp lasts only until this frame's LateUpdate before returning to Off.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (CurrentState == ButtonStates.ButtonUp)
        {
            CurrentState = ButtonStates.Off;
        }

        if (CurrentState == ButtonStates.ButtonDown)
        {
            CurrentState = ButtonStates.ButtonPressed;
        }
    }

    public virtual void OnPointerPressed()
    {
        CurrentState = ButtonStates.ButtonPressed;
        onPointPressed?.Invoke();
    }

    /// <summary>
    /// button被点下的回调，点击开始时调用
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        CurrentState = ButtonStates.ButtonDown;
        onPointDown?.Invoke();
    }

    /// <summary>
    /// 位置上的抬起的回调，只有点击时才会调用
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
        // A release that did not follow a press is ignored, so onPointUp fires at most once per
        // press.
        if (CurrentState != ButtonStates.ButtonPressed && CurrentState != ButtonStates.ButtonDown)
        {
            return;
        }
        CurrentState = ButtonStates.ButtonUp;
        onPointUp?.Invoke();
    }
}
