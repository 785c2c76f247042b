/// <summary>
/// Fixed instance id values: TOWER is 20001, SANCTUARY_BEGIN 40000 and SANCTUARY_END 40010.
/// </summary>
public enum InstanceIdentity
  {
    TOWER = 20001,
    SANCTUARY_BEGIN = 40000,
    SANCTUARY_END = 40010
  }
