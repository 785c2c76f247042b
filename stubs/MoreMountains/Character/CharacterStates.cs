// Stand-in for the TopDownEngine CharacterStates: the movement states and the conditions a
// Character's two state machines hold.
namespace MoreMountains.TopDownEngine
{
    public class CharacterStates
    {
        /// <summary>Idle first, so a fresh state machine starts idle. Dashing and Jumping are set by
        /// CharacterDash2D and CharacterJump2D.</summary>
        public enum MovementStates { Idle, Walking, Charging, Dashing, Jumping }

        /// <summary>Normal first, so a fresh state machine starts normal. Invulnerable is set by the
        /// shop view, Paused by CharacterPause.</summary>
        public enum CharacterConditions { Normal, Invulnerable, Paused, Dead }
    }
}
