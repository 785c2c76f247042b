using MoreMountains.InventoryEngine;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public enum ArtifactClass
    {
        Normal,
        Special,
        Consumable
    }

    /// <summary>
    /// One artifact: what the cards show and the Artifact prefab that applies its effect.
    /// </summary>
    public class ArtifactData : ScriptableObject
    {
        /// <summary>
        /// Lets callers write ArtifactData.ArtifactClass.Special as well as ArtifactClass.Special.
        /// </summary>
        public static class ArtifactClass
        {
            public const TopDownEngine.ArtifactClass Normal = TopDownEngine.ArtifactClass.Normal;
            public const TopDownEngine.ArtifactClass Special = TopDownEngine.ArtifactClass.Special;
            public const TopDownEngine.ArtifactClass Consumable = TopDownEngine.ArtifactClass.Consumable;
        }

        /// <summary>
        /// 1-based; ArtifactObserver.ArtifactsList[ItemID - 1] holds this artifact.
        /// </summary>
        public int ItemID;
        public string ItemName;
        public Sprite Icon;
        public int Quality = 1;
        public int Star;
        public string ShortDescription;
        public string UIDescription;
        public int Price;
        public bool InfiniteStack;
        public Artifact UsableArtifact;
        public TopDownEngine.ArtifactClass Class;

        public static bool IsNull(ArtifactData artifactData)
        {
            return artifactData == null;
        }

        /// <summary>
        /// Applies the artifact to the character that owns the artifacts, so its effect starts at
        /// once; the MMArtifactEvent sent beside it records it in ArtifactManager.
        /// </summary>
        public virtual void Pick()
        {
            ArtifactManager manager = ArtifactManager.Get();
            CharacterArtifact characterArtifact = manager != null && manager.Owner != null ? manager.Owner.GetComponent<CharacterArtifact>() : null;
            if (characterArtifact != null)
            {
                characterArtifact.AddArtifact(UsableArtifact, this);
            }
        }
    }
}
