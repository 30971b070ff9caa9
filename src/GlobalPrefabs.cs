/*
 * Keeps an inspector-filled list of named prefabs and hands them out by name, either from
 * PTPoolManager pools or by plain instantiation. Start stores the component in s_Instance, and
 * every static method reads through it, so none may run before Start.
 */
using System;
using UnityEngine;

public class GlobalPrefabs : MonoBehaviour
{
    private static GlobalPrefabs s_Instance = null;

    [Serializable]
    public class GlobalPrefabDef
    {
        public string Name;
        public GameObject Prefab;
        public bool UsePoolManager;
        public int InitialPoolSize;
    }
    public GlobalPrefabDef[] PrefabList;

    public void Start()
    {
        s_Instance = this;
    }

    /// <summary>
    /// Only entries with a prefab, pooling enabled and a size of zero or more get a pool.
    /// </summary>
    public static void InitPools()
    {
        foreach (GlobalPrefabDef pref in s_Instance.PrefabList)
        {
            if ( pref.Prefab != null && pref.UsePoolManager && pref.InitialPoolSize >= 0)
            {
                PTPoolManager.InitPool(pref.Prefab, pref.InitialPoolSize);
            }
        }
    }

    public static GameObject FindByName(string strPrefab)
    {
        GlobalPrefabDef pf = s_Instance.Find(strPrefab);
        if (pf == null)
        {
            return null;
        }
        return pf.Prefab;
    }

    /// <summary>
    /// Unknown names return null. Pooled objects get a local position and rotation, which equal
    /// world values only when the object has no parent.
    /// </summary>
    public static GameObject Instantiate(string strPrefab, Vector3 vPos, Quaternion qRot)
    {
        GlobalPrefabDef pf = s_Instance.Find(strPrefab);
        if (pf == null)
        {
            return null;
        }
        if (pf.UsePoolManager)
        {
            GameObject go = PTPoolManager.AllocFromPool(pf.Prefab);
            go.transform.localRotation = qRot;
            go.transform.localPosition = vPos;
            return go;
        }
        else
        {
            return GameObject.Instantiate(pf.Prefab, vPos, qRot);
        }
    }

    /// <summary>
    /// Linear search by exact name. With duplicate names the first entry wins, and no match returns
    /// null.
    /// </summary>
    private GlobalPrefabDef Find(string strPrefab)
    {
        int iNumPrefabs = PrefabList.Length;
        for (int i = 0; i < iNumPrefabs; ++i)
        {
            if (PrefabList[i].Name == strPrefab)
            {
                return PrefabList[i];
            }
        }
        return null;
    }
}
