/*
 * Shows a floating damage number. The value is split into decimal digits, and each digit is shown
 * as a sprite from UIManager's critical or normal set. Unused digit slots are hidden, and the grid
 * is relaid out. DOTween then drifts the label upward and scales it in from zero. OnHide clears
 * alpha and scale so a pooled label starts invisible again.
 */
using DG.Tweening;
using MoreMountains.InventoryEngine;
using UnityEngine;

public class FxDamageNumber : FxBase
{
    UIGrid grid;
    SpriteRenderer[] number;
    public AnimationCurve curve1;
    public AnimationCurve curve2;

    public override void Awake()
    {
        grid = transform.Find("nums").GetComponent<UIGrid>();
        // The slot count is fixed by the child sprites, so a value with more digits than slots
        // shows only its leading digits.
        number = grid.GetComponentsInChildren<SpriteRenderer>();
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);
        // Params are damage, critical flag, and world target position.
        BuildDamageLabel((int)param[0], (bool)param[1], (Vector3)param[2]);
    }

    void BuildDamageLabel(int damagenumber, bool isCrictal, Vector3 target)
    {
        // Jitters the start by up to 0.35 on each axis, with z fixed at -1.
        transform.position = new Vector3(target.x + UnityEngine.Random.Range(-0.35f, 0.35f), target.y + UnityEngine.Random.Range(-0.35f, 0.35f), -1f);
        transform.localScale = Vector3.zero;
        int digitCount = damagenumber.ToString().Length;
        for (int i = 0; i < number.Length; i++)
        {
            if (i < digitCount)
            {
                // Example: 127 puts sprites for 1, 2 and 7 in slots 0 to 2 and hides the rest.
                int digit = int.Parse(damagenumber.ToString().Substring(i, 1));
                number[i].gameObject.SetActive(true);
                number[i].sprite = isCrictal ? Singleton<UIManager>.Get().UIDefine.CrictalDamageNumberSprites[digit] : Singleton<UIManager>.Get().UIDefine.NormalDamageNumberSprites[digit];
                // A zero-length fade makes the digit fully opaque at once.
                number[i].DOFade(1f, 0f).SetEase(curve1);
            }
            else
            {
                number[i].gameObject.SetActive(false);
            }
        }
        // Repositioning after toggling slots keeps the visible digits laid out by the grid.
        grid.Reposition();
        // Critical numbers draw at 2.5 times scale, normal ones at 2.
        grid.transform.localScale = isCrictal ? Vector3.one * 2.5f : Vector3.one * 2;
        // Rises 1.5 units over 0.4 s with a random x drift of up to 0.5.
        transform.DOMove(new Vector3(transform.position.x + UnityEngine.Random.Range(-0.5f, 0.5f), transform.position.y + 1.5f, 0), 0.4f).SetEase(curve2);
        transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutCubic);//击中效果1
    }


    public override void OnHide(bool isDespawnToPool = true)
    {
        base.OnHide(isDespawnToPool);
        for (int i = 0; i < number.Length; i++)
        {
            number[i].color = new Color(1f, 1f, 1f, 0f);
        }
        transform.localScale = Vector3.zero;
    }



}
