/*
 * Queues named events and dispatches them to handler chains registered per name. Each name maps to
 * a multicast EventHandler that is built up by registration and shrunk by unregistration.
 * SendEvent only queues an event if its name currently has an entry. Update then drains the queue
 * and passes each event to HandleEvent, which invokes that name's chain synchronously. The queue
 * is always accessed under a lock on itself, while the handler dictionary is used without locking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Nova
{
    public class EventMgr : Singleton<EventMgr>
    {
        /// <summary>
        /// First-in, first-out list of sent events that Update has not yet dispatched; every access
        /// locks on this queue.
        /// </summary>
        Queue<Event> events = new Queue<Event>();
        /// <summary>
        /// Maps an event name to its combined handler chain; having a key here is what SendEvent
        /// and IsEventExist treat as a registered event.
        /// </summary>
        Dictionary<string, System.Delegate> handlerDic = new Dictionary<string, System.Delegate>();

        public delegate void EventHandler(Event e);

        public void Start()
        {
        }

        /// <summary>
        /// Discards pending, undispatched events as well as every registration.
        /// </summary>
        public void Shutdown()
        {
            lock (events)
            {
                events.Clear();
            }
            handlerDic.Clear();
        }

        public void RegisterHandler(string name, EventHandler handler)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("event name is null");
                return;
            }

            if (handler == null)
            {
                Debug.LogWarning("event handler is null: " + handler);
                return;
            }

            if (!handlerDic.ContainsKey(name))
            {
                // A null placeholder lets the line below use the indexer; combining null with a
                // handler yields just that handler.
                handlerDic.Add(name, null);
            }

            // Delegate addition appends to the chain, so registering the same handler twice makes
            // it run twice per event.
            handlerDic[name] = (EventHandler)handlerDic[name] + handler;
        }

        public void RegisterHandlerSingle(string name, EventHandler handler)
        {
            // Existing handlers are cleared before the name and handler are checked, so afterwards
            // the name has at most this one handler, or none if the handler is null.
            UnRegisterAllHandler(name);

            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("event name is null");
                return;
            }

            if (handler == null)
            {
                Debug.LogWarning("event handler is null: " + handler);
                return;
            }

            if (!handlerDic.ContainsKey(name))
            {
                handlerDic.Add(name, null);
            }

            handlerDic[name] = (EventHandler)handlerDic[name] + handler;
        }


        public void UnRegisterHandler(string name, EventHandler handler)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("event name is null");
                return;
            }

            if (handler == null)
            {
                Debug.LogWarning("event handler is null: " + handler);
                return;
            }
            
            if (!handlerDic.ContainsKey(name) || handlerDic[name] == null)
                return;
            
            // Subtraction removes the last occurrence of the handler; when nothing remains the
            // result is null.
            handlerDic[name] = (EventHandler)handlerDic[name] - handler;

            if (handlerDic[name] == null)
            {
                // Dropping the key means later SendEvent calls for this name warn and discard the
                // event.
                handlerDic.Remove(name);
            }
        }

		/// <summary>
		/// Unregister all handler of the specified event.
		/// </summary>
		/// <param name="name">Name.</param>
        public void UnRegisterAllHandler(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("event name is null");
                return;
            }

            if (!handlerDic.ContainsKey(name) || handlerDic[name] == null) 
                return;

            handlerDic.Remove(name);
        }

		/// <summary>
		/// Determines whether on event with the specified name is exist.
		/// </summary>
		/// <returns><c>true</c> if has event is exist the specified e; otherwise, <c>false</c>.</returns>
		/// <param name="e">Event name.</param>
        public bool IsEventExist(Event e)
        {
            if (handlerDic.ContainsKey(e.Name))
            {
                return true;
            }

            return false;
        }

        public void SendEvent(Event e)
        {
            if (e == null)
            {
                return;
            }

            // Registration is checked at send time; if the handlers are removed before Update
            // runs, HandleEvent drops the event with a warning.
            if (!handlerDic.ContainsKey(e.Name))
            {
                Debug.LogWarning("unknown event: " + e.Name);
                return;
            }

            lock (events)
            {
                events.Enqueue(e);
            }
        }

        public void HandleEvent(Event e)
        {
            if (e == null)
            {
                return;
            }


            if (!handlerDic.ContainsKey(e.Name) || handlerDic[e.Name] == null)
            {
                Debug.LogWarning("unregister event: " + e.Name);
                return;
            }

            ((EventHandler)handlerDic[e.Name])(e);
        }

        /// <summary>
        /// Loops until the queue is empty, so events that handlers send while being dispatched are
        /// handled in the same call.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                lock (events)
                {
                    if (events.Count == 0)
                    {
                        break;
                    }
                }

                Event e;

                // The emptiness check and the dequeue are taken under two separate locks.
                lock (events)
                {
                    e = events.Dequeue();
                }

                // Handlers run outside the lock, so they can call SendEvent without blocking on
                // the queue.
                HandleEvent(e);
            }
        }
    }
}
