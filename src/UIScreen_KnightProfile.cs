/*
 * Shows a knight's profile: a static profile must be handed in through SetKnightProfile before
 * Enter, which reads it to pick the friend or stranger info panel, set the title, fill the cycling
 * info strings and stats, and lay out the equipped-item slot buttons. The loadout view flag is
 * static, so the chosen view carries over between visits. Tapping a slot toggles its selection and
 * refreshes every slot button plus the item detail panel. Exit drops the profile and instance,
 * then restores the player's active knight unless the next screen is DailyChallenge.
 */
using UnityEngine;
using System;


public class UIScreen_KnightProfile : UIFrontEndScreen
{
	static KnightProfile s_profile = null;
	
	[SerializeField]
	KnightProfileBasicInfo m_friendInfo = null;
	[SerializeField]
	KnightProfileBasicInfo m_strangerInfo = null;
	[SerializeField]
	DrateLinMeshPro m_titleText = null;

	[SerializeField]
	DrateLinCycler m_cyclingInfoString = null;

	[SerializeField]
	KnightProfileStatsPanel m_statsPanel = null;

	[SerializeField]
	GameObject m_loadoutRoot = null;

	[SerializeField]
	PTTweener m_loadoutTweener = null;

	[SerializeField]
	KnightProfileItemSlotButton[] m_itemSlots = null;

	[SerializeField]
	WargearItemInfoPanel m_selectedItemDetails = null;

	[SerializeField]
	RectTransform m_leftSideSlots = null;

	[SerializeField]
	RectTransform m_rightSideSlots = null;

	[SerializeField]
	DrateLinMeshPro m_toggleLoadoutsButtonText = null;

	private const float k_slotsXOfs43 = 335f;
	private const float k_slotsXOfs169 = 400f;

	static UIScreen_KnightProfile s_instance = null;
	static bool s_viewingLoadouts = false;

	ItemSlot m_selectedSlot = ItemSlot.None;

	public static void SetKnightProfile(KnightProfile profile)
	{
		s_profile = profile;
	}
	
	public static UIScreen_KnightProfile GetInstance()
	{
		return s_instance;
	}
	
    public override void Enter()
    {
		s_instance = this;
		base.Enter();

		// Enter dereferences s_profile with no null check, so SetKnightProfile must run first; the
		// local player and friends both get the friend panel.
		if(s_profile.IsLocalPlayer() || s_profile.GetFriend() != null)
		{
			m_strangerInfo.gameObject.SetActive(false);
			m_friendInfo.gameObject.SetActive(true);
			m_friendInfo.Show(s_profile);
		}
		else
		{
			m_friendInfo.gameObject.SetActive(false);
			m_strangerInfo.gameObject.SetActive(true);
			m_strangerInfo.Show(s_profile);
		}

		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.OtherKnightProfile, s_profile.GetKnightState(), true);


		if(s_profile.IsLocalPlayer())
		{
			m_titleText.text = GameText.Get("STR_KNIGHT_PROFILE_YOUR_FREEBLADE");
		}
		else
		{
			m_titleText.text = GameText.Get("STR_KNIGHT_PROFILE");
		}
		m_cyclingInfoString.ClearStrings();
		string lastOnlineString = s_profile.GetLastOnlineString();
		// Null strings are skipped, so the cycler can end up holding zero, one or two strings.
		if(lastOnlineString != null)
		{
			m_cyclingInfoString.AddString(lastOnlineString);
		}
		string viewCountString = s_profile.GetViewCountString();
		if(viewCountString != null)
		{
			m_cyclingInfoString.AddString(viewCountString);
		}

		PopulateStatsPanel();

		m_selectedSlot = ItemSlot.None;
		RefreshSlots(m_selectedSlot);

