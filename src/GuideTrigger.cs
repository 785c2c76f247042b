using UnityEngine;

public class GuideTrigger : MonoBehaviour
{
    public int index; 

    /// <summary>
    /// Fires the guide notification once; the trigger then deactivates itself.
    /// </summary>
    protected void OnTriggerEnter2D(Collider2D collidingObject)
    {
        if (collidingObject.CompareTag("Player"))
        {
            Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideTriggerEnter);
            gameObject.SetActive(false);
        }
    }
}
