/*
 * Breaks a piece of scenery apart when it is killed or triggered. Start shows the intact mesh and
 * hides the chunks and the leave-behind mesh. With dissolving on, it also records every renderer
 * under the chunks object with a random lifetime. Trigger swaps the intact mesh for the chunks,
 * picks a damage clip by damage type, spawns each explosion prefab and sets the flag Update waits
 * for. Update then ages the chunks, dissolves each one over its last second and hides it,
 * disabling the component and the chunks once none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackableSceneryItem : AttackableObject
{
    [SerializeField]
    private GameObject m_SwapMesh;
    [SerializeField]
    private GameObject m_LeaveBehindMesh;
    [SerializeField]
    private GameObject m_ChunksPrefab;

    [SerializeField]
    private AnimationClip[] m_DefaultDamageAnimClips;
    [SerializeField]
    private AnimationClip[] m_HeavyDamageAnimClips;
 
 
    [SerializeField]
    private bool m_dissolveChunks;
    [SerializeField]
    private float m_minDissolveDelay = 2;
    [SerializeField]
    private float m_maxDissolveDelay = 6;

    [SerializeField]
    private GameObject[] m_explosionPrefabs;
    [SerializeField]
    private Transform[] m_explosionLocations;

    private List<SceneryDebrisChunk> m_chunks = new List<SceneryDebrisChunk>();
    private bool m_triggered;
    private int m_dissolveAmountPropertyId;

    private string m_lastAnimName = string.Empty;

    [SerializeField]
    private AttackableLockType m_CarapaceLockType;
    /// <summary>
    /// The lock type is set per object in the inspector rather than fixed by the class.
    /// </summary>
    public override AttackableLockType BaseType
    {
        get { return m_CarapaceLockType; }
    }
    
    protected override void Start()
    {
        base.Start();

        // The chunks are hidden here only when there is a swap mesh, and Trigger reveals them only
        // in that case too.
        if(m_SwapMesh != null)
        {
            m_SwapMesh.SetActive(true);
            m_ChunksPrefab.SetActive(false);
        }

        if(m_LeaveBehindMesh != null)
        {
            m_LeaveBehindMesh.SetActive(false);
        }

        if (m_dissolveChunks)
        {
            m_dissolveAmountPropertyId = Shader.PropertyToID("_DissolveAmount");
            // With dissolving on, m_ChunksPrefab must be set, since the recursive walk starts from
            // it.
            FindChunksRecursive(m_ChunksPrefab.transform);
        }
    }

    /// <summary>
    /// Walks the subtree depth-first. Every transform with a Renderer, the root included, becomes
    /// one chunk with a lifetime between the min and max dissolve delays and its own property
    /// block.
    /// </summary>
    private void FindChunksRecursive(Transform t)
    {
      Renderer r = t.GetComponent<Renderer>();
        if (r != null)
        {
          SceneryDebrisChunk chunk = new SceneryDebrisChunk();
          chunk.m_timeToLive = Random.Range(m_minDissolveDelay, m_maxDissolveDelay);
            chunk.m_renderer = r;
            chunk.m_mtlPropertyBlock = new MaterialPropertyBlock();
            chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
            m_chunks.Add(chunk);
        }

        for (int i = 0; i < t.childCount; ++i)
        {
            FindChunksRecursive(t.GetChild(i));
        }
    }

    public override void OnKilled(AttackInfo atk)
    {
        // Trigger runs before the base kill handling.
        Trigger(atk);
        base.OnKilled(atk);
    }
 
    /// <summary>
    /// Public, so it can also be called without a kill; a null attack gets the default clip plus
    /// the death sound.
    /// </summary>
    public void Trigger(AttackInfo atk)
    {
        if(m_SwapMesh != null)
        {
            m_SwapMesh.SetActive(false);
            if(null != m_ChunksPrefab )
            {
                m_ChunksPrefab.SetActive(true);
            }
        }

        if (m_LeaveBehindMesh != null)
        {
            m_LeaveBehindMesh.SetActive(true);
        }

        if(atk != null)
        {
            // AOE damage picks a heavy clip; Single and any other type pick a default one.
            switch(atk.DamageType)
            {
                case AttackDamageType.Single:
                    PlayRandomDefaultDamageAnim();
                    break;
                case AttackDamageType.AOE:
                    PlayRandomHeavyDamageAnim();
                    break;
                default:
                    PlayRandomDefaultDamageAnim();
                    break;
            }
        }
        else
        {
            PlayRandomDefaultDamageAnim();
            PTAudio.GetInstance().Play(m_DeathAudioID, this.transform.position);
        }

        m_triggered = true;

        // Explosion i uses location i when that entry exists and is set, and otherwise this
        // object's transform. Example: with 3 prefabs and 2 locations, the third explosion appears
        // at the object itself.
        for(int i = 0; i < m_explosionPrefabs.Length; ++i)
        {
            if(m_explosionPrefabs[i] != null)
            {
                Vector3 pos;
                Quaternion rot;

                if(i < m_explosionLocations.Length && m_explosionLocations[i] != null)
                {
                    pos = m_explosionLocations[i].position;
                    rot = m_explosionLocations[i].rotation;
                }
                else
                {
                    pos = transform.position;
                    rot = transform.rotation;
                }

                PTPoolManager.AllocFromPool(m_explosionPrefabs[i], PTPoolManager.EObjectType.FX, pos, rot);
            }
        }
    }

    private void Update()
    {
        if (m_triggered && m_dissolveChunks)
        {
            bool anyAlive = false;
            for (int i = 0; i < m_chunks.Count; ++i)
            {
                SceneryDebrisChunk chunk = m_chunks[i];
                // Once a lifetime reaches zero it stays there, and the chunk is hidden again on
                // every later frame.
                if (chunk.m_timeToLive >= 0)
                    chunk.m_timeToLive = Mathf.Max(0, chunk.m_timeToLive - Time.deltaTime);

                if (chunk.m_timeToLive <= 0)
                {
                    chunk.m_renderer.gameObject.SetActive(false);
                }
                else
                {
                    anyAlive = true;
                    // Dissolving happens only in the final second. Example: 0.4 s left gives temp
                    // 0.4 and a dissolve amount of 0.6; with 1 s or more left, the block is not
                    // touched.
                    float temp = Mathf.Clamp(chunk.m_timeToLive, 0, 1);
                    if (temp < 1)
                    {
                        chunk.m_mtlPropertyBlock.SetFloat(m_dissolveAmountPropertyId, 1 - temp);
                        chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
                    }

                }
            }

            if (!anyAlive)
            {
                this.enabled = false;
                m_ChunksPrefab.SetActive(false);
            }
        }
    }

    private void PlayRandomDefaultDamageAnim()
    {
        if (m_DefaultDamageAnimClips != null)
        {
            // Integer Random.Range excludes its upper bound, so idx covers every clip in the
            // array.
            int idx = Random.Range(0, m_DefaultDamageAnimClips.Length);
            AnimationClip clip = m_DefaultDamageAnimClips[idx];
            if (clip != null && m_ChunksPrefab != null)
            {
                Animation anim = m_ChunksPrefab.GetComponent<Animation>();
                if (anim != null)
                {

                    // The clip added last time is removed before the new one is added, so repeated
                    // triggers do not pile clips onto the Animation.
                    if (anim.GetClip(m_lastAnimName))
                    {
                        anim.RemoveClip(m_lastAnimName);
                    }

                    anim.AddClip(clip, clip.name);
                    m_lastAnimName = clip.name;
                    anim.Play(m_lastAnimName);
                }
            }
        }
    }

    /// <summary>
    /// Same as the default picker, but it draws from the heavy clip set.
    /// </summary>
    private void PlayRandomHeavyDamageAnim()
    {
        if (m_HeavyDamageAnimClips != null)
        {
            int idx = Random.Range(0, m_HeavyDamageAnimClips.Length);
            AnimationClip clip = m_HeavyDamageAnimClips[idx];
            if (clip != null && m_ChunksPrefab != null)
            {
                Animation anim = m_ChunksPrefab.GetComponent<Animation>();
                if (anim != null)
                {
                    if (anim.GetClip(m_lastAnimName))
                    {
                        anim.RemoveClip(m_lastAnimName);
                    }

                    anim.AddClip(clip, clip.name);
                    m_lastAnimName = clip.name;
                    anim.Play(m_lastAnimName);
                }
            }
        }
    }
}


/// <summary>
/// One record per chunk renderer. Because it is a class, the local variable in Update refers to the
/// list's object, so changes to m_timeToLive persist.
/// </summary>
class SceneryDebrisChunk
{
    public Renderer m_renderer;
    public float m_timeToLive;
    public MaterialPropertyBlock m_mtlPropertyBlock;
}
