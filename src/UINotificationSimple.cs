/*
 * Notification with a title label and a message label; SetUp sets both at once, and SetTitle and
 * SetMessage each change one.
 */
using UnityEngine;

public class UINotificationSimple : UINotification
{
	[SerializeField]
	private DrateLinMeshPro m_titleText;

	[SerializeField]
	private DrateLinMeshPro m_messageText;

	public void SetTitle(string title)
	{
		m_titleText.text = title;
	}

	public void SetMessage(string message)
	{
		m_messageText.text = message;
	}

	public void SetUp(string title, string message)
	{
		m_titleText.text = title;
		m_messageText.text = message;
	}
}
