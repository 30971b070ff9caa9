/*
 * Keeps a queue of inactive clones of one prefab, parked under an inactive root object.
 * GetInstance dequeues a clone, or creates one when the queue is empty, then unparents and
 * activates it. ReturnInstance reparents, deactivates and re-enqueues a clone. Clear destroys the
 * free clones and the root, after which returned objects are destroyed instead of pooled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PTPool 
{
    private GameObject m_SourcePrefab;
    private GameObject m_PoolRoot;
    /// <summary>
    /// Used only to number clone names and reset by Clear. The third clone of "Rock" is named "Rock
    /// [Inst #2]".
    /// </summary>
    private int m_iTotalInstantiated;
    private Queue<GameObject> m_Instances = new Queue<GameObject>();
    //---------------------------------------------------------------------------------------------
    public PTPool(GameObject prefab, GameObject poolMgrRoot)
    {
        m_SourcePrefab = prefab;
        m_PoolRoot = new GameObject(string.Format("Pool [{0}]", prefab.name));
        m_PoolRoot.transform.SetParent(poolMgrRoot.transform, false);
        // An inactive root keeps every parked child inactive in the hierarchy, whatever its own
        // active flag.
        m_PoolRoot.SetActive(false);
    }
    //---------------------------------------------------------------------------------------------
    public void Clear()
    {
        // Only free, queued clones are destroyed here; clones handed out earlier stay in the
        // scene.
        while (m_Instances.Count > 0)
        {
            GameObject go = m_Instances.Dequeue();
            Object.Destroy(go);
        }
        m_iTotalInstantiated = 0;
        m_SourcePrefab = null;
        Object.Destroy(m_PoolRoot);// delete the pool root, shouldn't have any children left
        m_PoolRoot = null;
    }
    //---------------------------------------------------------------------------------------------
    public GameObject GetPrefab()
    {
        return m_SourcePrefab;
    }
    //---------------------------------------------------------------------------------------------
    public int GetFreeCount()
    {
        return m_Instances.Count;
    }
    //---------------------------------------------------------------------------------------------
    public void AddInstance(Vector3 vPos)
    {
        // vPos becomes the local position under the pool root. GetInstance later unparents with
        // worldPositionStays false, so a freshly created clone ends up at vPos in world space.
        GameObject kInst = GameObject.Instantiate(m_SourcePrefab, vPos, Quaternion.identity);
        kInst.name = string.Format("{0} [Inst #{1}]", m_SourcePrefab.name, m_iTotalInstantiated);
        kInst.transform.SetParent(m_PoolRoot.transform, false);
        kInst.SetActive(false);
        m_Instances.Enqueue(kInst);
        // The counter is incremented after naming, so numbering starts at #0.
        ++m_iTotalInstantiated;
    }
    //---------------------------------------------------------------------------------------------
    public void AddInstance()
    {
        GameObject kInst = GameObject.Instantiate(m_SourcePrefab);
        kInst.name = string.Format("{0} [Inst #{1}]", m_SourcePrefab.name, m_iTotalInstantiated);
        kInst.transform.SetParent(m_PoolRoot.transform, false);
        kInst.SetActive(false);
        m_Instances.Enqueue(kInst);
        ++m_iTotalInstantiated;
    }
    //---------------------------------------------------------------------------------------------
    public GameObject GetInstance(Vector3 vPos)
    {
        // The pool grows on demand: an empty queue creates one clone, which is dequeued at once. A
        // reused clone keeps its old transform values, because vPos is only applied on creation.
        if (m_Instances.Count == 0)
        {
            AddInstance(vPos);
        }
        GameObject go = m_Instances.Dequeue();
        go.transform.SetParent(null, false); // unparent so we don't inadvertantly disable a parent while it's in the free pool
        go.SetActive(true);
        return go;
    }
    //---------------------------------------------------------------------------------------------
    public GameObject GetInstance()
    {
        if (m_Instances.Count == 0)
        {
            AddInstance();
        }
        GameObject go = m_Instances.Dequeue();
        go.transform.SetParent(null, false); // unparent so we don't inadvertantly disable a parent while it's in the free pool
        go.SetActive(true);
        return go;
    }
    //---------------------------------------------------------------------------------------------
    public void ReturnInstance(GameObject inst)
    {
        // After Clear the root is null, so returned objects are destroyed rather than pooled.
        if (null == inst) { return; }
        if (m_PoolRoot == null)
        {
            Object.Destroy(inst);
        }
        else if (inst.transform.parent != m_PoolRoot.transform) // ignore pooled objects
        {
			// This is reached only for objects not already under the pool root, so returning a
			// free clone twice does not enqueue it twice.
			inst.transform.SetParent(m_PoolRoot.transform, false);
			inst.SetActive(false);
            m_Instances.Enqueue(inst);
        }
    }
    //---------------------------------------------------------------------------------------------
}
