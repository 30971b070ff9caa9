/*
 * Flips the global AR flag on press and, every frame, keeps the label text and selected state in
 * step with it.
 */
using UnityEngine;

public class PhotoModeAR_ToggleButton : MonoBehaviour 
{
	[SerializeField]
	private DrateLinMeshPro m_text;

	[SerializeField]
	private UINavButton m_button;

	[SerializeField]
	private string m_activeText;

	[SerializeField]
	private string m_inactiveText;

	// Update is called once per frame
	void Update () 
	{
		UpdateButtonState();
	}

	public void OnPressed()
	{
		PhotoModeAR.SetArEnabled(!PhotoModeAR.GetArEnabled());
	}

	private void UpdateButtonState()
	{
		if(PhotoModeAR.GetArEnabled())
		{
			m_text.text = GameText.Get(m_activeText, false);
			m_button.SetSelected(true);
		}

		// This is a separate check rather than an else, so the flag is read a second time.
		if(!PhotoModeAR.GetArEnabled())
		{
			m_text.text = GameText.Get(m_inactiveText, false);
			m_button.SetSelected(false);
		}
	}
}
