/*
 * Keeps the TextMeshProUGUI on this object showing the string picked by a block ID and string ID
 * through DrateLin.Get. Awake links the text component and fills it, OnEnable fills it again, and
 * RefreshAll refills every instance it finds in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;
using System;

/// <summary>
/// Fills the TextMeshProUGUI on this object from DrateLin.Get. It also runs in edit mode.
/// </summary>
[Serializable]
[RequireComponent(typeof(TextMeshProUGUI))]
[ExecuteInEditMode]
public class DrateLinStringID : MonoBehaviour
{
	[SerializeField]
	protected TextMeshProUGUI m_TMProObject;

	[SerializeField]
	protected bool m_useCurrentInputMethod;

	[SerializeField]
	protected string m_stringID = "STR_UNKNOWN";
	public string StringID { get { return m_stringID; } set { m_stringID = value; } }

	[SerializeField]
	protected string m_textBlock = string.Empty;
	public string TextBlock { get { return m_textBlock; } set { m_textBlock = value; } }
	public TextMeshProUGUI TMProObject {get {return m_TMProObject;} set{m_TMProObject = value;}}
	public bool UseInputMethodVariants {get {return m_useCurrentInputMethod;} set{m_useCurrentInputMethod = value;}}

#region MonoBehaviour
	public void Awake()
	{
		LinkToTMProObject();
		RefreshTextFromStringID();
	} // Awake

	public void OnEnable()
	{
		RefreshTextFromStringID();
	} // OnEnable
#endregion MonoBehaviour

	public virtual void RefreshTextFromStringID()
	{
		// Disabled instances keep their current text. DrateLin.Get loads and registers the block
		// on first use, and returns the "[MISSING!]" marker when either the block or the key is
		// not found.
		if (this.enabled)
			m_TMProObject.text = DrateLin.Get(m_textBlock, m_stringID, m_useCurrentInputMethod);
	} // RefreshTextFromStringID

	public bool LinkToTMProObject()
	{
		TextMeshProUGUI tmPro = this.gameObject.GetComponent<TextMeshProUGUI>();

		// A reference already assigned in the inspector is kept over the component found on this
		// object.
		if (m_TMProObject == null)
			m_TMProObject = tmPro;

		return (m_TMProObject != null);
	} // LinkToTMProObject

	// used from DrateLinStringIDEditor to update this in ANY scene with a stringID
	public bool EditorRefreshTextFromStringID()
	{
		RefreshTextFromStringID();
		// True only when both block and string were found, since any miss writes the marker.
		return (m_TMProObject.text != "[MISSING!]");
	} // EditorRefreshTextFromStringID

	public static void RefreshAll()
	{
		DrateLinStringID[] textStringIDs = FindObjectsOfType(typeof(DrateLinStringID)) as DrateLinStringID[];
		
		for (int i = 0; i < textStringIDs.Length; i++)
		{
			textStringIDs[i].RefreshTextFromStringID();
		}
	} // RefreshAll
} // DrateLinStringID
