/*
 * Makes a trigger skill cost a resource before it fires. When the skill is used, the cooldown is
 * checked first, and then Ready both checks and spends coins from the owner's inventory, or health
 * or armor, according to ConsumeType. SetOwner must have run first, since Ready reads the
 * inventory and Health it caches. Once the cost is paid, the flow is the same as TriggerSkill:
 * input blocking, a timer that Update turns into SkillDelayStart, and a close-up notification.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// 主动技能
    /// </summary>
    public class ConsumableSkill : TriggerSkill
    {
        public enum ConsumeTypes
        {
            Nothing,
            Coin,
            Health,
            Armor,
            HealthOrArmor,
        }

        [Header("消耗类型")]
        public ConsumeTypes ConsumeType;
        [Header("消耗数量")]
        public int ConsumeCount;
        
        /// <summary>
        /// Both are cached by SetOwner and read only by Ready.
        /// </summary>
        protected CharacterInventory CharacterInventory;
        protected Health Health;
        #region Private

        public override void SetOwner(Character newOwner)
        {
            base.SetOwner(newOwner);
            CharacterInventory = newOwner.CharacterInventory;
            Health = Owner.Health;
        }

        public override void CaseSkillUse()
        {
            // The cooldown check comes before Ready because Ready spends the cost when it
            // succeeds. In the reverse order, a skill still cooling down would charge its cost and
            // then do nothing.
            if (!Cooldown.Ready())
            {
                return;
            }

            if (!Ready())
            {
                return;
            }
            

            InputManager.AttackDashJumpBlock = InputBlock;
            SkillUseDelayTimer = Time.time;

            // Slot 1 reports SkillManager.CurSkill1Id, and any other Index reports CurSkill2Id.
            Singleton<UINotify>.Get().SendNotification(UIEvent.SkillCloseUp,Index==1?SkillManager.CurSkill1Id:SkillManager.CurSkill2Id);
            Singleton<FxManager>.Get().SpawnFx(SkillCloseUpFx,transform.position);
        }

        public override void SkillDelayStart()
        {
            Singleton<UINotify>.Get().SendNotification(Index==1?UIEvent.Skill1Start:UIEvent.Skill2Start);
            Cooldown.Start();
            SkillCding = true;
            SkillStart();
        }

        public virtual bool Ready()
        {
            // Each case returns false without spending anything when the owner can't pay.
            // ConsumeTypes.Nothing falls through to default and is free.
            switch (ConsumeType)
            {
                case ConsumeTypes.Coin:
                    if (CharacterInventory.MainInventory.GetQuantity("coin") >= ConsumeCount)
                    {
                        CharacterInventory.MainInventory.UseItem("coin", ConsumeCount);
                        return true;
                    }
                    else
                    {
                        return false;   
                    }
                case ConsumeTypes.Health:
                    // Requires health above both 2 and ConsumeCount, then removes twice
                    // ConsumeCount. With ConsumeCount 2 and health 5, 4 health is taken.
                    if (Health.CurrentHealth > 2 && Health.CurrentHealth > ConsumeCount)
                    {
                        Health.RemoveHealth(ConsumeCount * 2);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case ConsumeTypes.Armor:
                    if (Health.CurrentArmor >= ConsumeCount)
                    {
                        Health.RemoveArmor(ConsumeCount);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case ConsumeTypes.HealthOrArmor:
                    // Armor is tried first. Health is charged only when armor is short, using the
                    // same rule as the Health case.
                    if (Health.CurrentArmor >= ConsumeCount)
                    {
                        Health.RemoveArmor(ConsumeCount);
                        return true;
                    }
                    if(Health.CurrentHealth > 2 && Health.CurrentHealth > ConsumeCount)
                    {
                        Health.RemoveHealth(ConsumeCount * 2);
                        return true;
                    }
                    return false;
                default:
                    return true;
            }
        }
        
        public override void SpawnFx()
        {
            Singleton<FxManager>.Get().SpawnFx(SkillFx,transform);
        }

        #endregion
    }
}
