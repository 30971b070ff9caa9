using UnityEngine;

/// <summary>
/// Separable blur: material pass 0 blurs horizontally into m_pass1Texture, and pass 1 blurs
/// vertically into m_outputTexture. After the first iteration, each one re-blurs the previous
/// output.
/// </summary>
public class PTRenderTextureEffect_Blur : PTRenderTextureEffect {

	protected RenderTexture	m_pass1Texture;							// Used to store intermediate pass for blur

	private const  int		k_numPasses				= 2;			// Passes. Any more than 6 is too slow on Android currently
	private const  RenderTextureFormat k_textureFormat = RenderTextureFormat.RGB565;

	public PTRenderTextureEffect_Blur()
	{ 
	}


	/// <summary>
	/// Targets are created only when Global.IsUnityPro() is true, the same check Process makes. The
	/// object starts inactive until Enable(true) is called.
	/// </summary>
	protected override void	SetUp()
	{
		if( Global.IsUnityPro() )
		{
			m_pass1Texture 				= new UnityEngine.RenderTexture(m_width, m_height, 0, k_textureFormat, RenderTextureReadWrite.Default);
			m_pass1Texture.filterMode 	= FilterMode.Bilinear;
			m_pass1Texture.wrapMode 	= TextureWrapMode.Clamp;

			m_outputTexture 			= new UnityEngine.RenderTexture(m_width, m_height, 0, k_textureFormat, RenderTextureReadWrite.Default);
			m_outputTexture.filterMode 	= FilterMode.Bilinear;
			m_outputTexture.wrapMode 	= TextureWrapMode.Clamp;
		}

		this.gameObject.SetActive(false);
	}



	/// <summary>
	/// dest receives the unblurred src. The blurred image is left in m_outputTexture. Without Pro,
	/// dest is not written at all.
	/// </summary>
	public override void	Process(RenderTexture src, RenderTexture dest)
	{
		if( Global.IsUnityPro() )
		{
			for( int iPasses=0; iPasses<k_numPasses; iPasses++)
			{
				if( iPasses==0 )
				{
					m_effectMtl.SetTexture( 0, src);										// Set the texture that will be blurred 
					m_pass1Texture.DiscardContents();										// PERF: Discard old render target contents
					Graphics.Blit( src, m_pass1Texture, m_effectMtl, 0 );					// Horizontal blur
				}
				else
				{
					m_effectMtl.SetTexture( 0, m_outputTexture);							// Set the texture that will be blurred 
					m_pass1Texture.DiscardContents();										// PERF: Discard old render target contents
					Graphics.Blit( m_outputTexture, m_pass1Texture, m_effectMtl, 0 );		// Horizontal blur
				}

				m_effectMtl.SetTexture( 0, m_pass1Texture);									// Set the texture that will be blurred 
				m_outputTexture.DiscardContents();											// PERF: Discard old render target contents
				Graphics.Blit(m_pass1Texture, m_outputTexture, m_effectMtl, 1);				// Vertical blur
			}

			Graphics.Blit(src, dest);
		}
	}


	public void DrawGLQuad( bool flipped )
	{
		// flipped swaps V between 0 and 1 on the same corners.
		if( flipped )
		{
			GL.Begin(GL.QUADS);
			
			GL.TexCoord(new Vector3(0, 1, 0));
			GL.Vertex3(-1.0f, -1.0f, 0);
			GL.TexCoord(new Vector3(1, 1, 0));
			GL.Vertex3(1.0f, -1.0f, 0);
			GL.TexCoord(new Vector3(1, 0, 0));
			GL.Vertex3(1.0f, 1.0f, 0);
			GL.TexCoord(new Vector3(0, 0, 0));
			GL.Vertex3(-1.0f, 1.0f, 0);
			
			GL.End();
		}
		else
		{
			GL.Begin(GL.QUADS);
			
			GL.TexCoord(new Vector3(0, 0, 0));
			GL.Vertex3(-1.0f, -1.0f, 0);
			GL.TexCoord(new Vector3(1, 0, 0));
			GL.Vertex3(1.0f, -1.0f, 0);
			GL.TexCoord(new Vector3(1, 1, 0));
			GL.Vertex3(1.0f, 1.0f, 0);
			GL.TexCoord(new Vector3(0, 1, 0));
			GL.Vertex3(-1.0f, 1.0f, 0);
			
			GL.End();
		}
	}

	public void Enable(bool active)
	{
		this.gameObject.SetActive(active);
	}
}
