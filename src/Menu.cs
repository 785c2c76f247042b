/*
 * Shows or hides the menu's contact, privacy and more-games objects according to the ad channel
 * AdManager reports, and wires the latter two to click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    private GameObject contactUs;
    private GameObject privacyBtn;
    private GameObject moregamesBtn;

    void Start()
    {
        // GameObject.Find returns only active objects, so each one must be active when Start runs,
        // or the calls after it throw NullReferenceException.
        contactUs = GameObject.Find("contactus");
        contactUs.SetActive(AdManager.Get().CurrentChannel != ChannelType.ChannelType_Mi || AdManager.Get().CurrentChannel == ChannelType.ChannelType_Meta);

        privacyBtn = GameObject.Find("privacybtn");
        // Visible only on the Oppo, Vivo and Mi channels.
        privacyBtn.SetActive(AdManager.Get().CurrentChannel == ChannelType.ChannelType_Oppo || AdManager.Get().CurrentChannel == ChannelType.ChannelType_Vivo || AdManager.Get().CurrentChannel == ChannelType.ChannelType_Mi);
        // The listener is added even when the button is hidden; it can fire only if something
        // reactivates the button.
        privacyBtn.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            this.Privacy();
        });

        this.moregamesBtn = GameObject.Find("moregamesbtn");
        // Only the Oppo channel shows the more-games entry.
        moregamesBtn.SetActive(AdManager.Get().CurrentChannel == ChannelType.ChannelType_Oppo);
        moregamesBtn.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            this.MoreGames();
        });
    }

    private void Privacy()
    {
        // Each click loads and instantiates a separate panel copy.
        Object.Instantiate(Resources.Load("prefab_ui_privacypanel"));
    }

    private void MoreGames()
    {
        AdManager.Get().MoreGames();
    }
}
