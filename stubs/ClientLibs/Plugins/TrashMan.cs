// Replacement of the TrashMan object pool: small working replacement with the members that the
// client scripts call. spawn hands out a despawned copy of the prefab if there is one, else a new
// copy (Object.Instantiate), unparented and active; despawn deactivates a copy and parks it under
// the pool's hidden object for reuse (an object that the pool did not make is destroyed).
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    private static TrashMan instance;
    private readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    private static TrashMan Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("[TrashMan]").AddComponent<TrashMan>();
            }
            return instance;
        }
    }

    public static GameObject spawn(GameObject prefab)
    {
        TrashMan pool = Instance;
        GameObject go = null;
        if (pool.pools.TryGetValue(prefab, out Stack<GameObject> free))
        {
            while (go == null && free.Count > 0)
            {
                go = free.Pop();
            }
        }
        if (go == null)
        {
            go = Instantiate(prefab);
            pool.prefabOf[go] = prefab;
        }
        go.transform.SetParent(null);
        go.SetActive(true);
        return go;
    }

    public static void despawn(GameObject go)
    {
        TrashMan pool = Instance;
        if (!pool.prefabOf.TryGetValue(go, out GameObject prefab))
        {
            Destroy(go);
            return;
        }
        if (!pool.pools.TryGetValue(prefab, out Stack<GameObject> free))
        {
            pool.pools[prefab] = free = new Stack<GameObject>();
        }
        if (!free.Contains(go))
        {
            go.SetActive(false);
            go.transform.SetParent(pool.transform);
            free.Push(go);
        }
    }
}
