using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of emblems, patterns or pattern layouts on the customise screen: a thumbnail button for
/// each, locked ones marked. Tapping one selects it and tells the screen, which applies it.
/// </summary>
public class UICustomisationTextureList : MonoBehaviour
{
	/// <summary>
	/// An entry: a button, with a RawImage below it for the thumbnail when it shows one.
	/// </summary>
	[SerializeField]
	private UINavButton m_entryTemplate;

	[SerializeField]
	private GameObject m_list;

	/// <summary>
	/// Emblem thumbnails live apart from the livery ones (patterns and layouts).
	/// </summary>
	[SerializeField]
	private bool m_isEmblemList;

	private List<WargearTextureListEntry> m_entries = new List<WargearTextureListEntry>();
	private int m_selectedIndex = -1;

	public void PopulateList(List<WargearTextureListEntry> entries, WargearTextureListEntry selected)
	{
		m_entries = entries;
		m_selectedIndex = entries.IndexOf(selected);

		m_entryTemplate.gameObject.SetActive(false);
		PTUIObjectListHelper.RepopulateObjectList(entries.Count, m_entryTemplate.gameObject, m_list);
		WargearDatabase database = WargearDatabase.GetInstance();
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		for (int i = 0; i < entries.Count; i++)
		{
			UINavButton button = m_list.transform.GetChild(i).GetComponent<UINavButton>();
			RawImage thumbnail = button.GetComponentInChildren<RawImage>();
			if (thumbnail != null)
			{
				thumbnail.texture = m_isEmblemList ? database.LoadEmblemThumbnail(entries[i]) : database.LoadPatternThumbnail(entries[i]);
			}

			button.SetSemiInteractible(unlockDefs.GetUnlockDef(entries[i].m_unlockId).GetUnlockState() != UnlockState.Unlocked);
			button.SetSelected(i == m_selectedIndex);

			int index = i;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => OnItemSelected(index));
		}
	}

	/// <summary>
	/// Null when nothing is selected.
	/// </summary>
	public WargearTextureListEntry GetSelection()
	{
		return (m_selectedIndex >= 0 && m_selectedIndex < m_entries.Count) ? m_entries[m_selectedIndex] : null;
	}

	public void OnItemSelected(int index)
	{
		bool changed = (index != m_selectedIndex);
		m_selectedIndex = index;
		for (int i = 0; i < m_entries.Count; i++)
		{
			m_list.transform.GetChild(i).GetComponent<UINavButton>().SetSelected(i == m_selectedIndex);
		}

		UIScreen_Customisation.GetInstance().OnSelectionTapped(changed);
	}
}
