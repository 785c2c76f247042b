/*
 * Turns on the child whose index is the current world number minus one, so world 1 enables child
 * 0.
 */
using MoreMountains.Tools;

public class FxStealth : FxBase
{
    public override void Awake()
    {
        transform.GetChild(MMSingleton<TilemapManager>.Instance.CurrentWorld - 1).gameObject
            .SetActive(true);
    }
}
