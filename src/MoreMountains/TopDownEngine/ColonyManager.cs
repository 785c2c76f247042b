/*
 * Sets up the colony hub scene when it starts. It refreshes the daily data, reads the chosen
 * character and skin from ES3 saves, creates the matching player prefab at the spawn point, shows
 * unlocked NPCs and character stands, and points the camera at the player. Each frame it keeps the
 * Guide marker above the player and turns it toward the Portal. Character and skin swaps destroy
 * the current Player and create a new prefab at the old position. The fitting-room methods work in
 * pairs: MoveToFittingRoom blocks input, and CloseFittingRoom gives it back after a delay.
 */
using System;
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.Rendering;

namespace MoreMountains.TopDownEngine
{
    public class ColonyManager : MMSingleton<ColonyManager>
    {
        [MMInformation("The LevelManager is responsible for handling spawn/respawn, checkpoints management and level bounds. Here you can define one or more playable characters for your level..", MoreMountains.Tools.MMInformationAttribute.InformationType.Info, false)]
        [Header("Instantiate Characters")]
        /// The possible initial or respawn locations for the character
        public Character[] PlayerPrefabs;
        public TalkingObjectCharacter[] CharacterRoot;

        [Header("Npc")]
        public GameObject[] Npc;

        [Header("Checkpoints")]
        public CheckPoint InitialSpawnPoint;

        [Header("Guide")]
        public Transform Guide;
        public Transform Portal;

        [Header("Skin")]
        public Animator FittingRoom;
        public Transform FittingRoomPos;


        /// A reference to this component's BoxCollider
        protected BoxCollider _collider;
        /// the initial position of the starting position object
        protected Vector3 _initialSpawnPointPosition;
        public bool AutoAttributePlayerIDs = true;

        /// Returns the level's bounds
        public Bounds LevelBounds { get { return _collider.bounds; } }
        /// Returns the bounds collider
        public Collider BoundsCollider { get; protected set; }
        /// The current player
        public Character Player { get; protected set; }

        // 引导标记和玩家模型的偏移量
        protected Vector3 _characterModelPosOffset = Vector3.up * 0.7f;
        protected Vector3 _characterModelRotOffset = Vector3.forward * 90f;
        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // LevelBounds reads _collider, so this object needs a BoxCollider. The same collider
            // becomes BoundsCollider, which Initialization sends to the camera as its confiner.
            _collider = GetComponent<BoxCollider>();
            BoundsCollider = _collider;

        }

        protected virtual void Start()
        {
            // This runs before Initialization, so the daily reset and the FreeSpaceEssence flag
            // are settled before the colony view is created.
            GameManager.Instance.UpdateEveryDayData();
            // we initialize our level with the various elements found in the scene
            Initialization();
        }
        protected virtual void Update()
        {
            // 如果角色已被實例化，更新位置和方向
            if (Player != null)
            {
                // 獲取角色位置，計算並設置指示器的位置
                Guide.position = Player.transform.position + _characterModelPosOffset;

                // 計算並設置指示器的旋轉
                // 此處的計算保持標記始終指向聚焦目標

                Vector3 localTargetPosition = Player.transform.InverseTransformPoint(Portal.position);
                // Atan2(x, y) measures the portal's angle from the player's local up axis toward
                // its local x axis. The result is negated for a Z rotation and offset by 90. For a
                // portal on the player's local right (x=1, y=0), Atan2 gives 90°, so the Z angle
                // is -90 + 90 = 0. For a portal straight ahead on local y, it gives 0, so the Z
                // angle is 90.
                Guide.localEulerAngles = Vector3.forward * -(Mathf.Atan2(localTargetPosition.x, localTargetPosition.y) * Mathf.Rad2Deg) + _characterModelRotOffset;

            }
        }




        /// <summary>
        /// Initializes the level
        /// </summary>
        protected virtual void Initialization()
        {
            //禁用操作
            InputManager.Instance.SetMovement(Vector2.zero);
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Colony);

