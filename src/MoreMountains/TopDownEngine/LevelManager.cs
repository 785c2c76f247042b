/*
 * A singleton component that spawns the selected player character, sizes the level's bounds
 * collider, drives the camera, and drops reward pickups from a shared spawn pool. Start reads the
 * character and skin from saved data and instantiates the player. Initialization must come later:
 * it sets the bounds and checkpoint, places the player, hands out pending weapon drops and starts
 * camera following. The reward methods split a coin total into four denominations and scatter
 * pooled pickups around a point. Engine events drive death and respawn. Save events forward to
 * Player.Save, and listening is tied to OnEnable and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;
using System.Linq;
using System;

namespace MoreMountains.TopDownEngine
{	
	/// <summary>
	/// The LevelManager's role is to instantiate character(s) (player and non playable) on initialization, manage checkpoint assignment (as well as respawns), and level bounds and settings in general.
	/// There should always be only one LevelManager in a level.
	/// </summary>
	[AddComponentMenu("TopDown Engine/Managers/Level Manager")]
	public class LevelManager : MMSingleton<LevelManager>, MMEventListener<TopDownEngineEvent>, MMEventListener<MMGameEvent>, MMEventListener<MMSaveGameEvent>
    {
		#region 포팅한 부분
		/// <summary>
		/// Indexed as (CharacterId - 1) * 3 + CharacterSkinId, so the array holds three skins per
		/// character in order; character 2 with skin 1 uses element 4.
		/// </summary>
		[UnityEngine.HeaderAttribute("Instantiate Characters")]
		[MMInformation("The LevelManager is responsible for handling spawn/respawn, checkpoints management and level bounds. Here you can define one or more playable characters for your level..", MMInformationAttribute.InformationType.Info, false)]
		/// the list of playable characters this level can instantiate on start
		public Character[] PlayerPrefabs;

        /// <summary>
        /// Element i is the pickup for denomination GameConstants.Coin_Values[i]. The reward
        /// methods loop over four denominations, so four entries are needed.
        /// </summary>
        [UnityEngine.HeaderAttribute("Reward prefabs")]
        public GameObject[] CoinPrefabs;
		/// <summary>
		/// Challenge rooms use element 0; enemy, destructible and boss drops use element 1.
		/// </summary>
		public GameObject[] AmmoPrefab;
		public GameObject ArmorPrefab;
		/// <summary>
		/// Challenge rooms use element 0, destructible drops use element 1.
		/// </summary>
		public GameObject[] AidPrefabs;
		public GameObject KeyPrefab;

		[UnityEngine.HeaderAttribute("Checkpoints")]
		public CheckPoint InitialSpawnPoint;
        #endregion
       
        /// <summary>
        /// Reads the BoxCollider fetched in Awake, so it reflects the size and center last set by
        /// Initialization.
        /// </summary>
        public Bounds LevelBounds => _collider.bounds;

		/// <summary>
		/// Gets this level's bounds collider
		/// </summary>
		public Collider BoundsCollider { get; protected set; }
        /// <summary>
        /// the player character instantiated for this level
        /// </summary>
        public Character Player { get; protected set; }
		public Character Boss { get; set; }
		protected BoxCollider _collider;
        /// <summary>
        /// Zero until Initialization sets it. InstantiatePlayableCharacters also reads it during
        /// Start, so the player may first appear at the origin.
        /// </summary>
        protected Vector3 _initialSpawnPointPosition;
        /// <summary>
        /// Assigned in Start. Every reward method and SpawnByPoolManager overload spawns from it,
        /// so none of them can run before Start.
        /// </summary>
        public SpawnPool GamePool;
		/// <summary>
		/// Initialization
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
            // Initialization and LevelBounds both depend on this collider, so the object needs a
            // BoxCollider.
            _collider = GetComponent<BoxCollider>();
		}
	
		/// <summary>
		/// Checks mandatory references and instantiates non-playable and playable characters.
		/// </summary>
		protected virtual void Start ()
		{
            // Looks up the pool registered under the name "GamePool"; PoolManager must already
            // hold it when Start runs.
            GamePool = PoolManager.Pools["GamePool"];
            GameManager.Instance.UpdateEveryDayData();
			InputManager.Instance.SetMovement(Vector2.zero);

			EnemyManager.Get().Start();
			EnemyBulletManager.Get().Start();
			UIManager.Get().CreateView(UI_Type_Enum.E_Game);
			
			// Raised before the character id is read and before the player exists, so its
			// listeners cannot rely on Player.
			MMGameEvent.Trigger("Load");

            // A nonzero temporary id overrides the saved one, and zero counts as "none". For
            // example, a temporary id of 0 and a saved id of 3 gives 3, so valid ids start at 1.
            GameManager.Instance.CharacterId = ES3.Load<int>("TemporaryCharacterId") != 0 ? ES3.Load<int>("TemporaryCharacterId") : ES3.Load<int>("CharacterId");
            // The saved skin array is indexed by CharacterId - 1. Both values must be set before
            // InstantiatePlayableCharacters builds the prefab index from them.
            GameManager.Instance.CharacterSkinId = ES3.Load<int[]>("CharacterSkinIndex")[GameManager.Instance.CharacterId - 1];

            // we instantiate the selected character
            InstantiatePlayableCharacters();
			// Raised after Player exists, so map generation listeners can reference it.
			MMGameEvent.Trigger("GenerateMap");
        }

        /// <summary>
        /// Instantiates the character that has been selected by the main menu character selection popup.
        /// </summary>
        protected virtual void InstantiatePlayableCharacters()
		{
			// With no prefabs, Player stays null, and later methods that dereference Player depend
			// on it being set.
			if (PlayerPrefabs.Count() == 0)
			{
				Debug.LogWarning("LevelManager : The Level Manager doesn't have any Player prefab to spawn. You need to select a Player prefab from its inspector.");
				return;
			}

            // Placed at the stored spawn position for now. SpawnSingleCharacter repositions it
            // once Initialization knows the checkpoint.
            Character instance = Instantiate(PlayerPrefabs[(GameManager.Instance.CharacterId - 1) * 3 + GameManager.Instance.CharacterSkinId], _initialSpawnPointPosition, Quaternion.identity);
            Player = instance;
            // A non-Player character type only logs a warning; the instance is still kept as
            // Player.
            if (instance.CharacterType != Character.CharacterTypes.Player)
            {
                Debug.LogWarning("LevelManager : The Character you've set in the LevelManager isn't a Player, which means it's probably not going to move. You can change that in the Character component of your prefab.");
            }
        }

        /// <summary>
        /// Initializes the level manager (sets the bounds collider, spawns the player and sets the camera target).
        /// </summary>
        public virtual void Initialization(Vector3 size, Vector3 center, CheckPoint checkPoint)
        {
            // Size and center are in the collider's local space, and LevelBounds reports the
            // resulting world bounds.
            _collider.size = size;
            _collider.center = center;
            BoundsCollider = _collider;
            // The camera confiner gets the resized collider before the player is placed and
            // followed.
            MMCameraEvent.Trigger(MMCameraEventTypes.SetConfiner, null, BoundsCollider);
            InitialSpawnPoint = checkPoint;
            // With no checkpoint, the spawn position falls back to the origin.
            // SpawnSingleCharacter then places the player at that position.
            _initialSpawnPointPosition = InitialSpawnPoint == null ? Vector3.zero : InitialSpawnPoint.transform.position;
            
			// Requires Player from Start. The camera target on the next lines is also read from
			// Player.
			SpawnSingleCharacter();
            // LevelStart is raised only after the player has been placed and given its pending
            // weapon drops.
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.LevelStart);
            MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, Player.CameraTarget.transform, null);
            MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
			MMGameEvent.Trigger("CameraBound");
        }
        
        /// <summary>
        /// Instantiate one player at a time (whether from a prefab or a reference to existing scene instance)
        /// </summary>
        protected virtual void SpawnSingleCharacter()
		{
            // When a checkpoint exists, it does the placement. Otherwise the player goes straight
            // to the stored position.
            if (InitialSpawnPoint != null)
            {
                InitialSpawnPoint.SpawnPlayer(Player);
            }
            else
            {
                Player.transform.position = _initialSpawnPointPosition;
            }
            Player.CharacterDebuff.InitializationSpecialTerrain();

            // Each of three temporary weapon slots, when active, adds the weapon id base + saved
            // level and clears its flag, so the weapon is handed out once. Slot 0 active at level
            // 2 gives id 37; the three slots use bases 35, 45 and 15.
            List<int> temporaryWeapon = new List<int>();
			if(ES3.Load<bool>(Datas.TemporaryWeaponActived[0]))
            {
				temporaryWeapon.Add(35 + ES3.Load<int>(Datas.TemporaryWeaponLv[0]));
				ES3.Save<bool>(Datas.TemporaryWeaponActived[0], false);
			}
			if (ES3.Load<bool>(Datas.TemporaryWeaponActived[1]))
			{
				temporaryWeapon.Add(45 + ES3.Load<int>(Datas.TemporaryWeaponLv[1]));
				ES3.Save<bool>(Datas.TemporaryWeaponActived[1], false);
			}
			if (ES3.Load<bool>(Datas.TemporaryWeaponActived[2]))
			{
				temporaryWeapon.Add(15 + ES3.Load<int>(Datas.TemporaryWeaponLv[2]));
				ES3.Save<bool>(Datas.TemporaryWeaponActived[2], false);
			}
			// The drops form a row 2 units below the player. One weapon is centered, two sit at x
			// ±1.5, and three sit at x -3, 0 and +3. A count of 0 spawns nothing.
			switch (temporaryWeapon.Count)
			{
				case 1:
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[0]).Prefab, Player.transform.position - Vector3.up * 2f, Quaternion.identity);
                    break;
				case 2:
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[0]).Prefab, Player.transform.position - Vector3.up * 2f - Vector3.right * 1.5f, Quaternion.identity);
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[1]).Prefab, Player.transform.position - Vector3.up * 2f + Vector3.right * 1.5f, Quaternion.identity);
					break;
				case 3:
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[0]).Prefab, Player.transform.position - Vector3.up * 2f - Vector3.right * 3f, Quaternion.identity);
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[1]).Prefab, Player.transform.position - Vector3.up * 2f, Quaternion.identity);
					Instantiate(WeaponManager.GetWeaponData(temporaryWeapon[2]).Prefab, Player.transform.position - Vector3.up * 2f + Vector3.right * 3f, Quaternion.identity);
					break;
			}
			
			// -1 marks "no extra weapon". The value is reset after spawning, so the weapon drops
			// at the player's position only once.
			if(ES3.Load<int>("ExtraWeapon") != -1)
            {
                Instantiate(WeaponManager.GetWeaponData(ES3.Load<int>("ExtraWeapon")).Prefab, Player.transform.position , Quaternion.identity);
				ES3.Save<int>("ExtraWeapon", -1);
            }
        }

		/// <summary>
		/// Per-axis scale ranges for scattering drops. The z range is 0 to 0, so scattered offsets
		/// stay in the x-y plane at 2 to 3 units per axis.
		/// </summary>
		public Vector3 PrefabDropMinDistance = new Vector3(2, 2, 0);
		public Vector3 PrefabDropMaxDistance = new Vector3(3, 3, 0);
        /// <summary>
        /// Splits count greedily from the largest denomination down. With values 1, 5, 10 and 50,
        /// for instance, 67 becomes one 50, one 10, one 5 and two 1s. Any remainder below
        /// Coin_Values[0] is dropped, and a zero or negative count spawns nothing.
        /// </summary>
        public virtual void SpawnCoinReward(int count, Vector3 pos)
        {
			int[] coinArr = new int[4];

			coinArr[3] = count / GameConstants.Coin_Values[3];
			count -= GameConstants.Coin_Values[3] * coinArr[3];
			coinArr[2] = count / GameConstants.Coin_Values[2];
			count -= GameConstants.Coin_Values[2] * coinArr[2];
			coinArr[1] = count / GameConstants.Coin_Values[1];
			count -= GameConstants.Coin_Values[1] * coinArr[1];
			coinArr[0] = count / GameConstants.Coin_Values[0];

			for (int i = 0; i < coinArr.Length; i++)
            {
				for (int j = 0; j < coinArr[i]; j++)
                {
					Transform trans = GamePool.Spawn(CoinPrefabs[i]);
					// Each coin gets a unit direction scaled per axis, with y forced non-negative,
					// so pickups land at or above pos vertically.
					Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
					randomDirection.Normalize();

					Vector3 distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

					randomDirection = Vector3.Scale(randomDirection, distance);
					randomDirection.y = Mathf.Abs(randomDirection.y);
					trans.position = pos + randomDirection;
                }
            }
        }
        /// <summary>
        /// Drops coins, then makes independent ammo and key rolls, all scattered around pos.
        /// </summary>
        public virtual void SpawnEnemyReward(bool isElite, Vector3 pos)
        {
			int extraCoinCount = 0;

			if (Player.CharacterArtifact.ExtraCoin == true)
			{
				// With the ExtraCoin artifact, there is a 25% chance to add ExtraCoinCount to the
				// coin total.
				if (UnityEngine.Random.Range(0f, 1f) < 0.25f) extraCoinCount = Player.CharacterArtifact.ExtraCoinCount;
				else extraCoinCount = 0;
			}

			// Integer Random.Range excludes its maximum, so elites roll 0 to 3 and normal enemies
			// 0 to 2 before the bonus.
			int count = (isElite ? UnityEngine.Random.Range(0, 4) : UnityEngine.Random.Range(0, 3)) + extraCoinCount;
			int[] coinArr = new int[4];

            coinArr[3] = count / GameConstants.Coin_Values[3];
			count -= GameConstants.Coin_Values[3] * coinArr[3];
			coinArr[2] = count / GameConstants.Coin_Values[2];
			count -= GameConstants.Coin_Values[2] * coinArr[2];
			coinArr[1] = count / GameConstants.Coin_Values[1];
			count -= GameConstants.Coin_Values[1] * coinArr[1];
			coinArr[0] = count / GameConstants.Coin_Values[0];
			for (int i = 0; i < coinArr.Length; i++)
			{
				for (int j = 0; j < coinArr[i]; j++)
				{
					Transform trans = GamePool.Spawn(CoinPrefabs[i]);
					Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
					randomDirection.Normalize();

					Vector3 distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

					randomDirection = Vector3.Scale(randomDirection, distance);
					randomDirection.y = Mathf.Abs(randomDirection.y);
					trans.position = pos + randomDirection;
				}
			}
			
			// Random.Range(0, 100) yields 0 to 99, so a drop ratio of 30 succeeds 30% of the time.
			// The key roll below is independent, and both can drop.
			if (UnityEngine.Random.Range(0, 100) < GameConstants.DropRatio_Ammo)
			{
				Transform trans = GamePool.Spawn(AmmoPrefab[1]);
				Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
				randomDirection.Normalize();

				Vector3 distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

				randomDirection = Vector3.Scale(randomDirection, distance);
				randomDirection.y = Mathf.Abs(randomDirection.y);
				trans.position = pos + randomDirection;
            }
			if (UnityEngine.Random.Range(0, 100) < GameConstants.DropRatio_Key)
            {
				Transform trans = GamePool.Spawn(KeyPrefab);
				Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
				randomDirection.Normalize();

				Vector3 distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

				randomDirection = Vector3.Scale(randomDirection, distance);
				randomDirection.y = Mathf.Abs(randomDirection.y);
				trans.position = pos + randomDirection;
            }
			
        }

		/// <summary>
		/// Drops appear exactly at pos with no scatter. Both artifact checks are independent, so
		/// one destructible can yield two items.
		/// </summary>
		public virtual void SpawnDestructibleReward(Vector3 pos)
        {
            if(Player.CharacterArtifact.ExploreInstrument == true)
            {
				if(UnityEngine.Random.Range(0f, 1f) < Player.CharacterArtifact.ExploreInstrumentRatio)
                {
					// An even split between ammo element 1 and aid element 1.
					if (UnityEngine.Random.Range(0, 2) == 0)
						GamePool.Spawn(AmmoPrefab[1]).position = pos;
					else
						GamePool.Spawn(AidPrefabs[1]).position = pos;
				}
            }
			if(Player.CharacterArtifact.TacticalGuide == true)
            {
				if (UnityEngine.Random.Range(0f, 1f) < Player.CharacterArtifact.TacticalGuideRatio)
					GamePool.Spawn(LootManager.GetLootData(UnityEngine.Random.Range(0, LootManager.LootDataList.Count)).Prefab, pos, Quaternion.identity);
            }
        }
		public virtual void SpawnNormalRoomReward(Vector3 pos)
        {
			// Spawns no pickups. It advances the room counters that choose the clear effect below
			// and feed the chest animation.
			GameManager.Instance.PassRoomCount += 1;
            GameManager.Instance.ArtifactRewardCounter++;

            // The level-clear effect plays only when the level is not the last one of its scene and
            // the artifact counter has reached the battle room count. In every other case the
            // room-clear effect plays. Either one then opens the room reward or unlocks the doors.
            Singleton<UINotify>.Get().SendNotification((TilemapManager.Instance.CurrentTotalLevel % TilemapManager.Instance.LevelCountPerScene != 0 && GameManager.Instance.ArtifactRewardCounter == TilemapManager.Instance.battleRoomCount) ? UIEvent.PlaySceneClearFx : UIEvent.PlayRoomClearFx);
            // The counter is sent after the increment, so the first cleared room reports 1.
            Singleton<UINotify>.Get().SendNotification(UIEvent.ArtifactRewardChestAnimation, GameManager.Instance.ArtifactRewardCounter);
			Player.CharacterArtifact.OnClearRoomTrigger?.Invoke();
		}

        /// <summary>
        /// Fires the room-clear trigger first, then drops one reward band plus coins, all scattered
        /// together.
        /// </summary>
        public virtual void SpawnChallengeRoomReward(Vector3 pos)
        {
			Player.CharacterArtifact.OnClearRoomTrigger?.Invoke();

			// There are four equal bands over 0 to 99: two aids, two ammo, two keys, or, for 75 to
			// 99, one weapon.
			int randomInt = UnityEngine.Random.Range(0, 100);
			List<Transform> spawnObjects = new();

			if (randomInt < 25)
			{
				spawnObjects.Add(GamePool.Spawn(AidPrefabs[0]));
				spawnObjects.Add(GamePool.Spawn(AidPrefabs[0]));
            }
			else if(randomInt < 50)
            {
				spawnObjects.Add(GamePool.Spawn(AmmoPrefab[0]));
				spawnObjects.Add(GamePool.Spawn(AmmoPrefab[0]));
			}
			else if (randomInt < 75)
			{
				spawnObjects.Add(GamePool.Spawn(KeyPrefab));
				spawnObjects.Add(GamePool.Spawn(KeyPrefab));
			}
            else
            {
                // This weapon is instantiated rather than pooled, so DespawnByPoolManager would
                // only deactivate it.
                spawnObjects.Add(Instantiate(WeaponManager.GetWeaponData(Player.GetComponent<CharacterInventory>().GetWeaponRewardName()).Prefab).transform);
            }

			// Rolls between 10 and 30 coins, because the upper bound is exclusive.
			int count = UnityEngine.Random.Range(10, 31);
			
			int[] coinArr = new int[4];
			
			coinArr[3] = count / GameConstants.Coin_Values[3];
			count -= GameConstants.Coin_Values[3] * coinArr[3];
			coinArr[2] = count / GameConstants.Coin_Values[2];
			count -= GameConstants.Coin_Values[2] * coinArr[2];
			coinArr[1] = count / GameConstants.Coin_Values[1];
			count -= GameConstants.Coin_Values[1] * coinArr[1];
			coinArr[0] = count / GameConstants.Coin_Values[0];
			for (int i = 0; i < coinArr.Length; i++)
			{
				for (int j = 0; j < coinArr[i]; j++)
				{
					spawnObjects.Add(GamePool.Spawn(CoinPrefabs[i]));
				}
			}

			if (spawnObjects.Count > 0)
			{
				for (int i = 0; i < spawnObjects.Count; i++)
				{
					Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
					randomDirection.Normalize();

					Vector3 distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

					randomDirection = Vector3.Scale(randomDirection, distance);
					randomDirection.y = Mathf.Abs(randomDirection.y);
					spawnObjects[i].position = pos + randomDirection;
				}
			}
		}
		public virtual void SpawnBossRoomReward(Vector3 pos)
        {
			GameManager.Instance.DefeatBossCount++;

			Singleton<UINotify>.Get().SendNotification(UIEvent.PlaySceneClearFx);
			Player.CharacterArtifact.OnClearRoomTrigger?.Invoke();

			Vector3 randomDirection, distance;

			// Coins scale with level progress. At CurrentTotalLevel 3, the total is 24 plus 1 to
			// 9, giving 25 to 33.
			int count = 8 * TilemapManager.Instance.CurrentTotalLevel + UnityEngine.Random.Range(1, 10);

			int[] coinArr = new int[4];

			coinArr[3] = count / GameConstants.Coin_Values[3];
			count -= GameConstants.Coin_Values[3] * coinArr[3];
			coinArr[2] = count / GameConstants.Coin_Values[2];
			count -= GameConstants.Coin_Values[2] * coinArr[2];
			coinArr[1] = count / GameConstants.Coin_Values[1];
			count -= GameConstants.Coin_Values[1] * coinArr[1];
			coinArr[0] = count / GameConstants.Coin_Values[0];
			for (int i = 0; i < coinArr.Length; i++)
			{
				for (int j = 0; j < coinArr[i]; j++)
				{
					Transform trans = GamePool.Spawn(CoinPrefabs[i]);
					randomDirection = UnityEngine.Random.insideUnitSphere;
					randomDirection.Normalize();

					distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

					randomDirection = Vector3.Scale(randomDirection, distance);
					randomDirection.y = Mathf.Abs(randomDirection.y);
					// Coins land 5 units lower than the scattered offset. The five ammo drops
					// below get no such shift.
					trans.position = pos + randomDirection - Vector3.up * 5f;
				}
			}

			for (int i = 0; i < 5; i++)
            {
				Transform trans = GamePool.Spawn(AmmoPrefab[1]);
				randomDirection = UnityEngine.Random.insideUnitSphere;
				randomDirection.Normalize();

				distance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);

				randomDirection = Vector3.Scale(randomDirection, distance);
				randomDirection.y = Mathf.Abs(randomDirection.y);
				trans.position = pos + randomDirection;
			}
        }

		/// <summary>
		/// Thin wrappers so other code can spawn from GamePool without holding the pool.
		/// </summary>
		public virtual void SpawnByPoolManager(GameObject obj)
        {
			GamePool.Spawn(obj);
        }
		public virtual void SpawnByPoolManager(GameObject obj, Vector3 pos, Quaternion rot)
        {
			GamePool.Spawn(obj, pos, rot);
        }
		/// <summary>
		/// Pooled instances go back to GamePool. Anything else is only deactivated, not destroyed,
		/// so it stays in the scene.
		/// </summary>
		public virtual void DespawnByPoolManager(Transform obj)
		{
            if (GamePool.IsSpawned(obj))
            {
				GamePool.Despawn(obj);
			}
			else
            {
				obj.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Raised when the player dies, starts the respawn coroutine
		/// </summary>
		public virtual void PlayerDead()
		{            
			StartCoroutine(PlayerDeadCo());
		}
				
		/// <summary>
		/// Coroutine that handles the death of the player
		/// </summary>
		protected virtual IEnumerator PlayerDeadCo()
		{
			// The flag stays set through the delay until Respawn clears it.
			GameManager.IsDying = true;
            Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
			// we wait for a short time before displaying the respawn menu
			MMCameraEvent.Trigger(MMCameraEventTypes.StartDying);
			// WaitForSeconds uses scaled time, so a zero time scale holds the respawn view back.
			yield return new WaitForSeconds(DelayBeforeDeathScreen);
			UIManager.Get().CreateView(UI_Type_Enum.E_Respawn);
		}

		[HeaderAttribute("Respawn Loop")]
		/// the duration (in seconds) to wait for before displaying the respawn menu
		public float DelayBeforeDeathScreen = 1f;

		/// <summary>
		/// Respawns the player.
		/// </summary>
		public virtual void Respawn()
		{
			GameManager.IsDying = false;
			Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
            Player.Respawn();
            MMCameraEvent.Trigger(MMCameraEventTypes.StopDying);
            
		}

		/// <summary>
		/// Called on pause, toggles character pause if needed
		/// </summary>
		public virtual void ToggleCharacterPause()
		{
			// This is a no-op without a CharacterPause. The direction follows GameManager.Paused,
			// so call it after that flag changes.
			CharacterPause pausableCharacter = Player.GetComponent<CharacterPause>();
			if (pausableCharacter == null)
			{
				return;
			}
			if (GameManager.Instance.Paused)
			{
				pausableCharacter.PauseCharacter();
			}
			else
			{
				pausableCharacter.UnPauseCharacter();
			}			
		}

        /// <summary>
        /// Saves stuff
        /// </summary>
        public void Save()
        {
            Player.Save();
        }

        /// <summary>
        /// Handles player death and respawn events
        /// </summary>
        /// <param name="engineEvent"></param>
        public virtual void OnMMEvent(TopDownEngineEvent engineEvent)
		{
			// Only death and respawn-start are handled; other engine event types are ignored.
			switch (engineEvent.EventType)
			{
				case TopDownEngineEventTypes.PlayerDeath:
					PlayerDead();
				break;

                case TopDownEngineEventTypes.RespawnStarted:
                    Respawn();
                break;
			}
		}

        /// <summary>
        /// When a save game event is triggered, we save the player
        /// </summary>
        /// <param name="gameEvent">Game event.</param>
        public virtual void OnMMEvent(MMGameEvent gameEvent)
        {
            // Only the "Save" name is acted on. This listener and the MMSaveGameEvent one below
            // both end in Player.Save.
            switch (gameEvent.EventName)
            {
                case "Save":
                    Save();
                    break;
            }
        }

        public void OnMMEvent(MMSaveGameEvent eventType)
        {
            switch(eventType.EventName)
            {
                case "Save":
                    Save();
                    break;
            }
        }

        /// <summary>
        /// OnEnable, we start listening to events.
        /// </summary>
        protected virtual void OnEnable()
		{
			// These three subscriptions must stay paired with the unsubscriptions in OnDisable, so
			// a disabled or destroyed manager receives no events.
			this.MMEventStartListening<TopDownEngineEvent>();
            this.MMEventStartListening<MMGameEvent>();
            this.MMEventStartListening<MMSaveGameEvent>();
        }

		/// <summary>
		/// OnDisable, we stop listening to events.
		/// </summary>
		protected virtual void OnDisable()
		{
			this.MMEventStopListening<TopDownEngineEvent>();
            this.MMEventStopListening<MMGameEvent>();
            this.MMEventStopListening<MMSaveGameEvent>();
        }
	}
}
