using UnityEngine;

/// <summary>
/// The knight's name and the field to change it: tapping opens the keyboard on the current name,
/// and the name typed is taken when it is not blank. A blank name is refused and the current one
/// stays.
/// </summary>
public class KnightNameInput : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_nameText;

	[SerializeField]
	private GameObject m_blankNameMessage;

	private TouchScreenKeyboard m_keyboard = null;

	private void OnEnable()
	{
		m_blankNameMessage.SetActive(false);
		m_nameText.text = GameData.GetInstance().GetPlayerData().GetKnightName();
	}

	private void Update()
	{
		if (m_keyboard != null && m_keyboard.done)
		{
			string typed = m_keyboard.text;
			m_keyboard = null;
			SubmitName(typed);
		}
	}

	public void OpenKeyboard()
	{
		string currentName = GameData.GetInstance().GetPlayerData().GetKnightName();
		m_keyboard = TouchScreenKeyboard.Open(currentName, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
	}

	/// <summary>
	/// Takes the name, trimmed, and returns true; a blank one is refused (false).
	/// </summary>
	public bool SubmitName(string name)
	{
		string trimmed = (name != null) ? name.Trim() : string.Empty;
		bool accepted = trimmed.Length > 0;
		if (accepted)
		{
			GameData.GetInstance().GetPlayerData().SetKnightName(trimmed);
		}

		m_blankNameMessage.SetActive(!accepted);
		m_nameText.text = GameData.GetInstance().GetPlayerData().GetKnightName();
		return accepted;
	}
}
