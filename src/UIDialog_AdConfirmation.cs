/*
 * Two-button confirmation dialog with a message; Continue and Cancel close it, then run the
 * matching callback if one was set.
 */
using UnityEngine;

public class UIDialog_AdConfirmation : PTUIDialogBase
{
	public delegate void OnButtonPressed();

	[SerializeField]
	protected DrateLinMeshPro m_messageLabel;

	private OnButtonPressed m_onPositiveButton;

	private OnButtonPressed m_onNegativeButton;

	/// <summary>
	/// Close clears both callbacks, while Continue and Cancel call only base.Close, so the
	/// callbacks they leave stay stored.
	/// </summary>
	public override void Close()
	{
		base.Close();
		m_onPositiveButton = null;
		m_onNegativeButton = null;
	}

	public void SetMessage(string message)
	{
		m_messageLabel.text = message;
	}

	public void SetOnPositiveButton(OnButtonPressed onPositiveButton)
	{
		m_onPositiveButton = onPositiveButton;
	}

	public void SetOnNegativeButton(OnButtonPressed onNegativeButton)
	{
		m_onNegativeButton = onNegativeButton;
	}

	public void Continue()
	{
		base.Close();
		if (m_onPositiveButton != null)
		{
			m_onPositiveButton();
		}
	}

	public void Cancel()
	{
		base.Close();
		if (m_onNegativeButton != null)
		{
			m_onNegativeButton();
		}
	}
}
