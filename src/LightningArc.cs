/*
 * A pooled lightning bolt drawn between two points. Init stretches the mesh from the start to the
 * target, puts the impact effects at the far end, and starts the sound and particles. Update then
 * sends shader parameters every frame until the lifetime runs out, hides the mesh, and returns the
 * object to the pool half a second later.
 */
using UnityEngine;

public class LightningArc : PTPoolable
{
    public string PTAudioID = string.Empty;

    public GameObject MeshObject;
    public ParticleSystem[] ImpactEffects;
    public GameObject ImpactEffectRoot;
    public float Duration = 0.25f;

    private Vector3 m_vFrom;
    private Vector3 m_vAt;
    private Vector3 m_scale;
    private float m_length;
    private float m_timeToLive;
    private float m_animTimer;

    private Vector4 m_vShaderControl;

    private int m_colorPropertyId;
    private int m_effectControlPropertyId;
    private int m_animTimeId;

    private MaterialPropertyBlock m_mtlPropertyBlock;

    public void Init(Vector3 vFrom, Vector3 vAt)
    {
        m_effectControlPropertyId = Shader.PropertyToID("_Control");
        m_animTimeId = Shader.PropertyToID("_AnimTime");

        m_mtlPropertyBlock = new MaterialPropertyBlock();
        MeshObject.GetComponent<Renderer>().SetPropertyBlock(m_mtlPropertyBlock);

        MeshObject.SetActive(true);
        m_scale = transform.localScale;

        transform.localPosition = vFrom;
        // LookAt aims the local z axis at the target, so setting the mesh's z scale to the
        // distance and the impact root to forward times length places the far end at vAt.
        transform.LookAt(vAt);
        m_length = (vAt - vFrom).magnitude;
        m_scale.z = m_length;
        MeshObject.transform.localScale = m_scale;
        ImpactEffectRoot.transform.localPosition = Vector3.forward * m_length;

        PTAudio.GetInstance().Play(PTAudioID, vFrom, false);

        for (int i = 0; i < ImpactEffects.Length; i++)
        {
            ImpactEffects[i].Clear();
            ImpactEffects[i].Play();
        }

        m_timeToLive = Duration;
        // A random start time between 0 and 100 gives each arc its own phase in the shader's
        // animation.
        m_animTimer = Random.Range(0.0f, 100.0f);

        // Doing update once will give us a MeshRenderer we can start testing with
        Update();
    }

    public override void OnReturnToPool()
    {
        for( int i=0; i<ImpactEffects.Length; i++ )
        {
            // Clearing the particles means a reused arc starts with none left over from its last
            // use.
            ImpactEffects[i].Clear();
        }
    }

    void Update()
    {
        // Once the lifetime is spent, the mesh is hidden but the object stays active another 0.5 s
        // so the impact particles can finish; with Duration 0.25, that is about 0.75 s after Init.
        if (m_timeToLive <= 0.0f)
        {
            MeshObject.SetActive(false);

            // Allow time for effects to end before going to pool
            if (m_timeToLive < -0.5f)
            {
                PTPoolManager.ReturnToPool(gameObject);
            }
        } else 
        {
            // The ratio falls from 1 to 0 over Duration and is eased before going into w. The x, y
            // and z values scale with arc length: a 10-unit arc gives 0.2, 20 and 20.
            float fControl = PTMath.EaseIn(m_timeToLive / Duration);
            m_animTimer += Time.deltaTime;

            m_mtlPropertyBlock.SetFloat(m_animTimeId, m_animTimer);

            m_vShaderControl.x = m_length * 0.02f;
            m_vShaderControl.y = m_length * 2.0f;
            m_vShaderControl.z = m_length * 2.0f;
            m_vShaderControl.w = fControl;
            m_mtlPropertyBlock.SetVector(m_effectControlPropertyId, m_vShaderControl);

            MeshObject.GetComponent<Renderer>().SetPropertyBlock(m_mtlPropertyBlock);
        }
        
        m_timeToLive -= Time.deltaTime;
    }
}
