/*
 * Tab strip that shows the content object matching the selected index and recolours each tab
 * button's text and image and swaps its sprite by selection. Selection changes fire a UnityEvent
 * with the new index unless suppressed, and initialisation is lazy so selecting before Awake still
 * starts from tab 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITabButtons : MonoBehaviour
{
	[Serializable]
	public class SelectEvent : UnityEngine.Events.UnityEvent<int>
	{
	}

	public PTUIScreenButton[] m_tabs;

	public GameObject[] m_tabContents;

	public Color m_unselectedText;

	public Color m_unselectedImage;

	public Color m_selectedText;

	public Color m_selectedImage;

	public Sprite m_deselectedButtonSprite;

	public Sprite m_selectedButtonSprite;

	public SelectEvent m_OnSelectionChanged = new SelectEvent();

	/// <summary>
	/// Tab 0 is selected on initialisation, so selecting 0 straight after does nothing and fires no
	/// event.
	/// </summary>
	private int m_selectedTab;

	private int m_prevTab;

	private bool m_initialised;

	public void Awake()
	{
		InitIfNeeded();
	}

	public void InitIfNeeded()
	{
		if (!m_initialised)
		{
			m_initialised = true;
			m_prevTab = 0;
			m_selectedTab = 0;
			RefreshSelectedTab();
		}
	}

	public void SelectTab(int tab)
	{
		InitIfNeeded();
		SelectTab(tab, true);
	}

	public void SelectTab(int tab, bool invokeEvent)
	{
		InitIfNeeded();
		if (tab != m_selectedTab)
		{
			m_prevTab = m_selectedTab;
			m_selectedTab = tab;
			RefreshSelectedTab();
			if (invokeEvent)
			{
				m_OnSelectionChanged.Invoke(tab);
			}
		}
	}

	private void RefreshSelectedTab()
	{
		for (int i = 0; i < m_tabContents.Length; i++)
		{
			bool active = i == m_selectedTab;
			// Null content slots are skipped; the content and tab arrays may differ in length.
			if (m_tabContents[i] != null)
			{
				m_tabContents[i].SetActive(active);
			}
		}
		for (int j = 0; j < m_tabs.Length; j++)
		{
			bool flag = j == m_selectedTab;
			TMPro.TextMeshProUGUI textLabel = m_tabs[j].m_textLabel;
			if (textLabel != null)
			{
				textLabel.color = ((!flag) ? m_unselectedText : m_selectedText);
			}
			Image component = m_tabs[j].GetComponent<Image>();
			if (component != null)
			{
				component.color = ((!flag) ? m_unselectedImage : m_selectedImage);
				component.sprite = ((!flag) ? m_deselectedButtonSprite : m_selectedButtonSprite);
			}
		}
	}

	/// <summary>
	/// Switches the visible content only, leaving the selected index and button looks unchanged.
	/// </summary>
	public void ShowPage(int page)
	{
		for (int i = 0; i < m_tabContents.Length; i++)
		{
			bool active = i == page;
			if (m_tabContents[i] != null)
			{
				m_tabContents[i].SetActive(active);
			}
		}
	}

	public void SetButtonInteractable(int button, bool enabled)
	{
		m_tabs[button].SetInteractable(enabled);
	}

	public int GetSelectedTabIndex()
	{
		return m_selectedTab;
	}
}
