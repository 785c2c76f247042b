// Stand-in for MoreMountains Tools' display and scene components: MMHealthBar and MMProgressBar hold
// their values; MMConeOfVision stores its direction; MMAutoRotate spins its transform while Rotating;
// MMTilemapShadow draws nothing; MMPathMovement is a plain base component.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMHealthBar : MonoBehaviour
    {
        public float CurrentHealth;
        public float MinHealth;
        public float MaxHealth;
        public bool BarShown;

        public virtual void Initialization() { }

        public virtual void UpdateBar(float currentHealth, float minHealth, float maxHealth, bool show)
        {
            CurrentHealth = currentHealth;
            MinHealth = minHealth;
            MaxHealth = maxHealth;
            BarShown = show;
        }
    }

    public class MMProgressBar : MonoBehaviour
    {
    }

    public class MMConeOfVision : MonoBehaviour
    {
        public Vector3 Direction;
        public Vector3 EulerAngles;

        public virtual void SetDirectionAndAngles(Vector3 direction, Vector3 eulerAngles)
        {
            Direction = direction;
            EulerAngles = eulerAngles;
        }
    }

    public class MMAutoRotate : MonoBehaviour
    {
        public bool Rotating = true;
        public Space RotationSpace = Space.Self;
        /// <summary>Degrees per second around each axis.</summary>
        public Vector3 RotationSpeed = new Vector3(0f, 0f, 100f);

        protected virtual void Update()
        {
            if (Rotating) transform.Rotate(RotationSpeed * Time.deltaTime, RotationSpace);
        }
    }

    public class MMTilemapShadow : MonoBehaviour
    {
        public virtual void UpdateShadows() { }
    }

    public class MMPathMovement : MonoBehaviour { }
}
