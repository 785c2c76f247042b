/*
 * Supplies the shared lifecycle for pooled UI views. The UI manager calls OnCreateView once with a
 * loader id; it runs ViewBind, then OnInit, then caches the first child DOTweenAnimation and
 * points any Canvas at the UI camera. A view taken from the pool again goes through OnReOpen,
 * which reruns OnInit and restarts the tweens tagged with doTweenId. Destroy is guarded by
 * isDestroy. If the tween has a rewind event, removal is deferred until the tween has played
 * backwards; otherwise RemoveView is called at once. GetChild and GetChildComponent find
 * descendants by name, either anywhere below a parent or only among its direct children.
 */
using DG.Tweening;
using MoreMountains.TopDownEngine;
using Nova;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseView : MonoBehaviour
{
    /// <summary>
    /// Holds the result of RegisterAction and stays unset unless a subclass calls it (CharacterView
    /// does so in ViewBind).
    /// </summary>
    protected BaseViewAction _ViewAction;

    public int LoaderId { get; private set; }
    /// <summary>
    /// True from the moment Destroy starts; OnCreateView and OnReOpen reset it, so Destroy does its
    /// work only once per opening.
    /// </summary>
    public bool isDestroy { get; set; }

    /// <summary>
    /// Null when this GameObject has no Canvas, in which case only the camera assignment is
    /// skipped.
    /// </summary>
    protected Canvas canvas;

    public virtual void OnCreateView(int loaderId)
    {
        LoaderId = loaderId;
        // ViewBind runs before OnInit, so any action a subclass registers in ViewBind already
        // exists when OnInit runs.
        ViewBind();
        OnInit();
        // The tween is cached after OnInit, so on first creation an OnInit override cannot rely on
        // doTween.
        doTween = GetComponentInChildren<DOTweenAnimation>();
        isDestroy = false;
        canvas = GetComponent<Canvas>();
        if (canvas)
        {
            canvas.worldCamera = Singleton<UIManager>.Get().UICamera;
        }
    }

    protected virtual void ViewBind()
    {
    }

    protected void RegisterAction(string actionName)
    {
        _ViewAction = Singleton<UIManager>.Get().UIViewActionRegister.RegisterViewComponent(actionName, this);
    }

    protected virtual void OnInit()
    {
        //基类的OnInit  
    }

    /// <summary>
    /// Clears rewind listeners because Destroy may have left one behind; if it stayed, the next
    /// backwards play would remove this reopened view again.
    /// </summary>
    public virtual void OnReOpen()
    {
        OnInit();
        isDestroy = false;
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            doTween.onRewind.RemoveAllListeners();
        }
        DOTween.Restart(doTweenId);
    }

    public virtual void OnClose()
    {
        //基类的OnClose  
    }

    protected virtual IEnumerator OnDelayInit()
    {
        yield return null;
    }

    protected string doTweenId;
    protected DOTweenAnimation doTween;

    /// <summary>
    /// A repeated call while isDestroy is true returns at once, so OnClose and the click sound do
    /// not run twice.
    /// </summary>
    public virtual void Destroy(bool isPushInPool = true)
    {
        if (isDestroy)
        {
            return;
        }
        isDestroy = true;
        OnClose();
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            // The listener fires when the backwards play reaches its start, and only then is the
            // view removed. It stays attached until OnReOpen or OnHide clears it.
            doTween.onRewind.AddListener(() => { DestroyEvent(isPushInPool); });
            DOTween.PlayBackwards(doTweenId);
        }
        else
        {
            DestroyEvent(isPushInPool);
        }
        // Plays even when removal is still waiting for the rewind.
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
    }

    /// <summary>
    /// Override point for cleanup that must follow removal; it runs either immediately or from the
    /// rewind listener.
    /// </summary>
    protected virtual void DestroyEvent(bool isPushInPool = true)
    {
        Singleton<UIManager>.Get().RemoveView(this, isPushInPool);
    }

    public virtual void OnReShow()
    {
        DOTween.Restart(doTweenId);
    }

    /// <summary>
    /// Listeners are cleared first, so rewinding here only hides the view and never removes it;
    /// OnReShow plays it forward again.
    /// </summary>
    public virtual void OnHide()
    {
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            doTween.onRewind.RemoveAllListeners();
        }
        DOTween.PlayBackwards(doTweenId);
    }

    /// <summary>
    /// Toggles only the Canvas and keeps the GameObject active.
    /// </summary>
    public virtual void ShowView()
    {
        canvas.enabled = true;
    }

    public virtual void HideView()
    {
        canvas.enabled = false;
    }

    /// <summary>
    /// 获取某个子控件
    /// </summary>
    /// <param name="controlName">子物体的名称</param>
    /// <param name="isDirectChild">是否是本节点下的直接孩子物体</param>
    /// <returns></returns>
    public GameObject GetChild(string controlName, GameObject parent, bool isDirectChild = false)
    {
        // With isDirectChild false, the exact-name search may match at any depth below parent.
        if (!isDirectChild)
        {
            return Util.GetObjectExactMatch(parent, controlName);
        }
        else
        {
            return Util.GetDirectChildObject(parent, controlName, true);
        }
    }

    public GameObject GetChild(string controlName, Transform parent, bool isDirectChild = false)
    {
        if (!isDirectChild)
        {
            return Util.GetObjectExactMatch(parent.gameObject, controlName);
        }
        else
        {
            return Util.GetDirectChildObject(parent.gameObject, controlName, true);
        }
    }

    public GameObject GetChild(string controlName, bool isDirectChild = false)
    {
        return GetChild(controlName, gameObject, isDirectChild);
    }

    /// <summary>
    /// 获取某个子控件的组件
    /// </summary>
    /// <typeparam name="T">子物体存在的组件</typeparam>
    /// <param name="controlName">子物体名称</param>
    /// <param name="isDirectChild">是否是本节点下的直接孩子物体</param>
    /// <returns></returns>
    public T GetChildComponent<T>(string controlName, GameObject parent, bool isDirectChild = false)
    {
        // Returns default (null for component types) when no child matches; GetComponent can still
        // return null if the child lacks T.
        if (!isDirectChild)
        {
            GameObject child = Util.GetObjectExactMatch(parent, controlName);
            if (child == null)
            {
                return default;
            }
            return child.GetComponent<T>();
        }
        else
        {
            GameObject child = Util.GetDirectChildObject(parent, controlName, true);
            if (child == null)
            {
                return default;
            }
            return child.GetComponent<T>();
        }
    }

    public T GetChildComponent<T>(string controlName, Transform parent, bool isDirectChild = false)
    {
        if (!isDirectChild)
        {
            GameObject child = Util.GetObjectExactMatch(parent.gameObject, controlName);
            if (child == null)
            {
                return default;
            }
            return child.GetComponent<T>();
        }
        else
        {
            GameObject child = Util.GetDirectChildObject(parent.gameObject, controlName, true);
            if (child == null)
            {
                return default;
            }
            return child.GetComponent<T>();
        }
    }

    /// <summary>
    /// Searches from this view's own GameObject.
    /// </summary>
    public T GetChildComponent<T>(string controlName, bool isDirectChild = false)
    {
        return GetChildComponent<T>(controlName, gameObject, isDirectChild);
    }
}
