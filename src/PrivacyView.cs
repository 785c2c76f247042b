/*
 * Wires the privacy popup's confirm button to destroy the whole panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PrivacyView : MonoBehaviour
{
    private CanvasScaler canvasScaler;
    private RectTransform content;
    private Button confirmbtn;

    void Awake()
    {
        // The scroll content is looked up only in portrait, where width is below height.
        if (Screen.width < Screen.height)
        {
            var rectTransform = this.GetComponent<RectTransform>();
            content = this.transform.Find("popup/scrollview/viewport/text").GetComponent<RectTransform>();
        }
        // Paths are relative to this object; a missing child makes GetComponent throw.
        confirmbtn = this.transform.Find("popup/confirmbtn").GetComponent<Button>();
        confirmbtn.onClick.AddListener(() =>
        {
            // Destroys the panel this component sits on, at end of frame.
            Destroy(this.gameObject);
        });
    }
}
