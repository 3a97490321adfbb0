/*
 * Recycles prefab instances through a lazily found scene singleton. CreatePool instantiates a
 * fixed number of inactive copies per prefab, keyed by the prefab's instance ID. ReuseObject hands
 * them out round-robin, whether or not the oldest copy is still in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    static PoolManager _poolManager;
    /// <summary>
    /// The first access searches the scene and caches the result. If none exists, this returns null
    /// and the search repeats on the next access.
    /// </summary>
    public static PoolManager poolManager
    {
        get {
            if (!_poolManager) {
                _poolManager = FindObjectOfType(typeof(PoolManager)) as PoolManager;
            }

            return _poolManager;
        }
    }
    
    
    public class poolObjectInstance
    {
        PooledObject pooledObjectScript;
        GameObject gameobject;
        Transform transform;

        /// <summary>
        /// Copies start inactive. Create and ReUse call the PooledObject component unconditionally,
        /// so pooled prefabs need one.
        /// </summary>
        public poolObjectInstance(GameObject g)
        {
            gameobject = g;
            transform = g.transform;

            gameobject.SetActive(false);

            if (gameobject.GetComponent<PooledObject>()) {
                pooledObjectScript = gameobject.GetComponent<PooledObject>();
            }
        }

        public void Create()
        {
            pooledObjectScript.OnCreate();
        }

        public void ReUse(Vector3 position)
        {
            pooledObjectScript.OnReUse();
            transform.position = position;
            gameobject.SetActive(true);
        }
    }

    Dictionary<int, List<poolObjectInstance>> poolDictionary = new Dictionary<int, List<poolObjectInstance>>();

    public void CreatePool(GameObject prefab, int poolSize, Transform parent)
    {
        int poolKey = prefab.GetInstanceID();
        // Repeated calls for an already pooled prefab are ignored, even if they pass a different
        // size or parent.
        if (!poolDictionary.ContainsKey(poolKey)) {
            poolDictionary.Add(poolKey, new List<poolObjectInstance>());
            for (int i = 0; i < poolSize; i++) {
                poolObjectInstance instance = new poolObjectInstance(Instantiate(prefab, parent));
                instance.Create();
                poolDictionary[poolKey].Add(instance);
            }
        }
    }

    public void ReuseObject(GameObject prefab, Vector3 position)
    {
        int poolKey = prefab.GetInstanceID();

        if (poolDictionary.ContainsKey(poolKey)) {
            // The front entry is taken and moved to the back. A pool [A, B, C] reuses A and
            // becomes [B, C, A]. Unknown prefabs are ignored, and an empty pool throws.
            poolObjectInstance instance = poolDictionary[poolKey][0];
            poolDictionary[poolKey].RemoveAt(0);
            poolDictionary[poolKey].Add(instance);
            instance.ReUse(position);
        }
    }
}
