/*
 * Runs one building's life cycle as a state machine: it waits for materials to build, counts down
 * the build, then repeats work countdowns that end with an artifact level-up. Awake caches the
 * child text, icon and slider objects, and Start reads the saved state from BuildingManager. For a
 * running build or work countdown, Start subtracts the real time that has passed since the stored
 * start timestamp. Update then ticks the countdown once per second of game time, and Action and
 * UpdatePopup handle player input and outside refreshes. Each change is written back into
 * BuildingManager's int arrays at index ID - 1 and saved there.
 */
using System;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;

public class Building : MonoBehaviour
{

	/// <summary>
	/// ID is 1-based. Every per-building array in BuildingManager is read at ID - 1.
	/// BuildingMaterials and BuildingMaterialCount are parallel arrays: loot ID and required amount
	/// at the same index.
	/// </summary>
	public BuildingData BuildingData;

	/// <summary>
	/// Child n of this container stays active only while buildingState equals n, so the child order
	/// must match the BuildingState enum order.
	/// </summary>
	Transform BuildingStates;
	/// <summary>
	/// Child n is shown only while buildingPopup equals n, so the children must be ordered like the
	/// BuildingPopup enum.
	/// </summary>
	Transform BuildingPopups;
	TextMeshPro BuildTime;
	TextMeshPro BuildTitle;
	/// <summary>
	/// Exactly three material slots exist. Materials past the third are never displayed, though
	/// Action still checks and spends them.
	/// </summary>
	GameObject[] BuildingMaterial;
	SpriteRenderer[] BuildingMaterialIcon;
	TextMeshPro[] BuildingMaterialCount;
	TextMeshPro BuildingTime;
	TextMeshPro BuildingTitle;
	Transform BuildingTimeSlider;
	TextMeshPro WorkingTime;
	Transform WorkingTimeSlider;
	SpriteRenderer WorkingIcon;
	SpriteRenderer WorkingCompletedIcon;

	/// <summary>
	/// The state and popup fields mirror BuildingManager.BuildingStates and BuildingPopups, which
	/// store them as ints. Every transition below updates both.
	/// </summary>
	[MMReadOnly]
	public BuildingState buildingState;
	[MMReadOnly]
	public BuildingPopup buildingPopup;

	/// <summary>
	/// Seconds left in the current build or work countdown. Update only ticks while this is above
	/// zero, so zero means no countdown is running.
	/// </summary>
	int timer;
	/// <summary>
	/// Time.time of the last countdown tick, so a tick happens once at least one game second has
	/// passed since then.
	/// </summary>
	float counter;

	/// <summary>
	/// Looks up children by fixed names. Transform.Find returns null for a missing name, so a
	/// renamed child makes the next call in the chain throw.
	/// </summary>
	void Awake()
	{
		BuildingStates = transform.Find("state");
		BuildingPopups = transform.Find("popup");

		Transform popup = BuildingPopups.Find("popup_build");
		BuildTime = popup.Find("time").GetComponent<TextMeshPro>();
		BuildTitle = popup.Find("title").GetComponent<TextMeshPro>();
		BuildingMaterial = new GameObject[3];
		BuildingMaterialIcon = new SpriteRenderer[3];
		BuildingMaterialCount = new TextMeshPro[3];
		for (int i = 0; i < BuildingMaterial.Length; i++)
		{
			// Slots are named item1, item2 and item3, so index i maps to the name item(i+1).
			BuildingMaterial[i] = popup.Find("item" + (i+1)).gameObject;
			BuildingMaterialIcon[i] = BuildingMaterial[i].transform.Find("item").GetComponent<SpriteRenderer>();
			BuildingMaterialCount[i] = BuildingMaterial[i].transform.Find("value").GetComponent<TextMeshPro>();
		}

		popup = BuildingPopups.Find("popup_building");
		BuildingTime = popup.Find("time").GetComponent<TextMeshPro>();
		BuildingTitle = popup.Find("title").GetComponent<TextMeshPro>();
		BuildingTimeSlider = popup.Find("timerbar");

		popup = BuildingPopups.Find("popup_working");
		WorkingTime = popup.Find("time").GetComponent<TextMeshPro>();
		WorkingTimeSlider = popup.Find("timerbar");
		WorkingIcon = popup.Find("icon").GetComponent<SpriteRenderer>();

		popup = BuildingPopups.Find("popup_completed");
		WorkingCompletedIcon = popup.Find("icon").GetComponent<SpriteRenderer>();
	}

