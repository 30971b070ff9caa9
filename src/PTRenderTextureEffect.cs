/*
 * Base class for components that process one render texture into another: Awake calls the virtual
 * SetUp, and subclasses override Process and may fill m_outputTexture, which GetOutputTexture
 * returns.
 */
using UnityEngine;

public class PTRenderTextureEffect : MonoBehaviour
{
	[SerializeField]
	protected Material m_effectMtl;
	[SerializeField]
	protected int m_width = 256;
	[SerializeField]
	protected int m_height = 128;

	protected RenderTexture m_outputTexture;

	void Awake()
	{
		SetUp();
	}

	protected virtual void SetUp()
	{
	}

	public virtual void Process(RenderTexture src, RenderTexture dest)
	{
	}

	public virtual RenderTexture GetOutputTexture()
	{
		return m_outputTexture;
	}
}
