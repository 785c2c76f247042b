/// <summary>
/// Building popup states; Nothing is -1, so Build starts at 0 and Completed ends at 4.
/// </summary>
public enum BuildingPopup
{
    BuildingPopup_Nothing = -1,

    BuildingPopup_Build,
    BuildingPopup_Building,
    BuildingPopup_Work,
    BuildingPopup_Working,
    BuildingPopup_Completed
}
