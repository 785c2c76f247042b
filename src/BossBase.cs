/*
 * Base for bosses: caches the character's components, starts an attack by setting Animator
 * parameters and playing its sound, spawns the chosen effect when OnAttacking fires, and clears
 * attack state on finish or death. _attackingType indexes both _attackFxList and _attackSfxList,
 * so the two arrays line up by index and subclasses set the type before calling Attack.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class BossBase : MonoBehaviour
{
	protected MoreMountains.TopDownEngine.Character _character;

	protected AIBrain _aiBrain;

	protected BoxCollider2D _boxCollider2D;

	protected MoreMountains.TopDownEngine.Health _health;

	protected MoreMountains.TopDownEngine.DamageOnTouch _damageOnTouch;

	public GameObject[] _attackFxList;

	[MMReadOnly]
	public bool _isAttacking;

	/// <summary>
	/// Stays -1 before any attack, so the first random pick in a subclass is never rejected as a
	/// repeat.
	/// </summary>
	[MMReadOnly]
	public int _attackingType = -1;

	public AudioClip[] _attackSfxList;

	protected GameObject currentLauncher;

	protected virtual void Awake()
	{
		Initialization();
	}

	protected virtual void Initialization()
	{
		_character = GetComponent<MoreMountains.TopDownEngine.Character>();
		_aiBrain = GetComponent<AIBrain>();
		_boxCollider2D = GetComponent<BoxCollider2D>();
		_health = GetComponent<MoreMountains.TopDownEngine.Health>();
		_damageOnTouch = GetComponent<MoreMountains.TopDownEngine.DamageOnTouch>();
	}

	public virtual void Attack()
	{
		_isAttacking = true;
		_character._animator.SetTrigger("Attacking");
		// Shifted by one so type 0 reaches the animator as 1.
		_character._animator.SetFloat("AttackingType", _attackingType + 1);
		MMPersistentSingleton<SoundManager>.Instance.PlaySound(_attackSfxList[_attackingType], Vector3.zero);
	}

	public virtual void OnAttackStarted()
	{
	}

	public virtual void OnAttacking()
	{
		// Kept so OnDieStarted can destroy an effect still alive when the boss dies.
		currentLauncher = Object.Instantiate(_attackFxList[_attackingType], base.transform.position, Quaternion.identity);
	}

	public virtual void OnAttackFinished()
	{
		_isAttacking = false;
	}

	public virtual void OnDieStarted()
	{
		_isAttacking = false;
		if (currentLauncher)
		{
			UnityEngine.Object.Destroy(currentLauncher);
			currentLauncher = null;
		}
	}
}
