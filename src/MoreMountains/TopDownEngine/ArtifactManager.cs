using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Holds the artifacts collected during a run. Their item IDs are written under "ArtifactList"
    /// when a "Save" game event or save-game event arrives.
    /// </summary>
    [Serializable]
    public class ArtifactManager : SingletonMonoBehaviour<ArtifactManager>, MMEventListener<MMArtifactEvent>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
    {
        [MMInformation("The Inventory component is like the database and controller part of your inventory. It won't show anything on screen, you'll need also an InventoryDisplay for that. Here you can decide whether or not you want to output a debug content in the inspector (useful for debugging).", MoreMountains.Tools.MMInformationAttribute.InformationType.Info, false)]
        [Header("Debug")]
        /// if this is set to true, a foldout with a content preview of the inventory contents will be visible in the inspector (for debug only)
        public bool DrawContentInInspector = false;
        /// this is a realtime view of the inventory's contents - don't modify this list via the inspector, it's visible for control purposes only
        [MMInformation("This is a realtime view of your Artifact's contents. Don't modify this list via the inspector, it's visible for control purposes only.", MoreMountains.Tools.MMInformationAttribute.InformationType.Info, false)]
        public List<ArtifactData> Content;
        public static bool NeedUpdateProperty = false;
        public GameObject Owner { get; set; }
        public virtual void SetOwner(GameObject newOwner)
        {
            Owner = newOwner;
        }
        /// <summary>
        /// Adds an artifact to the artifact's content
        /// </summary>
        /// <returns>True if the item could be added, false otherwise.</returns>
        /// <param name="itemToAdd">Item to add.</param>
        public virtual bool AddArtifact(ArtifactData itemToAdd)
        {
            if (itemToAdd == null)
            {
                Debug.LogWarning(this.name + " : The item you want to add to the inventory is null");
                return false;
            }
            // A consumable is stored only when it stacks infinitely. Other consumables still
            // unlock their wiki entry and report success without entering Content.
            if (itemToAdd.Class != ArtifactClass.Consumable || itemToAdd.InfiniteStack)
                Content.Add(itemToAdd);
            ArtifactObserver.UnlockWiki(itemToAdd.ItemID);
            return true;
        }
        /// <summary> 移除存储的文物 </summary>
        public virtual void RemoveArtifact(ArtifactData item)
        {
            if (ArtifactData.IsNull(item)) return;
            // List.Remove drops only the first matching entry, so an artifact added twice needs
            // two Stop events to leave Content.
            Content.Remove(item);
        }
        public void Save()
        {
            if (Content.Count >= 0)
            {
                // An empty Content writes an empty array, which replaces the previously saved
                // list.
                var ids = new List<int>();
                for (int i = 0; i < Content.Count; i++)
                {
                    // Only IDs are stored. They keep Content's order, and duplicates are kept.
                    ids.Add(Content[i].ItemID);


                }

                ES3.Save("ArtifactList", ids.ToArray());
            }
        }
        /// <summary>
        /// 监听文物事件
        /// </summary>
        /// <param name="artifactEvent"></param>
        public virtual void OnMMEvent(MMArtifactEvent artifactEvent)
        {
            // Use adds and Stop removes. Other artifact event types are ignored.
            switch (artifactEvent.ArtifactEventType)
            {
                case MMArtifactEventType.Use:
                    {
                        AddArtifact(artifactEvent.EventItem);
                        break;
                    }

                case MMArtifactEventType.Stop:
                    RemoveArtifact(artifactEvent.EventItem);
                    break;
            }
        }
        /// <summary>
        /// 监听游戏事件
        /// </summary>
        /// <param name="gameEvent"></param>
        public virtual void OnMMEvent(MMGameEvent gameEvent)
        {
            switch (gameEvent.EventName)
            {
                case "Save":
                    Save();
                    break;
            }
        }
        /// <summary>
        /// 监听multi存档事件
        /// </summary>
        public void OnMMEvent(MMSaveGameEvent eventType)
        {
            // Both this handler and the game-event handler call Save, so raising both events
            // writes the list twice.
            switch (eventType.EventName)
            {
                case "Save":
                    Save();
                    break;
            }
        }
        /// <summary>
        /// Listening follows the enabled state. Use and Stop events raised while disabled are never
        /// applied to Content.
        /// </summary>
        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMArtifactEvent>();
            this.MMEventStartListening<MMGameEvent>();
            this.MMEventStartListening<MMSaveGameEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMArtifactEvent>();
            this.MMEventStopListening<MMGameEvent>();
            this.MMEventStopListening<MMSaveGameEvent>();
        }
    }
}
