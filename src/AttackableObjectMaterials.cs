using System.Collections.Generic;
using UnityEngine;

// Utility class to provide handy material handling functionality for AttackableObject and subclasses
public class AttackableObjectMaterials
{	
	// List of shared materials on the renderers. These will be passed to the attackable objects in Init
	private List< Material >	m_SharedMaterials = new List<Material>();
	
	// List of instanced material that are owned by this helper class. These will be assigned to the
	// renderers as shared materials when this class is inited.
	private List< Material >	m_InstancedMaterials = new List<Material>();
	
	// Save original shared materials so we can switch back to them once we're done with the instances
	private Material[][] m_OriginalMtls;

	private Renderer[]	m_Renderers;
	
	// Remember which variation of properties we're using. This is because we can only update properties when 
	// we're using instanced materials.
	private bool		m_UsingInstancedMaterials;

	// Was this class init'ed at least once with a set of sharedmaterials?
	// We can use this to update the state of the instanced materials instead of re-initing everything
	// if subsequent calls to Init are made
	private bool		m_Initialised;
	
	public AttackableObjectMaterials()
	{
	}

	/// <summary>
	/// A later Init without forceReinit keeps the existing copies and only re-syncs them from the
	/// shared originals, so references taken from GetInstancedMaterials stay good.
	/// </summary>
	public void Init( Renderer[] renderers, bool forceReinit = false )
	{
		if( forceReinit )
		{
			// Put the original shared materials back on the renderers and release the old copies.
			UseSharedMaterials();
			for (int i = 0; i < m_InstancedMaterials.Count; i++)
			{
				Object.Destroy( m_InstancedMaterials[i] );
			}
			m_Initialised = false;
			m_UsingInstancedMaterials = false;
		}
		
		m_Renderers = renderers;
		
		// If we've been inited before, update the instance state with that of the shared materials
		if ( m_Initialised )
		{		
			// Instance i was made from shared material i; the two lists must stay index-aligned.
			for (int i=0; i<m_InstancedMaterials.Count; i++)
			{
            	m_InstancedMaterials[i].CopyPropertiesFromMaterial(m_SharedMaterials[i]);
           		m_InstancedMaterials[i].shader = m_SharedMaterials[i].shader;
			}
		}
		// If this is the first time we've been inited then grab shared references from the renderers 
		// and create instances from them
		else
		{
			m_SharedMaterials.Clear ();
			m_InstancedMaterials.Clear ();
			
			// Save the original sharedMaterials so we can restore them when we've finished with the instances
			// This is required to deal with the fact that we can't change material properties on shared materials
			// and the fact that Unity allocates a new material instance when we ask for the 'materials' property
			m_OriginalMtls = new Material[ m_Renderers.Length ][];
            for (int i = 0; i < m_Renderers.Length; i++)
            {
				Renderer renderer = m_Renderers[i];
				
				if (renderer != null)
				{
					Material[] mtls = renderer.sharedMaterials;

					// Cloned because the array from sharedMaterials is later changed in place by
					// UseInstancedMaterials.
					m_OriginalMtls[i] = mtls.Clone () as Material[];
					
					for (int j=0; j<mtls.Length; j++)
					{
						// A material used by several renderers or slots gets one copy, so every
						// use of it changes together.
						if (mtls[j] != null && 
							!m_SharedMaterials.Contains( mtls[ j ] ) )
						{
							m_SharedMaterials.Add( mtls[ j ] );
						
							// Create an instance of this material.
								Material instance = 
									new Material( mtls[ j ] );
								m_InstancedMaterials.Add( instance );
						}
					}
				}
            }

			m_Initialised = true;
		}

		// We use shared materials by default
		UseSharedMaterials();
	}
	
	// Restore the original shared materials on the renderers.
	public void UseSharedMaterials()
	{
		if ( m_UsingInstancedMaterials )
		{
			for (int i = 0; i < m_Renderers.Length; i++)
			{
				Renderer renderer = m_Renderers[i];
				// Length check guards against a renderer array longer than the one the originals
				// were saved for.
				if (renderer != null && i < m_OriginalMtls.Length)
				{
					renderer.sharedMaterials = m_OriginalMtls[i];
				}
			}
			
	        m_UsingInstancedMaterials = false;
		}
    }

	// Turn the shared materials on the renderers into the instances owned by this class.
	// This will only work when we've inited this class with shared materials first
	public void UseInstancedMaterials()
	{
		if ( !m_UsingInstancedMaterials )
		{
			for (int i = 0; i < m_Renderers.Length; i++)
			{
				Renderer renderer = m_Renderers[i];
				if (renderer != null && i < m_OriginalMtls.Length && m_OriginalMtls[i] != null)
				{
					Material[]	originalMtls = m_OriginalMtls[i];
					
					// Replace the shared material instance on the renderer with our instanced versions 
					// of those materials
                    Material[] mtls = renderer.sharedMaterials;
                    for (int j = 0; j < mtls.Length; j++)
                    {
						if (originalMtls[ j ] != null)
						{
							// The instanced material will eventually use a mat block, but for the inital
							// implementation we create an actual instance from the original material
							for( int k = 0; k < m_SharedMaterials.Count; k++ )
							{
								if( m_SharedMaterials[ k ] == originalMtls[ j ] )
								{
									mtls[ j ] = m_InstancedMaterials[ k ];
									break;
								}
							}
						}
                    }
                    // Assigned as sharedMaterials so the owned copies are used directly rather
                    // than copied again.
                    renderer.sharedMaterials = mtls;
				}
            }
			
	        m_UsingInstancedMaterials = true;
		}
    }

	
	public List< Material > GetInstancedMaterials()
	{
		return m_InstancedMaterials;
	}
	
	public void SetShaderKeyword( string strKeyword, bool bEnable )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; i++ )
		{
			if( bEnable )
			{
				m_InstancedMaterials[ i ].EnableKeyword( strKeyword );
			}
			else
			{
				m_InstancedMaterials[ i ].DisableKeyword( strKeyword );
			}
		}
	}
	
	/// <summary>
	/// Swaps each owned copy to the shader named with strSuffix appended; copies already ending in
	/// it, or with no such shader, are left alone.
	/// </summary>
	public void SetShaderVariant( string strSuffix )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; i++ )
		{
			string strOrigShaderName = m_InstancedMaterials[ i ].shader.name;
			if ( !strOrigShaderName.EndsWith( strSuffix ) )
			{
				Shader shdr = Shader.Find( strOrigShaderName + strSuffix );
				if ( shdr != null )
				{
					m_InstancedMaterials[ i ].shader = shdr;
				}
			}
		}
	}
	
	public void SetFloat( string strParam, float fVal )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; i++ )
		{
			m_InstancedMaterials[ i ].SetFloat( strParam, fVal );
		}
	}
}
