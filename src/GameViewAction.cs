/*
 * Drives the in-run HUD. It forwards each subscribed gameplay notification to the matching
 * GameView method, unboxing the positional payload in data.Data into that method's typed
 * parameters. The GameView is cast from ViewComponent on first use and cached. Notifications that
 * arrive while it is missing or inactive in the hierarchy are discarded here, not queued. Senders
 * and this switch share a contract on payload order and types, so changing a sender's arguments
 * means changing the matching case as well.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;

public class GameViewAction : BaseViewAction
{
    GameView gameView;

    /// <summary>
    /// Thirty-five events are listed, each with one case below. UpdateCoin is the only case with a
    /// guard, so it alone can be skipped while the view is active.
    /// </summary>
    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>()
        {
            UIEvent.UpdateCoin,
            UIEvent.UpdateKey,
            UIEvent.UpdatePlayerHp,
            UIEvent.UpdateFirstWeaponAmmo,
            UIEvent.UpdateFirstWeapon,
            UIEvent.UpdateSecondWeaponAmmo,
            UIEvent.UpdateSecondWeapon,
            UIEvent.GenerateMiniMap,
            UIEvent.UpdateMiniMap,
            UIEvent.DashStart,
            UIEvent.UpdateDashMask,
            UIEvent.AddArtifact,
            UIEvent.InitBossHp,
            UIEvent.UpdateBossHp,
            UIEvent.UpdatePickUpButton,
            UIEvent.PlayHurtFx,
            UIEvent.PlayPickHpFx,
            UIEvent.PlayPickShieldFx,
            UIEvent.PlayRoomClearFx,
            UIEvent.PlaySceneClearFx,
            UIEvent.PlayMissionCompleteFx,
            UIEvent.ShowView,
            UIEvent.HideView,
            UIEvent.CloseView,
            UIEvent.RoomGuide,
            UIEvent.BossShowingUp,
            UIEvent.UpdateSkill1,
            UIEvent.Skill1Start,
            UIEvent.UpdateSkill1Mask,
            UIEvent.UpdateSkill2,
            UIEvent.Skill2Start,
            UIEvent.UpdateSkill2Mask,
            UIEvent.SkillCloseUp,
            UIEvent.UpdateAdBuff,
            UIEvent.ArtifactRewardChestAnimation
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (gameView == null)
        {
            gameView = (GameView)this.ViewComponent;
        }

        // Values sent while the HUD is inactive never reach GameView through this method and are
        // not replayed when it becomes active again.
        if (gameView == null || !gameView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            // The HUD shows the run's coins; while the player is dying, UpdateCoin carries the saved
            // SpaceEssence to the respawn screen (the free-essence screen it opens sends it).
            case UIEvent.UpdateCoin when !GameManager.IsDying:
                gameView.UpdateCoin((int)data.Data[0]);
                break;
            case UIEvent.UpdateKey:
                gameView.UpdateKey((int)data.Data[0]);
                break;
            case UIEvent.UpdatePlayerHp:
                // Three ints are read in order from slots 0, 1 and 2, so a sender must supply all
                // three.
                gameView.UpdatePlayerHp((int)data.Data[0], (int)data.Data[1], (int)data.Data[2]);
                break;
            case UIEvent.UpdateFirstWeaponAmmo:
                gameView.UpdateFirstWeaponAmmo((int)data.Data[0],(int)data.Data[1]);
                break;
            case UIEvent.UpdateFirstWeapon:
                gameView.UpdateFirstWeapon((UnityEngine.Sprite)data.Data[0]);
                break;
            case UIEvent.UpdateSecondWeaponAmmo:
                gameView.UpdateSecondWeaponAmmo((int)data.Data[0],(int)data.Data[1]);
                break;
            case UIEvent.UpdateSecondWeapon:
                // Four slots are read in this order: a bool, a Sprite and two ints.
                gameView.UpdateSecondWeapon((bool)data.Data[0],(UnityEngine.Sprite)data.Data[1], (int)data.Data[2], (int)data.Data[3]);
                break;
            case UIEvent.GenerateMiniMap:
                // GenerateMiniMap reads seven slots: three ints, an int array, two lists of
                // Vector2Int and a final int. A payload with fewer entries throws on the first
                // missing index.
                gameView.GenerateMiniMap((int)data.Data[0], (int)data.Data[1], (int)data.Data[2], (int[])data.Data[3], (List<UnityEngine.Vector2Int>)data.Data[4], (List<UnityEngine.Vector2Int>)data.Data[5], (int)data.Data[6]);
                break;
            case UIEvent.UpdateMiniMap:
                // Slot 1 must hold a boxed TilemapTerrainType. Enum unboxing also accepts a boxed
                // value of the enum's underlying integer type.
                gameView.UpdateMiniMap((int)data.Data[0], (TilemapTerrainType)data.Data[1]);
                break;
            case UIEvent.DashStart:
                gameView.DashStart();
                break;
            case UIEvent.UpdateDashMask:
                gameView.UpdateDashMask((float)data.Data[0]);
                break;
            case UIEvent.AddArtifact:
                gameView.AddArtifact((ArtifactData)data.Data[0]);
                break;
            case UIEvent.InitBossHp:
                // InitBossHp takes a boss name string and then an int. Later UpdateBossHp
                // notifications carry only a single int.
                gameView.InitBossHp((string)data.Data[0], (int)data.Data[1]);
                break;
            case UIEvent.UpdateBossHp:
                gameView.UpdateBossHp((int)data.Data[0]);
                break;
            case UIEvent.UpdatePickUpButton:
                gameView.UpdatePickUpButton((bool)data.Data[0]);
                break;
            case UIEvent.PlayHurtFx:
                gameView.PlayHurtFx();
                break;
            case UIEvent.PlayPickHpFx:
                gameView.PlayPickHpFx();
                break;
            case UIEvent.PlayPickShieldFx:
                gameView.PlayPickShieldFx();
                break;
            case UIEvent.PlayRoomClearFx:
                gameView.PlayRoomClearFx();
                break;
            case UIEvent.PlaySceneClearFx:
                gameView.PlaySceneClearFx();
                break;
            case UIEvent.PlayMissionCompleteFx:
                gameView.PlayMissionCompleteFx();
                break;
            case UIEvent.ShowView:
                gameView.ShowView();
                break;
            case UIEvent.HideView:
                gameView.HideView();
                break;
            case UIEvent.CloseView:
                gameView.Destroy();
                break;
            case UIEvent.RoomGuide:
                gameView.RoomGuide((TilemapRoomType)data.Data[0]);
                break;
            case UIEvent.BossShowingUp:
                gameView.BossShowingUp((int)data.Data[0]);
                break;
            case UIEvent.UpdateSkill1:
                gameView.UpdateSkill1((UnityEngine.Sprite)data.Data[0]);
                break;
            case UIEvent.Skill1Start:
                gameView.Skill1Start();
                break;
            case UIEvent.UpdateSkill1Mask:
                // Both skill mask events carry an int followed by a float, whereas UpdateDashMask
                // carries only a float.
                gameView.UpdateSkill1Mask((int)data.Data[0], (float)data.Data[1]);
                break;
            case UIEvent.UpdateSkill2:
                gameView.UpdateSkill2((UnityEngine.Sprite)data.Data[0]);
                break;
            case UIEvent.Skill2Start:
                gameView.Skill2Start();
                break;
            case UIEvent.UpdateSkill2Mask:
                gameView.UpdateSkill2Mask((int)data.Data[0], (float)data.Data[1]);
                break;
            case UIEvent.SkillCloseUp:
                gameView.SkillCloseUp((int)data.Data[0]);
                break;
            case UIEvent.UpdateAdBuff:
                gameView.UpdateAdBuff();
                break;
            case UIEvent.ArtifactRewardChestAnimation:
                // Only slot 0 is read, as an int.
                gameView.ArtifactRewardChestAnimation((int)data.Data[0]);
                break;
        }
    }
}
