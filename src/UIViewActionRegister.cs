using System;

/// <summary>
/// Keeps one instance of every BaseViewAction subclass under its class name, the name each view
/// passes to BaseView.RegisterAction.
/// </summary>
public class UIViewActionRegister
{
    public void RegisterViewActions()
    {
        foreach (Type type in SubTypeHelper.GetAllSubTypes(typeof(BaseViewAction)))
        {
            if (!type.IsAbstract && !Singleton<UIManager>.Get().BaseViewActionDic.ContainsKey(type.Name))
            {
                Singleton<UIManager>.Get().BaseViewActionDic.Add(type.Name, (BaseViewAction)Activator.CreateInstance(type));
            }
        }
    }

    /// <summary>
    /// Hands the view to its action and registers the action for its events, so that
    /// UINotify.SendNotification reaches it. Returns null for an unknown name.
    /// </summary>
    public BaseViewAction RegisterViewComponent(string name, BaseView view)
    {
        BaseViewAction action;
        if (!Singleton<UIManager>.Get().BaseViewActionDic.TryGetValue(name, out action))
        {
            UnityEngine.Debug.LogError("No view action named " + name);
            return null;
        }

        action.ViewComponent = view;
        foreach (UIEvent uiEvent in action.RegisterNotifications())
        {
            Singleton<UINotify>.Get().RegisterObserver(uiEvent, action);
        }

        return action;
    }
}
