/*
 * Base component for skills. It holds the owner, slot index, cooldown and input-block flag, and
 * routes Start to Initialization so subclasses do their setup there.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Clicking a child of this object in the Scene view selects this object.
    /// </summary>
    [SelectionBase]
    public class Skill : MonoBehaviour
    {
        [Header("禁用操作")]
        public bool InputBlock;

        [Header("Cooldown")]
        public MMCooldown Cooldown;

        [Header("技能槽位")]
        [MMReadOnly]
        public int Index;

        protected Character Owner;

        #region Private

        protected virtual void Start()
        {
            Initialization();
        }

        public virtual void Initialization()
        {
            
        }

        public virtual void SetOwner(Character newOwner)
        {
            Owner = newOwner;
        }

        public virtual void CaseSkillUse()
        {
        }

        public virtual void CaseSkillStop()
        {
        }

        #endregion
    }
}
