/*
 * Lets a pooled clone return itself to the ObjectPool that RegisterPool recorded when the pool
 * created it.
 */
using UnityEngine;

public class ObjectPoolPoolableObject : MonoBehaviour 
{

	public ObjectPool pool;
	
	public void RegisterPool(ObjectPool objectpool) 
	{
		pool = objectpool;
	}
	
	public void PoolObject(GameObject gameobject) 
	{
		pool.PoolObject(gameobject);
	}
}
