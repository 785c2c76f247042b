using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using MoreMountains.Tools;
namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// This AI Action allows your Character to move randomly around, avoiding obstacles along the way
    /// </summary>
    [RequireComponent(typeof(CharacterMovement))]
    public class AIActionMoveRandomlySpeedBase2D : AIAction
    {
        [Header("执行---以指定速度随机移动")]
        [Header("Duration")]
        /// the maximum duration (in seconds) we can stay in a direction without picking a new one
        public float MaximumDurationInADirection = 2f;
        
        [Header("Speed")]
        /// the movement speed of the character without booster - 角色移动速度
        public float SpeedBase = 5f;
        [MMReadOnly]
        /// the original speed value before changing state - 原始速度
        public float OriginalSpeed;

        [Header("Obstacles")]
        /// the layermask to add as obstacles
        public LayerMask ObstacleLayerMask;
        /// the distance within which to look for obstacles
        public float ObstaclesDetectionDistance = 1f;
        /// the frequency (in seconds) at which to look for obstacles
        public float ObstaclesCheckFrequency = 1f;
        
        protected CharacterMovement _characterMovement;
        protected Vector2 _direction;
        protected Collider2D _collider;
        protected float _lastObstacleDetectionTimestamp = 0f;
        protected float _lastDirectionChangeTimestamp = 0f;

        /// <summary>
        /// On init we grab our CharacterMovement ability
        /// </summary>
        protected override void Initialization()
        {
            _characterMovement = this.GetComponent<CharacterMovement>();
            // Read once at init and written back on exit, so the restored speed is the one
            // CharacterMovement had here, not the speed at state entry.
            OriginalSpeed = _characterMovement.MovementSpeed;
            _collider = this.GetComponent<Collider2D>();
            // _direction starts at (0,0), which counts as the positive quadrant, so the first pick
            // always goes toward negative x and negative y.
            PickRandomDirection();
        }

        /// <summary>
        /// On PerformAction we move and perform obstacles and direction duration checks along the way
        /// </summary>
        public override void PerformAction()
        {
            // The checks run before Move so that a direction picked this frame is used this frame.
            CheckForObstacles();
            CheckForDuration();
            Move();
        }

        /// <summary>
        /// Moves the character in the current random direction
        /// </summary>
        protected virtual void Move()
        {
            _characterMovement.SetMovement(_direction);
        }

        /// <summary>
        /// Raycasts forward in the current random direction to check for obstacles, 
        /// and picks a new direction when encountering one
        /// </summary>
        protected virtual void CheckForObstacles()
        {
            // Throttles the raycast. Since the timestamp starts at 0, the first test waits until
            // Time.time reaches ObstaclesCheckFrequency.
            if ( Time.time - _lastObstacleDetectionTimestamp < ObstaclesCheckFrequency)
            {
                return;
            }
            // The ray uses the normalized direction, so its reach is ObstaclesDetectionDistance
            // whatever the length of _direction.
            if (MMDebug.RayCast(_collider.bounds.center, _direction.normalized, ObstaclesDetectionDistance, ObstacleLayerMask, Color.red, true))
            {
                PickRandomDirection();
            }
            // Stamped whether or not something was hit, so the next test always waits a full
            // period.
            _lastObstacleDetectionTimestamp = Time.time;
        }

        /// <summary>
        /// Checks for the maximum duration in the current direction and picks a new one if we've gone that long
        /// </summary>
        protected virtual void CheckForDuration()
        {
            // Obstacle-driven picks also reset this timer, because PickRandomDirection stamps it.
            if (Time.time - _lastDirectionChangeTimestamp > MaximumDurationInADirection)
            {
                PickRandomDirection();
            }
        }

        /// <summary>
        /// Picks a random direction to move in
        /// 从四象限随机选取一个方向
        /// </summary>
        protected virtual void PickRandomDirection()
        {
            
            // Always jumps to the diagonally opposite quadrant, e.g. (0.4, -0.7) becomes x in [-1,
            // 0], y in [0, 1]. Components are drawn separately and never normalized, so the length
            // ranges from 0 to about 1.41.
            if (_direction.x >= 0 && _direction.y >= 0)
            {
                _direction.x = Random.Range(0f, -1f);
                _direction.y = Random.Range(0f, -1f);
            }
            else if (_direction.x >= 0 && _direction.y < 0)
            {
                _direction.x = Random.Range(0f, -1f);
                _direction.y = Random.Range(0f, 1f);
            }
            else if (_direction.x < 0 && _direction.y >= 0)
            {
                _direction.x = Random.Range(0f, 1f);
                _direction.y = Random.Range(0f, -1f);
            }
            else
            {
                _direction.x = Random.Range(0f, 1f); 
                _direction.y = Random.Range(0f, 1f);
            }

            _lastDirectionChangeTimestamp = Time.time;
        }
        /// <summary>
        /// When entering the state, we make sure we're not moving, and reset our speed
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();
            _characterMovement.SetMovement(Vector2.zero);
            _characterMovement.MovementSpeed = SpeedBase;
        }

        /// <summary>
        /// When exiting the state, we put back our original speed and stop forcing movement
        /// </summary>
        public override void OnExitState()
        {
            base.OnExitState();
            _characterMovement.MovementSpeed = OriginalSpeed;
            _characterMovement.SetHorizontalMovement(0f);
            _characterMovement.SetVerticalMovement(0f);
        }
    }
}
