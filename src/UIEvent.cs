/// <summary>
/// UI事件类型
/// </summary>
public enum UIEvent
{
  ShowView = 0, // 显示UI
  HideView = 1, // 隐藏UI
  CloseView = 2, // 关闭UI

  UpdateCoin = 3, // 更新金币
  UpdateSoul = 4, //更新灵魂
  UpdateKey = 5,

  UpdatePlayerHp = 6, // 更新玩家血量
  
  UpdateFirstWeaponAmmo = 7, // 更新主武器弹药
  UpdateFirstWeapon = 8, // 更新主武器

  UpdateSecondWeaponAmmo = 9, // 更新副武器弹药
  UpdateSecondWeapon = 10, // 更新副武器

  /// <summary>
  /// Numbering turns implicit here: GenerateMiniMap is 11, UpdateMiniMap 12, and so on, so
  /// inserting a member shifts every later value.
  /// </summary>
  GenerateMiniMap,
  UpdateMiniMap,

  DashStart, // Dash冷却开始
  UpdateDashMask, // 更新Dash遮罩

  AddArtifact,

  InitBossHp, // 初始化Boss血量
  UpdateBossHp, // 更新Boss血量

  UpdatePickUpButton,
  PlayHurtFx, // 播放受伤特效
  PlayPickHpFx, // 播放拾取血包特效
  PlayPickShieldFx, // 播放拾取盾包特效
  PlayRoomClearFx, // 播放房间清除通关特效
  PlaySceneClearFx, // 播放场景清除通关特效
  PlayMissionCompleteFx, // 播放任务完成特效
  RoomGuide, // 老房间的引导
  BossShowingUp, // Boss出场

  UpdateSkill1, // 更新技能1
  Skill1Start, // 技能1冷却开始
  UpdateSkill1Mask, // 更新技能1遮罩

  UpdateSkill2, // 更新技能2
  Skill2Start, // 技能2冷却开始
  UpdateSkill2Mask, // 更新技能2遮罩

  SkillCloseUp, // 技能2特写

  UpdateAdBuff,
  ArtifactRewardChestAnimation,
  UpdateSelectedArtifact,
  UpdateEnemyInfo,
  OnAdPlayed,
  OnGuideTriggerEnter,
  UpdateSelectedWiki,
  UpdateCharacterIcon,
  UpdateAdventureBuff,
  BuildingMaterialNotEnough,
  BuildingStart,
  BuildingComplete,
  UpdateCharacterInfo,
  UpdateCharacterUI,
  InitTalking,
  /// <summary>
  /// Append new events after this one so earlier values keep their numbers.
  /// </summary>
  InitArtifactUpgradeView,
}
