/*
 * A pooled crate dropped by a killed enemy and stepped through three states by Update. Spawn
 * stores the item, starts the crate at half the enemy's height, picks a landing spot on the ground
 * ahead along the player's spline and registers with LootCrateManager. Spawning arcs the crate to
 * that spot over one second; Waiting collects it when the player is within 10 units on the ground
 * plane, after 8 seconds, or once the level is ending; Collecting flies it to the player over half
 * a second, then unregisters it and returns it to the pool. Collect, also reached by tapping,
 * hands the item to ScoreData.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------
//	A class for loot crates that spawn from killed enemies
//-----------------------------------------------------------------------
public class LootCrate : PTPoolable
{
    //-------------------------------------------------------------------
    enum EState
    {
        Spawning,
        Waiting,
        Collecting
    }

    //-------------------------------------------------------------------
    public void Spawn(InventoryItem itm, AttackableObject spawnedBy)
    {
        m_Contents = itm;
        m_vSrcPos = spawnedBy.gameObject.transform.position;
        m_vSrcPos.y += spawnedBy.ApproxHeight * 0.5f;
        gameObject.transform.position = m_vSrcPos;
        m_vDstPos = FindLootCrateLandingPos(m_vSrcPos);
        // m_fLerp counts down from 1 to 0; with Lerp(dst, src, t), 1 means at the source and 0 at
        // the destination.
        m_fLerp = 1.0f;
        m_eState = EState.Spawning;

        PTAudio.GetInstance().Play("Player_LootDrop", Vector3.zero, 1, false, transform);
        // Registered so taps can collect it; Update unregisters it when the collect flight ends.
        LootCrateManager.Add(this);
    }

    //-------------------------------------------------------------------
    void Update()
    {
        float fTimeStep = Time.deltaTime;
        Player p = Game.GetInstance().GetPlayer();
        switch (m_eState)
        {
            case EState.Spawning:
            {
                // Falling at 1 per second makes the spawn flight last one second.
                m_fLerp = Mathf.Max(0.0f, m_fLerp - fTimeStep);
                if (m_fLerp <= 0.0f)
                {
                    m_eState = EState.Waiting;
                    m_fWaitTimer = 0;
                }

                Vector3 vPos = Vector3.Lerp(m_vDstPos, m_vSrcPos, m_fLerp);

                // Adds an arc: sin(pi*t) is 0 at both ends and 1 at t = 0.5, so halfway the crate
                // is 4 units above the straight path.
                vPos.y += Mathf.Sin(m_fLerp * (Mathf.PI)) * m_fHeight;

                gameObject.transform.localPosition = vPos;
            }
            break;

            case EState.Waiting:
            {
                // Flattened so only distance on the ground plane counts toward the pickup radius.
                Vector3 vPos = p.GetPosition() - m_vDstPos;
                vPos.y = 0.0f;
                m_fWaitTimer += fTimeStep;
                // An ending level forces collection so no item is left lying uncollected.
                bool timeOut = Game.GetInstance().GetLevelManager().IsLevelEnding();
                timeOut |= (m_fWaitTimer > k_fMaxWaitTime);
                if (vPos.magnitude < k_fCollectRadius || timeOut)
                {
                    // Collect switches the state, so this fires once.
                    Collect();
                }
            }
            break;

            case EState.Collecting:
            {
                // Source and target are read again each frame, so the crate homes in on a moving
                // player and reaches them exactly when m_fLerp hits 0.
                m_vSrcPos = gameObject.transform.position;
                m_vDstPos = p.GetPosition();
                m_vDstPos.y += p.ApproxHeight * 0.5f;

                // Double speed makes the collect flight half a second.
                m_fLerp = Mathf.Max(0.0f, m_fLerp - fTimeStep * 2.0f);
                Vector3 vPos = Vector3.Lerp(m_vDstPos, m_vSrcPos,
                    PTMath.EaseIn(m_fLerp));

                gameObject.transform.localPosition = vPos;

                if (m_fLerp <= 0.0f)
                {
                    // Unregistered before going back to the pool, so a pooled crate is never
                    // offered to tap checks.
                    LootCrateManager.Remove(this);
                    PTPoolManager.ReturnToPool(gameObject);
                }
            }
            break;
        }

        // Spin Around Himself:
        m_fRotation += fTimeStep * k_fRotSpeed;
        // The optional mesh is a child that spins at 120 degrees per second, one turn every 3
        // seconds, while the crate itself does not rotate.
        if (m_CrateMesh != null)
        {
            m_CrateMesh.transform.localRotation = Quaternion.Euler(0, m_fRotation, 0);
        }
    }

    //-------------------------------------------------------------------
    public bool IsActive()
    {
        // Collecting crates report inactive so a tap cannot collect them twice.
        return (m_eState == EState.Spawning || m_eState == EState.Waiting);
    }

    //-------------------------------------------------------------------
    public void Collect()
    {
        m_fLerp = 1.0f;
        m_eState = EState.Collecting;

        PTAudio.GetInstance().Play("Player_CollectLoot", Vector3.zero, 1, false, transform);

        // Cleared after being added so the item cannot be scored twice.
        if (m_Contents != null)
        {
            ScoreData sd = ScoreData.GetInstance();
            sd.AddLootItem(m_Contents);
            m_Contents = null;
        }
    }

    //-------------------------------------------------------------------
    override public void OnAllocFromPool()
    {
        // Do Nothing
    }

    //-------------------------------------------------------------------
    override public void OnReturnToPool()
    {
        // Do Nothing
    }

    //-------------------------------------------------------------------
    private Vector3 FindLootCrateLandingPos(Vector3 vSpawnPos)
    {
        //
        // Try to find an appropriate landing spot for the crate so that it lands
        // just ahead of the player on the ground.
        //
        // Basically we want to place it somewhere ahead of the player,
        // but if that's not possible, we're just going to drop it at its
        // spawn point.
        //

        //
        // Move forwards along the spline until we get ahead of the enemy
        //
        Player p = Game.GetInstance().GetPlayer();
        // Samples start 8 units ahead of the player's spline distance and step 3 units, so the 10
        // samples cover 8 to 35 units ahead, keeping the one closest in 3D to the spawn point.
        float fPlayerDist = p.GetSplineTracker().GetDistance();
        GameSpline spline = p.GetSpline();
        const int kLerpingIterations = 10;
        const float kForwardDist = 4 * 2f;
        const float kNextSplineStep = 4 * 0.75f;
        const float kClampDist = 3f;
        float fForwardDist = fPlayerDist + kForwardDist;
        float fBestSplineDistSqr = float.MaxValue;
        Vector3 vSplineBestPos = Vector3.zero;

        for (int i = 0; i < kLerpingIterations; i++)
        {
            // Sample the spline forward of the player
            GameSplineSample ss = spline.SampleAtDistance(fForwardDist);

            // How good is this place to try and land?
            float fDistSqr = (ss.vPos - vSpawnPos).sqrMagnitude;
            if (fDistSqr < fBestSplineDistSqr)
            {
                fBestSplineDistSqr = fDistSqr;
                vSplineBestPos = ss.vPos;
            }

            // Sample the next spline step
            fForwardDist += kNextSplineStep;
        }

        //
        // Clamp the landing spot towards the ground pos this object was spawned at,
        // if we can.
        //
        vSpawnPos.y = 0.0f;
        // Heights are zeroed so the clamp works on the ground plane only.
        vSplineBestPos.y = 0.0f;
        Vector3 vDiff = vSpawnPos - vSplineBestPos;
        float fClampDist = vDiff.magnitude;
        // A spline point 10 units from the spawn spot becomes a landing spot 3 units from that
        // point toward the enemy; within 3 units, the spawn spot itself is used.
        if (fClampDist > kClampDist)
        {
            vSplineBestPos += vDiff.normalized * kClampDist;
        }
        else
        {
            vSplineBestPos = vSpawnPos;
        }

        //
        // Find somewhere on the ground close to the desired landing area.
        //
        vSplineBestPos.y = p.GetPosition().y + 15;

        RaycastHit hit;
        // Casts down 30 units from 15 above the player's height, so only static ground within 15
        // units above or below the player is found.
        if (Physics.Raycast(vSplineBestPos, -Vector3.up, out hit, 30, LayerHelper.StaticEnvLayerMask()))
        {
            return hit.point;
        }

        //
        // Failed, fall back to the origin.
        //
        return Vector3.zero;
    }

    //-------------------------------------------------------------------
    // Member Data:
    private float                               m_fHeight = 4.0f;
    /// <summary>
    /// Spun by Update when assigned.
    /// </summary>
    public GameObject                           m_CrateMesh;

    /// <summary>
    /// Pooling does nothing on allocation, so Spawn must set the state and m_fLerp each time.
    /// </summary>
    EState                                      m_eState;
    Vector3                                     m_vSrcPos;
    Vector3                                     m_vDstPos;
    float                                       m_fLerp = 1.0f;
    float                                       m_fRotation = 0.0f;
    /// <summary>
    /// Reset only when the crate enters Waiting.
    /// </summary>
    float                                       m_fWaitTimer = 0.0f;
    InventoryItem                               m_Contents;

    //-------------------------------------------------------------------
    // Constants
    const float                                 k_fRotSpeed = 120.0f;
    const float                                 k_fCollectRadius = 10.0f;
    /// <summary>
    /// Seconds a landed crate waits before collecting itself.
    /// </summary>
    const float                                 k_fMaxWaitTime = 8.0f;
}
