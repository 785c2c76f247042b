/*
 * Controls a vine effect that can pause its animation for delayTime, then resume it, and that
 * hides itself when told it has finished.
 */
using System.Collections;
using UnityEngine;

public class FxVine : FxBase
{
    private Animator animator;
    public float delayTime;


    public override void Awake()
    {
        animator = GetComponent<Animator>();
    }


    public void OnStoped()
    {
        StartCoroutine(StickStoping());
    }


    /// <summary>
    /// Disabling the Animator freezes the current frame until the wait ends.
    /// </summary>
    private IEnumerator StickStoping()
    {
        animator.enabled = false;
        yield return new WaitForSeconds(delayTime);
        animator.enabled = true;
    }


    public void OnFinished()
    {
        OnHideImmediate();
    }
}
