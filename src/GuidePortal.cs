/*
 * Sends the player from the guide level to the colony scene when it enters this trigger.
 */
using UnityEngine;

public class GuidePortal : MonoBehaviour
{
   private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player"))
        {
            // Guide progress is saved as 9 before the scene change so it persists.
            ES3.Save<int>("GuideIndex", 9);
            Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
            Singleton<LoadingManager>.Get().LoadLoadingScene("scene_colony");
        }
    }
}
