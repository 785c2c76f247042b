/// <summary>
/// Building states; Nothing is -1, so Ruin is 0, Building 1 and Completed 2.
/// </summary>
public enum BuildingState
{
    BuildingState_Nothing = -1,

    BuildingState_Ruin,
    BuildingState_Building,
    BuildingState_Completed
}
