/*
 * Spawns a temporary weapon on a rotating attachment that follows a character, and passes that
 * character's shoot input to it while the effect lives. OnSpawn expects an InventoryWeapon at
 * index 0 and the Character at index 1. It instantiates the weapon under WeaponRoot, marks it as a
 * skill weapon with 999 ammo and spawns two appearance effects. OnUpdate moves with the character,
 * keeps the shadow under the weapon, starts or stops firing on button changes, and aims at the
 * nearest visible target when aim assist is on. OnHideImmediate plays the ending effect and
 * destroys the weapon.
 */
using MoreMountains.TopDownEngine;

using UnityEngine;
using DG.Tweening;
using MoreMountains.Tools;
public class FxFunnel : FxBase
{
	public GameObject fxShowup01;
	public GameObject fxShowup02;
	public GameObject EndingFx;
	private Character character;
	private Transform root;
    private MMAutoRotate weaponAttachment;
    private Transform weaponRoot;
    private Transform shadow;
    private Weapon weapon;

    Vector3 weaponAimDirection;

	/// <summary>
	/// Child transforms are looked up by name, so the prefab must contain WeaponAttachment with a
	/// WeaponRoot child, and AdventurerShadow.
	/// </summary>
	public override void Awake()
	{
		weaponAttachment = transform.Find("WeaponAttachment").GetComponent<MMAutoRotate>();
		weaponRoot = weaponAttachment.transform.Find("WeaponRoot");
		shadow = transform.Find("AdventurerShadow");
	}
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;

		character = (Character)param[1];
		root = character.transform;
		transform.position = root.position;
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);

		// Resetting the angle makes each spawn's rotation start from zero.
		weaponAttachment.transform.localEulerAngles = Vector3.zero;
		weaponAttachment.Rotating = true;
		// A new weapon instance is created on each spawn and destroyed in OnHideImmediate, so the
		// weapon is not pooled with the effect.
		weapon = GameObject.Instantiate(((InventoryWeapon)param[0]).EquippableWeapon, weaponRoot);
		weapon.SetOwner(character, character.CharacterHandleWeapon);
        weapon.Initialization();
        weapon.InitializeAnimatorParameters();
        weapon.SkillWeapon = true;
        weapon.WeaponAmmo.CurrentAmmoAvailable = 999;

        Singleton<FxManager>.Get().SpawnFx(fxShowup01, root.position);
        Singleton<FxManager>.Get().SpawnFx(fxShowup02, weaponRoot.position).transform.AddChild_ClearNothing(weaponRoot);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (root)
        {
            transform.position = root.position;
			// The shadow sits 1.5 units below the weapon in world space, so it tracks the orbiting
			// weapon rather than the character.
			shadow.position = weaponRoot.position - Vector3.up * 1.5f;
        }

        // ButtonDown on either the shoot button or the shoot axis starts firing, and ButtonUp on
        // either turns the weapon off.
        if (character.LinkedInputManager.ShootButton.State.CurrentState == MMInput.ButtonStates.ButtonDown || character.LinkedInputManager.ShootAxis == MMInput.ButtonStates.ButtonDown)
        {
            weapon.WeaponInputStart();
        }
        if (character.LinkedInputManager.ShootButton.State.CurrentState == MMInput.ButtonStates.ButtonUp || character.LinkedInputManager.ShootAxis == MMInput.ButtonStates.ButtonUp)
        {
            weapon.TurnWeaponOff();
        }

        if ((character.CharacterAutoAiming.NearestVisibleTarget != null) && MMPersistentSingleton<GameManager>.Instance.Settings.AimAssist)
        {
            weapon.DetermineSpawnPosition();
            // The aim direction is measured from the character's position, not from the weapon's.
            weaponAimDirection = character.CharacterAutoAiming.NearestVisibleTarget.transform.position - character.transform.position;
            weapon._aimableWeapon.SetCurrentAim(weaponAimDirection);
        }
	}

    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        Singleton<FxManager>.Get().SpawnFx(EndingFx, weaponRoot.position);
        weapon.TurnWeaponOff();
        weapon.WeaponStop();
        GameObject.Destroy(weapon.gameObject);
        base.OnHideImmediate(isDespawnToPool);
    }
}
