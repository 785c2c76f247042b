/*
 * Copies the normal, point, distance, hit transform, its tag and its layer name out of a
 * RaycastHit into a reference type, reading the layer name through LayerMask.LayerToName.
 */
using UnityEngine;
public class RaycastHitObject
{
    public Vector3 normal;
    public Transform value;
    public Vector3 point;
    public float distance;
    public string tag;
    public string layer;
    public RaycastHitObject(RaycastHit castHit)
    {
        this.normal = castHit.normal;
        this.value = castHit.transform;
        this.point = castHit.point;
        this.distance = castHit.distance;
        this.tag = castHit.transform.tag;
        this.layer = LayerMask.LayerToName(castHit.transform.gameObject.layer);
    }

}
