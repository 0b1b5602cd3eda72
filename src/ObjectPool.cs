/*
 * Keeps reusable inactive copies of each prefab under a child container object. Start fills one
 * list per prefab. GetObjectForType hands out and activates a stored copy, or instantiates a new
 * one. PoolObject deactivates an object and puts it back. Prefab and object are matched by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
    public LordeNorGameCharacter gameCharacterOwning;
	public GameObject[] objectPrefabs;
	public List<GameObject>[] pooledObjects;
	public int[] amountToBuffer;
	public int defaultBufferAmount = 3;
	protected GameObject containerObject;

	void Awake() 
	{
	}
	
	void Start () 
	{
		containerObject = new GameObject("PoolingResources");
		containerObject.transform.SetParent(gameObject.transform);

		pooledObjects = new List<GameObject>[objectPrefabs.Length];

		// Buffer sizes are read by index, with defaultBufferAmount as the fallback. For example,
		// three prefabs with amountToBuffer {5} get 5, 3 and 3 copies.
		int i = 0;
		foreach (GameObject objectPrefab in objectPrefabs) 
		{
			pooledObjects[i] = new List<GameObject>();

			int bufferAmount;
			
			if (i < amountToBuffer.Length) 
			{
				bufferAmount = amountToBuffer[i];
			} else 
			{
				bufferAmount = defaultBufferAmount;
			}

			for (int n = 0; n < bufferAmount; n++) 
			{
				// Deactivating the prefab first makes each clone start inactive, so its Awake
				// waits until it is handed out.
				objectPrefab.SetActive(false);
				GameObject clone = Instantiate(objectPrefab);
				clone.SetActive(false);

				ObjectPoolPoolableObject pObject = clone.AddComponent<ObjectPoolPoolableObject>();
				pObject.RegisterPool(this);

				// Instantiate adds "(Clone)" to the name, so it is reset to match the prefab name
				// that the lookups compare against.
				clone.name = objectPrefab.name;
				PoolObject(clone);

                PoolableObjectRegister poolObject = clone.GetComponent<PoolableObjectRegister>();
                if (poolObject != null)
                {
                    poolObject.PoolableInstantiated(gameCharacterOwning);
                }
            }

			i++;
		}
	}
	
	/// <summary>
	/// Returns null for an unknown name, or for an empty pool when onlyPooled is true. Extra
	/// instances are handed out active like pooled ones, but get no ObjectPoolPoolableObject.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled) 
	{
		for (int i = 0; i < objectPrefabs.Length; i++) 
		{
			GameObject prefab = objectPrefabs[i];
			if (prefab.name == objectType) 
            {
				if (pooledObjects[i].Count > 0) 
                {
					GameObject pooledObject = pooledObjects[i][0];
					pooledObjects[i].RemoveAt(0);
					pooledObject.transform.parent = null;
					pooledObject.SetActive(true);
					
					return pooledObject;
				} 
                else if (!onlyPooled) 
                {
					GameObject clone = GameObject.Instantiate(objectPrefabs[i]);

				    PoolableObjectRegister poolObject = clone.GetComponent<PoolableObjectRegister>();
				    if (poolObject != null)
				    {
				        poolObject.PoolableInstantiated(gameCharacterOwning);
				    }

                    clone.SetActive(true);
                    return clone;
				}
				// A matching prefab with an empty pool and onlyPooled set ends the search and
				// returns null.
				break;
			}
		}
		return null;
	}

	public void PoolObject(GameObject obj) 
	{
		for (int i = 0; i < objectPrefabs.Length; i++) 
		{
			if (objectPrefabs[i].name == obj.name) 
			{
				// An object whose name matches no prefab is left active and is not pooled.
				obj.SetActive(false);
				obj.transform.parent = containerObject.transform;
				pooledObjects[i].Add(obj);
				return;
			}
		}
	}
}
