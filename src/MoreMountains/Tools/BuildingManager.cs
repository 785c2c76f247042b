/*
 * Keeps per-building state in static arrays that Awake restores from ES3 and Save writes back
 * under the same keys. A left click casts a ray against the "PickUp" layer; a hit collider named
 * like "action_N" sets BuildingIndex to N and calls Action on building N-1. Work then writes the
 * artifact and timer into slot BuildingIndex - 1, so it relies on an earlier click having set that
 * index. UpdatePopup refreshes every child building.
 */
using System;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

namespace MoreMountains.Tools
{
public class BuildingManager : SingletonMonoBehaviour<BuildingManager>
{
    // 建筑状态
	public static int[] BuildingStates;

    // 弹窗类型
    public static int[] BuildingPopups;

    // 建筑计时器
    public static System.DateTime[] BuildingTimers;

    // 工作中的神器
    public static int[] WorkingArtifact;
    
    // 工作计时器
    public static int[] WorkingTimer;

    // 建筑
    static Building[] Buildings;
    
    // 当前工作的建筑Index值
    static int BuildingIndex;

    protected override void Awake()
    {
        base.Awake();

        BuildingStates = ES3.Load<int[]>("BuildingState");
        BuildingPopups = ES3.Load<int[]>("BuildingPopup");
        BuildingTimers = ES3.Load<System.DateTime[]>("BuildingTimer");
        WorkingArtifact = ES3.Load<int[]>("WorkingArtifact");
        WorkingTimer = ES3.Load<int[]>("WorkingTimer");
        // Slot order follows the child hierarchy, so the number in each collider name must match
        // its building's one-based position here.
        Buildings = GetComponentsInChildren<Building>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
	        {
		        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                
                RaycastHit hit;
		        int layerIndex = LayerMask.NameToLayer("PickUp");
		        // Shifts 1 to the layer's bit, so the raycast only hits colliders on "PickUp"
		        // within 100 units.
		        int layerMask = 1 << layerIndex;
		        if (Physics.Raycast(ray, out hit,100f,layerMask)) {
		            if (hit.collider.name.StartsWith("action"))
		            {
                        // For "action_3", Split gives ["action", "3"], so BuildingIndex is 3 and
                        // Buildings[2] acts. A name with no "_" part throws
                        // IndexOutOfRangeException, and a non-numeric part makes int.Parse throw.
                        BuildingIndex = int.Parse((hit.collider.name.Split('_'))[1]);
                        Buildings[BuildingIndex - 1].Action();
                    }
		        }
	        }
    }

    // 存储本地数据
    public static void Save()
    {
        ES3.Save("BuildingState", BuildingStates);
        ES3.Save("BuildingPopup", BuildingPopups);
        ES3.Save("BuildingTimer", BuildingTimers);
        ES3.Save("WorkingArtifact", WorkingArtifact);
        ES3.Save("WorkingTimer", WorkingTimer);
    }

    // 更新建筑弹窗显示
    public static void UpdatePopup()
    {
        for (int i = 0;i < Buildings.Length; i++)
        {
            Buildings[i].UpdatePopup();
        }
    }

    // 工作回调
    public static void Work(int artifactId, int workingTimer)
    {
        // Uses whichever BuildingIndex the last click stored, and all three arrays use the same
        // one-based-to-zero-based shift.
        Buildings[BuildingIndex - 1].buildingPopup = BuildingPopup.BuildingPopup_Working;
        WorkingArtifact[BuildingIndex - 1] = artifactId;
        WorkingTimer[BuildingIndex - 1] = workingTimer;
        Buildings[BuildingIndex-1].UpdatePopup();
        // Writes every building array, not only the changed slot.
        Save();
    }
}
}
