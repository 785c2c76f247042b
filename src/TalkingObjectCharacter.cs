/*
 * On interaction opens the character view and then sends it this object's CharacterData; Unlock
 * turns the animator on.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class TalkingObjectCharacter : TalkingObject
{
	public CharacterData data;

	public Animator animator;

	protected override void Talking()
	{
		Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Character);
		Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCharacterInfo, data);
	}

	public void Unlock()
	{
		animator.enabled = true;
	}
}
