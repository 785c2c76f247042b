/*
 * Sets up a single-player guide scene and drops coin rewards. Awake caches this object's
 * BoxCollider as the level bounds. Start then clears movement input, opens the guide UI view and
 * gives those bounds to the camera as its confiner, so Awake must run first. It then creates the
 * player at the initial checkpoint (or the world origin), points the camera at the player and
 * starts following. SpawnEnemyReward scatters coin prefabs around a given position.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{
    public class GuideManager : MMSingleton<GuideManager>
    {
        [MMInformation("The LevelManager is responsible for handling spawn/respawn, checkpoints management and level bounds. Here you can define one or more playable characters for your level..", MMInformationAttribute.InformationType.Info, false)]
        [Header("Instantiate Characters")]
        public Character PlayerPrefab;

        [Header("Checkpoints")] public CheckPoint InitialSpawnPoint;
        public Transform[] CoinPrefabs;
        /// <summary>
        /// Reads the collider cached in Awake, so it has no value before Awake runs.
        /// </summary>
        public Bounds LevelBounds => _collider.bounds;
        public Collider BoundsCollider { get; protected set; }
        public Character Player { get; protected set; }
        /// <summary>
        /// Per-axis lower bound for how far a dropped coin lands from its source; the default z of
        /// 0 keeps drops in the XY plane.
        /// </summary>
        public Vector3 PrefabDropMinDistance = new Vector3(2f, 2f, 0f);
        public Vector3 PrefabDropMaxDistance = new Vector3(3f, 3f, 0f);
        protected BoxCollider _collider;
        protected Vector3 _initialSpawnPointPosition;

        protected override void Awake()
        {
            base.Awake();
            _collider = this.GetComponent<BoxCollider> ();
            BoundsCollider = _collider;
        }
        
        protected virtual void Start()
        {
            Initialization();
        }

        protected virtual void Initialization()
        {
            InputManager.Instance.SetMovement(Vector2.zero);
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Guide);
            MMCameraEvent.Trigger(MMCameraEventTypes.SetConfiner, null, BoundsCollider);
            // With no checkpoint assigned, the player is created at the world origin and left
            // there.
            _initialSpawnPointPosition = InitialSpawnPoint == null ? Vector3.zero : InitialSpawnPoint.transform.position;
            InstantiatePlayableCharacter();

            SpawnSingleCharacter();
            
            // This needs Player to be set, so it must come after InstantiatePlayableCharacter.
            MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, Player.CameraTarget.transform, null);
            MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing, null, null);
            MMGameEvent.Trigger("CameraBound");
        }
        protected virtual void InstantiatePlayableCharacter()
        {
            Player = Instantiate(PlayerPrefab, _initialSpawnPointPosition, Quaternion.identity);
        }

        
        protected virtual void SpawnSingleCharacter()
        {
            // we position the player
            if (InitialSpawnPoint != null)
            {
                // The checkpoint moves the player it is given; without a checkpoint the player
                // keeps its creation position.
                InitialSpawnPoint.SpawnPlayer(Player);                
                return;
            }
        }

        public virtual void SpawnEnemyReward(Vector3 pos)
        {
            // Every call drops the same total, whatever enemy triggered it.
            int rewardCoin = 150;
            int[] CoinCount = new int[4];
            // Greedy split from index 3 down to 0, so Coin_Values must be ascending; any remainder
            // below Coin_Values[0] drops no coin. With values 1, 4, 9, 16, the 150 becomes nine
            // 16s, one 4 and two 1s.
            CoinCount[3] = rewardCoin / GameConstants.Coin_Values[3];
            rewardCoin -= GameConstants.Coin_Values[3] * CoinCount[3];
            CoinCount[2] = rewardCoin / GameConstants.Coin_Values[2];
            rewardCoin -= GameConstants.Coin_Values[2] * CoinCount[2];
            CoinCount[1] = rewardCoin / GameConstants.Coin_Values[1];
            rewardCoin -= GameConstants.Coin_Values[1] * CoinCount[1];
            CoinCount[0] = rewardCoin / GameConstants.Coin_Values[0];
            for (int i = 0; i < CoinCount.Length; i++) {
                for (int j = 0; j < CoinCount[i]; j++) {
                    // CoinPrefabs is indexed like Coin_Values, so it needs at least four entries
                    // in matching order.
                    Transform newCoin = Instantiate(CoinPrefabs[i]);
                    var dropOffset = Random.insideUnitSphere;
                    dropOffset.Normalize();
                    var dropDistance = MMMaths.RandomVector3(PrefabDropMinDistance, PrefabDropMaxDistance);
                    // The unit direction is scaled per axis by a random distance. For example,
                    // (0.6, -0.8, 0) times (2.5, 2.2, 0) gives (1.5, -1.76, 0).
                    dropOffset = Vector3.Scale(dropOffset, dropDistance);
                    // Flipping y to positive turns that into (1.5, 1.76, 0), so coins never land
                    // below the drop point.
                    dropOffset.y = Mathf.Abs(dropOffset.y);
                    newCoin.position = pos +  dropOffset;
                }
            }

        }
    }
}
