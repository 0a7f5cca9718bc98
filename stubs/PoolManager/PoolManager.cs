// Stand-in for PoolManager (Path-o-logical Games, namespace PathologicalGames): named pools of
// prefab instances. Spawn reuses a despawned instance of the prefab or makes a new one; Despawn
// (after a delay in scaled time) deactivates the instance and parks it under the given parent.
// Set-up (the scene's part): PoolManager.Pools.Create("SpawnPool (Character)").AddPrefab(prefab)
// for each prefab, kept inactive, that the game spawns by name.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get { return _pools[key]; }
		}

		/// <summary>Makes the pool's GameObject; a pool of the same name made before is replaced.</summary>
		public SpawnPool Create(string poolName)
		{
			SpawnPool pool = new GameObject(poolName).AddComponent<SpawnPool>();
			_pools[poolName] = pool;
			return pool;
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
		readonly Dictionary<GameObject, Stack<Transform>> _despawned = new Dictionary<GameObject, Stack<Transform>>();
		readonly Dictionary<Transform, GameObject> _prefabOf = new Dictionary<Transform, GameObject>();

		public void AddPrefab(GameObject prefab)
		{
			_prefabs[prefab.name] = prefab;
		}

		public Transform Spawn(string prefabName, Transform parent)
		{
			return Spawn(_prefabs[prefabName], parent);
		}

		public Transform Spawn(GameObject prefab, Transform parent)
		{
			if (!_despawned.TryGetValue(prefab, out Stack<Transform> free))
			{
				free = _despawned[prefab] = new Stack<Transform>();
			}
			Transform instance;
			do
			{
				instance = free.Count > 0 ? free.Pop() : null;
			}
			while (free.Count > 0 && instance == null);
			if (instance == null)
			{
				instance = Instantiate(prefab).transform;
				_prefabOf[instance] = prefab;
			}
			instance.SetParent(parent, false);
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance, float seconds, Transform parent)
		{
			if (seconds > 0f)
			{
				StartCoroutine(DespawnLater(instance, seconds, parent));
				return;
			}
			instance.gameObject.SetActive(false);
			instance.SetParent(parent, false);
			_despawned[_prefabOf[instance]].Push(instance);
		}

		IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
		{
			yield return new WaitForSeconds(seconds);
			Despawn(instance, 0f, parent);
		}
	}
}
