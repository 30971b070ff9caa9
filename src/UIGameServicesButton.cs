/*
 * Polls the game services manager's authentication each frame and rewrites the label with sign-in
 * or sign-out text whenever the state changes; OnEnable also refreshes the label from the last
 * known state.
 */
using UnityEngine;

public class UIGameServicesButton : MonoBehaviour
{
	private enum GPGSState
	{
		Unknown,
		Connected,
		Disconnected
	}

	public DrateLinMeshPro m_label;

	private GPGSState m_state;

	private void Update()
	{
		GPGSState gPGSState = GPGSState.Unknown;
		bool flag = PTGPGServicesManager.GetInstance().IsAuthenticated();
		gPGSState = ((!flag) ? GPGSState.Disconnected : GPGSState.Connected);
		if (gPGSState != m_state)
		{
			m_state = gPGSState;
			UpdateLabel();
		}
	}

	private void OnEnable()
	{
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		switch (m_state)
		{
		case GPGSState.Disconnected:
			m_label.text = GameText.Get("STR_SOCIAL_GPGS_SIGNIN", false);
			break;
		case GPGSState.Connected:
			m_label.text = GameText.Get("STR_SOCIAL_GPGS_SIGNOUT", false);
			break;
		// Shown from OnEnable until an Update has polled a real state.
		case GPGSState.Unknown:
			m_label.text = "## ANDROID-ONLY ##";
			break;
		}
	}
}
