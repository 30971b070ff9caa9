using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A palette on the customise screen: a swatch button for each colour, locked colours marked.
/// Tapping one selects it and tells the screen, which paints with it.
/// </summary>
public class UIPaintColorList : MonoBehaviour
{
	/// <summary>
	/// A swatch: a button that takes the colour.
	/// </summary>
	[SerializeField]
	private UINavButton m_entryTemplate;

	[SerializeField]
	private GameObject m_list;

	private List<WargearColor> m_colors = new List<WargearColor>();
	private int m_selectedIndex = -1;

	public void PopulateList(List<WargearColor> colors, WargearColor selected)
	{
		m_colors = colors;
		m_selectedIndex = colors.IndexOf(selected);

		m_entryTemplate.gameObject.SetActive(false);
		PTUIObjectListHelper.RepopulateObjectList(colors.Count, m_entryTemplate.gameObject, m_list);
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		for (int i = 0; i < colors.Count; i++)
		{
			UINavButton button = m_list.transform.GetChild(i).GetComponent<UINavButton>();
			button.SetNormalColor(colors[i].m_uiColor);
			button.SetSemiInteractible(unlockDefs.GetUnlockDef(colors[i].m_unlockId).GetUnlockState() != UnlockState.Unlocked);
			button.SetSelected(i == m_selectedIndex);

			int index = i;
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => OnItemSelected(index));
		}
	}

	/// <summary>
	/// Null when nothing is selected.
	/// </summary>
	public WargearColor GetSelection()
	{
		return (m_selectedIndex >= 0 && m_selectedIndex < m_colors.Count) ? m_colors[m_selectedIndex] : null;
	}

	public void OnItemSelected(int index)
	{
		bool changed = (index != m_selectedIndex);
		m_selectedIndex = index;
		for (int i = 0; i < m_colors.Count; i++)
		{
			m_list.transform.GetChild(i).GetComponent<UINavButton>().SetSelected(i == m_selectedIndex);
		}

		UIScreen_Customisation.GetInstance().OnSelectionTapped(changed);
	}
}