	// Start is called before the first frame update
	void Start()
	{
		// Restores the saved state. The casts assume the stored ints are valid enum values.
		buildingState = (BuildingState)BuildingManager.BuildingStates[BuildingData.ID - 1];
		buildingPopup = (BuildingPopup)BuildingManager.BuildingPopups[BuildingData.ID - 1];

		for (int n = 0; n < BuildingStates.childCount; n++)
		{
			BuildingStates.GetChild(n).gameObject.SetActive(buildingState == (BuildingState)n);
		}

		for (int n = 0; n < BuildingPopups.childCount; n++)
		{
			BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
		}

		switch (buildingPopup)
		{
			case BuildingPopup.BuildingPopup_Build:
				{
					BuildTime.text = MyTools.ParseSecondsToHHMMSS(BuildingData.BuildingTime);
					BuildTitle.text = "建造 - " + BuildingData.Name;

					// Slots past the material count are hidden. A slot's count turns to the
					// "enough" color when the owned amount from lootList (indexed loot ID - 1) is
					// at least the required amount.
					for (int i = 0; i < BuildingMaterial.Length; i++)
					{
						if (i < BuildingData.BuildingMaterials.Length)
						{
							BuildingMaterial[i].SetActive(true);
							BuildingMaterialIcon[i].sprite = LootManager.GetLootData(BuildingData.BuildingMaterials[i]).Icon;
							BuildingMaterialCount[i].text = string.Format("{0}/{1}", LootManager.lootList[BuildingData.BuildingMaterials[i] - 1], BuildingData.BuildingMaterialCount[i]);
							BuildingMaterialCount[i].color = LootManager.lootList[BuildingData.BuildingMaterials[i] - 1] >= BuildingData.BuildingMaterialCount[i] ? UIConstants.Color_UI_Loot_Enough : UIConstants.Color_UI_Loot_NotEnough;
						}
						else
						{
							BuildingMaterial[i].SetActive(false);
						}
					}
				}
				break;
			case BuildingPopup.BuildingPopup_Building:
				{
					// BuildingTimers holds the wall-clock start of the current build, so time
					// passed while the game was closed still counts.
					DateTime buildingTimer = BuildingManager.BuildingTimers[BuildingData.ID - 1];
					TimeSpan t = DateTime.Now.Subtract(buildingTimer);
					// A build that finished while away jumps straight to the completed state and
					// the Work popup, with no countdown and no notification.
					if (t.TotalSeconds >= BuildingData.BuildingTime)
					{
						buildingState = BuildingState.BuildingState_Completed;
						buildingPopup = BuildingPopup.BuildingPopup_Work;

						for (int n = 0; n < BuildingStates.childCount; n++)
						{
							BuildingStates.GetChild(n).gameObject.SetActive(buildingState == (BuildingState)n);
						}

						for (int n = 0; n < BuildingPopups.childCount; n++)
						{
							BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
						}

						BuildingManager.BuildingStates[BuildingData.ID - 1] = (int)buildingState;
						BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
					}
					else
					{
						// Example: BuildingTime 600 and 250 s elapsed give timer 350 and a slider
						// x-scale of 1 - 350/600 ≈ 0.42.
						timer = BuildingData.BuildingTime - (int)t.TotalSeconds;
						BuildingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
						BuildingTitle.text = "建造 - " + BuildingData.Name;
						BuildingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingData.BuildingTime, 1f, 1f);
						// Starts the per-second tick from now, so the first decrement comes one
						// second after Start.
						counter = Time.time;
					}
				}
				break;
			case BuildingPopup.BuildingPopup_Working:
				{
					// Work countdowns reuse the same BuildingTimers slot as builds. Their length
					// comes from BuildingManager.WorkingTimer rather than BuildingData.
					DateTime workingTimer = BuildingManager.BuildingTimers[BuildingData.ID - 1];
					TimeSpan t = DateTime.Now.Subtract(workingTimer);
					if (t.TotalSeconds >= BuildingManager.WorkingTimer[BuildingData.ID - 1])
					{
						buildingPopup = BuildingPopup.BuildingPopup_Completed;

						for (int n = 0; n < BuildingPopups.childCount; n++)
						{
							BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
						}

						BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
						// ArtifactsList is indexed by the 1-based artifact ID in WorkingArtifact
						// minus one.
						WorkingCompletedIcon.sprite = ArtifactObserver.ArtifactsList[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1].data.Icon;
					}
					else
					{
						timer = BuildingManager.WorkingTimer[BuildingData.ID - 1] - (int)t.TotalSeconds;
						WorkingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
						WorkingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingManager.WorkingTimer[BuildingData.ID - 1], 1f, 1f);
						WorkingIcon.sprite = ArtifactObserver.ArtifactsList[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1].data.Icon;
						counter = Time.time;
					}
				}
				break;
			case BuildingPopup.BuildingPopup_Completed:
				WorkingCompletedIcon.sprite = ArtifactObserver.ArtifactsList[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1].data.Icon;
				break;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Only one second is taken per call, even after a long frame, and counter restarts from
		// the current time rather than advancing by exactly one second.
		if (timer > 0 && Time.time - counter >= 1f)
		{
			counter = Time.time;
			timer--;

			switch (buildingPopup)
			{
				case BuildingPopup.BuildingPopup_Building:
					// When the build reaches zero, the building moves to the completed visual and
					// the Work popup. Unlike the catch-up path in Start, this one saves and sends
					// a notification.
					if (timer == 0)
					{
						buildingState = BuildingState.BuildingState_Completed;
						buildingPopup = BuildingPopup.BuildingPopup_Work;

						for (int n = 0; n < BuildingStates.childCount; n++)
						{
							BuildingStates.GetChild(n).gameObject.SetActive(buildingState == (BuildingState)n);
						}

						for (int n = 0; n < BuildingPopups.childCount; n++)
						{
							BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
						}

						BuildingManager.BuildingStates[BuildingData.ID - 1] = (int)buildingState;
						BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
						BuildingManager.Save();

						Singleton<UINotify>.Get().SendNotification(UIEvent.BuildingComplete);
					}
					else
					{
						BuildingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
						BuildingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingData.BuildingTime, 1f, 1f);
					}
					break;
				case BuildingPopup.BuildingPopup_Working:

					// When a work countdown reaches zero, the building switches to the Completed
					// popup and shows the artifact icon. The level-up itself waits until Action
					// runs in that state.
					if (timer == 0)
					{
						buildingPopup = BuildingPopup.BuildingPopup_Completed;

						for (int n = 0; n < BuildingPopups.childCount; n++)
						{
							BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
						}

						BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
						BuildingManager.Save();
						WorkingCompletedIcon.sprite = ArtifactObserver.ArtifactsList[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1].data.Icon;
					}
					else
					{
						WorkingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
						WorkingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingManager.WorkingTimer[BuildingData.ID - 1], 1f, 1f); ;
					}
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Re-renders the popup for the current state. In the Build state, it refreshes the material
	/// counts after loot changes.
	/// </summary>
	public void UpdatePopup()
	{
		switch (buildingPopup)
		{
			case BuildingPopup.BuildingPopup_Build:
				{
					for (int i = 0; i < BuildingMaterial.Length; i++)
					{
						if (i < BuildingData.BuildingMaterials.Length)
						{
							BuildingMaterial[i].SetActive(true);
							BuildingMaterialIcon[i].sprite = LootManager.GetLootData(BuildingData.BuildingMaterials[i]).Icon;
							BuildingMaterialCount[i].text = string.Format("{0}/{1}", LootManager.lootList[BuildingData.BuildingMaterials[i] - 1], BuildingData.BuildingMaterialCount[i]);
							BuildingMaterialCount[i].color = LootManager.lootList[BuildingData.BuildingMaterials[i] - 1] >= BuildingData.BuildingMaterialCount[i] ? UIConstants.Color_UI_Loot_Enough : UIConstants.Color_UI_Loot_NotEnough;
						}
						else
						{
							BuildingMaterial[i].SetActive(false);
						}
					}
				}
				break;
			// This branch runs only while buildingPopup is already Working. It resets the work
			// start time to now and restarts the countdown at the full WorkingTimer length with an
			// empty slider.
			case BuildingPopup.BuildingPopup_Working:

				for (int n = 0; n < BuildingPopups.childCount; n++)
				{
					BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
				}
				BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
				BuildingManager.BuildingTimers[BuildingData.ID - 1] = DateTime.Now;

				WorkingTime.text = MyTools.ParseSecondsToHHMMSS(BuildingManager.WorkingTimer[BuildingData.ID - 1]);
				WorkingTimeSlider.localScale = new Vector3(0, 1f, 1f);
				WorkingIcon.sprite = ArtifactObserver.ArtifactsList[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1].data.Icon;

				timer = BuildingManager.WorkingTimer[BuildingData.ID - 1];
				counter = Time.time;
				break;
		}
	}

