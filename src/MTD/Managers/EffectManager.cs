/*
 * Spawns effect objects from the tower-effect pool and returns them to it. Effects include tower
 * and enemy attacks, tower, enemy and player skill effects, and one-off visual effects. Init must
 * run first to find the pool and the object tagged EffectParent. The attack and skill spawners
 * move the caller's fire point to an offset read from the spawned component, with x mirrored when
 * flip is set, and then copy the fire point's world position and rotation onto the effect. One-off
 * effects despawn through an EffectAnimator callback when the prefab has one, and otherwise after
 * a fixed 0.4 second delay.
 */
using UnityEngine;
using PathologicalGames;

namespace MTD.Managers
{
    public class EffectManager : MonoBehaviour
    {
        public delegate void Callback();

        GameObject _effectParent;

        SpawnPool _effectSpawnPool;

        public void Init()
        {
            _effectParent = GameObject.FindGameObjectWithTag("EffectParent");
            // Both fields stay null until Init runs, and every spawn method uses them.
            _effectSpawnPool = PoolManager.Pools["SpawnPool (TowerEffect)"];
        }

        /// <summary>
        /// Resets the local transform so each instance starts at its parent's origin with no
        /// rotation and unit scale, whatever values it carried before.
        /// </summary>
        GameObject Spawn(string prefabName, Transform parent = null)
        {
            var instance = _effectSpawnPool.Spawn(prefabName, parent).gameObject;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;

            return instance;
        }

        GameObject Spawn(GameObject prefab, Transform parent = null)
        {
            var instance = _effectSpawnPool.Spawn(prefab, parent).gameObject;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;

            return instance;
        }

        public void Despawn(GameObject objectInstance, float delay = 0f)
        {
            // The pool's own transform becomes the parent, so despawned effects leave the effect
            // parent or any object they were attached to.
            _effectSpawnPool.Despawn(objectInstance.transform, delay, _effectSpawnPool.transform);
        }

        public TowerAttack SpawnTowerAttack(string towerAttackPrefabName, Transform firePoint, bool flip, bool isBack)
        {
            var gameObject = Spawn(towerAttackPrefabName, _effectParent.transform);
            var towerAttack = gameObject.GetComponent<TowerAttack>();


            // isBack picks the back offset instead of the front one. With flip set, an offset of
            // (0.5, 1, 0) becomes (-0.5, 1, 0).
            if(isBack)
            {
                // This writes to the caller's fire point, so the transform keeps the new local
                // position after the method returns.
                firePoint.localPosition = flip ? new Vector3(-towerAttack.FirePointOffsetBack.x, towerAttack.FirePointOffsetBack.y, towerAttack.FirePointOffsetBack.z) : towerAttack.FirePointOffsetBack;
            }
            else
            { 
                firePoint.localPosition = flip ? new Vector3(-towerAttack.FirePointOffset.x, towerAttack.FirePointOffset.y, towerAttack.FirePointOffset.z) : towerAttack.FirePointOffset;
            }
            // This runs after the fire point moves, so the effect takes the offset position. The
            // effect stays parented to the effect parent, so it does not follow the fire point
            // afterwards.
            gameObject.transform.position = firePoint.position;
            gameObject.transform.rotation = firePoint.rotation;        

            return towerAttack;
        }

        /// <summary>
        /// Same placement steps as SpawnTowerAttack, using the offsets on TowerSkillEffect.
        /// </summary>
        public TowerSkillEffect SpawnTowerSkill(string towerSkillPrefabName, Transform firePoint, bool flip, bool isBack)
        {
            var gameObject = Spawn(towerSkillPrefabName, _effectParent.transform);
            var towerSkill = gameObject.GetComponent<TowerSkillEffect>();

            if(isBack)
            {
                firePoint.localPosition = flip ? new Vector3(-towerSkill.FirePointOffsetBack.x, towerSkill.FirePointOffsetBack.y, towerSkill.FirePointOffsetBack.z) : towerSkill.FirePointOffsetBack;
            }
            else
            { 
                firePoint.localPosition = flip ? new Vector3(-towerSkill.FirePointOffset.x, towerSkill.FirePointOffset.y, towerSkill.FirePointOffset.z) : towerSkill.FirePointOffset;
            }
            gameObject.transform.position = firePoint.position;
            gameObject.transform.rotation = firePoint.rotation; 

            return towerSkill;
        }

        /// <summary>
        /// Enemy attacks have only a front offset, so there is no isBack choice here.
        /// </summary>
        public EnemyAttack SpawnEnemyAttack(string enemyAttackPrefabName, Transform firePoint, bool flip)
        {
            var gameObject = Spawn(enemyAttackPrefabName, _effectParent.transform);
            var enemyAttack = gameObject.GetComponent<EnemyAttack>();

            firePoint.localPosition = flip ? new Vector3(-enemyAttack.FirePointOffset.x, enemyAttack.FirePointOffset.y, enemyAttack.FirePointOffset.z) : enemyAttack.FirePointOffset;

            gameObject.transform.position = firePoint.position;
            gameObject.transform.rotation = firePoint.rotation;

            return gameObject.GetComponent<EnemyAttack>();
        }

