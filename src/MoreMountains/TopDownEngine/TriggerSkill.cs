/*
 * Runs an active skill in two stages. CaseSkillUse checks the cooldown, blocks input if asked and
 * records the time, and Update then calls SkillDelayStart 0.1 seconds later to start the cooldown
 * and spawn the effects. While the cooldown runs, Update ticks it and sends the slot's mask
 * progress to the UI.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class TriggerSkill : PassiveSkill
    {
        [Header("技能特效")]
        public GameObject SkillFx;
        [Header("技能音效")]
        public AudioClip SkillSfx;
        [Header("技能特写特效")]
        public GameObject SkillCloseUpFx;

        protected bool SkillCding;
        protected float SkillUseDelayTimer;
        public override void Initialization()
        {
            base.Initialization();
            Cooldown.Initialization();
        }
        
        public override void CaseSkillUse()
        {
            if (!Cooldown.Ready())
            {
                return;
            }
            

            // Only CaseSkillStop clears this block again.
            InputManager.AttackDashJumpBlock = InputBlock;
            SkillUseDelayTimer = Time.time;

            Singleton<UINotify>.Get().SendNotification(UIEvent.SkillCloseUp,Index==1?SkillManager.CurSkill1Id:SkillManager.CurSkill2Id);
            Singleton<FxManager>.Get().SpawnFx(SkillCloseUpFx,transform.position);
        }

        public virtual void SkillDelayStart()
        {
            Singleton<UINotify>.Get().SendNotification(Index==1?UIEvent.Skill1Start:UIEvent.Skill2Start);
            Cooldown.Start();
            SkillCding = true;
            SkillStart();
        }

        public virtual void SkillStart()
        {
            SpawnFx();
        }

        public virtual void SpawnFx()
        {
            
        }

        public override void CaseSkillStop()
        {
            InputManager.AttackDashJumpBlock = false;
        }

        public virtual void SkillStop()
        {

        }

        protected virtual void Update()
        {
            // A timer of 0 means no start is pending. It is reset before SkillDelayStart, so the
            // start fires once per use.
            if (SkillUseDelayTimer > 0 && (Time.time - SkillUseDelayTimer) >= 0.1f)
            {
                SkillUseDelayTimer = 0;
                SkillDelayStart();
            }
            

            if (SkillCding)
            {
                Cooldown.Update();
                // Sends whole seconds left and the fraction remaining. With CurrentDurationLeft
                // 2.5 and ConsumptionDuration 5, it sends 2 and 0.5.
                Singleton<UINotify>.Get().SendNotification(Index==1?UIEvent.UpdateSkill1Mask:UIEvent.UpdateSkill2Mask
                    ,(int)Cooldown.CurrentDurationLeft,Cooldown.CurrentDurationLeft/Cooldown.ConsumptionDuration);
                
                // Updates stop only once the time left is exactly 0 and the cooldown is back to
                // Idle.
                if (Cooldown.CurrentDurationLeft == 0 && Cooldown.CooldownState == MMCooldown.CooldownStates.Idle)
                {
                    SkillCding = false;
                }
            }
        }
    }
}
