using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine {
/// <summary>
/// An AI decision that tests the distance to the target and the current character's weapon state
/// </summary>
public class AIDecisionDistanceToTargetByWeaponState : AIDecision {
  public enum ComparisonModes {
    StrictlyLowerThan,
    LowerThan,
    Equals,
    GreatherThan,
    StrictlyGreaterThan
  }

  public float Distance;

  public ComparisonModes ComparisonMode = ComparisonModes.GreatherThan;

  protected CharacterHandleWeapon _characterHandleWeapon;

  /// <summary>
  /// On init we store our useful components
  /// </summary>
  public override void Initialization() {
    base.Initialization();
    // Needs a CharacterHandleWeapon with a CurrentWeapon, because the fallback reads both whenever
    // the comparison fails.
    _characterHandleWeapon = gameObject.GetComponent<CharacterHandleWeapon>();
  }

  /// <summary>
  /// On decide, we decide based on the distance and the current weapon's state
  /// </summary>
  /// <returns></returns>
  public override bool Decide() {
    return EvaluateDistance();
  }

  /// <summary>
  /// Evaluates the distance to target.
  /// </summary>
  /// <returns><c>true</c>, if distance to target was evaluated, <c>false</c> otherwise.</returns>
  protected virtual bool EvaluateDistance() {
    if (_brain.Target == null)
      return false;

    // When the chosen comparison fails, the result falls back on the weapon. It is true whenever
    // the state is neither WeaponIdle nor WeaponWait, so an attack under way still passes at any
    // distance.
    var distance = Vector3.Distance(transform.position, _brain.Target.position);
    if (ComparisonMode == ComparisonModes.StrictlyLowerThan
     && distance < Distance)
      return true;

    if (ComparisonMode == ComparisonModes.LowerThan
     && distance <= Distance)
      return true;

    if (ComparisonMode == ComparisonModes.Equals
     && distance == Distance)
      return true;

    // Inclusive, like LowerThan.
    if (ComparisonMode == ComparisonModes.GreatherThan
     && distance >= Distance)
      return true;

    if (ComparisonMode == ComparisonModes.StrictlyGreaterThan
     && distance > Distance)
      return true;

    // 武器处于攻击准备阶段
    return _characterHandleWeapon.CurrentWeapon.WeaponState.CurrentState != Weapon.WeaponStates.WeaponIdle
        && !(_characterHandleWeapon.CurrentWeapon.WeaponState.CurrentState == Weapon.WeaponStates.WeaponWait);
  }
}
}
