using UnityEngine;

/// <summary>
/// The exit room's portal: the player entering it is asked to confirm the next level.
/// </summary>
public class PropPortal : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Portal);
        }
    }
}
