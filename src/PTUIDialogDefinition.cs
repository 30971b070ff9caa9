using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// What one dialog shows and does: the dialog to open (the default dialog when none is set), the
/// string IDs of its title, message and buttons, an extra message appended at run time, and the
/// events its buttons run.
/// </summary>
public class PTUIDialogDefinition : MonoBehaviour
{
	private PTUIDialogBase m_dialog = null;

	[SerializeField]
	private string m_titleStringID = string.Empty;
	[SerializeField]
	private string m_messageStringID = string.Empty;
	[SerializeField]
	private string m_buttonAStringID = string.Empty;
	[SerializeField]
	private string m_buttonBStringID = string.Empty;
	[SerializeField]
	private string m_buttonCStringID = string.Empty;

	[SerializeField]
	private UnityEvent m_onButtonA = new UnityEvent();
	[SerializeField]
	private UnityEvent m_onButtonB = new UnityEvent();
	[SerializeField]
	private UnityEvent m_onButtonC = new UnityEvent();

	private string m_extendedMessage = null;
	private bool m_buttonBDisabled = false;

	public void SetDialog(PTUIDialogBase dialog)
	{
		m_dialog = dialog;
	}

	public PTUIDialogBase GetDialog()
	{
		if (m_dialog != null)
		{
			return m_dialog;
		}
		return PTUIDialogManager.GetDefaultDialog();
	}

	public string GetTitleStringID()
	{
		return m_titleStringID;
	}

	public string GetMessageStringID()
	{
		return m_messageStringID;
	}

	public void SetMessageStringID(string strID)
	{
		m_messageStringID = strID;
	}

	public string GetExtendedMessage()
	{
		return m_extendedMessage;
	}

	public void SetExtendedMessage(string message)
	{
		m_extendedMessage = message;
	}

	public string GetButtonAStringID()
	{
		return m_buttonAStringID;
	}

	/// <summary>
	/// Null while button B is disabled, so the dialog hides it.
	/// </summary>
	public string GetButtonBStringID()
	{
		return m_buttonBDisabled ? null : m_buttonBStringID;
	}

	public string GetButtonCStringID()
	{
		return m_buttonCStringID;
	}

	public void DisableButtonB(bool bDisable)
	{
		m_buttonBDisabled = bDisable;
	}

	public void SetOnButtonAEvent(UnityEvent onButtonA)
	{
		m_onButtonA = onButtonA;
	}

	public void SetOnButtonBEvent(UnityEvent onButtonB)
	{
		m_onButtonB = onButtonB;
	}

	public void PressButtonA()
	{
		m_onButtonA.Invoke();
	}

	public void PressButtonB()
	{
		m_onButtonB.Invoke();
	}

	public void PressButtonC()
	{
		m_onButtonC.Invoke();
	}
}
