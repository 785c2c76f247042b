/*
 * Shows and applies upgrades for two artifacts bought with space essence, one capped at level 6
 * and the other at level 4. OnInit loads the essence total and both levels from save, derives each
 * price and fills the labels. Each upgrade method deducts the price, saves both values, redraws
 * that artifact and broadcasts the new total, or opens the free-essence view when funds fall
 * short. UpdateCoin lets an outside caller refresh the total and price colours. Input and player
 * movement are locked on init and released in DestroyEvent.
 */
using ES3Types;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class TemporaryArtifactUpgradeView : BaseView
{
	/// <summary>
	/// The price for level lv is artifactUpgradePrice * round(artifactUpgradePricePow^(lv-1)): 1200
	/// at level 1, 2400 at level 2 and 4800 at level 3.
	/// </summary>
	private int artifactUpgradePrice = 1200;
	private int artifactUpgradePricePow = 2;
	private Text coin;
	private Button backbtn;
	private UIGrid artifact71grid;
	private Text artifact71current;
	private GameObject artifact71mark;
	private Text artifact71next;
	private Text artifact71info;
	private Button artifact71btn;
	private Text artifact71price;
	private UIGrid artifact72grid;
	private Text artifact72current;
	private GameObject artifact72mark;
	private Text artifact72next;
	private Text artifact72info;
	private Button artifact72btn;
	private Text artifact72price;

	/// <summary>
	/// Local copy of the saved essence total. Upgrades and UpdateCoin keep it in step with the
	/// label and price colours.
	/// </summary>
	private int spaceEssence;
	private int artifact71Lv, artifact72Lv;
	private int artifact71UpgradePrice,artifact72UpgradePrice;
	
	private void Awake()
	{
		coin = GetChildComponent<Text>("top/coin/coinvalue");
		backbtn = GetChildComponent<Button>("top/backbtn");
		backbtn.onClick.AddListener(() => {Destroy(true); });
		
		artifact71grid = GetChildComponent<UIGrid>("bottom/artifact71/grid");
		artifact71current = GetChildComponent<Text>("current",artifact71grid.gameObject, true);
		artifact71mark = GetChild("mark",artifact71grid.gameObject, true);
		artifact71next = GetChildComponent<Text>("next",artifact71grid.gameObject, true);
		artifact71info = GetChildComponent<Text>("info",artifact71grid.gameObject, true);
		artifact71btn = GetChildComponent<Button>("bottom/artifact71/upgradebtn");
		artifact71btn.onClick.AddListener(() => { UpgradeArtifact71(); });
		artifact71price = GetChildComponent<Text>("value",artifact71btn.gameObject, true);
		
		artifact72grid = GetChildComponent<UIGrid>("bottom/artifact72/grid");
		artifact72current = GetChildComponent<Text>("current",artifact72grid.gameObject, true);
		artifact72mark = GetChild("mark",artifact72grid.gameObject, true);
		artifact72next = GetChildComponent<Text>("next",artifact72grid.gameObject, true);
		artifact72info = GetChildComponent<Text>("info",artifact72grid.gameObject, true);
		artifact72btn = GetChildComponent<Button>("bottom/artifact72/upgradebtn");
		artifact72btn.onClick.AddListener(() => { UpgradeArtifact72(); });
		artifact72price = GetChildComponent<Text>("value",artifact72btn.gameObject, true);

		doTweenId = "temporaryartifactupgrade";

	}

	protected override void ViewBind()
	{
		base.ViewBind();
		RegisterAction(nameof(TemporaryArtifactUpgradeViewAction));
	}

	protected override void OnInit()
	{
		InputManager.InputBlock = true;
		InputManager.Instance.SetMovement(Vector2.zero);
		ColonyManager.Instance.Player.Controller.FreeMovement = false;
		
		spaceEssence = ES3.Load<int>("SpaceEssence");
		artifact71Lv = ES3.Load<int>("TemporaryArtifact71Lv");
		// Each price is the cost of the next upgrade from the loaded level.
		artifact71UpgradePrice = artifactUpgradePrice * Mathf.RoundToInt(Mathf.Pow(artifactUpgradePricePow, artifact71Lv-1));
		artifact72Lv = ES3.Load<int>("TemporaryArtifact72Lv");
		artifact72UpgradePrice = artifactUpgradePrice * Mathf.RoundToInt(Mathf.Pow(artifactUpgradePricePow, artifact72Lv-1));
		coin.text = spaceEssence.ToString();
		// At the cap of 6 the label reads Max, and the arrow mark, next label and upgrade button
		// are hidden. The info line clamps its count to the cap with Mathf.Min.
		artifact71current.text = "球状闪电 Lv." + (artifact71Lv == 6 ? "Max" : artifact71Lv.ToString());
		artifact71mark.SetActive(artifact71Lv != 6);
		artifact71next.gameObject.SetActive(artifact71Lv != 6);
		artifact71next.text = "球状闪电 Lv."+(artifact71Lv + 1);
		artifact71info.text = string.Format("增加至{0}颗电球", Mathf.Min(artifact71Lv + 1, 6));
		artifact71btn.gameObject.SetActive(artifact71Lv != 6);
		artifact71price.text = artifact71UpgradePrice.ToString();
		// The price turns to the not-enough colour when the held essence is below the cost.
		artifact71price.color = spaceEssence >= artifact71UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
		// Relays out the grid after its children were toggled.
		artifact71grid.Reposition();
		
		// Same layout as the first artifact, with a cap of 4.
		artifact72current.text = "环绕盾牌 Lv." + (artifact72Lv == 4 ? "Max" : artifact72Lv.ToString());
		artifact72mark.SetActive(artifact72Lv != 4);
		artifact72next.gameObject.SetActive(artifact72Lv != 4);
		artifact72next.text = "环绕盾牌 Lv."+(artifact72Lv + 1);
		artifact72info.text = string.Format("增加至{0}面护盾", Mathf.Min(artifact72Lv + 1, 4));
		artifact72btn.gameObject.SetActive(artifact72Lv != 4);
		artifact72price.text = artifact72UpgradePrice.ToString();
		artifact72price.color = spaceEssence >= artifact72UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
		artifact72grid.Reposition();
	}
	
	/// <summary>
	/// Takes a new essence total from outside, for example after essence is gained elsewhere, and
	/// recolours both prices against it without touching levels.
	/// </summary>
	public void UpdateCoin(int spaceEssence)
	{
		this.spaceEssence = spaceEssence;
		coin.text = spaceEssence.ToString();
		artifact71price.color = spaceEssence >= artifact71UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
		artifact72price.color = spaceEssence >= artifact72UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
	}
	
	/// <summary>
	/// Plays the click sound even when capped or unaffordable. On success, the essence is saved
	/// before the level, and the price is recomputed for the next level; going from level 2 to 3
	/// raises it from 2400 to 4800.
	/// </summary>
	public void UpgradeArtifact71()
	{
		SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
		if (artifact71Lv >= 6)
		{
			return;
		}
		if (spaceEssence >= artifact71UpgradePrice)
		{
			spaceEssence -= artifact71UpgradePrice;
			ES3.Save<int>("SpaceEssence",spaceEssence);
			artifact71Lv++;
			ES3.Save<int>("TemporaryArtifact71Lv", artifact71Lv);
			coin.text = spaceEssence.ToString();
			artifact71UpgradePrice = artifactUpgradePrice * Mathf.RoundToInt(Mathf.Pow(artifactUpgradePricePow, artifact71Lv-1));
			artifact71current.text = "球状闪电 Lv." + (artifact71Lv == 6 ? "Max" : artifact71Lv.ToString());
			artifact71mark.SetActive(artifact71Lv != 6);
			artifact71next.gameObject.SetActive(artifact71Lv != 6);
			artifact71next.text = "球状闪电 Lv."+(artifact71Lv + 1);
			artifact71info.text = string.Format("增加至{0}颗电球", Mathf.Min(artifact71Lv + 1, 6));
			artifact71btn.gameObject.SetActive(artifact71Lv != 6);
			artifact71price.text = artifact71UpgradePrice.ToString();
			artifact71price.color = spaceEssence >= artifact71UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
			artifact71grid.Reposition();
			// Broadcasts the reduced total so other views showing essence update.
			Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
		}
		else
		{
			// Not enough essence opens the free space essence view instead of upgrading.
			Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
		}
	}
	
	/// <summary>
	/// Same flow as UpgradeArtifact71 with a cap of 4. Both share one base price and multiplier, so
	/// equal levels cost the same.
	/// </summary>
	public void UpgradeArtifact72()
	{
		SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
		if (artifact72Lv >= 4)
		{
			return;
		}
		if (spaceEssence >= artifact72UpgradePrice)
		{
			spaceEssence -= artifact72UpgradePrice;
			ES3.Save<int>("SpaceEssence",spaceEssence);
			artifact72Lv++;
			ES3.Save<int>("TemporaryArtifact72Lv", artifact72Lv);
			coin.text = spaceEssence.ToString();
			artifact72UpgradePrice = artifactUpgradePrice * Mathf.RoundToInt(Mathf.Pow(artifactUpgradePricePow, artifact72Lv-1));
			artifact72current.text = "环绕盾牌 Lv." + (artifact72Lv == 4 ? "Max" : artifact72Lv.ToString());
			artifact72mark.SetActive(artifact72Lv != 4);
			artifact72next.gameObject.SetActive(artifact72Lv != 4);
			artifact72next.text = "环绕盾牌 Lv."+(artifact72Lv + 1);
			artifact72info.text = string.Format("增加至{0}面护盾", Mathf.Min(artifact72Lv + 1, 4));
			artifact72btn.gameObject.SetActive(artifact72Lv != 4);
			artifact72price.text = artifact72UpgradePrice.ToString();
			artifact72price.color = spaceEssence >= artifact72UpgradePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
			artifact72grid.Reposition();
			Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
		}
		else
		{
			Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
		}
	}

	/// <summary>
	/// Reverses OnInit by releasing input and restoring player movement.
	/// </summary>
	protected override void DestroyEvent(bool isPushInPool = true)
	{
		base.DestroyEvent(isPushInPool);
		InputManager.InputBlock = false;
		ColonyManager.Instance.Player.Controller.FreeMovement = true;
	}
}
