// Replacement of the PathologicalGames pooling package (not the original): the pools that the game's scripts call.
// Despawning puts an instance back in its pool: it is deactivated after the given delay.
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
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				if (!pools.TryGetValue(poolName, out SpawnPool pool) || pool == null)
				{
					GameObject go = new GameObject(poolName + "Pool");
					Object.DontDestroyOnLoad(go);
					pool = go.AddComponent<SpawnPool>();
					pools[poolName] = pool;
				}
				return pool;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public void Despawn(Transform instance, float seconds)
		{
			StartCoroutine(DespawnLater(instance, seconds));
		}

		IEnumerator DespawnLater(Transform instance, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			if (instance == null) yield break;
			instance.SetParent(transform, false);
			instance.gameObject.SetActive(false);
		}
	}
}
