/*
 * Lets the player edit a knight's paint, emblem, pattern, layout or livery on a working copy of
 * its customisation, then either commit that copy to the main knight state or throw it away.
 * BeginEnter builds the working copy, registers it as the active knight state and picks a starting
 * tab. BeginCurrentTab then shows the panel for that tab and fills its list. Each tap goes through
 * OnSelectionTapped to a per-tab handler, which writes into the working copy and calls
 * UnlockCheck; UnlockCheck records a locked item in m_LockedSelection. CheckForUnlocks later
 * either reverts that preview or starts the unlock or purchase flow. Static fields keep the
 * simple/advanced mode, a pending livery scroll and, after a temporary exit, the whole in-progress
 * state, so they carry over between visits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Customisation : UIFrontEndScreen
{
	/// <summary>
	/// Working copy that every tab handler edits. FinishedButtonPressed copies it into the main
	/// knight state, and ConfirmCancelAndLooseChanges overwrites it from there.
	/// </summary>
	private KnightState m_customisationKnightState = new KnightState();

	/// <summary>
	/// Snapshot that RevertKnightChanges restores. BeginCurrentTab retakes it on each tab start
	/// unless asked to preserve it, and FinishedButtonPressed retakes it after committing.
	/// </summary>
	private KnightState m_tabRevertKnightState = new KnightState();

	/// <summary>
	/// Each construction overwrites s_instance, so GetInstance returns the most recently
	/// constructed screen.
	/// </summary>
	private UIScreen_Customisation()
	{
		UIScreen_Customisation.s_instance = this;
	}

	private static bool InPhotoCompetitionFlow
	{
		get
		{
			return FrontEnd.GetInstance().IsInPhotoCompetitionFlow;
		}
	}

	/// <summary>
	/// Flag held on FrontEnd. UpdateScrollToUnlockedLivery clears it once it has acted on the
	/// scroll request, so the flow only steers the screen on one entry.
	/// </summary>
	private static bool InLiveryUnlockedFirstTimeFlow
	{
		get
		{
			return FrontEnd.GetInstance().LiveryUnlockedFlow;
		}
		set
		{
			FrontEnd.GetInstance().LiveryUnlockedFlow = value;
		}
	}

	/// <summary>
	/// Maps FrontEnd's unlocked-livery unlock id to that livery's own m_id, which is the key the
	/// livery list indexes by.
	/// </summary>
	private static string UnlockedLiveryName
	{
		get
		{
			WargearLiveryData wargearLiveryData = WargearDatabase.GetInstance().GetLiveries().Find((WargearLiveryData t) => t.m_unlockId == FrontEnd.GetInstance().LiveryUnlockedName);
			return wargearLiveryData.m_id;
		}
	}

	public static UIScreen_Customisation GetInstance()
	{
		return UIScreen_Customisation.s_instance;
	}

	public override void BeginEnter()
	{
		base.BeginEnter();
		// Poses the front-end knight at its default spot before any tab code activates or reshapes
		// it.
		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
		this.m_wgdb = WargearDatabase.GetInstance();
		this.m_gdwg = GameData.GetInstance().GetWargearData();
		// Taken before the working copy replaces the active state, so a revert goes back to the
		// customisation as it was on entry.
		this.m_tabRevertKnightState = GameData.GetInstance().GetWargearData().CreateCustomizationSnapshot();
		this.m_customisationKnightState = new KnightState();
		CustomisationPreviewStateInfo customisationPreviewStateInfo = null;
		// A saved state exists only when Exit ran during a temporary exit, so this branch resumes
		// that session instead of starting fresh.
		if (UIScreen_Customisation.s_savedCustomisationKnightState != null)
		{
			this.m_customisationKnightState.CopyFrom(UIScreen_Customisation.s_savedCustomisationKnightState);
			customisationPreviewStateInfo = this.m_customisationKnightState.CustomisationPreviewState;
			if (customisationPreviewStateInfo != null)
			{
				// Takes back the revert snapshot stored in the preview info, then drops the
				// preview info from the working copy so it is not treated as a pending restore on
				// a later entry.
				this.m_tabRevertKnightState.CopyFrom(customisationPreviewStateInfo.m_tabRevertKnightState);
				customisationPreviewStateInfo.m_tabRevertKnightState = null;
				this.m_customisationKnightState.CustomisationPreviewState = null;
			}
		}
		else
		{
			// Fresh session: start from whatever knight state is active right now.
			this.m_customisationKnightState.CopyFrom(GameData.GetInstance().GetActiveKnightState());
		}
		// From here on the working copy is the active knight state. The special-livery checks
		// below read it back.
		GameData.GetInstance().SetActiveKnightState(this.m_customisationKnightState, true);
		KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
		this.m_selectedSlot = ItemSlot.None;
		this.m_lastSlotSelected = ItemSlot.None;
		this.m_firstTimeInit = true;
		// NoExit mode marks a first visit. Cancel is disabled then, so the player must finish, and
		// UpdateButtonBar demands at least one change.
		this.m_firstVisitToScreen = (UIActions.GetInstance().GetCustomiseScreenMode() == CustomiseScreenMode.NoExit);
		this.m_cancelButton.SetInteractable(!this.m_firstVisitToScreen);
		this.m_cancelButton.m_textLabel.text = GameText.Get((!UIScreen_Customisation.InPhotoCompetitionFlow) ? "STR_REVERTANDEXIT" : "STR_BACK", false);
		this.m_photoCompetitionBranding.SetActive(DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoComp));
		// Resuming a temporary exit restores the tab, the locked item and the slot.
		// BeginCurrentTab(true) keeps the restored revert snapshot and locked selection instead of
		// resetting them.
		if (customisationPreviewStateInfo != null)
		{
			this.m_selectedTab = customisationPreviewStateInfo.m_selectedTab;
			this.m_LockedSelection = customisationPreviewStateInfo.m_lockedSelection;
			this.m_lastSlotSelected = customisationPreviewStateInfo.m_selectedSlot;
			this.m_tabs.SelectTab((int)this.m_selectedTab, false);
			this.BeginCurrentTab(true);
		}
		else
		{
			// In photo-competition flow a special livery is swapped for the stored customisable
			// livery and the knight is redrawn. Because the next test also requires being outside
			// that flow, this case then falls through to the livery-unlocked, first-visit or
			// mode-based choice.
			if (activeKnightState.HasSpecialLiveryEquipped() && UIScreen_Customisation.InPhotoCompetitionFlow)
			{
				this.m_gdwg.ApplyStoredCustomisableLivery();
				FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
			}
			// Starting tab, in priority order: Liveries when a special livery is worn, Liveries
			// during the livery-unlocked flow, SimpleMode on a first visit, otherwise whichever
			// mode s_simpleMode remembers.
			if (activeKnightState.HasSpecialLiveryEquipped() && !UIScreen_Customisation.InPhotoCompetitionFlow)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.Liveries;
				this.BeginCurrentTab(false);
			}
			else if (UIScreen_Customisation.InLiveryUnlockedFirstTimeFlow)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.Liveries;
				this.BeginCurrentTab(false);
			}
			else if (this.m_firstVisitToScreen)
			{
				// A first visit refreshes which unlocks count as seen and forces simple mode. The
				// static flag keeps simple mode for later visits until the player toggles it.
				UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
				unlockDefs.RefreshUnlocksSeen();
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.SimpleMode;
				UIScreen_Customisation.s_simpleMode = true;
				this.BeginCurrentTab(false);
			}
			else
			{
				if (UIScreen_Customisation.s_simpleMode)
				{
					this.m_selectedTab = UIScreen_Customisation.CustomisationTab.SimpleMode;
				}
				else
				{
					this.m_selectedTab = UIScreen_Customisation.CustomisationTab.PrimaryPaint;
				}
				this.BeginCurrentTab(false);
			}
		}
		// m_selectedSlot was reset to None above, and OnSlotSelected does nothing on an unchanged
		// slot. So when no slot is restored, the whole-knight camera has to be set here directly.
		if (this.m_lastSlotSelected == ItemSlot.None)
		{
			FrontEnd.GetInstance().ChangeCamera("ItemSlot_None", false);
		}
		this.OnSlotSelected(this.m_lastSlotSelected, false);
		// Applies the list's current selection to the working copy as if it were tapped. This runs
		// the unlock check, so a restored or already-equipped locked item sets m_LockedSelection
		// again.
		this.OnSelectionTapped(true);
		this.UpdateBonusStatInfo();
		// While m_firstTimeInit is true, OnTabSelected switches tabs without running
		// CheckForUnlocks, so the set-up steps above neither play sounds nor revert anything.
		this.m_firstTimeInit = false;
		// Every entry re-arms the confirmation dialog for randomising. ConfirmRandomizeKnight
		// clears it for the rest of the visit.
		this.m_warnBeforeRandomising = true;
		this.m_debugTexture.gameObject.SetActive(false);
	}

	public override void Exit()
	{
		// A temporary exit stores a copy of the working state plus a preview record: locked
		// selection, tab, revert snapshot and slot. BeginEnter rebuilds the session from it. The
		// revert snapshot is stored by reference; BeginEnter copies it back. Any other exit
		// discards the saved session.
		if (UIActions.GetInstance().IsExitingCustomisationTemporarily())
		{
			UIScreen_Customisation.s_savedCustomisationKnightState = new KnightState();
			UIScreen_Customisation.s_savedCustomisationKnightState.CopyFrom(this.m_customisationKnightState);
			CustomisationPreviewStateInfo customisationPreviewStateInfo = new CustomisationPreviewStateInfo();
			customisationPreviewStateInfo.m_lockedSelection = this.m_LockedSelection;
			customisationPreviewStateInfo.m_selectedTab = this.m_selectedTab;
			customisationPreviewStateInfo.m_tabRevertKnightState = this.m_tabRevertKnightState;
			customisationPreviewStateInfo.m_selectedSlot = this.m_selectedSlot;
			UIScreen_Customisation.s_savedCustomisationKnightState.CustomisationPreviewState = customisationPreviewStateInfo;
		}
		else
		{
			UIScreen_Customisation.s_savedCustomisationKnightState = null;
		}
		// Clears the working copy as the active state. It also returns the mode to Normal, so the
		// next entry is not a NoExit first visit unless set again, and triggers the profile send.
		GameData.GetInstance().SetActiveKnightState(null, true);
		UIActions.GetInstance().SetCustomiseScreenMode(CustomiseScreenMode.Normal);
		BackEnd.GetInstance().TriggerKnightProfileSend();
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		// Runs every frame: carries out any pending livery scroll, then refreshes the player's
		// knight so it shows the latest edits.
		this.UpdateScrollToUnlockedLivery();
		WargearManager wargearManager = WargearManagers.Get(KnightInstance.Player);
		wargearManager.RefreshKnight();
	}

	private void UpdateScrollToUnlockedLivery()
	{
		// Waits until the screen is active in the hierarchy, so a request made while hidden is
		// carried out later. Both flags are cleared before the lookup, so the scroll is tried only
		// once, even when the livery isn't in the list (index -1).
		if (UIScreen_Customisation.m_needToScrollToUnlockedLivery && base.gameObject.activeInHierarchy)
		{
			UIScreen_Customisation.m_needToScrollToUnlockedLivery = false;
			UIScreen_Customisation.InLiveryUnlockedFirstTimeFlow = false;
			int num = this.FindIndexOfLivInLiveryList(UIScreen_Customisation.UnlockedLiveryName);
			if (num != -1)
			{
				this.m_liveryList.OnItemSelected(num);
			}
		}
	}

	public void OnTabSelected(int tab)
	{
		// Outside set-up, CheckForUnlocks(false) plays the nav sound. If a locked item is being
		// previewed, it plays the denied sound and reverts to the tab snapshot before the switch.
		if (this.m_firstTimeInit || !this.CheckForUnlocks(false))
		{
			// Indices 0–5 map to the enum values of the same number. Any other index, such as 7
			// for SimpleMode, leaves m_selectedTab unchanged, and BeginCurrentTab restarts the
			// current tab. RandomizeKnight relies on that.
			if (tab == 0)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.PrimaryPaint;
			}
			if (tab == 1)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.TrimPaint;
			}
			if (tab == 2)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.Emblems;
			}
			if (tab == 3)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.DetailPaint;
			}
			if (tab == 4)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.DetailPattern;
			}
			if (tab == 5)
			{
				this.m_selectedTab = UIScreen_Customisation.CustomisationTab.DetailLayout;
			}
			this.BeginCurrentTab(false);
		}
		else
		{
			this.m_tabs.SelectTab((int)this.m_selectedTab, false);
		}
	}

	public void OnSlotButtonClicked(ItemSlot slot)
	{
		// Choosing the whole knight (None) while either thumbnail shows more than one colour
		// queues the full-knight warning dialog. The slot still changes straight away.
		if (slot == ItemSlot.None && (this.m_buttonThumbnailMainColor.GetColorCount() > 1 || this.m_buttonThumbnailDetailColor.GetColorCount() > 1))
		{
			PTUIDialogManager.QueueDialog(this.m_fullKnightWarningDialogDefinition, PTUIDialogManager.BackgroundMode.Blur, 0f);
		}
		this.OnSlotSelected(slot, false);
	}

	public void OnSlotSelected(ItemSlot slot, bool skipUnlockCheck = false)
	{
		// Acts only on a real change. BeginCurrentTab passes skipUnlockCheck because it has just
		// reset the locked selection itself; other callers let CheckForUnlocks revert a locked
		// preview first.
		if (this.m_selectedSlot != slot && (skipUnlockCheck || !this.CheckForUnlocks(false)))
		{
			this.m_selectedSlot = slot;
			if (this.m_selectedSlot == ItemSlot.None)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_None", false);
			}
			if (this.m_selectedSlot == ItemSlot.Helm)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Helm", false);
			}
			if (this.m_selectedSlot == ItemSlot.Carapace)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Carapace", false);
			}
			if (this.m_selectedSlot == ItemSlot.Pauldrons)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Pauldrons", false);
			}
			if (this.m_selectedSlot == ItemSlot.Chest)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Chest", false);
			}
			if (this.m_selectedSlot == ItemSlot.Shield)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Shield", false);
			}
			if (this.m_selectedSlot == ItemSlot.Legs)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Legs", false);
			}
			// The slot is remembered only on tabs with a slot bar. Leaving PrimaryPaint for
			// Emblems, which forces None, and coming back restores the earlier slot, for example
			// Helm.
			if (this.m_hasSlotBar)
			{
				this.m_lastSlotSelected = slot;
			}
			// BeginCurrentTab calls back into OnSlotSelected with the same slot. That inner call
			// sees no change, so the nesting stops after one level.
			this.BeginCurrentTab(false);
		}
		// Runs even when the slot didn't change, so the randomise button, slot highlights and slot
		// label always match the current tab and slot.
		this.m_randomizeButton.SetActive(this.m_selectedSlot == ItemSlot.None && this.m_selectedTab != UIScreen_Customisation.CustomisationTab.Liveries && !UIScreen_Customisation.InPhotoCompetitionFlow);
		for (int i = 0; i < this.m_slots.Length; i++)
		{
			bool flag = this.m_slots[i].m_slot == this.m_selectedSlot;
			this.m_slots[i].SetSelected(flag);
			if (flag)
			{
				string text = GameText.Get(this.m_slots[i].GetSlotName(), false);
				this.m_selectedSlotLabel.text = text;
			}
		}
	}

	/// <summary>
	/// Shows one of three panel roots (liveries, simple, advanced), resets the revert point unless
	/// told to preserve it, fixes the slot, then fills the list for the current tab.
	/// </summary>
	public void BeginCurrentTab(bool preserveLockedSelectionAndRevertState = false)
	{
		bool flag = this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Liveries;
		this.m_liveriesRoot.SetActive(flag);
		bool flag2 = this.m_selectedTab == UIScreen_Customisation.CustomisationTab.SimpleMode;
		this.m_customisationRootSimple.SetActive(flag2);
		this.m_customisationRoot.SetActive(!flag && !flag2);
		// The snapshot taken here is what RevertKnightChanges returns to, so a revert undoes only
		// edits made since this tab started.
		if (!preserveLockedSelectionAndRevertState)
		{
			this.m_tabRevertKnightState = GameData.GetInstance().GetWargearData().CreateCustomizationSnapshot();
			this.m_LockedSelection = null;
		}
		this.UpdateBonusStatInfo();
		// Only PrimaryPaint and DetailPaint paint per slot. Every other tab edits the whole
		// knight, so its slot is forced to None below.
		this.m_hasSlotBar = (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.PrimaryPaint || this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailPaint);
		this.m_randomizeButton.SetActive(this.m_selectedSlot == ItemSlot.None && this.m_selectedTab != UIScreen_Customisation.CustomisationTab.Liveries && !UIScreen_Customisation.InPhotoCompetitionFlow);
		bool flag3 = this.m_hasSlotBar && !flag2;
		this.m_slotBar.SetActive(flag3);
		this.m_selectedSlotLabel.gameObject.SetActive(flag3);
		if (!flag3)
		{
			this.OnSlotSelected(ItemSlot.None, true);
		}
		else
		{
			this.OnSlotSelected(this.m_lastSlotSelected, true);
		}
		// Each tab's begin step fills its list with the working copy's current value as the
		// initial selection. SimpleMode reuses the primary-paint logic with its own list.
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.PrimaryPaint)
		{
			this.PrimaryPaintTab_Begin(this.m_primaryColorList);
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.TrimPaint)
		{
			this.TrimPaintTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Emblems)
		{
			this.EmblemsTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailPaint)
		{
			this.DetailPaintTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailPattern)
		{
			this.DetailPatternTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailLayout)
		{
			this.DetailLayoutTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Liveries)
		{
			this.LiveriesTab_Begin();
		}
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.SimpleMode)
		{
			this.PrimaryPaintTab_Begin(this.m_simpleColorList);
		}
		this.UpdateButtonBar();
	}

	public void OnSelectionTapped(bool changed)
	{
		// A new pick clears the locked selection before the tab handler runs, so m_LockedSelection
		// ends up reflecting only the item just chosen.
		if (changed)
		{
			this.m_LockedSelection = null;
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.PrimaryPaint)
			{
				this.PrimaryPaintTab_OnSelectionChanged(this.m_primaryColorList);
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.TrimPaint)
			{
				this.TrimPaintTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Emblems)
			{
				this.EmblemsTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailPaint)
			{
				this.DetailPaintTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailPattern)
			{
				this.DetailPatternTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.DetailLayout)
			{
				this.DetailLayoutTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Liveries)
			{
				this.LiveriesTab_OnSelectionChanged();
			}
			if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.SimpleMode)
			{
				this.PrimaryPaintTab_OnSelectionChanged(this.m_simpleColorList);
			}
		}
		else if (this.m_LockedSelection != null)
		{
			this.FinishedButtonPressed();
		}
		this.UpdateButtonBar();
		this.UpdateBonusStatInfo();
	}

	private void UpdateButtonBar()
	{
		// While a locked item is previewed, the unlock button replaces the finished button.
		// Currency-locked items show their cost and stay fully interactive; progress-locked items
		// show a requirements prompt in the semi-interactive style.
		if (this.m_LockedSelection != null)
		{
			this.m_knightUnchangedPrompt = false;
			this.m_finishedButton.gameObject.SetActive(false);
			this.m_unlockButton.gameObject.SetActive(true);
			if (this.m_LockedSelection.m_state == UnlockState.CurrencyLocked)
			{
				UnlockDef unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(this.m_LockedSelection.m_id);
				this.m_unlockButtonText.text = string.Format(GameText.Get("STR_UNLOCK_SELECTION_WITH_COST", false), GameText.GetDualCurrencyString(unlockDef.m_hardCurrency, unlockDef.m_softCurrency));
				this.m_unlockButton.SetSemiInteractible(false);
			}
			else
			{
				this.m_unlockButtonText.text = GameText.Get("STR_SEE_REQUIREMENTS", false);
				this.m_unlockButton.SetSemiInteractible(true);
			}
		}
		else
		{
			this.m_knightUnchangedPrompt = false;
			// On a first visit the finished button goes semi-interactive while the working copy's
			// customisation still equals the main knight's. FinishedButtonPressed then shows the
			// must-change dialog instead of committing.
			if (this.m_firstVisitToScreen)
			{
				this.m_knightUnchangedPrompt = this.m_customisationKnightState.IsCustomisationEqualTo(GameData.GetInstance().GetMainKnightState());
			}
			this.m_finishedButton.SetSemiInteractible(this.m_knightUnchangedPrompt);
			this.m_finishedButton.gameObject.SetActive(true);
			this.m_unlockButton.gameObject.SetActive(false);
		}
		this.m_toggleLiveriesButtonText.text = GameText.Get((this.m_selectedTab != UIScreen_Customisation.CustomisationTab.Liveries) ? "STR_LIVERIES" : "STR_CUSTOMISE", false);
		this.m_toggleModeButtonText.text = GameText.Get((!UIScreen_Customisation.s_simpleMode) ? "STR_SIMPLE" : "STR_ADVANCED", false);
		this.m_toggleLiveriesButton.SetInteractable(!UIScreen_Customisation.InPhotoCompetitionFlow);
		KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
		// Tab buttons 4 and 5 (DetailPattern, DetailLayout) work only once a secondary colour is
		// assigned.
		bool flag = activeKnightState.IsSecondaryColorAssigned();
		this.m_tabs.SetButtonInteractable(4, flag);
		this.m_tabs.SetButtonInteractable(5, flag);
		this.m_gdwg.ApplyAutomatedColoring();
		this.m_buttonThumbnailMainColor.Refresh(this.m_customisationKnightState);
		this.m_buttonThumbnailDetailColor.Refresh(this.m_customisationKnightState);
		this.m_buttonThumbnailTrimColor.Refresh(this.m_customisationKnightState);
		this.m_buttonThumbnailEmblemImage.Refresh(this.m_wgdb.GetEmblem(activeKnightState.CurrentEmblem));
		// The livery with id "LC1" supplies the pattern and layout textures for the thumbnails.
		// The detail tabs and RandomizeKnight use it the same way.
		WargearLiveryData livery = this.m_wgdb.GetLivery("LC1");
		this.m_buttonThumbnailPatternImage.Refresh(livery.GetPattern(activeKnightState.CurrentPattern));
		this.m_buttonThumbnailLayoutImage.Refresh(livery.GetPatternLayout(activeKnightState.CurrentPatternLayout));
	}

	/// <summary>
	/// Returns true only when showDialog is set and a locked item is previewed. Then it shows the
	/// requirements dialog for progress locks, or stores the costs and starts the spend-currency
	/// flow that calls PurchaseSuccessful. With showDialog false it never blocks: it plays a sound
	/// and, for a locked preview, reverts it.
	/// </summary>
	public bool CheckForUnlocks(bool showDialog)
	{
		bool result;
		if (this.m_LockedSelection == null)
		{
			if (!showDialog)
			{
				PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
			}
			result = false;
		}
		else if (!showDialog)
		{
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
			this.RevertKnightChanges();
			result = false;
		}
		else
		{
			if (this.m_LockedSelection.m_state == UnlockState.ProgressLocked)
			{
				UnlockDef unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(this.m_LockedSelection.m_id);
				string longProgressLockedText = unlockDef.GetLongProgressLockedText(this.m_LockedSelection.m_dispName);
				this.m_cantUnlockDialogDefinition.SetExtendedMessage(longProgressLockedText);
				PTUIDialogManager.QueueDialog(this.m_cantUnlockDialogDefinition, PTUIDialogManager.BackgroundMode.Blur, 0f);
			}
			else
			{
				UnlockDef unlockDef2 = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(this.m_LockedSelection.m_id);
				this.m_hardCurrencyCost = unlockDef2.m_hardCurrency;
				this.m_softCurrencyCost = unlockDef2.m_softCurrency;
				string message = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY", false), this.m_LockedSelection.m_dispName, GameText.GetDualCurrencyString(this.m_hardCurrencyCost, this.m_softCurrencyCost));
				UIActions.GetInstance().SpendCurrency(message, false, this.m_hardCurrencyCost, this.m_softCurrencyCost, 0, new UIPurchaseHelper.PurchaseFlowCompletedFunc(this.PurchaseSuccessful), new UIActions.SpendCurrencyOptions
				{
					dontAppendCost = true,
					forceConfirmation = true
				}, false);
			}
			result = true;
		}
		return result;
	}

	public void OnCancelUnlock()
	{
	}

	/// <summary>
	/// Applies the tab snapshot, then restarts the tab. The restart takes a new snapshot of the
	/// reverted state and clears the locked selection.
	/// </summary>
	public void RevertKnightChanges()
	{
		this.m_gdwg.ApplyCustomisationState(this.m_tabRevertKnightState, false);
		this.BeginCurrentTab(false);
	}

	/// <summary>
	/// Uses the costs stored by CheckForUnlocks(true). The hard-currency shortfall is checked
	/// first: with a cost of 0 hard and 500 soft and 200 soft held, the soft panel asks for 500. If
	/// both balances are enough, the unlock completes at once.
	/// </summary>
	public void OnProcessUnlocks()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		int currency = playerData.GetCurrency(ECurrencyType.Hard);
		int currency2 = playerData.GetCurrency(ECurrencyType.Soft);
		bool flag = currency >= this.m_hardCurrencyCost && currency2 >= this.m_softCurrencyCost;
		if (!flag)
		{
			UIDialog_InsufficientCurrency uidialog_InsufficientCurrency = (UIDialog_InsufficientCurrency)PTUIDialogManager.GetListedDialog("UIDialog_InsufficientCurrency");
			if (this.m_hardCurrencyCost > currency)
			{
				uidialog_InsufficientCurrency.PopulatePanels(ECurrencyType.Hard, this.m_hardCurrencyCost, new UIPurchaseHelper.PurchaseFlowCompletedFunc(this.PurchaseSuccessful), null, null);
			}
			else
			{
				uidialog_InsufficientCurrency.PopulatePanels(ECurrencyType.Soft, this.m_softCurrencyCost, new UIPurchaseHelper.PurchaseFlowCompletedFunc(this.PurchaseSuccessful), null, null);
			}
			UIActions.GetInstance().RequestDialog(uidialog_InsufficientCurrency);
		}
		else
		{
			this.PurchaseSuccessful();
		}
	}

	/// <summary>
	/// m_LockedSelection must still be set here. Its id is read before BeginCurrentTab, which
	/// clears it.
	/// </summary>
	public void PurchaseSuccessful()
	{
		UnlockDef unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(this.m_LockedSelection.m_id);
		unlockDef.MarkAsUnlocked();
		GameData.GetInstance().RequestSaveGame();
		this.BeginCurrentTab(false);
		// Analytics records the hard cost when it is above zero, otherwise the soft cost. Costs of
		// 10 hard and 500 soft log Hard 10; 0 hard and 500 soft log Soft 500.
		ECurrencyType type = ECurrencyType.Soft;
		int num = this.m_softCurrencyCost;
		if (this.m_hardCurrencyCost > 0)
		{
			type = ECurrencyType.Hard;
			num = this.m_hardCurrencyCost;
		}
		PTDeltaDNAProducts analytics_productsReceived = new PTDeltaDNAProducts();
		analytics_productsReceived.AddItem(AnalyticsHelper.CreateCustomisationItem(unlockDef));
		PTDeltaDNATransaction transation = AnalyticsHelper.CreatePurchaseTransaction("Customisation", unlockDef.m_unlockId, type, num, analytics_productsReceived);
		Analytics.GetCastedInstance().RecordEvent_Transaction(transation, false);
	}

	/// <summary>
	/// Only currency-locked and progress-locked states set m_LockedSelection. Other states leave it
	/// as the caller left it, which OnSelectionTapped has already cleared. The item is marked seen
	/// in every case.
	/// </summary>
	private void UnlockCheck(string id, string dispName)
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		UnlockDef unlockDef = unlockDefs.GetUnlockDef(id);
		UnlockState unlockState = unlockDef.GetUnlockState();
		if (unlockState == UnlockState.CurrencyLocked)
		{
			this.m_LockedSelection = new CustomisationLockedSelection(unlockState, id, dispName);
		}
		else if (unlockState == UnlockState.ProgressLocked)
		{
			this.m_LockedSelection = new CustomisationLockedSelection(unlockState, id, dispName);
		}
		unlockDef.MarkAsSeen();
	}

	/// <summary>
	/// Shows the customisation bonus when one applies. The effect amount is scaled by 100 and
	/// truncated, so 0.25 becomes 25, and it is shown yellow on a second line. With no bonus the
	/// panel is hidden.
	/// </summary>
	private void UpdateBonusStatInfo()
	{
		GameDataWargear wargearData = GameData.GetInstance().GetWargearData();
		EItemEffectType itemEffectType = EItemEffectType.None;
		float num = 0f;
		string text = string.Empty;
		bool customisationBonus = wargearData.GetCustomisationBonus(out itemEffectType, out num, out text);
		if (customisationBonus)
		{
			this.m_bonusStatInfo.text = text + "\n<#ffff00>" + ItemEffects.GetInstance().GetFormattedEffectString(itemEffectType, (int)(num * 100f));
			this.m_bonusStatPanel.gameObject.SetActive(true);
		}
		else
		{
			this.m_bonusStatPanel.gameObject.SetActive(false);
		}
	}

	public void ToggleModeButtonPressed()
	{
		// Throws away any locked preview before switching modes. Leaving the Liveries tab also
		// restores the stored customisable livery so the paint tabs edit it rather than a special
		// livery.
		this.CheckForUnlocks(false);
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Liveries)
		{
			this.m_gdwg.ApplyStoredCustomisableLivery();
			FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
		}
		// Flips s_simpleMode between SimpleMode and PrimaryPaint, and clears the remembered slot
		// so the new tab starts on the whole knight.
		if (!UIScreen_Customisation.s_simpleMode)
		{
			this.m_selectedTab = UIScreen_Customisation.CustomisationTab.SimpleMode;
			this.m_tabs.SelectTab((int)this.m_selectedTab);
			this.m_lastSlotSelected = ItemSlot.None;
			UIScreen_Customisation.s_simpleMode = true;
		}
		else
		{
			this.m_selectedTab = UIScreen_Customisation.CustomisationTab.PrimaryPaint;
			this.m_tabs.SelectTab((int)this.m_selectedTab);
			this.m_lastSlotSelected = ItemSlot.None;
			UIScreen_Customisation.s_simpleMode = false;
		}
		this.BeginCurrentTab(false);
	}

	public void ToggleLiveriesButtonPressed()
	{
		this.CheckForUnlocks(false);
		// Leaving Liveries restores the stored customisable livery and returns to the tab for the
		// current mode. Entering Liveries first stores the current customisable livery so it can
		// be brought back later.
		if (this.m_selectedTab == UIScreen_Customisation.CustomisationTab.Liveries)
		{
			this.m_gdwg.ApplyStoredCustomisableLivery();
			FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
			this.m_selectedTab = ((!UIScreen_Customisation.s_simpleMode) ? UIScreen_Customisation.CustomisationTab.PrimaryPaint : UIScreen_Customisation.CustomisationTab.SimpleMode);
			this.m_tabs.SelectTab((int)this.m_selectedTab);
			this.m_lastSlotSelected = ItemSlot.None;
		}
		else
		{
			UnityEngine.Debug.Log("CurrentTab = " + this.m_selectedTab);
			this.m_gdwg.UpdateStoredCustomisableLivery();
			this.m_selectedTab = UIScreen_Customisation.CustomisationTab.Liveries;
		}
		this.BeginCurrentTab(false);
	}

	public void ShowCancelConfirmDialog()
	{
		UIActions.GetInstance().RequestDialog(this.m_cancelConfirmDialog);
	}

	public void ConfirmCancelAndLooseChanges()
	{
		// Shows the main knight again and copies its customisation over the working copy,
		// discarding every edit, before navigating away.
		FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetMainKnightState());
		this.m_customisationKnightState.CopyCustomisationFrom(GameData.GetInstance().GetMainKnightState());
		this.GoToCorrectScreen(false);
	}

	public void CancelButtonPressed()
	{
		// Asks for confirmation only when the working copy differs from the main knight; otherwise
		// it leaves straight away.
		bool flag = this.m_customisationKnightState.IsCustomisationEqualTo(GameData.GetInstance().GetMainKnightState());
		if (flag)
		{
			this.GoToCorrectScreen(false);
		}
		else
		{
			this.ShowCancelConfirmDialog();
		}
	}

	public void FinishedButtonPressed()
	{
		// On a first visit with nothing changed, only the must-change dialog is shown.
		if (this.m_finishedButton.IsSemiInteractible() && this.m_knightUnchangedPrompt)
		{
			PTUIDialogManager.QueueDialog(this.m_youMustChangeSomethingDialogDefinition, PTUIDialogManager.BackgroundMode.Blur, 0f);
			return;
		}
		// A locked preview makes CheckForUnlocks(true) open its dialogs and return true, so
		// nothing is committed. The save-if-required call at the end still runs.
		if (!this.CheckForUnlocks(true))
		{
			// On the Liveries tab the stored customisable livery is not updated from the working
			// copy, which may hold a special livery at that point.
			if (this.m_selectedTab != UIScreen_Customisation.CustomisationTab.Liveries)
			{
				this.m_gdwg.UpdateStoredCustomisableLivery();
			}
			Analytics.GetCastedInstance().RecordEvent_Customisation(this.m_customisationKnightState);
			// Commits the working copy's customisation to the main knight state and its items,
			// then clears the active override and resets the revert point before requesting a
			// save.
			GameData.GetInstance().GetMainKnightState().CopyCustomisationFrom(this.m_customisationKnightState);
			GameData.GetInstance().GetMainKnightState().ApplyCustomisationToItems();
			GameData.GetInstance().SetActiveKnightState(null, true);
			this.m_tabRevertKnightState = GameData.GetInstance().GetWargearData().CreateCustomizationSnapshot();
			GameData.GetInstance().RequestSaveGame();
			// Only the ChaosKnight mesh queues an extra dialog after committing; the other two
			// mesh types go straight on.
			switch (this.m_customisationKnightState.KnightMesh)
			{
			case KnightModel.MeshType.ImperialKnight:
				break;
			case KnightModel.MeshType.ChaosKnight:
			{
				PTUIDefaultDialog ptuidefaultDialog = (PTUIDefaultDialog)PTUIDialogManager.GetListedDialog("UIDialog_ChaosKnightHeresy");
				PTUIDialogManager.QueueDialog(ptuidefaultDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
				break;
			}
			case KnightModel.MeshType.QuestorisKnight:
				break;
			}
			this.GoToCorrectScreen(true);
		}
		GameData.GetInstance().SaveGameIfRequired();
	}

	private void GoToCorrectScreen(bool goingForwards)
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		unlockDefs.RefreshUnlocksSeen();
		// Photo-competition flow goes forward to KnightPhoto or back to Home. Normal mode returns
		// to the previous screen. Any other mode, such as NoExit, goes to Home.
		if (UIScreen_Customisation.InPhotoCompetitionFlow)
		{
			UIActions.GetInstance().GoToScreen((!goingForwards) ? "Home" : "KnightPhoto");
		}
		else if (UIActions.GetInstance().GetCustomiseScreenMode() == CustomiseScreenMode.Normal)
		{
			UIActions.GetInstance().GoToPreviousScreen();
		}
		else
		{
			UIActions.GetInstance().GoToScreen("Home");
		}
	}

	public void ConfirmRandomizeKnight()
	{
		this.m_warnBeforeRandomising = false;
		this.RandomizeKnight();
	}

	public void RandomizeKnight()
	{
		// The first call queues the confirmation dialog. ConfirmRandomizeKnight clears the warning
		// flag and calls back in, so the dialog isn't shown again this visit.
		if (this.m_warnBeforeRandomising)
		{
			PTUIDialogManager.QueueDialog(this.m_randomiseConfirmDialogDefinition, PTUIDialogManager.BackgroundMode.Blur, 0f);
		}
		else
		{
			KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
			WargearColor randomColor = this.m_wgdb.GetRandomColor(WargearColorUsage.Primary);
			WargearColor randomColor2 = this.m_wgdb.GetRandomColor(WargearColorUsage.Secondary);
			WargearColor randomColor3 = this.m_wgdb.GetRandomColor(WargearColorUsage.Trim);
			// Slot None paints the whole knight. Trim, emblem, pattern and layout are set directly
			// on the active state, and no unlock check runs on these picks.
			activeKnightState.SetPrimaryColor(ItemSlot.None, randomColor);
			activeKnightState.SetSecondaryColor(ItemSlot.None, randomColor2);
			activeKnightState.CurrentTrimColor = randomColor3.m_id;
			WargearTextureListEntry randomEmblem = this.m_wgdb.GetRandomEmblem();
			activeKnightState.CurrentEmblem = randomEmblem.m_id;
			WargearLiveryData livery = this.m_wgdb.GetLivery("LC1");
			WargearTextureListEntry randomPattern = livery.GetRandomPattern();
			WargearTextureListEntry randomLayout = livery.GetRandomLayout();
			activeKnightState.CurrentPattern = randomPattern.m_id;
			activeKnightState.CurrentPatternLayout = randomLayout.m_id;
			this.m_LockedSelection = null;
			// Restarts the current tab so its list shows the new random values. A tab outside 0–5
			// keeps its value through OnTabSelected.
			this.OnTabSelected((int)this.m_selectedTab);
			GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PaintKnight, null);
			this.UpdateButtonBar();
		}
	}

	private void LiveriesTab_Begin()
	{
		// The equipped special livery, which may be null, becomes the initial selection in the
		// livery list.
		this.m_liveryBefore = this.m_customisationKnightState.GetEquippedSpecialLivery();
		if (this.m_liveryBefore != null)
		{
			FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
		}
		else
		{
			FrontEnd.GetInstance().ActivateKnight(GameData.GetInstance().GetActiveKnightState());
		}
		List<WargearLiveryData> liveriesForCustomisationScreen = this.m_wgdb.GetLiveriesForCustomisationScreen();
		this.m_liveryList.PopulateList(liveriesForCustomisationScreen, this.m_liveryBefore);
		// Only sets the request. Process carries out the scroll once the screen is active.
		if (UIScreen_Customisation.InLiveryUnlockedFirstTimeFlow)
		{
			UIScreen_Customisation.m_needToScrollToUnlockedLivery = true;
		}
	}

	private void LiveriesTab_OnSelectionChanged()
	{
		KnightState customisationKnightState = this.m_customisationKnightState;
		WargearLiveryData selection = this.m_liveryList.GetSelection();
		if (selection != null)
		{
			// The mesh is captured before the livery is applied, so the knight model is
			// re-activated only when the chosen livery needs a different mesh type.
			global::KnightModel.MeshType knightMesh = customisationKnightState.KnightMesh;
			// A customisable livery brings back the stored customisable paint. A special livery is
			// applied by id, followed by automated colouring.
			if (selection.m_type == WargearLiveryType.Customizable)
			{
				this.m_gdwg.ApplyStoredCustomisableLivery();
				customisationKnightState.ApplyCustomisableLivery(true);
			}
			else
			{
				customisationKnightState.ApplySpecialLivery(selection.m_id);
				customisationKnightState.ApplyAutomatedColoring();
			}
			if (selection.KnightModelMeshType != knightMesh)
			{
				FrontEnd.GetInstance().ActivateKnight(customisationKnightState);
			}
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	private void PrimaryPaintTab_Begin(UIPaintColorList colorList)
	{
		// The slot selects which primary colour starts selected; None reads the whole-knight
		// colour.
		this.m_primaryColBefore = this.m_customisationKnightState.GetCurrentPrimaryColor(this.m_selectedSlot);
		List<WargearColor> list = this.m_wgdb.GetSortedPalette(WargearColorUsage.Primary);
		colorList.PopulateList(list, this.m_primaryColBefore);
	}

	private void PrimaryPaintTab_OnSelectionChanged(UIPaintColorList colorList)
	{
		WargearColor selection = colorList.GetSelection();
		if (selection != null)
		{
			this.m_customisationKnightState.SetPrimaryColor(this.m_selectedSlot, selection);
		}
		// Marks the slot as painted even when nothing is selected.
		this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
		if (selection != null)
		{
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
		// The paint quest only completes when the chosen colour isn't locked.
		if (this.m_LockedSelection == null)
		{
			GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PaintKnight, null);
		}
	}

	private void TrimPaintTab_Begin()
	{
		// Trim is one colour for the whole knight, so this tab has no slot bar.
		this.m_trimColBefore = this.m_customisationKnightState.GetCurrentTrimColor();
		List<WargearColor> list = this.m_wgdb.GetSortedPalette(WargearColorUsage.Trim);
		this.m_trimColorList.PopulateList(list, this.m_trimColBefore);
	}

	private void TrimPaintTab_OnSelectionChanged()
	{
		WargearColor selection = this.m_trimColorList.GetSelection();
		if (selection != null)
		{
			this.m_customisationKnightState.CurrentTrimColor = selection.m_id;
		}
		this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
		if (selection != null)
		{
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	private void EmblemsTab_Begin()
	{
		// Emblems are stored by id and converted to list entries through the database.
		this.m_emblemBefore = this.m_customisationKnightState.CurrentEmblem;
		List<WargearTextureListEntry> list = this.m_wgdb.GetSortedTextureList(this.m_wgdb.GetEmblems());
		this.m_emblemList.PopulateList(list, this.m_wgdb.GetEmblem(this.m_emblemBefore));
	}

	private void EmblemsTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = this.m_emblemList.GetSelection();
		if (selection != null)
		{
			this.m_customisationKnightState.CurrentEmblem = selection.m_id;
		}
		this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
		if (selection != null)
		{
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	private void DetailPaintTab_Begin()
	{
		// The slot selects which secondary colour starts selected.
		this.m_detailColBefore = this.m_customisationKnightState.GetCurrentSecondaryColor(this.m_selectedSlot);
		List<WargearColor> list = this.m_wgdb.GetSortedPalette(WargearColorUsage.Secondary);
		this.m_detailColorList.PopulateList(list, this.m_detailColBefore);
	}

	private void DetailPaintTab_OnSelectionChanged()
	{
		WargearColor selection = this.m_detailColorList.GetSelection();
		if (selection != null)
		{
			this.m_customisationKnightState.SetSecondaryColor(this.m_selectedSlot, selection);
		}
		this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
		if (selection != null)
		{
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	private void DetailPatternTab_Begin()
	{
		// Patterns come from the "LC1" livery's pattern maps, sorted by the database.
		this.m_patternBefore = this.m_customisationKnightState.CurrentPattern;
		WargearLiveryData livery = this.m_wgdb.GetLivery("LC1");
		List<WargearTextureListEntry> list = this.m_wgdb.GetSortedTextureList(livery.m_patternMaps);
		this.m_detailPatternList.PopulateList(list, livery.GetPattern(this.m_patternBefore));
	}

	private void DetailPatternTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = this.m_detailPatternList.GetSelection();
		if (selection != null)
		{
			// Unlike the paint and emblem handlers, this handler and the layout handler mark the
			// slot as painted only when an entry is selected.
			this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
			this.m_customisationKnightState.CurrentPattern = selection.m_id;
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	private void DetailLayoutTab_Begin()
	{
		// Layouts come from the "LC1" livery's pattern layouts, sorted by the database.
		this.m_layoutBefore = this.m_customisationKnightState.CurrentPatternLayout;
		WargearLiveryData livery = this.m_wgdb.GetLivery("LC1");
		List<WargearTextureListEntry> list = this.m_wgdb.GetSortedTextureList(livery.m_patternLayouts);
		this.m_detailLayoutList.PopulateList(list, livery.GetPatternLayout(this.m_layoutBefore));
	}

	private void DetailLayoutTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = this.m_detailLayoutList.GetSelection();
		if (selection != null)
		{
			this.m_customisationKnightState.MarkAsPainted(this.m_selectedSlot);
			this.m_customisationKnightState.CurrentPatternLayout = selection.m_id;
			this.UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name, false));
		}
	}

	public override void ProcessEndToolTips()
	{
		this.m_finishedButton.SetHighlighted(true);
	}

	/// <summary>
	/// The caller at UpdateScrollToUnlockedLivery treats -1 as "not in the list".
	/// </summary>
	private int FindIndexOfLivInLiveryList(string liveryID)
	{
		return this.m_liveryList.GeLivEntryIndexByID(liveryID);
	}

	/// <summary>
	/// Coroutine that waits for the given number of seconds and then sets the list's vertical
	/// normalised scroll position. In Unity's ScrollRect, 1 is the top and 0 is the bottom.
	/// </summary>
	private IEnumerator ScrollLiveryListToWithDelay(float scrollPos, float delay)
	{
		yield return new WaitForSeconds(delay);
		this.m_liveryList.m_scrollRectFocus.GetComponent<ScrollRect>().verticalNormalizedPosition = scrollPos;
		yield break;
	}

	/// <summary>
	/// Tab button indices match CustomisationTab values, so the enum is cast straight to an index
	/// for SelectTab.
	/// </summary>
	public UITabButtons m_tabs;

	public GameObject m_slotBar;

	/// <summary>
	/// One entry per slot button. OnSlotSelected highlights the entry whose m_slot matches the
	/// selected slot and shows its name.
	/// </summary>
	public UICustomisationSlot[] m_slots;

	public TextMeshProUGUI m_selectedSlotLabel;

	public GameObject m_liveriesRoot;

	public GameObject m_customisationRoot;

	public GameObject m_customisationRootSimple;

	public GameObject m_randomizeButton;

	public PTUIScreenButton m_toggleLiveriesButton;

	public GameObject m_photoCompetitionBranding;

	public UINavButton m_cancelButton;

	public UINavButton m_finishedButton;

	public UINavButton m_unlockButton;

	public TextMeshProUGUI m_unlockButtonText;

	public TextMeshProUGUI m_toggleLiveriesButtonText;

	public TextMeshProUGUI m_toggleModeButtonText;

	public GameObject m_bonusStatPanel;

	public TextMeshProUGUI m_bonusStatInfo;

	public UICustomisationLiveryList m_liveryList;

	public UIPaintColorList m_primaryColorList;

	public UIPaintColorList m_simpleColorList;

	public UIPaintColorList m_trimColorList;

	public UICustomisationTextureList m_emblemList;

	public UIPaintColorList m_detailColorList;

	public UICustomisationTextureList m_detailPatternList;

	public UICustomisationTextureList m_detailLayoutList;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailMainColor;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailDetailColor;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailTrimColor;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailEmblemImage;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailPatternImage;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailLayoutImage;

	public PTUIDialogDefinition m_cantUnlockDialogDefinition;

	public PTUIDialogDefinition m_payToUnlockDialogDefinition;

	public PTUIDialogDefinition m_fullKnightWarningDialogDefinition;

	public PTUIDialogDefinition m_randomiseConfirmDialogDefinition;

	public PTUIDialogDefinition m_youMustChangeSomethingDialogDefinition;

	public PTUIDialogDefinition m_cancelConfirmDialog;

	public RawImage m_debugTexture;

	/// <summary>
	/// Static, so it survives leaving the screen. It is non-null only after a temporary exit and is
	/// consumed by the next BeginEnter.
	/// </summary>
	private static KnightState s_savedCustomisationKnightState;

	private UIScreen_Customisation.CustomisationTab m_selectedTab;

	/// <summary>
	/// None means the whole knight. That is the only value on tabs without a slot bar.
	/// </summary>
	private ItemSlot m_selectedSlot;

	/// <summary>
	/// Set by CheckForUnlocks(true) from the locked item's unlock definition, and read by
	/// OnProcessUnlocks and PurchaseSuccessful.
	/// </summary>
	private int m_hardCurrencyCost;

	private int m_softCurrencyCost;

	private bool m_hasSlotBar;

	/// <summary>
	/// Slot to restore when returning to a tab with a slot bar. It is kept across temporary exits
	/// through the preview record.
	/// </summary>
	private ItemSlot m_lastSlotSelected;

	private WargearDatabase m_wgdb;

	private GameDataWargear m_gdwg;

	/// <summary>
	/// Non-null while a locked item is previewed. It swaps the finished button for the unlock
	/// button and stops FinishedButtonPressed from committing.
	/// </summary>
	private CustomisationLockedSelection m_LockedSelection;

	private bool m_firstTimeInit = true;

	/// <summary>
	/// True when entered in NoExit mode. It disables cancel and requires a change before finishing.
	/// </summary>
	private bool m_firstVisitToScreen;

	/// <summary>
	/// Set by UpdateButtonBar only on a first visit with an unchanged knight, and checked by
	/// FinishedButtonPressed.
	/// </summary>
	private bool m_knightUnchangedPrompt;

	private bool m_warnBeforeRandomising;

	/// <summary>
	/// Static mode flag, remembered across visits. It chooses between SimpleMode and PrimaryPaint
	/// when the screen or the Liveries toggle picks a paint tab.
	/// </summary>
	private static bool s_simpleMode;

	/// <summary>
	/// Static request set by LiveriesTab_Begin during the livery-unlocked flow and consumed by
	/// UpdateScrollToUnlockedLivery.
	/// </summary>
	private static bool m_needToScrollToUnlockedLivery;

	/// <summary>
	/// Each begin step records the working copy's current value here and passes it to its list as
	/// the initial selection.
	/// </summary>
	private string m_emblemBefore = string.Empty;

	private string m_patternBefore = string.Empty;

	private string m_layoutBefore = string.Empty;

	private WargearLiveryData m_liveryBefore;

	private WargearColor m_primaryColBefore;

	private WargearColor m_trimColBefore;

	private WargearColor m_detailColBefore;

	private static UIScreen_Customisation s_instance = null;

	/// <summary>
	/// The first six values equal the tab button indices that OnTabSelected maps. Liveries and
	/// SimpleMode are reached through the toggle buttons or BeginEnter.
	/// </summary>
	public enum CustomisationTab
	{
		PrimaryPaint,
		TrimPaint,
		Emblems,
		DetailPaint,
		DetailPattern,
		DetailLayout,
		Liveries,
		SimpleMode
	}
}
