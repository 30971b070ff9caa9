/*
 * Plays a short flash made of a mesh, particles and a point light. Play restarts all three and
 * sets a timer of m_effectLength, Update fades the mesh alpha and the light as the timer falls,
 * and Stop switches them off when it expires. The object then deactivates itself once no particle
 * is left alive.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour 
{
	public float m_effectLength = 1.0f;
	public ParticleSystem[] MuzzleFlashParticles;
	public MeshRenderer MuzzleFlashMesh;
	public PTPointLight MuzzleFlashLight;

	protected float m_currentEffectTimer;
	private Material m_meshMaterial;
	protected float m_ptLightInitialIntensity;
	private bool m_playing;

    private bool m_usingShotDir;
    private Vector3 m_shotDir = Vector3.zero;
    private Vector3 m_scale;
	private float m_rot;
	private float m_rotDir;

    public void Awake()
    {
        if (MuzzleFlashMesh != null)
        {
            // This is the base scale that the per-frame random scale multiplies; it is read once
            // so the jitter does not build on itself.
            m_scale = MuzzleFlashMesh.transform.localScale;
        }
    }

    // Use this for initialization
    public virtual void Init ()
	{
		m_rot = 0.0f;
		
		if (UnityEngine.Random.Range (0.0f, 1.0f) > 0.5f) 
		{
			m_rotDir = 1.0f;
		} else 
		{
			m_rotDir = -1.0f;
		}
        
        if (MuzzleFlashMesh != null)
		{
			// Reading .material gives this renderer its own copy, so alpha changes do not touch
			// other renderers that share the asset.
			m_meshMaterial = MuzzleFlashMesh.material;
		}
        
        if (MuzzleFlashLight != null)
        {
            // Init must read this before any Play, because ResetMuzzleFlash sets the intensity to
            // 0 and a later Init would record that 0.
            m_ptLightInitialIntensity = MuzzleFlashLight.LightData.fIntensity;
        }

		m_playing = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_currentEffectTimer > 0.0f) 
		{
			m_currentEffectTimer -= Time.deltaTime;
			
			Update_MuzzleFlashEffect ();
		} 
		else if( m_playing )
		{
			Stop ();
		}
		
		// After Stop, the object stays active until every particle system reports zero particles;
		// with no particle systems, it deactivates at once.
		if( m_playing == false )
		{
			bool bAnyAlive = false;
			for( int i=0; i<MuzzleFlashParticles.Length; i++ )
			{
				bAnyAlive |= (MuzzleFlashParticles[i].particleCount > 0);
			}
			
			if( bAnyAlive == false )
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void Play()
	{
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

		ResetMuzzleFlash ();

        m_usingShotDir = false;
        m_playing = true;
    }

    public void Play(Vector3 shotDir)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        ResetMuzzleFlash();

        m_playing = true;
        m_usingShotDir = true;
        m_shotDir = shotDir;
    }

    private void Stop()
    {
		// Disabling the mesh
        if (m_meshMaterial != null) {
            m_meshMaterial.color = new Color (m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, 0.0f);
        }

        // Stop the particles
        for (int i = 0; i < MuzzleFlashParticles.Length; i++)
        {
            MuzzleFlashParticles[i].Stop ();
        }

        // Disabling the point light - can switch to fading if desired
        if (MuzzleFlashLight != null)
        {
            MuzzleFlashLight.enabled = false;
        }

		m_playing = false;
		// A negative timer keeps Update from animating until the next Play sets it again.
		m_currentEffectTimer = -1.0f;
    }

    private void ResetMuzzleFlash()
    {
		// Reset mesh fx
		if (m_meshMaterial != null) {
            m_meshMaterial.color = new Color (m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, 1.0f);
        }

        // Reset particle fx
        for (int i = 0; i < MuzzleFlashParticles.Length; i++)
        {
            MuzzleFlashParticles[i].Play();
        }

        // Reset light fx
        if (MuzzleFlashLight != null)
        {
            MuzzleFlashLight.enabled = true;
            MuzzleFlashLight.LightData.fIntensity = 0.0f;
        }

        m_currentEffectTimer = m_effectLength;
    }

	private void Update_MuzzleFlashEffect()
    {
        // fAnim runs from 1 just after Play down to 0 at expiry.
        float fAnim = m_currentEffectTimer / m_effectLength;

        // Animate material
        if (m_meshMaterial != null)
        {
            float fAlpha = PTMath.EaseIn( fAnim );
            m_meshMaterial.color = new Color(m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, fAlpha);
        }
        
        // Animate intensity
        if (MuzzleFlashLight != null)
        {
            MuzzleFlashLight.LightData.fIntensity = m_currentEffectTimer * m_ptLightInitialIntensity;
        }

        // Update the shot direction
        if(m_usingShotDir == true)
        {
            Debug.DrawLine(transform.position, transform.position + m_shotDir * 8.0f, Color.red);
            transform.LookAt(transform.position + (m_shotDir));
        }

        if (MuzzleFlashMesh != null)
        {
			if (Time.timeScale > 0.0f) 
			{
				// A random factor of 0.5 to 1.25 is multiplied by a shrink from 1.0 to 0.7: at
				// fAnim 0.5 with a factor of 1.0, the mesh is 0.85 of its base size. This step is
				// skipped while time is paused.
				Vector3 scale = m_scale * UnityEngine.Random.Range (0.5f, 1.25f);
				scale *= Mathf.Lerp (0.7f, 1.0f, fAnim);
				MuzzleFlashMesh.transform.localScale = scale;
			}

			// Rotate adds m_rot on top of the current orientation each frame, so the turn per
			// frame grows as m_rot builds up at 800 per second; m_rotDir picks the direction.
			m_rot += Time.deltaTime * 800;
			MuzzleFlashMesh.transform.Rotate (new Vector3 (0.0f, 0.0f, m_rot * m_rotDir));
		}
	}
}
