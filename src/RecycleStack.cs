/*
 * A pool of instances of one prefab. RetrieveOrCreate hands back a pooled instance (skipping any
 * that were destroyed while pooled, e.g. with a parent) or instantiates a new one, active or not
 * as asked. Recycle deactivates an instance and keeps it for reuse; recycling an instance that is
 * already pooled only deactivates it again, so it is never handed out twice. Recycle leaves the
 * parent alone: callers such as UI_HUD.ClearPopups walk a parent's children while recycling.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecycleStack
{
    private readonly Stack<GameObject> pool = new Stack<GameObject>();
    private readonly HashSet<int> pooledIDs = new HashSet<int>();

    public GameObject RetrieveOrCreate(GameObject _prefab, bool _activate)
    {
        while (pool.Count > 0)
        {
            GameObject pooled = pool.Pop();
            pooledIDs.Remove(pooled.GetInstanceID());

            // Destroyed while it sat in the pool
            if (pooled == null)
            {
                continue;
            }

            if (_activate)
            {
                pooled.SetActive(true);
            }

            return pooled;
        }

        GameObject created = Object.Instantiate(_prefab);

        if (created.activeSelf != _activate)
        {
            created.SetActive(_activate);
        }

        return created;
    }

    public void Recycle(GameObject _obj)
    {
        if (_obj == null)
        {
            return;
        }

        _obj.SetActive(false);

        if (pooledIDs.Add(_obj.GetInstanceID()))
        {
            pool.Push(_obj);
        }
    }
}
