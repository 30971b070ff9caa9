/*
 * Dialog asking the player to allow notifications. The caller sets a category with SetCategory
 * before Open, which picks a localized message for that category and expands its tokens. Accept
 * either accepts notifications or, for the None category, jumps to the device settings, then
 * closes the dialog.
 */
using UnityEngine;

public class UIDialog_SoftNotifications : PTUIDialogBase
{
	[SerializeField]
	private DrateLinMeshPro m_title;

	[SerializeField]
	private DrateLinMeshPro m_message;

	private GameDataNotifications.SoftNotificationMessage m_softNotificationMessage;

	public override void Open()
	{
		base.Open();
		// Despite its name, key holds the already translated title.
		string key = GameText.Get("STR_SOFT_NOTIFICATION_TITLE", false);
		string s = string.Empty;
		// Any category without its own case, None included, falls back to the confirm message.
		switch (m_softNotificationMessage)
		{
		case GameDataNotifications.SoftNotificationMessage.Crafting:
			s = GameText.Get("STR_SOFT_NOTIFICATION_FORGING", false);
			break;
		case GameDataNotifications.SoftNotificationMessage.Patrol:
			s = GameText.Get("STR_SOFT_NOTIFICATION_PATROLS", false);
			break;
		case GameDataNotifications.SoftNotificationMessage.Repairs:
			s = GameText.Get("STR_SOFT_NOTIFICATION_REPAIRS", false);
			break;
		case GameDataNotifications.SoftNotificationMessage.SupplyRun:
			s = GameText.Get("STR_SOFT_NOTIFICATION_SALVAGE", false);
			break;
		default:
			s = GameText.Get("STR_SOFT_NOTIFICATION_CONFIRM", false);
			break;
		}
		m_title.text = key;
		m_message.text = GameText.ReplaceTokens(s);
	}

	public void SetCategory(GameDataNotifications.SoftNotificationMessage msg)
	{
		m_softNotificationMessage = msg;
	}

	public void Accept()
	{
		if (m_softNotificationMessage != GameDataNotifications.SoftNotificationMessage.None)
		{
			UIActions.GetInstance().AcceptNotifications();
		}
		else
		{
			UIActions.GetInstance().JumpToiOSSettings();
		}
		Close();
	}
}
