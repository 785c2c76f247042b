/*
 * Unlocks a chest holding one random artifact that the player does not own yet, and hands it over
 * once the icon has been absorbed. UnlockChest picks the artifact and stores it. OnAbsorbed,
 * reached later through the base class's absorb step, uses and picks it.
 */
using System.Linq;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
	public class KeyOperatedArtifactChest : KeyOperatedChest
	{
        protected ArtifactData artifactData;

        public override void UnlockChest()
		{
            base.UnlockChest();
            // With every unlocked artifact owned already, the chest stays empty.
            if (!Enumerable.Range(0, 111).Any(k => ArtifactObserver.ArtifactsList[k].UnlockedStatus
                && !SingletonMonoBehaviour<ArtifactManager>.Instance.Content.Contains(ArtifactObserver.ArtifactsList[111 * (ArtifactObserver.ArtifactLv[k] - 1) + k].data)))
            {
                return;
            }
            // ArtifactsList holds 111 entries per level, so slot 5 at level 2 maps to 111 * 1 + 5
            // = 116.
            int i;
            int index;
            // Tries random slots until one passes the same test as the check above, so a match
            // exists and the loop ends.
            do
            {
                i = UnityEngine.Random.Range(0, 111);
                index = 111 * (ArtifactObserver.ArtifactLv[i] - 1) + i;
            }
            while (!ArtifactObserver.ArtifactsList[i].UnlockedStatus || SingletonMonoBehaviour<ArtifactManager>.Instance.Content.Contains(ArtifactObserver.ArtifactsList[index].data));
            artifactData = ArtifactObserver.ArtifactsList[index].data;
            sprite.sprite = artifactData.Icon;
        }

        protected override void OnAbsorbed()
        {
            base.OnAbsorbed();
            // Stays null when no artifact qualified at unlock.
            if (artifactData == null) return;
            MoreMountains.InventoryEngine.MMArtifactEvent.Trigger(MoreMountains.InventoryEngine.MMArtifactEventType.Use, artifactData);
            artifactData.Pick();
        }
    }
}
