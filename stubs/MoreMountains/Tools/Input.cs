// Stand-in for MoreMountains Tools' MMInput: the button states and the button (IMButton) whose
// State machine the input manager drives and callers read.
namespace MoreMountains.Tools
{
    public static class MMInput
    {
        public enum ButtonStates { Off, ButtonDown, ButtonPressed, ButtonUp }

        public class IMButton
        {
            public string ButtonID;
            public MMStateMachine<ButtonStates> State { get; protected set; }

            public IMButton(string playerID, string buttonID)
            {
                ButtonID = string.IsNullOrEmpty(playerID) ? buttonID : playerID + "_" + buttonID;
                State = new MMStateMachine<ButtonStates>(null, false);
            }
        }
    }
}
