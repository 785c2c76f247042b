/*
 * Base for traps; Initialization starts a trap and does nothing here.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapBase : MonoBehaviour
{
    public virtual void Initialization()
    {
    }
}
