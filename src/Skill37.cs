/*
 * A trigger skill that hides its owner until a hit or a shot ends it. Using it, once the cooldown
 * is ready, blocks input, hides the sprite, sets stealth on the character and weapon, and stops
 * the current weapon. It subscribes to the skill component's hit trigger. A hit or a Shoot press
 * then calls CaseSkillStop, which restores input and visibility, unsubscribes, hides the spawned
 * effect, sends the start notification and starts the cooldown.
 */
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Skill37 : TriggerSkill
{
    [Header("结束特效")]
    public GameObject EndingFx;
    
    protected CharacterHandleWeapon CharacterHandleWeapon;
    protected CharacterSkill CharacterSkill;

    private FxBase fxBase;
    private bool skillUsing;

    public override void SetOwner(Character newOwner)
    {
        base.SetOwner(newOwner);
        CharacterHandleWeapon = Owner.CharacterHandleWeapon;
        CharacterSkill = Owner.CharacterSkill;
    }

    public override void CaseSkillUse()
    {
        // skillUsing blocks a second use while active and keeps the hit handler from being
        // subscribed twice.
        if (skillUsing) return;
        if (!Cooldown.Ready())
            return;
        skillUsing = true;
        InputManager.InputBlock = InputBlock;
        InputManager.AttackDashJumpBlock = InputBlock;
        Owner.CharacterSprite.enabled = false;
        Owner.Stealth = true;
        CharacterHandleWeapon.Stealth = true;
        CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();

        BindTrigger();
                
        SkillUseDelayTimer = Time.time;
        Singleton<UINotify>.Get().SendNotification(UIEvent.SkillCloseUp, Index == 1 ? SkillManager.CurSkill1Id : SkillManager.CurSkill2Id);
        Singleton<FxManager>.Get().SpawnFx(SkillCloseUpFx, transform.position);
    }

    public override void SkillDelayStart()
    {
        SkillStart();
    }

    public override void BindTrigger()
    {
        CharacterSkill.OnHitTrigger += OnHitTrigger;
    }

    public override void OnHitTrigger()
    {
        // A hit clears weapon stealth before taking the common stop path.
        CharacterHandleWeapon.Stealth = false;
        CaseSkillStop();
    }

    public override void SpawnFx()
    {
        fxBase = Singleton<FxManager>.Get().SpawnFx(SkillFx, transform.position);
        Singleton<FxManager>.Get().SpawnFx(EndingFx, transform.position);
    }
    
    public override void CaseSkillStop()
    {
        skillUsing = false;
        InputManager.InputBlock = false;
        InputManager.AttackDashJumpBlock = false;
        Owner.CharacterSprite.enabled = true;
        Owner.Stealth = false;
        // Unsubscribing here pairs with BindTrigger, so the next use subscribes exactly once
        // again.
        CharacterSkill.OnHitTrigger -= OnHitTrigger;
        if (fxBase)
        {
            fxBase.OnHideImmediate(true);
            fxBase = null;
        }
        //发消息
        Singleton<UINotify>.Get().SendNotification(Index == 1 ? UIEvent.Skill1Start : UIEvent.Skill2Start);
        Cooldown.Start();
        SkillCding = true;
        
        Singleton<FxManager>.Get().SpawnFx(EndingFx, transform.position);
    }
    
    protected override void Update()
    {
        base.Update();
        
        // Pressing Shoot during the skill ends it first and then fires, so the shot goes out after
        // input is unblocked.
        if (skillUsing && Owner.LinkedInputManager.ShootButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
        {
            CaseSkillStop();
            CharacterHandleWeapon.CurrentWeapon.ShootRequest();
        }
    }
}
