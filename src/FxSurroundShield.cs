/*
 * Shows as many orbiting shields as a saved artifact level allows. It keeps the group centred on a
 * followed transform.
 */
using UnityEngine;

public class FxSurroundShield : FxBase
{
    private Transform root;
    private Transform shileds;


    public override void Awake()
    {
        base.Awake();
        shileds = transform.Find("Root");

        // The level is read once in Awake, so a pooled instance keeps the count it first loaded.
        var level = ES3.Load<int>("TemporaryArtifact72Lv");

        for (int i = 0; i < shileds.childCount; i++)
        {
            // Example: level 3 with six children places children 0 to 2 at
            // MyTools.CalcTangentPointByCircleAngle(i, 3, 1.5f) and disables children 3 to 5. A
            // level above childCount only shows the children that exist.
            if (i < level)
            {
                shileds.GetChild(i).localPosition =
                    MyTools.CalcTangentPointByCircleAngle(i, level, 1.5f);
            }
            else
            {
                shileds.GetChild(i).gameObject.SetActive(false);
            }
        }
    }


    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;

        // param[0] must be a Transform. OnUpdate follows it until it is destroyed.
        root = (Transform) param[0];

        transform.position = root.position;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

        OnSpawn();
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (root)
        {
            transform.position = root.position;
        }
    }
}
