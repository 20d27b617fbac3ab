using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object Pool helps to keep the game objects in pool and use them for the game later.
/// It reduces the garbage collector work load after the gameObject instances are destroied.
/// With object pool, the instances are inactivated and saved into the pool after use.
/// And when we need the same game object in the game, we get them from the pool and use them directly.
/// It saves the memory stuffs and loading from resources.
/// </summary>
public class ObjectPool : MonoBehaviour {
	/// <summary>
	/// Created on first use of Instance and kept across scene loads, so pooled objects outlive the
	/// scene that pooled them.
	/// </summary>
	private static ObjectPool sInstance;

	private SortedDictionary<string, LinkedList<GameObject>> objectPools = new SortedDictionary<string, LinkedList<GameObject>>();

	public static ObjectPool Instance 
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("ObjectPool");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<ObjectPool>();
			}

			return sInstance;
		}
	}

	void Awake()
	{
		Application.lowMemory += OnLowMemory;
	}

	public void PreloadObjects(string resPath, int count)
	{
		LinkedList<GameObject> objectPool;
		if (!objectPools.TryGetValue(resPath, out objectPool))
		{
			objectPool = new LinkedList<GameObject>();
			objectPools.Add(resPath, objectPool);
		}
		
		// Starts at the current pool size, so this only tops the pool up to count; a pool already
		// holding count or more gets nothing new.
		for (int i=objectPool.Count; i<count; i++)
		{
			GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(resPath), transform);
			go.SetActive(false);
			objectPool.AddLast(go);
		}
	}
	
	public GameObject GetObject(string resPath)
	{
		LinkedList<GameObject> objectPool;
		if (!objectPools.TryGetValue(resPath, out objectPool))
		{
			objectPool = new LinkedList<GameObject>();
			objectPools.Add(resPath, objectPool);
		}

		// Reuses the most recently recycled object first. Neither this nor RecycleObject changes
		// the active state, so callers set it themselves.
		if (objectPool.Count > 0)
		{
			LinkedListNode<GameObject> last = objectPool.Last;
			objectPool.RemoveLast();
			return last.Value;
		}

		// An empty pool falls back to a fresh instance parented under the pool.
		return GameObject.Instantiate(Resources.Load<GameObject>(resPath), transform);
	}

	public void RecycleObject(string key, GameObject obj)
	{
		LinkedList<GameObject> objectPool;
		if (!objectPools.TryGetValue(key, out objectPool))
		{
			objectPool = new LinkedList<GameObject>();
			objectPools.Add(key, objectPool);
		}

		objectPool.AddLast(obj);
		obj.transform.SetParent(transform);
	}

	/// <summary>
	/// Destroys every pooled instance and drops all keys; objects currently handed out are not in
	/// any pool and are left alone.
	/// </summary>
	void OnLowMemory()
	{
		foreach( KeyValuePair<string, LinkedList<GameObject>> pair in objectPools)
		{
			foreach (GameObject go in pair.Value)
			{
				GameObject.Destroy(go);
			}
			pair.Value.Clear();
		}
		objectPools.Clear();
	}
}
