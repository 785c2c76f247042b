/*
 * Dispatches UI events to view actions. Each event maps to a list of observers, and sending an
 * event wraps its payload in NotificationData and calls HandleNotification on every observer
 * registered for that event at that moment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UINotify : Singleton<UINotify> 
{
    public Dictionary<UIEvent, List<BaseViewAction>> m_observersDic = new Dictionary<UIEvent, List<BaseViewAction>>();

    public void RegisterObserver(UIEvent name, BaseViewAction observer) 
    {
		// Registering the same observer twice for one event has no effect, so each observer runs
		// once per send.
		if (!m_observersDic.ContainsKey(name))
        {
            m_observersDic.Add(name, new List<BaseViewAction>());
        }

        List<BaseViewAction> oberserverList = m_observersDic[name];
        if (!oberserverList.Contains(observer))
        {
            oberserverList.Add(observer);
        }
	}

    public void SendNotification(UIEvent name) 
    {
        this.SendNotification(new NotificationData(name, (object[])null));
    }
    
    /// <summary>
    /// params packs loose arguments into an array. For example,
    /// SendNotification(UIEvent.UpdateCoin, 100) builds a one-element array holding a boxed 100,
    /// which the coin handlers unbox with (int)Data[0].
    /// </summary>
    public void SendNotification(UIEvent name, params object[] data)
    {
        this.SendNotification(new NotificationData(name, data));
    }

    public void SendNotification(UIEvent name, object[] data, object sender) 
    {
        this.SendNotification(new NotificationData(name, data, sender));
    }

    public void SendNotification(UIEvent name, object[] data, Action<object> callBack)
    {
        this.SendNotification(new NotificationData(name, data, callBack));
    }

    void SendNotification(NotificationData data)
    {
        List<BaseViewAction> oberserverList = null;

        if (m_observersDic.ContainsKey(data.Name))
        {
            // Iterating over a copy lets handlers add or remove observers during dispatch without
            // an InvalidOperationException; such changes take effect from the next send. Events
            // with no observers are dropped silently.
            oberserverList = new List<BaseViewAction>(m_observersDic[data.Name]);
        }

		if (oberserverList != null)
        {
			for (int i=0; i<oberserverList.Count; i++)
            {
				oberserverList[i].HandleNotification(data);
			}
		}
	}

	public void RemoveObserver(UIEvent name, BaseViewAction observer)
    {
		if (!m_observersDic.ContainsKey(name))
        {
		    return;
		}

		List<BaseViewAction> oberserverList = m_observersDic[name];
		if (oberserverList.Contains(observer)) 
        {
		    oberserverList.Remove(observer);
		    // Removing an event's last observer deletes its entry, so the dictionary only holds
		    // events that have listeners.
		    if (oberserverList.Count == 0)
            {
                m_observersDic.Remove(name);
			}
		}
	}
}
