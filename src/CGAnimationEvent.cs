/*
 * Lets an animation event advance the cutscene by asking CGManager for its next clip.
 */
using UnityEngine;

public class CGAnimationEvent : MonoBehaviour
{
    public void OnAnimationFinished()
    {
        CGManager.Get().PlayNextClip();
    }
}