		Vector2 leftSlotPos = m_leftSideSlots.anchoredPosition;
		Vector2 rightSlotPos = m_rightSideSlots.anchoredPosition;
		// Both slot columns use the same offset, mirrored left by negation: an aspect modifier of
		// 0 gives 400, 1 gives 335, and 0.5 gives 367.5.
		leftSlotPos.x = -Mathf.Lerp(k_slotsXOfs169,k_slotsXOfs43,FrontEnd.GetAspectModifier());
		rightSlotPos.x = Mathf.Lerp(k_slotsXOfs169,k_slotsXOfs43,FrontEnd.GetAspectModifier());
		m_leftSideSlots.anchoredPosition = leftSlotPos;
		m_rightSideSlots.anchoredPosition = rightSlotPos;

		// s_viewingLoadouts survives Exit, so the screen reopens in its last view; when loadouts
		// are hidden, the tweener is reset rather than played.
		m_loadoutRoot.SetActive(s_viewingLoadouts);
		if(!s_viewingLoadouts)
		{
			m_loadoutTweener.Reset();
		}
		UpdateToggleLoadoutsButton();
    }

	public void ToggleLoadoutDisplay()
	{
		s_viewingLoadouts = !s_viewingLoadouts;
		
		// Showing activates the root before playing the tween forward; hiding only plays it
		// backward and leaves m_loadoutRoot active.
		if(s_viewingLoadouts)
		{
			RefreshSlots(m_selectedSlot);
			m_selectedSlot = ItemSlot.None;
			m_loadoutRoot.SetActive(true);
			m_loadoutTweener.Play(true);
		}
		else
		{
			m_loadoutTweener.Play(false);
		}

		UpdateToggleLoadoutsButton();
	}

	private void UpdateToggleLoadoutsButton()
	{
		if(s_viewingLoadouts)
		{
			m_toggleLoadoutsButtonText.text = GameText.Get("STR_VIEW_KNIGHT");
		}
		else
		{
			m_toggleLoadoutsButtonText.text = GameText.Get("STR_KNIGHT_PROFILE_VIEW_LOADOUT");
		}
	}
	
	private void RefreshSlots(ItemSlot selected)
	{
		KnightState knightState = s_profile.GetKnightState();
		for(int i=0; i<m_itemSlots.Length; ++i)
		{
			KnightProfileItemSlotButton itemButton = m_itemSlots[i];
			InventoryItem inventoryItem = knightState.GetEquippedItem(itemButton.GetSlotType());
			itemButton.Refresh(inventoryItem, selected);
		}

		if(selected == ItemSlot.None)
		{
			m_selectedItemDetails.gameObject.SetActive(false);
		}
		else
		{
			InventoryItem inventoryItem = knightState.GetEquippedItem(selected);
			m_selectedItemDetails.gameObject.SetActive(true);
			m_selectedItemDetails.ShowItem(inventoryItem, WargearItemInfoPanel.TitleModes.SlotName);
		}
	}

	public void OnSlotTapped(ItemSlot selected)
	{
		// Tapping the already selected slot clears the selection, so tapping one slot twice first
		// shows and then hides its details.
		if(selected == m_selectedSlot)
		{
			m_selectedSlot = ItemSlot.None;
		}
		else
		{
			m_selectedSlot = selected;
		}
		RefreshSlots(m_selectedSlot);
	}

	private void PopulateStatsPanel()
	{
		PlayerStats playerStats = s_profile.GetPlayerStats();
		KnightProfileStats profileStats = s_profile.GetProfileStats();
		m_statsPanel.PopulateStatsPanel(playerStats,profileStats);
	}

	public override void Exit()
	{
		// Both statics are cleared before base.Exit, so any later Enter needs a fresh
		// SetKnightProfile call.
		s_profile = null;
		s_instance = null;

		base.Exit();

		string nextScreenName = PTUIScreenManager.GetInstance().GetNextScreen().GetName();
		// Going to DailyChallenge leaves the profiled knight in place; any other screen
		// reactivates the active knight state and places it at the Multiplayer location for
		// Multiplayer_SelectOpponent, otherwise at Default.
		if(nextScreenName != "DailyChallenge")
		{
			FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
			if(nextScreenName.Equals("Multiplayer_SelectOpponent"))
			{
				FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Multiplayer, null, true);
			}
			else
			{
				FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
			}
		}
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);
    }

    void Update()
    {
    }
}
