// Stand-in for the Joystick Pack plug-in (Joystick, VariableJoystick): an on-screen stick. There is
// no touch or pointer device, so the stick is never dragged; GuideView only finds it and enables it.
using UnityEngine;

public class Joystick : MonoBehaviour
{
}

public class VariableJoystick : Joystick
{
}