        public EnemySkillEffect SpawnEnemySkill(string enemySkillPrefabName, Transform firePoint, bool flip)
        {
            var gameObject = Spawn(enemySkillPrefabName, _effectParent.transform);
            var enemySkill = gameObject.GetComponent<EnemySkillEffect>();

            firePoint.localPosition = flip ? new Vector3(-enemySkill.FirePointOffset.x, enemySkill.FirePointOffset.y, enemySkill.FirePointOffset.z) : enemySkill.FirePointOffset;

            gameObject.transform.position = firePoint.position;
            gameObject.transform.rotation = firePoint.rotation;

            return gameObject.GetComponent<EnemySkillEffect>();
        }

        /// <summary>
        /// Placed straight at a world position without a fire point. Nothing here despawns it, so
        /// the caller must call Despawn.
        /// </summary>
        public PlayerSkillEffect SpawnPlayerSkill(string playerSkillPrefabName, Vector3 worldPosition)
        {
            var gameObject = Spawn(playerSkillPrefabName, _effectParent.transform);
            gameObject.transform.position = worldPosition;
            return gameObject.GetComponent<PlayerSkillEffect>();
        }

        /// <summary>
        /// The prefab name is fixed, and despawning happens only through the EffectAnimator
        /// callback. Unlike SpawnEffect, there is no timed despawn when no animator is found.
        /// </summary>
        public void SpawnCannotCastSkillEffect(Vector3 worldPosition)
        {
            GameObject effectGameObject = Spawn("CannotCastSkill", _effectParent.transform);
            effectGameObject.transform.position = worldPosition;
            effectGameObject.transform.localScale = Vector3.one;

            var effectAnimator = effectGameObject.GetComponentInChildren<EffectAnimator>();
            if (effectAnimator != null)
            {
                // The lambda captures this instance, so when EffectAnimator invokes it, this very
                // object is despawned with no delay.
                effectGameObject.GetComponentInChildren<EffectAnimator>().Init(() =>
                {
                    Despawn(effectGameObject, 0f);
                });
            }
        }

        public void SpawnEffect(GameObject effectPrefab, Vector3 worldPosition, int sortingOrder = -1)
        {
            GameObject effectGameObject = Spawn(effectPrefab, _effectParent.transform);

            effectGameObject.transform.position = worldPosition;
            effectGameObject.transform.localScale = Vector3.one;

            // A negative sortingOrder, the default, leaves the renderer's order as the prefab set
            // it. Only the first Renderer found in the hierarchy is changed.
            if(sortingOrder >= 0)
            {
                var renderer = effectGameObject.GetComponentInChildren<Renderer>();
                if(renderer != null)
                {
                    renderer.sortingOrder = sortingOrder;
                }
            }

            var effectAnimator = effectGameObject.GetComponentInChildren<EffectAnimator>();
            if (effectAnimator != null)
            {
                effectGameObject.GetComponentInChildren<EffectAnimator>().Init(() =>
                    {
                        Despawn(effectGameObject, 0f);
                    });
            }
            else
            { 
                // With no EffectAnimator to report the end, the effect is despawned after a fixed
                // 0.4 seconds.
                Despawn(effectGameObject, 0.4f);
            }

        }

        /// <summary>
        /// Attaches the effect to the given parent at a local offset, so it moves with that parent.
        /// With autoDespawn false the caller owns the returned instance and must despawn it.
        /// </summary>
        public GameObject SpawnEffect(GameObject effectPrefab, Transform parernt, Vector3 offsetPosition, bool autoDespawn = true)
        {
            GameObject effectGameObject = Spawn(effectPrefab, parernt.transform);

            effectGameObject.transform.localPosition = offsetPosition;
            effectGameObject.transform.localScale = Vector3.one;

            var effectAnimator = effectGameObject.GetComponentInChildren<EffectAnimator>();

            if (autoDespawn)
            {
                if (effectAnimator != null)
                {
                    effectGameObject.GetComponentInChildren<EffectAnimator>().Init(() =>
                    {
                        Despawn(effectGameObject, 0f);
                    });
                }
                else
                {
                    Despawn(effectGameObject, 0.4f);
                }
            }
            return effectGameObject;
        }

        /// <summary>
        /// Name-based version of the parented overload that always auto-despawns and returns
        /// nothing.
        /// </summary>
        public void SpawnEffect(string effectPrefabName, Transform parernt, Vector3 offsetPosition)
        {
            GameObject effectGameObject = Spawn(effectPrefabName, parernt.transform);

            effectGameObject.transform.localPosition = offsetPosition;
            effectGameObject.transform.localScale = Vector3.one;

            var effectAnimator = effectGameObject.GetComponentInChildren<EffectAnimator>();
            if (effectAnimator != null)
            {
                effectGameObject.GetComponentInChildren<EffectAnimator>().Init(() =>
                    {
                        Despawn(effectGameObject, 0f);
                    });
            }
            else
            {
                Despawn(effectGameObject, 0.4f);
            }

        }
    }
}
