// Stand-in for the Joystick Pack plug-in (Joystick, VariableJoystick): an on-screen stick. There is
// no touch or pointer device, so the stick is never dragged and its axes read 0; it holds the
// settings a prefab gives it. JoystickType and AxisOptions are the project's own enums (src/).
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public float handleRange = 1f;
    public float deadZone = 0f;
    public AxisOptions axisOptions = AxisOptions.Both;
    public bool snapX = false;
    public bool snapY = false;

    protected Vector2 input = Vector2.zero;
}

public class VariableJoystick : Joystick
{
    public float moveThreshold = 1f;
    public JoystickType joystickType = JoystickType.Fixed;
}
