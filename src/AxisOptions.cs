/// <summary>
/// Three axis choices: both, horizontal only or vertical only, stored as 0, 1 and 2.
/// </summary>
public enum AxisOptions
{
	Both = 0,
	Horizontal = 1,
	Vertical = 2
}
