using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The customise screen's liveries: a thumbnail button with the name for each, locked ones
/// marked, in a scroll view. Tapping one selects it and tells the screen, which puts it on the
/// knight.
/// </summary>
public class UICustomisationLiveryList : MonoBehaviour
{
	/// <summary>
	/// The object holding the scroll view of the list.
	/// </summary>
	public GameObject m_scrollRectFocus;

	/// <summary>
	/// An entry: a button, with a RawImage (the thumbnail) and a text (the name) below it when it
	/// shows them.
	/// </summary>
	[SerializeField]
	private UINavButton m_entryTemplate;

	[SerializeField]
	private GameObject m_list;

	private List<WargearLiveryData> m_liveries = new List<WargearLiveryData>();
	private int m_selectedIndex = -1;

	public void PopulateList(List<WargearLiveryData> liveries, WargearLiveryData selected)
	{
		m_liveries = liveries;
		m_selectedIndex = liveries.IndexOf(selected);

		m_entryTemplate.gameObject.SetActive(false);
		PTUIObjectListHelper.RepopulateObjectList(liveries.Count, m_entryTemplate.gameObject, m_list);
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		for (int i = 0; i < liveries.Count; i++)
		{
			UINavButton button = m_list.transform.GetChild(i).GetComponent<UINavButton>();
			RawImage thumbnail = button.GetComponentInChildren<RawImage>();
			if (thumbnail != null)
			{
				thumbnail.texture = WargearDatabase.GetInstance().LoadLiveryThumbnail(liveries[i]);
			}
			DrateLinMeshPro name = button.GetComponentInChildren<DrateLinMeshPro>();
			if (name != null)
			{
				name.text = GameText.Get(liveries[i].m_name);
			}

			button.SetSemiInteractible(unlockDefs.GetUnlockDef(liveries[i].m_unlockId).GetUnlockState() != UnlockState.Unlocked);
			button.SetSelected(i == m_selectedIndex);

			int index = i;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => OnItemSelected(index));
		}
	}

	/// <summary>
	/// Null when nothing is selected.
	/// </summary>
	public WargearLiveryData GetSelection()
	{
		return (m_selectedIndex >= 0 && m_selectedIndex < m_liveries.Count) ? m_liveries[m_selectedIndex] : null;
	}

	/// <summary>
	/// The index in the list of the livery of this id; -1 when it is not listed.
	/// </summary>
	public int GeLivEntryIndexByID(string liveryID)
	{
		return m_liveries.FindIndex(x => x.m_id == liveryID);
	}

	public void OnItemSelected(int index)
	{
		bool changed = (index != m_selectedIndex);
		m_selectedIndex = index;
		for (int i = 0; i < m_liveries.Count; i++)
		{
			m_list.transform.GetChild(i).GetComponent<UINavButton>().SetSelected(i == m_selectedIndex);
		}

		UIScreen_Customisation.GetInstance().OnSelectionTapped(changed);
	}
}
