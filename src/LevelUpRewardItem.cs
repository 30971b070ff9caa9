using UnityEngine;

/// <summary>
/// One reward line of the level-up screen, hidden until the screen pops it up in its turn.
/// </summary>
public class LevelUpRewardItem : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_label;

	/// <summary>
	/// The pop-up animation, when the line has one.
	/// </summary>
	[SerializeField]
	private PTUITweener m_tweener;

	[SerializeField]
	private string m_popUpSound = string.Empty;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Init(string text)
	{
		m_label.text = text;
	}

	public void Play()
	{
		gameObject.SetActive(true);
		if (m_tweener != null)
		{
			m_tweener.Reset();
			m_tweener.Play(true);
		}

		if (!string.IsNullOrEmpty(m_popUpSound))
		{
			PTAudio.GetInstance().Play2D(m_popUpSound);
		}
	}
}
