using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the artifacts a building can upgrade. Choosing one puts the building to work on it
/// (BuildingManager.Work); collecting the finished work raises the artifact's level.
/// </summary>
public class ArtifactUpgradeView : BaseView
{
    /// <summary>
    /// Seconds one upgrade job takes.
    /// </summary>
    private const int WorkingTime = 3600;

    private Transform list;
    private Button backbtn;
    private int[] artifactIds = new int[0];

    private void Awake()
    {
        list = GetChild("root/list").transform;
        backbtn = GetChildComponent<Button>("root/backbtn");
        backbtn.onClick.AddListener(() => { Close(); });
        for (int i = 0; i < list.childCount; i++)
        {
            int index = i;
            list.GetChild(i).GetComponent<Button>().onClick.AddListener(() => { Select(index); });
        }
    }

    protected override void ViewBind()
    {
        RegisterAction(nameof(ArtifactUpgradeViewAction));
    }

    /// <summary>
    /// Shows one entry per artifact id (1-based) with its icon and current level; extra entries
    /// are hidden.
    /// </summary>
    public void InitArtifactUpgradeView(int[] ids)
    {
        artifactIds = ids;
        for (int i = 0; i < list.childCount; i++)
        {
            GameObject item = list.GetChild(i).gameObject;
            item.SetActive(i < ids.Length);
            if (i < ids.Length)
            {
                GetChildComponent<Image>("icon", item, true).sprite = ArtifactObserver.ArtifactsList[ids[i] - 1].data.Icon;
                GetChildComponent<Text>("level", item, true).text = "Lv." + ArtifactObserver.ArtifactLv[ids[i] - 1];
            }
        }
    }

    private void Select(int index)
    {
        BuildingManager.Work(artifactIds[index], WorkingTime);
        Close();
    }

    private void Close()
    {
        Destroy(true);
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }
}
