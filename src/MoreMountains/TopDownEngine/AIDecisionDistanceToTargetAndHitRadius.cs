using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine {
/// <summary>
/// An AI decision that tests the distance to the target
/// </summary>
public class AIDecisionDistanceToTargetAndHitRadius : AIDecision {
  public enum ComparisonModes {
    StrictlyLowerThan,
    LowerThan,
    Equals,
    GreatherThan,
    StrictlyGreaterThan
  }

  [Header("判断---到目标距离")] public float Distance;

  public ComparisonModes ComparisonMode = ComparisonModes.GreatherThan;

  public LayerMask ObstacleMask;

  [Range(0, 100)]
  public int DestructibleDetectRatio = 0;

  protected bool DestructibleDetect;

  protected Collider2D _collider;
  // The collider associated to our target
  protected Collider2D _targetCollider;
  protected Vector2    _boxcastDirection;
  /// <summary>
  /// On init we store our useful components
  /// </summary>
  public override void Initialization() {
    // DetectTarget reads this collider's bounds, so a Collider2D must sit on this object.
    _collider = GetComponent<Collider2D>();
  }

  /// <summary>
  /// On enter state, we get our target's collider
  /// </summary>
  public override void OnEnterState() {
    base.OnEnterState();

    // Rolled once per state entry and kept until the next one. A ratio of 0 never sets it and 100
    // always does, since Range(0, 100) on ints yields 0 to 99.
    DestructibleDetect = UnityEngine.Random.Range(0, 100) < DestructibleDetectRatio;
    // we get the target's collider
    _targetCollider = _brain.Target != null ? _brain.Target.gameObject.MMGetComponentNoAlloc<Collider2D>() : null;
  }

  /// <summary>
  /// On decide, we decide based on the distance to the target and whether the target can be seen
  /// </summary>
  /// <returns></returns>
  public override bool Decide() { return
    EvaluateDistance()
    && DetectTarget(); }

  /// <summary>
  /// Evaluates the distance to target.
  /// </summary>
  /// <returns><c>true</c>, if distance to target was evaluated, <c>false</c> otherwise.</returns>
  protected virtual bool EvaluateDistance() {
    if (_brain.Target == null)
      return false;

    // Measured between transform positions, not collider edges.
    var distance = Vector3.Distance(transform.position, _brain.Target.position);

    if (ComparisonMode == ComparisonModes.StrictlyLowerThan)
      return distance < Distance;

    if (ComparisonMode == ComparisonModes.LowerThan)
      return distance <= Distance;

    if (ComparisonMode == ComparisonModes.Equals)
      return distance == Distance;

    // GreatherThan is inclusive, so an equal distance passes.
    if (ComparisonMode == ComparisonModes.GreatherThan)
      return distance >= Distance;

    if (ComparisonMode == ComparisonModes.StrictlyGreaterThan)
      return distance > Distance;

    return false;
  }

  /// <summary>
  /// Casts a ray towards the target to determine whether the target is visible or not
  /// </summary>
  /// <returns></returns>
  protected virtual bool DetectTarget() {
    if (GameManager.IsDying)
      return false;

    if (_brain.Target == null)
      return false;

    if (_targetCollider == null)
      _targetCollider = _brain.Target.gameObject.MMGetComponentNoAlloc<Collider2D>();

    // we draw our raycast
    Vector3 _closestYBoudPoint = _brain.Target.transform.position.x > transform.position.x
      ? _targetCollider.bounds.center
        + Vector3.right
      : _targetCollider.bounds.center
        - Vector3.right;
    // Aims one unit past the target's collider center, on the side away from this character. With
    // us at (0,0) and the target at (5,0), the ray heads for (6,0), yet its length is the
    // transform distance, 5.
    _boxcastDirection = _closestYBoudPoint - _collider.bounds.center;

    RaycastHit2D hit = MMDebug.RayCast(_collider.bounds.center,
                                       _boxcastDirection.normalized,
                                       Vector3.Distance(_brain.Target.position, transform.position),
                                       ObstacleMask,
                                       MMColors.Red,
                                       true);
    // 检测障碍物
    if (hit) {
      // A successful roll makes every obstacle block sight, destructible ones included.
      if (DestructibleDetect)
        return false;

      // if it's not a wall but a destructible target
      if (hit.collider.CompareTag("Destructible"))
        return true;

      // if we're here, we're facing a wall, we can't see the target, we return false
      return false;
    }

    // if we're here, we have no obstacles in the way, we can see the target, we return true
    return true;
  }
}
}
