/*
 * Shows a level-end reward panel with three cards, each filled at random with a weapon upgrade, a
 * new weapon, a second skill, or a health or ammo refill. OnInit freezes the player, reads both
 * equipped weapons and fills the parallel rewardType and rewardIndex lists card by card, while
 * SelectFxThread cycles a highlight across the cards. Tapping a card goes through Select, which
 * plays a reward video whose callback runs Confirm to apply the reward and start the closing
 * tweens. Every close ends in DestroyEvent, which unblocks input, saves and reloads the game
 * scene.
 */
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelRewardView : BaseView
{
    private Transform grid;
    private Button cancelbtn;
    private Image charactericon;

    /// <summary>
    /// Per-card UI references indexed by grid child position; they are sized for three cards, so
    /// the grid must have no more than three children.
    /// </summary>
    private Button[] selectbtns = new Button[3];
    private GameObject[] select = new GameObject[3];
    private Text[] itemName = new Text[3];
    private Image[] itemIcon = new Image[3];
    private Text[] itemInfo = new Text[3];
    private GameObject[] itemAdIcon = new GameObject[3];
    /// <summary>
    /// Each card's DOTweenAnimation components in component order; Confirm addresses them by
    /// positions 1 to 4, so each card needs at least five.
    /// </summary>
    private DOTweenAnimation[][] dotweens = new DOTweenAnimation[3][];

    private Character character;
    /// <summary>
    /// Chosen card position, -1 until Select picks one; Confirm reads rewardType and rewardIndex at
    /// this position.
    /// </summary>
    private int index = -1;
    /// <summary>
    /// Keeps SelectFxThread cycling; Confirm clears it.
    /// </summary>
    private bool selectFxLoop;
    /// <summary>
    /// Set once Confirm starts, so later taps are ignored.
    /// </summary>
    private bool isMoving;

    /// <summary>
    /// Cumulative thresholds over a roll of 0 to 99, paired by position with weaponIndex: the first
    /// threshold above the roll picks the weapon, so a roll of 30 falls under 31 at position 1 and
    /// yields 16.
    /// </summary>
    private int[] weaponRate = new int[] { 24, 31, 34, 57, 64, 67, 90, 97, 100 };
    private int[] weaponIndex = new int[] { 15, 16, 17, 35, 36, 37, 45, 46, 47 };

    /// <summary>
    /// Picks already offered on this panel, kept so the three cards never repeat a weapon or a
    /// skill.
    /// </summary>
    private List<int> usedWeaponIndex = new List<int>();
    private List<int> usedSkillIndex = new List<int>();

    /// <summary>
    /// Parallel lists with one entry per filled card in card order; weapon ids are stored one above
    /// the ammo index, and artifact ids one above their ArtifactsList position.
    /// </summary>
    private List<LevelRewardType> rewardType = new List<LevelRewardType>();
    private List<int> rewardIndex = new List<int>();

    /// <summary>
    /// DOTween ids used to pause or play groups of card animations together in Confirm.
    /// </summary>
    string dotweenId_idle = "dotween_idle";
    string dotweenId_disappear = "dotween_disappear";
    string dotweenId_absorb = "dotween_absorb";

    private void Awake()
    {
        GameObject bottom = GetChild("root/bottom");
        grid = GetChild("Grid", bottom).transform;
        // cardIndex is a per-iteration copy because a lambda capturing the loop variable i would
        // see its final value.
        for (int i = 0; i < grid.childCount; i++)
        {
            selectbtns[i] = this.GetChildComponent<Button>("base1", grid.GetChild(i));
            int cardIndex = i;
            selectbtns[i].onClick.AddListener(delegate ()
            {
                this.Select(cardIndex);
            });
            select[i] = this.GetChild("select", grid.GetChild(i));
            itemName[i] = this.GetChildComponent<Text>("name", grid.GetChild(i));
            itemIcon[i] = this.GetChildComponent<Image>("icon", grid.GetChild(i));
            itemInfo[i] = this.GetChildComponent<Text>("info", grid.GetChild(i));
            dotweens[i] = grid.GetChild(i).GetComponents<DOTweenAnimation>();
            itemAdIcon[i] = this.GetChild("adicon", grid.GetChild(i));
        }
        cancelbtn = this.GetChildComponent<Button>("root/cancelbtn");
        // Cancel closes the panel without granting any reward.
        cancelbtn.onClick.AddListener(delegate ()
        {
            this.Destroy(true);
        });
        charactericon = this.GetChildComponent<Image>("root/character");

        doTweenId = "levelreward";
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Reset so that the first tap on any card, card 0 included, is accepted.
        index = -1;

        character = LevelManager.Instance.Player;
        // Input is blocked and movement zeroed so the player stands still while the panel is up;
        // DestroyEvent undoes the block and restores FreeMovement.
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        character.Controller.FreeMovement = false;
        character.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
        MMCameraEvent.Trigger(MMCameraEventTypes.HideCamera, null, null);

        charactericon.sprite = ((CharacterData)character.Data).UIIcon;

        usedWeaponIndex.Clear();
        usedSkillIndex.Clear();
        rewardType.Clear();
        rewardIndex.Clear();

        List<int> weaponQualities = new List<int>();
        List<int> weaponAmmoIndexes = new List<int>();
        // Only weapon slots 0 and 1 are read, and both are cast to InventoryWeapon, so both slots
        // must hold weapons.
        weaponQualities.Add(((InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[0]).Quality);
        weaponAmmoIndexes.Add(((InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[0]).AmmoIndex);
        weaponQualities.Add(((InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[1]).Quality);
        weaponAmmoIndexes.Add(((InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[1]).AmmoIndex);
        // Number of upgrades still possible, with one taken away for each slot at quality 5; for
        // example, qualities 5 and 3 give 1.
        int leftTimes = weaponQualities[0] == 5 && weaponQualities[1] == 5 ? 0 :
            weaponQualities[0] == 5 || weaponQualities[1] == 5 ? 1 : 2;

        for (int i = 0; i < grid.childCount; i++)
        {
            // Maps a draw in [0, 0.9) to a reward kind by the first band it falls under: 0.1 gives
            // 1 (new weapon), 0.5 gives 2 (skill), 0.7 gives 3 (health) and 0.8 gives 4 (ammo).
            float[] rewardBands = new float[] { 0f, 0.15f, 0.6f, 0.75f, 0.9f };
            float randomValue = Random.Range(0f, 0.9f);
            int rewardNumber = 0;
            for (int j = 0; j < rewardBands.Length; j++)
            {
                if (randomValue < rewardBands[j])
                {
                    rewardNumber = j;
                    break;
                }
            }

            int rv;
            switch (rewardNumber)
            {
                case 0:
                    // upgrade weapon
                    rv = 0;
                    // rv picks the slot, with 0 for primary and 1 for secondary. With one upgrade
                    // left, a slot already offered on an earlier card moves the pick to the other
                    // slot; otherwise the slot not at quality 5 is chosen.
                    switch (leftTimes)
                    {
                        case 0:
                            break;
                        case 1:
                            if (rewardType.Contains(LevelRewardType.LevelRewardType_PrimaryWeaponUpgrade))
                            {
                                rv = 1;
                            }
                            else if (rewardType.Contains(LevelRewardType.LevelRewardType_SecondaryWeaponUpgrade))
                            {
                                rv = 0;
                            }
                            else if (weaponQualities[0] == 5)
                            {
                                rv = 1;
                            }
                            else
                            {
                                rv = 0;
                            }
                            break;
                        case 2:
                            rv = Random.Range(0, 2);
                            break;
                    }

                    // The upgrade is the weapon one ammo index above the current one; leftTimes
                    // drops so that later cards offer no more upgrades than remain.
                    InventoryWeapon w = WeaponManager.GetWeaponData(weaponAmmoIndexes[rv] + 1);
                    itemName[i].text = w.ItemName;
                    itemIcon[i].sprite = w.Icon;
                    itemInfo[i].text = rv == 0 ? "主手武器升级" : "副手武器升级";
                    rewardType.Add(rv == 0 ? LevelRewardType.LevelRewardType_PrimaryWeaponUpgrade : LevelRewardType.LevelRewardType_SecondaryWeaponUpgrade);
                    rewardIndex.Add(weaponAmmoIndexes[rv] + 1);

                    leftTimes--;
                    break;
                case 1:
                    // new weapon
                    do
                    {
                        // Rerolls while the weapon was already offered, or while it matches an
                        // equipped ammo index and every matching slot's quality is at least
                        // rewardNumber % 5 + 1; for example, 16 gives 2, so 16 equipped at quality
                        // 2 forces a reroll.
                        rv = Random.Range(0, 100);
                        rewardNumber = 0;
                        for (int j = 0; j < weaponRate.Length; j++)
                        {
                            if (rv < weaponRate[j])
                            {
                                rewardNumber = weaponIndex[j];
                                break;
                            }
                        }
                    } while (usedWeaponIndex.Contains(rewardNumber)
                    || ((rewardNumber == weaponAmmoIndexes[0]
                    || rewardNumber == weaponAmmoIndexes[1])
                    && (rewardNumber != weaponAmmoIndexes[0] || rewardNumber % 5 + 1 <= weaponQualities[0])
                    && (rewardNumber != weaponAmmoIndexes[1] || rewardNumber % 5 + 1 <= weaponQualities[1])));
                    usedWeaponIndex.Add(rewardNumber);
                    InventoryWeapon w2 = WeaponManager.GetWeaponData(rewardNumber + 1);
                    itemName[i].text = w2.ItemName;
                    itemIcon[i].sprite = w2.Icon;
                    itemInfo[i].text = "新武器";
                    rewardType.Add(LevelRewardType.LevelRewardType_NewWeapon);
                    rewardIndex.Add(rewardNumber + 1);
                    break;
                case 2:
                    // new skill
                    do
                    {
                        // Draws until a skill id not yet offered on this panel comes up.
                        rv = SkillManager.RandomSkill2Id();
                    } while (usedSkillIndex.Contains(rv));
                    usedSkillIndex.Add(rv);
                    int id = SkillManager.GetSkillList2Data(rv).ItemID;
                    // The skill level selects a tier in the list: id 3 at level 2 looks up (2 - 1)
                    // * 39 + 3 = 42, and that entry's ItemID is what Confirm saves.
                    int lv = SkillManager.SkillLv[id - 1];
                    SkillData s2 = SkillManager.GetSkillListData((lv - 1) * 39 + id);
                    itemName[i].text = s2.ItemName;
                    itemIcon[i].sprite = s2.Icon;
                    itemInfo[i].text = "必杀技能";
                    rewardType.Add(LevelRewardType.LevelRewardType_NewSkill);
                    rewardIndex.Add(s2.ItemID);
                    break;
                case 3:
                    // full health restore
                    if (rewardIndex.Contains(68))
                    {
                        i--;
                        continue;
                    }
                    ArtifactData ad = ArtifactObserver.ArtifactsList[67].data;
                    itemName[i].text = ad.ItemName;
                    itemIcon[i].sprite = ad.Icon;
                    itemInfo[i].text = "血量回满";
                    rewardType.Add(LevelRewardType.LevelRewardType_NewArtifact);
                    rewardIndex.Add(68);
                    break;
                case 4:
                    // full ammo restore
                    if (rewardIndex.Contains(70))
                    {
                        i--;
                        continue;
                    }
                    ArtifactData ad2 = ArtifactObserver.ArtifactsList[69].data;
                    itemName[i].text = ad2.ItemName;
                    itemIcon[i].sprite = ad2.Icon;
                    itemInfo[i].text = "弹药回满";
                    rewardType.Add(LevelRewardType.LevelRewardType_NewArtifact);
                    rewardIndex.Add(70);
                    break;
                default:
                    break;
            }
        }

        // The highlight cycle starts only after all cards are filled.
        StartCoroutine(SelectFxThread());

        AdManager.Get().PlayNative();
    }

    /// <summary>
    /// Every 2 seconds moves the visible highlight to the next card, wrapping from 2 to 0; the flag
    /// is checked again after the wait, so a Confirm during the wait stops any further change.
    /// </summary>
    IEnumerator SelectFxThread()
    {
        int highlightIndex = 0;
        selectFxLoop = true;
        while (selectFxLoop)
        {
            yield return new WaitForSeconds(2);
            if (selectFxLoop)
            {
                select[highlightIndex].SetActive(false);
                if (++highlightIndex == 3)
                {
                    highlightIndex = 0;
                }
                select[highlightIndex].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Ignores taps while Confirm's animation runs, after the view is destroyed, or on the card
    /// already chosen. Otherwise it records the card and plays a reward video whose callback
    /// applies the reward and counts the ad view.
    /// </summary>
    private void Select(int index)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (isMoving)
        {
            return;
        }

        if (this.index == index)
        {
            return;
        }
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (isDestroy)
        {
            return;
        }
        if (this.index == index)
        {
            return;
        }
        this.index = index;


        AdManager.Get().PlayRewardVideo(() => {
            Confirm();
            MMPersistentSingleton<GameManager>.Instance.AdPlayTimes++;
        });
    }

    /// <summary>
    /// Applies the chosen reward: upgrades replace the inventory slot, new weapon and skill ids are
    /// saved under their keys, and artifacts fire a Use event and are picked up.
    /// </summary>
    private void Confirm()
    {
        isMoving = true;

        switch (rewardType[index])
        {
            case LevelRewardType.LevelRewardType_PrimaryWeaponUpgrade:
                character.CharacterInventory.WeaponInventory.Content[0] = WeaponManager.GetWeaponData(rewardIndex[index]);
                break;
            case LevelRewardType.LevelRewardType_SecondaryWeaponUpgrade:
                character.CharacterInventory.WeaponInventory.Content[1] = WeaponManager.GetWeaponData(rewardIndex[index]);
                break;
            case LevelRewardType.LevelRewardType_NewWeapon:
                ES3.Save<int>("ExtraWeapon", rewardIndex[index]);
                break;
            case LevelRewardType.LevelRewardType_NewSkill:
                ES3.Save<int>("Skill2", rewardIndex[index]);
                break;
            case LevelRewardType.LevelRewardType_NewArtifact:
                // Artifact ids are one above their ArtifactsList position, so 68 reads entry 67.
                ArtifactData data = ArtifactObserver.ArtifactsList[rewardIndex[index] - 1].data;
                MMArtifactEvent.Trigger(MMArtifactEventType.Use, data);
                data.Pick();
                break;
            default:
                break;
        }

        // Idle motion and the highlight cycle stop before the exit animation.
        DOTween.Pause(dotweenId_idle);
        selectFxLoop = false;
        StopCoroutine(SelectFxThread());
        // The chosen card loses animations 1 and 2 and keeps 3 and 4, and component 4 closes the
        // view when it completes; the other cards lose 3 and 4.
        for (int i = 0; i < grid.childCount; i++)
        {
            if (i == index)
            {
                Destroy(dotweens[i][1]);
                Destroy(dotweens[i][2]);
                dotweens[i][4].onComplete.AddListener(delegate ()
                {
                    this.Destroy(true);
                });
            }
            else
            {
                Destroy(dotweens[i][3]);
                Destroy(dotweens[i][4]);
            }
            select[i].SetActive(false);
            itemAdIcon[i].SetActive(false);
        }
        DOTween.Play(dotweenId_disappear);
        DOTween.Play(dotweenId_absorb);
        // With cancel hidden, the panel closes through the chosen card's animation.
        cancelbtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every close, from cancel or from the chosen card's animation: it restores input and
    /// movement, resets ArtifactRewardCounter, triggers a save and loads scene_game through the
    /// loading scene.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        LevelManager.Instance.Player.Controller.FreeMovement = true;
        MMPersistentSingleton<GameManager>.Instance.ArtifactRewardCounter = 0;
        MMGameEvent.Trigger("Save");
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        GameManager.IsGaming = true;
        Singleton<LoadingManager>.Get().LoadLoadingScene("scene_game");
    }
}
