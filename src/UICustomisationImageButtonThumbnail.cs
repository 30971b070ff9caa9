using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The thumbnail on an emblem, pattern or layout tab's button: the one the knight wears now.
/// </summary>
public class UICustomisationImageButtonThumbnail : MonoBehaviour
{
	[SerializeField]
	private RawImage m_image;

	/// <summary>
	/// Emblem thumbnails live apart from the livery ones (patterns and layouts).
	/// </summary>
	[SerializeField]
	private bool m_isEmblem;

	/// <summary>
	/// Nothing worn shows no thumbnail.
	/// </summary>
	public void Refresh(WargearTextureListEntry entry)
	{
		m_image.gameObject.SetActive(entry != null);
		if (entry != null)
		{
			m_image.texture = m_isEmblem ? WargearDatabase.GetInstance().LoadEmblemThumbnail(entry) : WargearDatabase.GetInstance().LoadPatternThumbnail(entry);
		}
	}
}
