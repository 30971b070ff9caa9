/*
 * One-button dialog: Continue closes it, then runs the stored callback once and clears it, so a
 * second press does nothing.
 */
using UnityEngine;

public class UIDialog_AdReward : PTUIDialogBase
{
	public delegate void OnButtonPressed();

	[SerializeField]
	protected DrateLinMeshPro m_messageLabel;

	private OnButtonPressed m_onContinuePressed;

	/// <summary>
	/// Close drops the callback without running it.
	/// </summary>
	public override void Close()
	{
		base.Close();
		m_onContinuePressed = null;
	}

	public void SetMessage(string message)
	{
		m_messageLabel.text = message;
	}

	public void SetOnContinuePressed(OnButtonPressed onPressed)
	{
		m_onContinuePressed = onPressed;
	}

	public void Continue()
	{
		base.Close();
		if (m_onContinuePressed != null)
		{
			m_onContinuePressed();
			m_onContinuePressed = null;
		}
	}
}