	/// <summary>
	/// Handles a tap on the building, with behavior chosen by the current popup.
	/// </summary>
	public void Action()
	{
		switch (buildingPopup)
		{
			case BuildingPopup.BuildingPopup_Build:
				{
					bool isMaterialEnough = true;
					// Stops at the first material that is short. Nothing is spent unless every
					// material is sufficient.
					for (int i = 0; i < BuildingData.BuildingMaterials.Length; i++)
					{
						if (LootManager.lootList[BuildingData.BuildingMaterials[i] - 1] < BuildingData.BuildingMaterialCount[i])
						{
							isMaterialEnough = false;
							break;
						}
					}

					if (isMaterialEnough)
					{
						buildingState = BuildingState.BuildingState_Building;
						buildingPopup = BuildingPopup.BuildingPopup_Building;

						for (int n = 0; n < BuildingStates.childCount; n++)
						{
							BuildingStates.GetChild(n).gameObject.SetActive(buildingState == (BuildingState)n);
						}

						for (int n = 0; n < BuildingPopups.childCount; n++)
						{
							BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
						}

						BuildingManager.BuildingStates[BuildingData.ID - 1] = (int)buildingState;
						BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;

						// Records the wall-clock start, which Start later uses to restore the
						// countdown.
						BuildingManager.BuildingTimers[BuildingData.ID - 1] = DateTime.Now;
						BuildingTime.text = MyTools.ParseSecondsToHHMMSS(BuildingData.BuildingTime);
						BuildingTitle.text = "建造 - " + BuildingData.Name;
						BuildingTimeSlider.localScale = new Vector3(0, 1f, 1f);
						timer = BuildingData.BuildingTime;
						counter = Time.time;

						// Materials are subtracted only after the check above passed, so lootList
						// never drops below zero here.
						for (int i = 0; i < BuildingData.BuildingMaterials.Length; i++)
						{
							LootManager.lootList[BuildingData.BuildingMaterials[i] - 1] -= BuildingData.BuildingMaterialCount[i];
						}

						BuildingManager.UpdatePopup();
						BuildingManager.Save();
						LootManager.Save();
						Singleton<UINotify>.Get().SendNotification(UIEvent.BuildingStart);
					}
					else
					{
						Singleton<UINotify>.Get().SendNotification(UIEvent.BuildingMaterialNotEnough);
					}
				}
				break;
			case BuildingPopup.BuildingPopup_Building:
				// After the reward video, half the remaining time is skipped, rounded down.
				// Example: timer 301 gives count 150, leaving 151 seconds.
				SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(delegate
				{
					int count = timer / 2;
					// Moving the stored start time back by the same count keeps Start's
					// elapsed-time calculation consistent with the shortened timer after a reload.
					DateTime t = BuildingManager.BuildingTimers[BuildingData.ID - 1].AddSeconds(-count);
					timer -= count;
					counter = Time.time;

					BuildingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
					BuildingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingData.BuildingTime, 1f, 1f);
					BuildingManager.BuildingTimers[BuildingData.ID - 1] = t;
					BuildingManager.Save();
				});
				break;
			// Opens the artifact upgrade view for this building's upgradable artifact, after
			// hiding the current view.
			case BuildingPopup.BuildingPopup_Work:
				Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
				Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_ArtifactUpgrade);
				Singleton<UINotify>.Get().SendNotification(UIEvent.InitArtifactUpgradeView, BuildingData.UpgradableArtifact);
				break;
			case BuildingPopup.BuildingPopup_Working:
				SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(delegate
				{
					int count = timer / 2;
					DateTime t = BuildingManager.BuildingTimers[BuildingData.ID - 1].AddSeconds(-count);
					timer -= count;
					counter = Time.time;

					WorkingTime.text = MyTools.ParseSecondsToHHMMSS(timer);
					WorkingTimeSlider.localScale = new Vector3(1f - (float)timer / BuildingManager.WorkingTimer[BuildingData.ID - 1], 1f, 1f);
					BuildingManager.BuildingTimers[BuildingData.ID - 1] = t;
					BuildingManager.Save();
				});
				break;
			case BuildingPopup.BuildingPopup_Completed:

				// Collecting the result returns the building to Work, then raises the worked
				// artifact's level by one and saves it.
				buildingPopup = BuildingPopup.BuildingPopup_Work;

				for (int n = 0; n < BuildingPopups.childCount; n++)
				{
					BuildingPopups.GetChild(n).gameObject.SetActive(buildingPopup == (BuildingPopup)n);
				}

				BuildingManager.BuildingPopups[BuildingData.ID - 1] = (int)buildingPopup;
				BuildingManager.Save();

				ArtifactObserver.ArtifactLv[BuildingManager.WorkingArtifact[BuildingData.ID - 1] - 1]++;
				ArtifactObserver.Save();
				break;
		}
	}
}
