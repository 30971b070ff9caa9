using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Static registry of pools keyed by prefab name, so two prefabs sharing a name share one pool.
/// </summary>
public class PTPoolManager 
{
    public enum EObjectType { Attackable, Projectile, FX, Count };
    //---------------------------------------------------------------------------------------------
    private static bool 				s_bObjectPoolingEnabled = true;
    private static GameObject 			s_PoolManagerRoot = null;
    private static Dictionary<string, PTPool> s_Pools = new Dictionary<string, PTPool>();
    private static GameObject[]			s_ActiveRoots = null;
    //---------------------------------------------------------------------------------------------
    public static void Init()
    {
        // Init must run before any pool is created, because each pool parents itself under the
        // manager root.
        Flush(); // Nuke any existing data

        // The parent of all the object pools
        s_PoolManagerRoot = new GameObject("[PoolManager]");

        // Various root nodes that simply helps organize the scene by parenting active objects and 
        // not clutter things up too much
        s_ActiveRoots = new GameObject[(int)EObjectType.Count];
        // Indexed by EObjectType, with Count as the array size, so each new type needs its own
        // root here.
        s_ActiveRoots[(int)EObjectType.Attackable] = new GameObject("[Active Attackables]");
        s_ActiveRoots[(int)EObjectType.Projectile] = new GameObject("[Active Projectiles]");
        s_ActiveRoots[(int)EObjectType.FX] = new GameObject("[Active FX]");

        for (int idx = 0; idx < (int)EObjectType.Count; ++idx)
        {
            s_ActiveRoots[idx].transform.SetParent(s_PoolManagerRoot.transform, false);
        }
    }
    //---------------------------------------------------------------------------------------------
    public static void Flush()
    {
        // Destroying the root also removes every pool root, every free instance and the active
        // roots, along with anything allocated under them.
        UnityEngine.Object.Destroy(s_PoolManagerRoot);
        s_PoolManagerRoot = null;
        s_Pools.Clear();
    }
    //---------------------------------------------------------------------------------------------
    public static void InitPool(GameObject prefab, int iCount)
    {
        // Only tops the free count up to iCount and never trims extras. With pooling off the pool
        // is still registered but left empty.
        PTPool p = GetPool(prefab);
        if (s_bObjectPoolingEnabled)
        {
            while (p.GetFreeCount() < iCount)
            {
                p.AddInstance(Vector3.zero);
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    private static PTPool GetPool(GameObject prefab)
    {
        PTPool p = null;
        if (false == s_Pools.TryGetValue(prefab.name, out p))
        {
            // Create the pool if one doesn't exist
            p = new PTPool(prefab, s_PoolManagerRoot);
            s_Pools.Add(prefab.name, p);
        }
        return p;
    }
    //---------------------------------------------------------------------------------------------
    public static void RemovePool(GameObject prefab)
    {
        PTPool p = null;
        // The pool leaves the map before it is cleared. Instances still out are destroyed when
        // returned, because its root is gone.
        if (s_Pools.TryGetValue(prefab.name, out p))
        {
            s_Pools.Remove(prefab.name);
            p.Clear();
        }
    }
    //---------------------------------------------------------------------------------------------
    public static GameObject AllocFromPool(GameObject prefab)
    {
        PTPool theP = GetPool(prefab);
        GameObject go = theP.GetInstance();
        // Every PTPoolable on the object gets its pool set and is then notified, after the
        // instance is already active.
        PTPoolable[] aPoolables = go.GetComponents<PTPoolable>();
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].SetPool(theP);
            aPoolables[i].OnAllocFromPool();
        }

        return go;
    }
    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Allocs from the pool and nests it under the active root for its object type
    /// </summary>
    public static GameObject AllocFromPool(GameObject prefab, EObjectType eType)
    {
        PTPool theP = GetPool(prefab);
        GameObject go = theP.GetInstance();
        // Parenting with worldPositionStays false keeps the local transform, so the object is
        // placed relative to the type's root.
        go.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);

        PTPoolable[] aPoolables = go.GetComponents<PTPoolable>();
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].SetPool(theP);
            aPoolables[i].OnAllocFromPool();
        }

        return go;
    }
    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Allocs from the pool, nests it (taking on the parent's global allocation parameters), and sets the local position and rotation
    /// </summary>
    public static GameObject AllocFromPool(GameObject prefab, Transform parent, Vector3 localPos, Quaternion localRot)
	{
		PTPool theP = GetPool(prefab);
		GameObject go = theP.GetInstance();
		// Set after parenting so the values are local to the given parent.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPos;
		go.transform.localRotation = localRot;
		
        PTPoolable[] aPoolables = go.GetComponents<PTPoolable>();
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].SetPool(theP);
            aPoolables[i].OnAllocFromPool();
        }

        return go;
	}
    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Allocs explosion debris from the pool, nests it under the active root for its object type, and sets its custom additional velocity
    /// </summary>
    public static GameObject AllocExplosionDebisWithCustomAdditionalVelocityFromPool(GameObject prefab, EObjectType eType, Vector3 velocity)
    {
        PTPool theP = GetPool(prefab);
        GameObject go = theP.GetInstance();
        go.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);
        // The prefab must carry an ExplosionDebris component.
        go.GetComponent<ExplosionDebris>().SetCustomAdditionalVelocity(velocity);
        PTPoolable[] aPoolables = go.GetComponents<PTPoolable>();
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].SetPool(theP);
            aPoolables[i].OnAllocFromPool();
        }

        return go;
    }
    //---------------------------------------------------------------------------------------------
    /// <summary>
    /// Allocs from the pool, and nests it (taking on the parent's global allocation parameters)
    /// </summary>
    public static GameObject AllocFromPool(GameObject prefab, EObjectType eType, Vector3 vPos, Quaternion qOrient)
    {
        PTPool theP = GetPool(prefab);
        GameObject go = theP.GetInstance(vPos);
        // Set before parenting with worldPositionStays false, so these values end up local to the
        // type's root; that root sits at the origin unless the manager root is moved.
        go.transform.localPosition = vPos;
        go.transform.localRotation = qOrient;
        go.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);

        PTPoolable[] aPoolables = go.GetComponents<PTPoolable>();
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].SetPool(theP);
            aPoolables[i].OnAllocFromPool();
        }

        return go;
    }
    //---------------------------------------------------------------------------------------------
    public static void ReturnToPool(GameObject inst)
    {
        // Every PTPoolable is told of the return, but only the first one's pool decides where the
        // object goes.
        PTPoolable[] aPoolables = inst.GetComponents<PTPoolable>();
        PTPool thePool = null;
        for (int i = 0; i < aPoolables.Length; ++i)
        {
            aPoolables[i].OnReturnToPool();

            if (i == 0)
            {
                // this code is a hack to allow old code/prefabs/scripts that don't GetPool/SetPool on everything at once.
                thePool = aPoolables[i].GetPool();
                // Falls back to a pool keyed by the instance's own name, creating one if absent,
                // and stores it on the first component.
                if (thePool == null)
                {
                    // hack assumes that the object isn't intentionally clearing its pool
                    thePool = GetPool(inst);
                    aPoolables[i].SetPool(thePool);
                }
            }
        }
        if (thePool != null)
        {
            if (s_bObjectPoolingEnabled)
            {
                try 
                {
                    thePool.ReturnInstance(inst);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // With pooling off, returned objects are destroyed even when they have a pool.
                UnityEngine.Object.Destroy(inst);
            }
            return;
        }
        //if we don't have a pool returned the object, don't do pooling. Does not apply when pooling is turned off.
        UnityEngine.Object.Destroy(inst);
    }
    //---------------------------------------------------------------------------------------------
}
