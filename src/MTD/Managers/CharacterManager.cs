/*
 * Spawns character view objects from a pool and hands back their view components. It also returns
 * those objects to the pool. Init must run first: it looks up the pool and the object tagged
 * CharacterParent, and every public spawn method reads both. Each spawn method passes one prefab
 * name to the private Spawn, which places the instance under the character parent and resets its
 * local transform, then fetches the matching component from it. Despawn hands objects back under
 * the pool's own transform.
 */
using UnityEngine;
using PathologicalGames;
using MTD.Views;

namespace MTD.Managers
{
    public class CharacterManager : MonoBehaviour
    {
        /// <summary>
        /// Null until Init runs, so spawning or despawning before Init throws.
        /// </summary>
        SpawnPool _characterSpawnPool;

        /// <summary>
        /// Found by tag in Init; FindGameObjectWithTag gives null when no object has the tag, and
        /// every spawn method would then fail on its transform.
        /// </summary>
        GameObject _characterParent;

        /// <summary>
        /// Prefab names the pool looks up by name; each spawn method uses exactly one of them.
        /// </summary>
        public const string EnemyViewPrefab = "EnemyView";
        public const string ElementBossEnemyViewPrefab = "ElementBossEnemyView";
        public const string StandbyEnemyViewPrefab = "StandbyEnemyView";
        public const string StaticStandbyEnemyViewPrefab = "StaticStandbyEnemyView";
        public const string MasterChallengeHeroViewPrefab = "MasterChallengeHeroView";
        public const string StaticStandbyMasterChallengeEnemyViewPrefab = "StaticStandbyMasterChallengeEnemyView";
        public const string PlayerViewPrefab = "PlayerView";
        public const string TreasureChestViewPrefab = "TreasureChestView";
        public const string SalesmanViewPrefab = "SalesmanView";
        public const string BonusmanViewPrefab = "BonusmanView";

        public void Init()
        {
            // The pool is taken from PoolManager.Pools by its name, which must match the pool set
            // up in the scene.
            _characterSpawnPool = PoolManager.Pools["SpawnPool (Character)"];

            _characterParent = GameObject.FindGameObjectWithTag("CharacterParent");

        }

        /// <summary>
        /// The local transform is reset so the instance sits at its parent's origin with no
        /// rotation and unit scale, whatever values it carried before.
        /// </summary>
        GameObject Spawn(string prefabName, Transform parent = null)
        {
            var instance = _characterSpawnPool.Spawn(prefabName, parent).gameObject;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;

            return instance;
        }

        /// <summary>
        /// Overload that spawns by prefab object instead of name, with the same transform reset.
        /// </summary>
        GameObject Spawn(GameObject prefab, Transform parent = null)
        {
            var instance = _characterSpawnPool.Spawn(prefab, parent).gameObject;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;

            return instance;
        }

        /// <summary>
        /// The object is reparented to the pool's transform, with the pool applying the given
        /// delay, so it no longer stays under the character parent.
        /// </summary>
        public void Despawn(GameObject objectInstance, float delay = 0f)
        {
            _characterSpawnPool.Despawn(objectInstance.transform, delay, _characterSpawnPool.transform);
        }

        /// <summary>
        /// GetComponent returns null if the prefab has no EnemyView, so callers get null rather
        /// than an exception.
        /// </summary>
        public EnemyView SpawnEnemyView()
        {
            var gameObject = Spawn(EnemyViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<EnemyView>();
        }
        public MasterChallengeHeroView SpawnMasterChallengeHeroView()
        {
            var gameObject = Spawn(MasterChallengeHeroViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<MasterChallengeHeroView>();
        }
        public ElementBossEnemyView SpawnElementBossEnemyView()
        {
            var gameObject = Spawn(ElementBossEnemyViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<ElementBossEnemyView>();
        }
        public StandbyEnemyView SpawnStandbyEnemyView()
        {
            var gameObject = Spawn(StandbyEnemyViewPrefab, _characterParent.transform);
            
            return gameObject.GetComponent<StandbyEnemyView>();
        }

        public StaticStandbyEnemyView SpawnStaticStandbyEnemyView()
        {
            var gameObject = Spawn(StaticStandbyEnemyViewPrefab, _characterParent.transform);
            
            return gameObject.GetComponent<StaticStandbyEnemyView>();
        }

        public PlayerView SpawnPlayerView()
        {
            var gameObject = Spawn(PlayerViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<PlayerView>();
        }


        public TreasureChestView SpawnTreasureChestView()
        {
            var gameObject = Spawn(TreasureChestViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<TreasureChestView>();
        }

        public SalesmanView SpawnSalesmanView()
        {
            var gameObject = Spawn(SalesmanViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<SalesmanView>();
        }

        public BonusmanView SpawnBonusmanView()
        {
            var gameObject = Spawn(BonusmanViewPrefab, _characterParent.transform);

            return gameObject.GetComponent<BonusmanView>();
        }

        /// <summary>
        /// Follows the same pattern as the other spawn methods, for the static standby master
        /// challenge prefab.
        /// </summary>
        public StaticStandbyMasterChallengeEnemyView StaticStandbyMasterChallengeEnemyView()
        {
            var gameObject = Spawn(StaticStandbyMasterChallengeEnemyViewPrefab, _characterParent.transform);
            
            return gameObject.GetComponent<StaticStandbyMasterChallengeEnemyView>();
        }
    }
}
