/*
 * Moves a projectile in a straight line and bounces it off obstacles. Before moving each frame, it
 * looks 1.5 units ahead. When an obstacle is there, it chooses which axis to mirror by comparing
 * long rays cast along the two signed components of its direction. Enemies it passes through take
 * a fixed damage. Touching a "Player" shortens that owner's skill 1 cooldown and hides the
 * projectile.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxBounce : FxBase
{
    /// <summary>
    /// Layers both the look-ahead ray and the axis-probing rays test against.
    /// </summary>
    public LayerMask obstaclesLayerMask;
    public float speed;

    private Vector3 direction;
    Character owner;

    private int damage;

    /// <summary>
    /// Takes a projectile's parameters (position, euler angles, scale, damage, crit rate, owner):
    /// it heads along the rotated right axis, mirrored by the x scale.
    /// </summary>
    public override void OnSpawn(params object[] param)
    {
        base.OnSpawn(param);
        // Example: euler (0,0,90) turns right into (0,1,0), and an x scale of -1 flips that to
        // (0,-1,0), straight down.
        direction = Quaternion.Euler((Vector3)param[1]) * Vector3.right * ((Vector3)param[2]).x;
        damage = (int)param[3];
        owner = (Character)param[5];
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Bouncing runs before the move, so the step taken this frame already uses the reflected
        // direction.
        BounceCheck();
        transform.position += direction * speed * Time.deltaTime;
    }

    protected virtual void BounceCheck()
    {
        // we cast a ray in front of the projectile
        RaycastHit2D raycast = MMDebug.RayCast(transform.position, direction, 1.5f, obstaclesLayerMask, MMColors.Red, true);

        if (raycast)
        {
            // Diagonal case: cast 50 units along the vertical and horizontal components. If the
            // vertical hit is no farther, the wall is taken as horizontal and y is flipped;
            // otherwise x is flipped.
            if (direction.x > 0 && direction.y > 0)
            {
                RaycastHit2D tmpYR = MMDebug.RayCast(transform.position, Vector2.up, 50, obstaclesLayerMask, MMColors.Green, true);
                RaycastHit2D tmpXR = MMDebug.RayCast(transform.position, Vector2.right, 50, obstaclesLayerMask, MMColors.Green, true);
                if (tmpYR.distance <= tmpXR.distance)
                {
                    // Reflecting across a down normal flips only y, so (0.7, 0.7) becomes (0.7,
                    // -0.7).
                    direction = Vector3.Reflect(direction, Vector3.down);
                }
                else
                {
                    direction = Vector3.Reflect(direction, Vector3.left);
                }
            }
            else if (direction.x > 0 && direction.y < 0)
            {
                RaycastHit2D tmpYR = MMDebug.RayCast(transform.position, Vector2.down, 50, obstaclesLayerMask, MMColors.Green, true);
                RaycastHit2D tmpXR = MMDebug.RayCast(transform.position, Vector2.right, 50, obstaclesLayerMask, MMColors.Green, true);
                if (tmpYR.distance <= tmpXR.distance)
                {
                    direction = Vector3.Reflect(direction, Vector3.up);
                }
                else
                {
                    direction = Vector3.Reflect(direction, Vector3.left);
                }
            }
            else if (direction.x < 0 && direction.y > 0)
            {
                RaycastHit2D tmpYR = MMDebug.RayCast(transform.position, Vector2.up, 50, obstaclesLayerMask, MMColors.Green, true);
                RaycastHit2D tmpXR = MMDebug.RayCast(transform.position, Vector2.left, 50, obstaclesLayerMask, MMColors.Green, true);
                if (tmpYR.distance <= tmpXR.distance)
                {
                    direction = Vector3.Reflect(direction, Vector3.down);
                }
                else
                {
                    direction = Vector3.Reflect(direction, Vector3.right);
                }
            }
            else if (direction.x < 0 && direction.y < 0)
            {
                RaycastHit2D tmpYR = MMDebug.RayCast(transform.position, Vector2.down, 50, obstaclesLayerMask, MMColors.Green, true);
                RaycastHit2D tmpXR = MMDebug.RayCast(transform.position, Vector2.left, 50, obstaclesLayerMask, MMColors.Green, true);
                if (tmpYR.distance <= tmpXR.distance)
                {
                    direction = Vector3.Reflect(direction, Vector3.up);
                }
                else
                {
                    direction = Vector3.Reflect(direction, Vector3.right);
                }
            }
            else
            {
                // A direction with a zero x or y component misses every diagonal branch and simply
                // reverses.
                direction = -direction;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // While the owner is dead, no trigger has any effect, not even the return to the player.
        if (owner.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
        {
            return;
        }
        if (collision.CompareTag("Enemy"))
        {
            // Deals the damage read from param[3], with no per-target cooldown; each new trigger
            // entry hits again.
            collision.GetComponent<Health>().Damage(damage, owner.gameObject, 0.1f, 0f, false, false, false, true);
        }
        else if (collision.CompareTag("Player"))
        {
            // Reaching a "Player" collider gives the owner 10 off skill 1's cooldown and ends the
            // projectile.
            owner.CharacterSkill.RecoverSkill1CoolDown(10f);
            OnHide();
        }
    }


}
