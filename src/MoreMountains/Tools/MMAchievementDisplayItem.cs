/*
 * Holds the scene references to the images, texts and progress bar that display one achievement
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.Tools
{
	public class MMAchievementDisplayItem : MonoBehaviour
	{
		public Image BackgroundLocked;
		public Image BackgroundUnlocked;
		public Image Icon;
		public Text Title;
		public Text Description;
		public MMProgressBar ProgressBarDisplay;
	}
}
