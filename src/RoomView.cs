/*
 * Marks one minimap room as either the player's current location or an explored room.
 */
using DG.Tweening;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class RoomView : BaseView
{
    private Image room;
    private GameObject active;
    private void Awake()
    {
        room = GetChildComponent<Image>("bg", true);
        active = GetChild("active", room.gameObject,true);
        active.SetActive(false);
    }
    /// <summary>
    /// True shows the current-location colour and the active marker; false shows the explored
    /// colour and hides the marker.
    /// </summary>
    public void Locate(bool located)
    {
        room.color = located ? UIConstants.Color_UI_Minimap_CurrentLocation : UIConstants.Color_UI_Minimap_Explored;
        active.SetActive(located);
    }
}
