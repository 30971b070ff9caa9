/*
 * A component that remembers which pool its object came from and offers empty virtual hooks for
 * subclasses. PTPoolManager sets the pool and calls OnAllocFromPool on every such component when
 * allocating, and calls OnReturnToPool when returning the object.
 */
using UnityEngine;

public class PTPoolable : MonoBehaviour
{
    protected PTPool m_Pool = null;
    //---------------------------------------------------------------------------------------------
    public void SetPool(PTPool p)
    {
        m_Pool = p;
    }
    //---------------------------------------------------------------------------------------------
    public PTPool GetPool()
    {
        return m_Pool;
    }
    //---------------------------------------------------------------------------------------------
    public virtual void OnAllocFromPool()
    {
    }
    //---------------------------------------------------------------------------------------------
    public virtual void OnReturnToPool()
    {
    }
}
