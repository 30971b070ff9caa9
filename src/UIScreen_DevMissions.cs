/*
 * Lists the game's enabled levels on a developer screen by cloning a hidden template entry once
 * per enabled level and initialising each clone with its level data. Entering the screen switches
 * to the default camera first and then builds the list, while two buttons jump to other screens by
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_DevMissions : UIScreen
{
	//=========================================================================
	public LevelListEntry			m_LevelListEntryTemplate;

	/// <summary>
	/// Entries created by InitLevelList are appended here; the list is not cleared between calls.
	/// </summary>
	List<LevelListEntry>			m_LevelEntries = new List<LevelListEntry>();

	//-------------------------------------------------------------------------
	public override void BeginEnter()
	{
		// Switches to the default camera before the screen is entered.
		FrontEnd.GetInstance().ChangeCamera("Default", false);
	}
	
	//-------------------------------------------------------------------------
	public override void Enter()
	{
		InitLevelList();
	}

	//-------------------------------------------------------------------------
	public void DevMenuButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("DevMenu");
	}
	
	//-------------------------------------------------------------------------
	public void EquipmentButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("Equipment");
	}

	//-------------------------------------------------------------------------
	void InitLevelList()
	{
		GameData gameData = GameData.GetInstance();
		int iNumLevels = gameData.GetNumLevels();
		// The template itself stays hidden; only its clones are shown.
		m_LevelListEntryTemplate.gameObject.SetActive(false);
		
		List<int> vVisibleLevelIndices = new List<int>();
	
		// Determine all the levels which are enabled
		for(int i = 0; i < iNumLevels; ++i)
		{
			GameDataLevel levelDef = gameData.GetLevel(i);
			if(levelDef.GetEnabled())
			{
				// One clone per enabled level, placed under the template's parent so they share
				// its layout.
				GameObject levelPurchaseEntryGO = Instantiate(m_LevelListEntryTemplate.gameObject) as GameObject;
				levelPurchaseEntryGO.transform.SetParent(m_LevelListEntryTemplate.transform.parent);
				// The template's scale is copied and the position reset after reparenting, so
				// clones don't keep the transform they had before being reparented.
				levelPurchaseEntryGO.transform.localScale = m_LevelListEntryTemplate.transform.localScale;
				levelPurchaseEntryGO.transform.localPosition = Vector3.zero;
				m_LevelEntries.Add(levelPurchaseEntryGO.GetComponent<LevelListEntry>());

				// Records the level index so the second loop can pair each entry with its level;
				// disabled levels are skipped, e.g. levels 0 to 3 with level 2 disabled give
				// indices 0, 1 and 3.
				vVisibleLevelIndices.Add(i);
			}
		}

		// Pairs m_LevelEntries[i] with the i-th enabled level index, then shows it.
		for(int i = 0; i < vVisibleLevelIndices.Count; ++i)
		{
			m_LevelEntries[i].Init(gameData.GetLevel(vVisibleLevelIndices[i]));
			m_LevelEntries[i].gameObject.SetActive(true);
		}
	}

	//=========================================================================
	public void DialogTestButtonPressed()
	{
	}
}
