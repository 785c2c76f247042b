/// <summary>
/// Debuff kinds with explicit values 0 to 6, where Nothing takes 0 and is the enum's default value.
/// </summary>
[System.Serializable]
	
	public enum DebuffType
	{
        DebuffType_Nothing = 0,
        DebuffType_Fire = 1,
        DebuffType_Mud = 2,
        DebuffType_Poison = 3,
        DebuffType_Snow = 4,
        DebuffType_Moon = 5,
        DebuffType_Seabed = 6
        
	}
