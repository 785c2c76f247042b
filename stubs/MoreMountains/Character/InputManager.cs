// Stand-in for the TopDownEngine InputManager, as this project extended it: the on-screen joystick
// and buttons call SetMovement and the *ButtonDown/Pressed/Up methods; abilities read the movement
// and the button states. Button states advance in LateUpdate (a press set during a frame is kept
// until the next frame has seen it).
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class InputManager : MMSingleton<InputManager>
    {
        /// <summary>Blocks the player's movement input (menus, dialogs, the stealth skill).</summary>
        public static bool InputBlock;
        /// <summary>Blocks the attack, dash and jump presses (skills in progress).</summary>
        public static bool AttackDashJumpBlock;

        /// <summary>How weapons aim: from the movement input, or by script (auto-aiming).</summary>
        public WeaponAim.AimControls WeaponForcedMode = WeaponAim.AimControls.PrimaryMovement;
        /// <summary>The shoot axis state (no device axis here: it stays Off unless set).</summary>
        public MMInput.ButtonStates ShootAxis = MMInput.ButtonStates.Off;

        /// <summary>The joystick value last given to SetMovement.</summary>
        public Vector2 PrimaryMovement { get; protected set; }

        MMInput.IMButton shootButton, dashButton, skillButton1, skillButton2, switchWeaponButton;
        /// <summary>Held button: Down, Pressed while held, Up, Off.</summary>
        public MMInput.IMButton ShootButton => shootButton ??= NewButton("Shoot", true);
        /// <summary>Click buttons: Down for one frame, then Off.</summary>
        public MMInput.IMButton DashButton => dashButton ??= NewButton("Dash", false);
        public MMInput.IMButton SkillButton1 => skillButton1 ??= NewButton("Skill1", false);
        public MMInput.IMButton SkillButton2 => skillButton2 ??= NewButton("Skill2", false);
        public MMInput.IMButton SwitchWeaponButton => switchWeaponButton ??= NewButton("SwitchWeapon", false);

        readonly Dictionary<MMInput.IMButton, (bool held, int pressFrame)> buttons = new Dictionary<MMInput.IMButton, (bool, int)>();

        /// <summary>The joystick: stores the movement the player asks for.</summary>
        public virtual void SetMovement(Vector2 movement) => PrimaryMovement = movement;

        public virtual void ShootButtonDown() => Press(ShootButton, MMInput.ButtonStates.ButtonDown);
        public virtual void ShootButtonPressed() => Press(ShootButton, MMInput.ButtonStates.ButtonPressed);
        public virtual void ShootButtonUp() => Press(ShootButton, MMInput.ButtonStates.ButtonUp);
        public virtual void DashButtonDown() => Press(DashButton, MMInput.ButtonStates.ButtonDown);
        public virtual void Skill1ButtonDown() => Press(SkillButton1, MMInput.ButtonStates.ButtonDown);
        public virtual void Skill2ButtonDown() => Press(SkillButton2, MMInput.ButtonStates.ButtonDown);
        public virtual void SwitchWeaponButtonDown() => Press(SwitchWeaponButton, MMInput.ButtonStates.ButtonDown);

        MMInput.IMButton NewButton(string id, bool held)
        {
            var button = new MMInput.IMButton("", id);
            buttons[button] = (held, -1);
            return button;
        }

        void Press(MMInput.IMButton button, MMInput.ButtonStates state)
        {
            button.State.ChangeState(state);
            buttons[button] = (buttons[button].held, Time.frameCount);
        }

        /// <summary>Once a whole frame has seen them, Down becomes Pressed (held button) or Off (click
        /// button), and Up becomes Off.</summary>
        protected virtual void LateUpdate()
        {
            foreach (var pair in buttons.ToList())
            {
                var (held, pressFrame) = pair.Value;
                if (pressFrame >= Time.frameCount) continue;
                var state = pair.Key.State;
                if (state.CurrentState == MMInput.ButtonStates.ButtonDown) state.ChangeState(held ? MMInput.ButtonStates.ButtonPressed : MMInput.ButtonStates.Off);
                else if (state.CurrentState == MMInput.ButtonStates.ButtonUp) state.ChangeState(MMInput.ButtonStates.Off);
            }
        }
    }
}
