/*
 * Scales and fades a room-covering mask sprite through material properties.
 */
using System.Collections;
using UnityEngine;

public class FxRoomMask : MonoBehaviour
{
    private Transform mask;
    private Material maskMat;
    private bool isFaded;


    private void Awake()
    {
        mask = transform.GetChild(0);
        maskMat = mask.GetComponent<SpriteRenderer>().material;
    }


    /// <summary>
    /// Example: a 26 by 22 room gives local position (12, 10) and scale (208, 176, 1).
    /// </summary>
    public void InitMask(int width, int height)
    {
        mask.localPosition = new Vector2(width / 2.0f - 1, height / 2.0f - 1);
        mask.localScale = new Vector3(width * 8, height * 8, 1);
    }


    /// <summary>
    /// Runs only once per mask. _Power climbs from 0 by the frame time, so the fade lasts about one
    /// second, and _X and _Y set its direction.
    /// </summary>
    public IEnumerator MaskFadeOut(Vector2 direction)
    {
        if (isFaded)
        {
            yield break;
        }

        isFaded = true;
        maskMat.SetFloat("_X", direction.x);
        maskMat.SetFloat("_Y", direction.y);
        float power = 0;

        while (power < 1)
        {
            power += Time.deltaTime;
            maskMat.SetFloat("_Power", power);
            yield return new WaitForEndOfFrame();
        }
    }
}
