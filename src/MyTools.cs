/*
 * Extension and static helpers for Unity. They attach a child transform to a parent while
 * resetting different mixes of local position, rotation and scale. They also format seconds as
 * clock strings, parse comma-separated colors and vectors, round to decimal places, place points
 * on a circle and wrap a physics raycast result. Every AddChild variant calls SetParent first and
 * sets the active state last, and the resets in between apply in the new parent's local space.
 */
using UnityEngine;
public static class MyTools
{
    /// <summary>
    /// SetParent without a second argument keeps the world position, rotation and scale, so the
    /// local values are recomputed relative to the new parent.
    /// </summary>
    public static void AddChild_ClearNothing(this Transform child, Transform parent, bool enable = true)
    {
        child.SetParent(parent);
        child.gameObject.SetActive(enable);
    }
    public static void AddChild_ClearAll(this Transform child, Transform parent, bool enable = true)
    {
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
        child.gameObject.SetActive(enable);
    }
    public static void AddChild_ClearPosRot(Transform child, Transform parent, bool enable)
    {
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.gameObject.SetActive(enable);
    }
    public static void AddChild_ClearPosScale(Transform child, Transform parent, bool enable)
    {
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localScale = Vector3.one;
        child.gameObject.SetActive(enable);
    }
    public static void AddChild_ClearRotScaleAndKeepPos(Transform child, Transform parent, bool enable)
    {
        child.SetParent(parent);
        child.localEulerAngles = Vector3.zero;
        child.localScale = Vector3.one;
        child.gameObject.SetActive(enable);
    }

    public static void AddChild_ClearPosScaleAndKeepRot(Transform child, Transform parent, bool enable)
    {
        // The local angles are read before SetParent, which rewrites them to preserve world
        // rotation, and written back afterwards.
        var rot = child.localEulerAngles;
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localEulerAngles = rot;
        child.localScale = Vector3.one;
        child.gameObject.SetActive(enable);
    }


    //按分钟获取时间
    public static string FormatSecondsToMMSS(float seconds)
    {
        // Times of 180 seconds or more collapse to a fixed zero string; 75.25 gives "01:15.250",
        // with the milliseconds taken from the fractional part.
        if (seconds >= 180) return "00:00.000";
        var mmms = ((int)(seconds / 60)).ToString("00");
        var ss = ((int)(seconds % 60)).ToString("00");
        var mil = (Mathf.Abs(Mathf.Floor(seconds) - seconds) * 1000).ToString("000");
        return mmms + ":" + ss + "." + mil;
    }

    public static string FormatSecondsToMMSS(int seconds)
    {
        // Minutes are not capped at 60; 125 gives "02:05" and 6000 gives "100:00".
        string mmms = (seconds / 60 >= 0 && seconds / 60 < 10) ? ("0" + seconds / 60) : (seconds / 60) + "";
        string ss = (seconds % 60 >= 0 && seconds % 60 < 10) ? ("0" + seconds % 60) : (seconds % 60) + "";
        return mmms + ":" + ss;
    }

    //按小时计算时间
    public static string ParseSecondsToHHMMSS(int seconds)
    {
        // Hours are not wrapped at 24; 3725 gives "01:02:05".
        var hh = (seconds / 3600).ToString("00");
        var mmms = ((seconds % 3600) / 60).ToString("00");
        var ss = (seconds % 60).ToString("00");
        return hh + ":" + mmms + ":" + ss;
    }


    public static Color ParseStringToColor(string s)
    {
        // Expects at least three comma-separated values from 0 to 255, parsed with the current
        // culture; "255,128,0" gives (1, about 0.502, 0) with alpha 1, and fewer parts throw.
        string[] vec = s.Split(new char[] { ',' });
        return new Color(float.Parse(vec[0]) / 255f, float.Parse(vec[1]) / 255f,
        float.Parse(vec[2]) / 255f);
    }

    public static Vector3 ParseStringToVector3(string s)
    {
        // Same comma split as ParseStringToColor but without scaling, so "1,2.5,-3" gives (1, 2.5,
        // -3).
        string[] vec = s.Split(new char[] { ',' });
        return new Vector3(float.Parse(vec[0]), float.Parse(vec[1]),
        float.Parse(vec[2]));
    }

    /// <summary>
    /// 保留小数点位数
    /// </summary>
    /// <param name="value"></param>
    /// <param name="digit"></param>
    /// <returns></returns>
    public static double Round(double value, int digit)
    {
        // Rounds halves upward through Floor(x * 10^digit + 0.5); Round(1.25, 1) gives 1.3, and
        // Round(-1.25, 1) gives -1.2.
        var n = System.Math.Pow(10, digit);
        return System.Math.Floor(value * n + 0.5) / n;
    }

    /// <summary>
    /// 计算指定个数点位，依据圆形排布的切点位置
    /// </summary>
    /// <param name="index">点数（0～count-1）</param>
    /// <param name="count">点总数</param>
    /// <param name="r">半径</param>
    /// <returns></returns>
    public static Vector2 CalcTangentPointByCircleAngle(float index, float count, float r)
    {
        // Index 0 lands at the top, (0, r), and later points move clockwise; with count 4, index 1
        // gives rot 0 and so (r, 0).
        var dim = index / count;
        var rot = -(360.0f * dim - 90.0f);
        var posX = r * Mathf.Cos(rot * Mathf.PI / 180f);
        var posY = r * Mathf.Sin(rot * Mathf.PI / 180f);
        return new Vector2(posX, posY);
    }

    /// <summary>
    /// DRAW DEBUG RAY
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="direction"></param>
    /// <param name="distance"></param>
    /// <param name="mask"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public static RaycastHitObject DrawDebugRay(Vector3 origin, Vector3 direction, float distance, LayerMask mask, Color color)
    {
        // Returns null when nothing on the mask layers is hit within distance; otherwise the hit
        // is copied into a RaycastHitObject.
        RaycastHitObject hitObject = null;
        RaycastHit hit;
        if (Physics.Raycast(origin, direction, out hit, distance, mask))
        {
            hitObject = new RaycastHitObject(hit);
        }
        return hitObject;
    }
}
