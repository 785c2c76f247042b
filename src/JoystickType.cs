/// <summary>
/// Joystick modes Fixed, Floating and Dynamic, implicitly numbered 0, 1 and 2.
/// </summary>
public enum JoystickType
{
	Fixed,
	Floating,
	Dynamic
}
