/// <summary>
/// Laser modes starting at 1, so All is 1 and Assign 4; 0 matches no member.
/// </summary>
[System.Serializable]
public enum TrapLaserOperationMode
{
    TrapLaserOperationMode_All = 1,
    TrapLaserOperationMode_HorizontalOrVertical,
    TrapLaserOperationMode_Single,
    TrapLaserOperationMode_Assign
}