            MMCameraEvent.Trigger(MMCameraEventTypes.SetConfiner, null, BoundsCollider);
            // Without a spawn point, the player is created at the world origin.
            _initialSpawnPointPosition = InitialSpawnPoint == null ? Vector3.zero : InitialSpawnPoint.transform.position;
            // A nonzero TemporaryCharacterId overrides the saved CharacterId, and 0 means there is
            // no temporary pick. Character IDs start at 1, as the CharacterId - 1 indexing below
            // shows.
            GameManager.Instance.CharacterId = ES3.Load<int>("TemporaryCharacterId") != 0 ? ES3.Load<int>("TemporaryCharacterId") : ES3.Load<int>("CharacterId");
            // CharacterSkinIndex holds one skin index per character. For example, CharacterId 2
            // reads element 1.
            GameManager.Instance.CharacterSkinId = ES3.Load<int[]>("CharacterSkinIndex")[GameManager.Instance.CharacterId - 1];
            // The order matters here. The prefab choice needs CharacterId and CharacterSkinId from
            // the lines above, and spawning and the camera calls need the Player that this step
            // sets.
            InstantiatePlayableCharacters();
            InitNpc();
            SpawnSingleCharacter();
            MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, Player.CameraTarget.transform);
            MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
            MMGameEvent.Trigger("CameraBound");

            // This hides the stand of the character already in play. ChangeCharacter shows it
            // again when the player switches.
            CharacterRoot[GameManager.Instance.CharacterId - 1].gameObject.SetActive(false);
            // The first five saved unlock flags are checked, and each unlocked flag unlocks its
            // stand. CharacterRoot[i] belongs to character ID i + 1.
            for (int i = 0; i < 5; i++)
            {
                if (ES3.Load<bool>(Datas.CharacterUnlock[i])) CharacterRoot[i].Unlock();
            }

            // 避免第一次在太空時無法觸發引導事件
            UINotify.Get().SendNotification(UIEvent.OnGuideTriggerEnter);
        }

        protected virtual void InstantiatePlayableCharacters()
        {
            if (PlayerPrefabs == null)
            {
                return;
            }
            if (PlayerPrefabs.Count() > 0)
            {
                // Prefabs are laid out as three skins per character at (CharacterId - 1) * 3 +
                // skin. For example, character 2 with skin 1 uses prefab index 4.
                Character newPlayer = Instantiate(PlayerPrefabs[((GameManager.Instance.CharacterId - 1) * 3) + GameManager.Instance.CharacterSkinId], _initialSpawnPointPosition, Quaternion.identity);
                Player = newPlayer;
                // This only warns. The wrong prefab is still kept as Player.
                if (newPlayer.CharacterType != Character.CharacterTypes.Player)
                {
                    Debug.LogWarning("LevelManager : The Character you've set in the LevelManager isn't a Player, which means it's probably not going to move. You can change that in the Character component of your prefab.");
                }

            }

        }
        protected virtual void InitNpc()
        {
            bool[] npcUnlock = ES3.Load<bool[]>("NpcUnlock");
            // These are 1-based NPC numbers, and only these seven NPCs are switched from their
            // NpcUnlock flag. For example, number 4 sets Npc[3] active when npcUnlock[3] is true.
            // Other NPCs keep the active state they have in the scene.
            int[] savedNpcNumbers = { 2, 4, 6, 8, 9, 11, 12 };
            for (int i = 0; i < savedNpcNumbers.Length; i++)
                Npc[savedNpcNumbers[i] - 1].SetActive(npcUnlock[savedNpcNumbers[i] - 1]);


        }




        /// <summary>
        /// Spawns a character when there's one and only one defined in the prefabs, at the initial spawn point, or at 0,0,0 if none was defined.
        /// </summary>
        protected virtual void SpawnSingleCharacter()
        {
            // Without a spawn point, the player stays where InstantiatePlayableCharacters created
            // it.
            if (InitialSpawnPoint != null)
            {
                InitialSpawnPoint.SpawnPlayer(Player);
                return;
            }


        }

        public void ChangeCharacter(int index)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old transform can still
            // be read when the new player is created below.
            var oldTransform = Player.transform;
            Destroy(Player.gameObject);
            // The old character's stand is shown again before CharacterId changes. The new
            // character's stand is hidden afterward.
            CharacterRoot[GameManager.Instance.CharacterId - 1].gameObject.SetActive(true);
            GameManager.Instance.CharacterId = index;
            GameManager.Instance.CharacterSkinId = ES3.Load<int[]>("CharacterSkinIndex")[GameManager.Instance.CharacterId - 1];
            // Here index is a 1-based character ID. Its saved skin picks the prefab, using the
            // same layout as InstantiatePlayableCharacters.
            Player = Instantiate(PlayerPrefabs[((GameManager.Instance.CharacterId - 1) * 3) + GameManager.Instance.CharacterSkinId], oldTransform.position, oldTransform.rotation);
            MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, Player.CameraTarget.transform);
            MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
            CharacterRoot[GameManager.Instance.CharacterId - 1].gameObject.SetActive(false);
            UINotify.Get().SendNotification(UIEvent.UpdateDashMask, 1f);
        }

        public void ChangeCharacterSkin(int index, bool testSkin)
        {
            var oldTransform = Player.transform;
            Destroy(Player.gameObject);
            // With testSkin set, the skin is only previewed: the prefab changes, but
            // CharacterSkinId keeps its value. This method writes nothing to ES3.
            if (!testSkin) GameManager.Instance.CharacterSkinId = index;
            Player = Instantiate(PlayerPrefabs[((GameManager.Instance.CharacterId - 1) * 3) + index], oldTransform.position, oldTransform.rotation);
            MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, Player.CameraTarget.transform);
            MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
            UINotify.Get().SendNotification(UIEvent.UpdateDashMask, 1f);
        }

        public void UnlockCharacter(int index)
        {
            // Here index is zero-based into CharacterRoot, unlike the 1-based ID taken by
            // ChangeCharacter.
            CharacterRoot[index].Unlock();
        }

        public void MoveToFittingRoom()
        {
            // Input stays blocked and free movement stays off until CloseFittingRoomEvent runs.
            InputManager.InputBlock = true;
            InputManager.Instance.SetMovement(Vector2.zero);
            Player.Controller.FreeMovement = false;


            // The walk takes distance / 3.25 * 0.5 seconds, clamped to 0.1–0.5. For example, 2
            // units takes about 0.31 s, and 6.5 units would take 1.0 s, which is clamped to 0.5 s.
            float time = Mathf.Clamp(Vector3.Distance(FittingRoomPos.position, Player.transform.position) / 3.25f * 0.5f, 0.1f, 0.5f);

            Player.transform
                .DOMove(FittingRoomPos.position, time)
                .OnComplete(() =>
                {
                    FittingRoom.SetBool("Use", true);
                    // Invoke finds the method by its name string. The skin view opens 0.5 s after
                    // the room animation flag is set.
                    Invoke("MoveToFittingRoomEvent", 0.5f);
                });
        }
        private void MoveToFittingRoomEvent()
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Skin);
        }
        public void CloseFittingRoom()
        {
            FittingRoom.SetBool("Use", false);
            // Input stays blocked for another 0.5 s after the room closes.
            Invoke("CloseFittingRoomEvent", 0.5f);

        }
        private void CloseFittingRoomEvent()
        {
            InputManager.InputBlock = false;
            Player.Controller.FreeMovement = true;
        }
    }
}
