/*
 * Keeps one pooled floating health bar per attackable. ActivateBar either refreshes the timer of
 * an existing bar or allocates a new one under m_activeBarParent. Bars remove themselves through
 * RemoveBar.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDFloatingHealthBars : MonoBehaviour
{
    public Transform m_activeBarParent;
    public HUDFloatingHealthBar m_barTemplate;
    
    private List<HUDFloatingHealthBar> m_bars = new List<HUDFloatingHealthBar>();

    public void Awake()
    {
        // The template stays hidden and is only used as the source object passed to AllocFromPool.
        m_barTemplate.gameObject.SetActive(false);
    }

    public void Reset()
    {
        m_bars.Clear();

        // Destroys the children instead of returning them to the pool; the list is cleared first.
        for( int i=0; i<m_activeBarParent.childCount; ++i )
        {
            GameObject.Destroy( m_activeBarParent.GetChild(i).gameObject );
        }
    }

    public void ActivateBar(AttackableObjectReference atkRef)
    {
        if (!atkRef.IsValid() || atkRef.Attackable.IsDead())
        {
            return;
        }

        // Don't show healthbar pips for objects when in combat mode

        if( Game.GetInstance().IsInMeleeMode() )
        {
            return;
        }

        bool bExists = false;

        // Search the enemy pool for it first, so we aren't alloc/returning to pool so much.

        for (int i = 0; i < m_bars.Count; ++i)
        {
            // There is no break, so every matching entry gets its timer reset.
            if (m_bars[i].GetAttackableRef() == atkRef)
            {
                bExists = true;
                m_bars[i].ResetTimer();
            }
        }

        if (!bExists)
        {
            GameObject go = PTPoolManager.AllocFromPool(m_barTemplate.gameObject);
            go.transform.SetParent(m_activeBarParent, false);
            // The scale is reset to one so each pooled copy starts at unit scale under its new
            // parent.
            go.transform.localScale = Vector3.one;

	        HUDFloatingHealthBar bar = go.GetComponent<HUDFloatingHealthBar>();
            bar.Init(this, atkRef);
	        m_bars.Add( bar );
        }
    }

    public void RemoveBar( HUDFloatingHealthBar bar )
    {
        m_bars.Remove( bar );
        PTPoolManager.ReturnToPool( bar.gameObject );
    }
}
