/*
 * Base for artifact effects: SetOwner stores the wearer, its artifact and weapon handlers and its
 * Health, and must run before a subclass uses them. Start only calls the empty Initialization, and
 * both hooks are empty too, so subclasses supply all the behaviour.
 */
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// The effect of an artifact, instantiated on its owner by CharacterArtifact: CaseArtifactUse
    /// applies it and CaseArtifactStop removes it.
    /// </summary>
    public class Artifact : MonoBehaviour
    {
        public Character Owner { get; protected set; }
        public CharacterArtifact CharacterArtifact { get; protected set; }
        public CharacterHandleWeapon CharacterHandleWeapon { get; protected set; }
        public Health Health { get; protected set; }

        protected virtual void Start()
        {
            Initialization();
        }

        public virtual void Initialization()
        {
        }

        public virtual void SetOwner(Character newOwner, CharacterArtifact characterArtifact, CharacterHandleWeapon characterHandleWeapon)
        {
            Owner = newOwner;
            CharacterArtifact = characterArtifact;
            CharacterHandleWeapon = characterHandleWeapon;
            // Health is read only from the owner's own GameObject, so it is null when the owner is
            // null or has no Health component.
            Health = newOwner != null ? newOwner.GetComponent<Health>() : null;
        }

        public virtual void CaseArtifactUse()
        {
        }

        public virtual void CaseArtifactStop()
        {
        }
    }
}
