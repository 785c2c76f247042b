/*
 * Minimap cell that tints its bg image with the current-location colour when located, otherwise
 * the explored colour.
 */
using UnityEngine.UI;

public class PathView:BaseView
{
    private Image path;
    void Awake()
    {
        path = GetChildComponent<Image>("bg", true);
    }

    public void Locate(bool located)
    {
        path.color = located ? UIConstants.Color_UI_Minimap_CurrentLocation : UIConstants.Color_UI_Minimap_Explored;
    }
}
