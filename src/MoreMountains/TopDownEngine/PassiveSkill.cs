/*
 * Extends Skill with a damage range and empty virtual event hooks for subclasses to override. Each
 * hook does nothing by default.
 */
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class PassiveSkill : Skill
    {
        /// <summary>
        /// MinDamage and MaxDamage are only stored here; nothing in this class reads them.
        /// </summary>
        [Header("最小伤害")]
        public int MinDamage;
        [Header("最大伤害")]
        public int MaxDamage;


        #region public 方法

        public virtual void BindTrigger()
        {
        }

        public virtual void OnHitTrigger()
        {
        }
        
        public virtual void OnClearRoomTrigger()
        {
        }   
        
        public virtual void OnAttackTrigger()
        {
        }
        
        public virtual void OnKillEnemyTrigger()
        {
        }

        
        public virtual void OnDieTrigger()
        {
        }

        #endregion
    }
}
