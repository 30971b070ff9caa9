/*
 * Dialog that shows one localized text looked up by string ID.
 */
using UnityEngine;

public class UIDialog_Info : PTUIDialogBase
{
	[SerializeField]
	private DrateLinMeshPro m_descriptionText;

	public void SetUp(string stringID)
	{
		m_descriptionText.text = GameText.Get(stringID, false);
	}
}
