/*
 * Keeps a sibling label in step with Facebook login state, polling each frame and rewriting the
 * text only when the state changes. When connected, a flag chooses between invite and disconnect
 * text; otherwise connect text is shown.
 */
using UnityEngine;

public class UIFacebookButtonText : MonoBehaviour
{
	private enum FBState
	{
		Unknown,
		Connected,
		Disconnected
	}

	[SerializeField]
	private bool m_switchToInviteText;

	private DrateLinMeshPro m_label;

	/// <summary>
	/// Starts as Unknown, which never matches a polled state, so the first Update that has a label
	/// always sets the text.
	/// </summary>
	private FBState m_state;

	private void OnEnable()
	{
		m_label = GetComponent<DrateLinMeshPro>();
		if (m_label != null)
		{
			m_label.text = m_label.text;
		}
	}

	private void Update()
	{
		if (m_label == null)
		{
			m_label = GetComponent<DrateLinMeshPro>();
		}
		FBState fBState = FBState.Disconnected;
		if (PTFacebook.IsLoggedIn())
		{
			fBState = FBState.Connected;
		}
		if (!(m_label != null) || fBState == m_state)
		{
			return;
		}
		m_state = fBState;
		string key;
		if (m_switchToInviteText)
		{
			key = (m_state != FBState.Connected) ? "STR_FBCONNECT" : "STR_FB_INVITE_FRIENDS";
		}
		else
		{
			key = ((m_state != FBState.Connected) ? "STR_FBCONNECT" : "STR_FBDISCONNECT");
		}
		m_label.text = GameText.Get(key, false);
	}
}
