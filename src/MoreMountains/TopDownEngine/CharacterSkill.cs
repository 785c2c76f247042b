/*
 * Gives a character two skill slots, each filled by cloning a SkillData's UsableSkill and
 * parenting the clone under SkillAttachment. Initialization first defaults the attachment in
 * PreInitialization, then calls Setup, which in the "scene_game" scene reads each saved slot id,
 * combines it with that skill's level into a list id and equips it. HandleInput fires a slot's
 * skill on its button's down press while the character is in the Normal condition. OnHit passes
 * hits on to whatever is subscribed to OnHitTrigger.
 */
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{	
	/// <summary>
	/// Add this component to a character to make it able to pickup and use various skills
	/// </summary>
	[AddComponentMenu("TopDown Engine/Character/Abilities/Character Skill")] 
	public class CharacterSkill : CharacterAbility
	{
        #region Public Variables

		[Header("Binding")]
		/// the object the skill will be attached to. If left blank, it'll be this.transform
		public Transform SkillAttachment;

		[Header("Debug")]
		public int Skill1Id;
		[MMReadOnly]
		public Skill Skill1;

		public int Skill2Id;
		[MMReadOnly]
		public Skill Skill2;

		public delegate void OnHitTriggerDelegate();
		public OnHitTriggerDelegate OnHitTrigger;

        #endregion

		/// This method is only used to display a helpbox text at the beginning of the ability's inspector
		public override string HelpBoxText() { return "This component will allow your character to pickup and use skills. What the skills will do is defined in the Skill classes. Here you can set an initial skill for your character to start with, allow skill pickup."; }

        /// <summary>
        /// On init we make sure the skill attachment is set
        /// </summary>
        protected override void PreInitialization()
		{
			base.PreInitialization();
			
			// Runs before Initialization, so Setup and the Equip methods can always parent skills
			// under a non-null transform.
			if (SkillAttachment == null)
			{
				SkillAttachment = this.transform;
			}
		}

		protected override void Initialization()
		{
            base.Initialization();

			Setup();
		}
		
		#region 狀態
		protected SkillManager SkillManager { get; set; }
		protected CharacterHandleWeapon _characterHandleWeapon { get; set; }
        #endregion


        #region 初始化各自擁有技能
        /// <summary>
        /// Restores and equips the saved skills
        /// </summary>
        public virtual void Setup()
		{
			_character = this.gameObject.GetComponent<Character>();
			_characterHandleWeapon = this.gameObject.GetComponent<CharacterHandleWeapon>();
			SkillManager.refreshSkillList = true;
			// Slots are only restored in this scene; elsewhere both slots keep whatever they
			// already hold.
			if(Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
			{
				int id = ES3.Load<int>("Skill1");
				// A saved value of -1 falls back to the inspector id. The id must be at least 1,
				// because SkillLv is indexed by id - 1.
				id = id != -1 ? id : Skill1Id;
				int lv = SkillManager.SkillLv[id - 1];
				// Each level is a block of 39 list entries. For example, id 5 at level 2 gives 39
				// * 1 + 5 = 44, while any id at level 1 maps to itself.
				SkillManager.CurSkill1Id = (39 * (lv - 1)) + id;

				EquipSkill1(SkillManager.GetSkillListData(SkillManager.CurSkill1Id));
				// Saves the base id, not the level-adjusted one, so a later level change is picked
				// up on the next Setup.
				ES3.Save<int>("Skill1", id);

				id = ES3.Load<int>("Skill2");
				id = id != -1 ? id : Skill2Id;
				lv = SkillManager.SkillLv[id - 1];
				SkillManager.CurSkill2Id = (39 * (lv - 1)) + id;
				EquipSkill2(SkillManager.GetSkillListData(SkillManager.CurSkill2Id));
				ES3.Save<int>("Skill2", id);
			}
		}
		#endregion

		#region 更新被動話
		public virtual void EquipSkill1(SkillData newSkill)
        {
			// The current skill is stopped and destroyed before any replacement is created, even
			// when newSkill is null.
			if (Skill1 != null)
            {
				Skill1.CaseSkillStop();
				Destroy(Skill1.gameObject);
			}

			if (newSkill != null)
            {
                Skill1 = Instantiate(newSkill.UsableSkill,Vector3.zero,Quaternion.identity);
				// The clone is parented and then moved to local zero, so it sits at the
				// attachment's origin.
				Skill1.transform.parent = SkillAttachment.transform;
				Skill1.transform.localPosition = Vector3.zero;
				Skill1.SetOwner(_character);
				// The slot number tells the skill which slot it occupies; EquipSkill2 sets 2.
				Skill1.Index = 1;

				Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSkill1, newSkill.Icon);
				SkillManager.UnlockWiki(newSkill.ItemID);
			}
		}

		public virtual void EquipSkill2(SkillData newSkill)
        {
			if (Skill2 != null)
			{
				Skill2.CaseSkillStop();
				Destroy(Skill2.gameObject);
			}

			if (newSkill != null)
			{
				Skill2 = Instantiate(newSkill.UsableSkill, Vector3.zero, Quaternion.identity);
				Skill2.transform.parent = SkillAttachment.transform;
				Skill2.transform.localPosition = Vector3.zero;
				Skill2.SetOwner(_character);
				Skill2.Index = 2;

                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSkill2, newSkill.Icon);
				SkillManager.UnlockWiki(newSkill.ItemID);
			}
		}
		#endregion

        #region 特殊技能地方

		protected override void OnHit()
		{
			if (OnHitTrigger != null)
			{
				OnHitTrigger();
			}
		}
        #endregion

        #region Input
        protected override void HandleInput()
		{
			if ((!AbilityPermitted) 
				|| (_condition.CurrentState != CharacterStates.CharacterConditions.Normal) )
            {
				return;
            }
			
			// The two buttons are checked independently, so both skills can fire in the same
			// frame.
			if (Skill1 != null && _inputManager.SkillButton1.State.CurrentState == MMInput.ButtonStates.ButtonDown)
            {
				Skill1.CaseSkillUse();
			}
			
			if (Skill2 != null && _inputManager.SkillButton2.State.CurrentState == MMInput.ButtonStates.ButtonDown)
            {
				Skill2.CaseSkillUse();
			}
		}

		/// <summary>
		/// Reports only slot 1's cooldown.
		/// </summary>
		public bool GetSkillCoolDownState()
		{
			return Skill1.Cooldown.Ready();
		}

		public void RecoverSkill1CoolDown(float cooldown)
		{
			// Time is removed only while the cooldown is Consuming; in any other state the call
			// does nothing.
			if (Skill1.Cooldown.CooldownState == MMCooldown.CooldownStates.Consuming)
			{
				Skill1.Cooldown.CurrentDurationLeft -= cooldown;
			}
		}
		#endregion
	}
}
