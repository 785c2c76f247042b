/*
 * Spawns a temporary copy of a Character that fights on its own. On spawn it takes that
 * Character's icon, animator controller and a cloned copy of its current weapon. The copy's own
 * CharacterAutoAiming2D then decides each frame whether the weapon fires, and the clone is
 * destroyed when the replica is hidden.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxReplica : FxBase
{
    /// <summary>
    /// Source Character being copied, as distinct from owner, which is this replica's own
    /// Character.
    /// </summary>
    private Character character;
    private SpriteRenderer model;
    private Animator animator;
    private Transform weaponRoot;
    private Weapon weapon;
    private Character owner;
    private CharacterHandleWeapon characterHandleWeapon;
    private CharacterAutoAiming2D characterAutoAiming;
    private Health health;
    private bool isAttacking;


    public override void Awake()
    {
        model = transform.Find("Root/Model").GetComponent<SpriteRenderer>();
        animator = model.GetComponent<Animator>();
        weaponRoot = transform.Find("Root/Model/WeaponAttachment");
        // The replica's own Character is made owner of the cloned weapon, so attacks come from the
        // replica.
        owner = GetComponent<Character>();
        characterHandleWeapon = GetComponent<CharacterHandleWeapon>();
        characterAutoAiming = GetComponent<CharacterAutoAiming2D>();
        health = GetComponent<Health>();
    }


    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;

        character = (Character) param[0];

        transform.position = character.transform.position;
        MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

        model.sprite = ((CharacterData) character.Data).UIIcon;
        animator.runtimeAnimatorController = character.CharacterAnimator.runtimeAnimatorController;

        // The weapon is instantiated fresh on every spawn under the model's WeaponAttachment,
        // which is why OnHideImmediate destroys it.
        weapon = Instantiate(character.CharacterHandleWeapon.CurrentWeapon, weaponRoot);
        weapon.SetOwner(owner, characterHandleWeapon);
        weapon.Initialization();
        weapon.InitializeAnimatorParameters();

        weapon.SkillWeapon = true;
        // Ammo is set to 999 so the copy can keep firing for its whole lifetime.
        weapon.WeaponAmmo.CurrentAmmoAvailable = 999;

        weapon._aimableWeapon.AimControl = WeaponAim.AimControls.Script;

        weapon.transform.localEulerAngles = Vector3.zero;

        // The handler and aim component are pointed at the clone so the replica's own systems
        // drive this weapon rather than the source's.
        characterHandleWeapon.CurrentWeapon = weapon;
        characterHandleWeapon.WeaponAimComponent = weapon._aimableWeapon;

        isAttacking = false;
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (characterAutoAiming.NearestVisibleTarget)
        {
            // Fire input is sent every frame a target is visible. On the first such frame the flag
            // is raised and the method returns early.
            weapon.WeaponInputStart();
            if (!isAttacking)
            {
                isAttacking = true;
                weapon._aimableWeapon.AimControl = WeaponAim.AimControls.Script;
                return;
            }
        }
        else if (isAttacking)
        {
            isAttacking = false;
            weapon.TurnWeaponOff();
            weapon.WeaponStop();
            weapon._aimableWeapon.AimControl = WeaponAim.AimControls.Off;
        }
    }


    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        health.DeathMMFeedbacks.PlayFeedbacks(transform.position);
        weapon.TurnWeaponOff();
        weapon.WeaponStop();
        // Without this, each reuse from the pool would leave another weapon under weaponRoot.
        Destroy(weapon.gameObject);
        base.OnHideImmediate(isDespawnToPool);
    }

}
