/*
 * From an editor context-menu command, activates the first count children and places each one with
 * MyTools from its index, count and radius; any further children are hidden.
 */
using UnityEngine;

public class CalcTangentPointByCircleAngle : MonoBehaviour
{
    public float radius;
    public int count;

    [ContextMenu("CalcTangentPointByCircleAngle")]
    public void Calc()
    {
        
        for (int i = 0; i < transform.childCount; i++)
        {
            if (i < count)
            {
                transform.GetChild(i).gameObject.SetActive(true);

                transform.GetChild(i).localPosition = MyTools.CalcTangentPointByCircleAngle(i, count, radius);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }

        }
    }
}
