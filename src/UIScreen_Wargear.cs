/*
 * Drives the wargear equipping screen. A row of slot buttons picks an item slot, which slides in
 * the inventory list for that slot and moves the camera to it. The player can then select and
 * compare items, equip them by button or drag, or scrap them. Selection lives in m_eSelectedSlot
 * and m_selected: most actions change one of them and then call Refresh, which updates the
 * advisor, slot buttons, item panels, inventory list and gear score text. The screen mode from
 * UIActions (Normal, Deploy or Multiplayer) sets camera names, which buttons show, whether mission
 * requirements apply, and what the bottom button does. Enter creates the tweeners and list pools
 * that Update and the list rely on, and Exit destroys the pools again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// The Wargear screen allows the player to equip wargear.
/// </summary>
public class UIScreen_Wargear : UIFrontEndScreen, IInventoryItemListParent
{
	/// <summary>
	/// Rich-text sprite tag placed in front of the score in the total gear score line built by
	/// Refresh.
	/// </summary>
	private const string GEAR_ICON_CODE = "<sprite=8>";

	// references.
	[SerializeField]
	GameObject m_inventoryItemWindow;
	[SerializeField]
	InventoryItemList m_inventoryItemList;
	[SerializeField]
	private Transform m_slotButtonHolder;
	[SerializeField]
	private RectTransform m_slotsPanelRect;
	[SerializeField]
	private DrateLinMeshPro NoItemsMessage;
	[SerializeField]
	private WargearItemInfoPanel EquippedItemPanel;
	[SerializeField]
	private WargearItemInfoPanel ComparisonItemPanel;
	[SerializeField]
	private GameObject ComparisonCancelButton;
	[SerializeField]
	private ItemComparison m_itemComparison;
	[SerializeField]
	private GameObject m_comparisonPanel;
	[SerializeField]
	private GameObject m_hideOnComparison;
	[SerializeField]
	private DestroyItemChecker m_destroyItemChecker;
	[SerializeField]
	private WargearRequirements m_requirementsPanel;
	[SerializeField]
	private GameObject m_newCarapaceWeaponCallout;

	//  deployment
	[SerializeField]
	private GameObject m_deploymentBar;
	[SerializeField]
	private PTUIScreenButton m_enterMissionButton = null;
	[SerializeField]
	private DrateLinMeshPro m_enterMissionButtonText = null;
	[SerializeField]
	private PTUIScreenButton m_backButton;
	[SerializeField]
	private PTUIScreenButton m_customisationButton;
	[SerializeField]
	private UINavButton m_craftingButton;
	[SerializeField]
	private Crafting_ItemsToCollectNotification m_craftingNotification;
	[SerializeField]
	private Customise_NewItemsUnlocked m_customisingNotification;
	[SerializeField]
	private UINavButton m_autoEquipButton;
	[SerializeField]
	private DrateLinMeshPro m_overallGearScoreText;

	// configuration.
	[SerializeField]
	private float m_slotPanelOffset; //  aspect ratio dependent.

	[SerializeField]
	private GameObject m_inventoryPanel;
	[SerializeField]
	private float m_inventoryPanelStart;
	[SerializeField]
	private float m_inventoryHeightChangeSpeed;

	[SerializeField]
	private DrateLinMeshPro m_inventoryPanelTitleText = null;

	[SerializeField]
	private float m_slotPanelMoveSpeed;

	[SerializeField]
	private PTUIDialogDefinition m_warnLoadoutDialog;
	[SerializeField]
	private PTUIDialogDefinition m_warnLoadoutWithAutoEquipDialog;
	[SerializeField]
	private PTUIDialogDefinition m_warnLoadoutManualEquipDialog;
	[SerializeField]
	private PTUIDialogDefinition m_warnAlreadyEquippedDialog;

	//	Dragging
	[SerializeField]
	DraggableInventoryItem m_draggableItem;
	[SerializeField]
	GameObject m_itemDropArea;
	[SerializeField]
	private GameObject m_itemDropTutorialBoundary;
	[SerializeField]
	private GameObject m_itemDropTutorialFinger;
	[SerializeField]
	private WargearAdvisorHotlinks m_advisorWindow;
	[SerializeField]
	private GameObject m_repaintButton;

	// private vars
	private PTValueTweener m_slotPanelPositionTweener;
	/// <summary>
	/// Its value is used directly as the requirements panel's vertical scale, and through that it
	/// shrinks the inventory panel. Refresh moves it Forward only when the equipped item fails
	/// mission requirements in deploy mode.
	/// </summary>
	private PTValueTweener m_inventoryHeightTweener;
	/// <summary>
	/// Item picked in the list for comparison; null means no comparison panel. It is cleared
	/// whenever the slot changes, an item is equipped or scrapped, or the comparison is closed.
	/// </summary>
	private InventoryItem m_selected;
	/// <summary>
	/// Slot whose inventory is open; ItemSlot.None is the overview, with the inventory slid away
	/// and the item panels hidden.
	/// </summary>
	private ItemSlot m_eSelectedSlot;
	private Transform m_inventoryPanelTrans;
	private ItemCompareLayout m_itemCompareLayout;
	private Button m_cancelCompareBtnComponent;
	/// <summary>
	/// Set when a slot is chosen and cleared on return to None; one of the conditions for the drag
	/// tutorial hints.
	/// </summary>
	private bool m_inventoryShownOrShowing;
	/// <summary>
	/// Captured once in Awake, before any resize, because UpdateSlidingPanels recomputes the height
	/// from it every frame.
	/// </summary>
	private float m_inventoryPanelOriginalHeight;
	/// <summary>
	/// Set only by UpdateAutoEquipButton. While true, the mission button is not highlighted, so
	/// only the auto-equip button draws attention.
	/// </summary>
	private bool m_autoEquipHighlighted;

	//  cheat buttons
	[SerializeField]
	private GameObject m_cratesButton;
	//  language dependent branding info
	[SerializeField]
	private DrateLinMeshPro LootCratesButtonLabel;
	[SerializeField]
	private GameObject m_cheatButton;
	//  elements to turn on when cheat button is visible
	[SerializeField]
	private GameObject CheatPanel;

	//  carapace weapon callout stuff
	private bool m_carapaceWeaponCalloutShownJustNow;

	// Statics
	public static UIScreen_Wargear s_Instance = null;

	/// <summary>
	/// Horizontal camera offset per slot, indexed by casting the selected ItemSlot to int, in the
	/// same order as cameraNames in OnSlotButtonPressed. Each entry is multiplied by
	/// FrontEnd.GetAspectModifier before use; entry 0 pairs with the overview camera and adds no
	/// offset.
	/// </summary>
	private static float[] s_aspectRatioOffsets = new float[]
	{
		0.0f,	//	KnightSection_Count
		1.0f,	//	KnightSection_Helm
		1.0f,	//	KnightSection_Carapace,
		1.5f,	//	KnightSection_Pauldrons,
		1.3f,	//	KnightSection_Chest,
		2.1f,	//	KnightSection_Legs,
		1.5f,	//	KnightSection_Shield,
		1.0f,	//	KnightSection_Gun,
		3.1f,	//	KnightSection_BackWeapon,
		2.0f,	//	KnightSection_CarapaceWeapon
		3.0f,	//	KnightSection_MeleeWeapon
	};

	/// <summary>
	/// Registers each constructed screen as the static instance, so s_Instance refers to the most
	/// recently constructed one.
	/// </summary>
	public UIScreen_Wargear() : base()
	{
		s_Instance = this;
	}

	public static UIScreen_Wargear GetInstance()
	{
		return s_Instance;
	}

	/// <summary>
	/// Caches components and the inventory panel's starting height. It registers this screen as the
	/// item list's receiver, so list events come back through the OnItem... callbacks below.
	/// </summary>
	void Awake()
	{
		m_inventoryItemList.SetReceiver(this);
		m_inventoryPanelTrans = m_inventoryPanel.transform;
		m_inventoryPanelOriginalHeight = m_inventoryPanel.GetComponent<RectTransform>().sizeDelta.y;
		m_itemCompareLayout = GetComponent<ItemCompareLayout>();
		m_cancelCompareBtnComponent = ComparisonCancelButton.GetComponentInChildren<Button>();
		m_advisorWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Chooses the scene camera by mode before handing on to the base entry.
	/// </summary>
	public override void BeginEnter()
	{
		//  set up which camera has to be used on the screen.
		if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer)
		{
			OverrideSceneCamera("FEScreen_Wargear_Multiplayer");
		}
		else
		{
			OverrideSceneCamera("FEScreen_Wargear");
		}

		base.BeginEnter();
	}

	/// <summary>
	/// Order matters here. The tweeners exist before Refresh and UpdateSlidingPanels use them,
	/// stats are recalculated before Refresh prints the gear score, and the slot is reset to None
	/// so Refresh takes the overview path.
	/// </summary>
	public override void Enter()
	{
		//  create the inventory listr
		m_inventoryItemList.CreateObjectPools();

		if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer)
		{
			FrontEnd.GetInstance().DisableAllNPCKnightGameObjects();
		}

		// Deploy mode switches the list to show requirements and changes which buttons
		// SetUpButtonBar enables.
		bool deployMode = (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy);

		if (deployMode)
		{
			FrontEnd.GetInstance().GetWargearAdvisor().Activate();
		}

		//  ensure local intervention flags are up to date
		WargearTutorialsChecker.UpdateTutorialFlags();
		m_itemDropArea.SetActive(false);
		m_slotPanelPositionTweener = new PTValueTweener(m_slotPanelMoveSpeed);
		m_inventoryHeightTweener = new PTValueTweener(m_inventoryHeightChangeSpeed);
		SetUpButtonBar(deployMode);

		m_inventoryItemList.EnableDragAndDrop(true);

		m_inventoryItemWindow.gameObject.SetActive(false);
		m_inventoryItemList.SetMode(deployMode ? InventoryItemListMode.WargearWithRequirements : InventoryItemListMode.WargearNoRequirements);

		m_selected = null;

		// Recalculated before Refresh so the total gear score text reads current values.
		GameData.GetInstance().GetPlayerData().RecalcStats();
		
		m_eSelectedSlot = ItemSlot.None;
		Refresh();
		// Resetting the slot tweener and applying it at once with UpdateSlidingPanels places the
		// panels at rest in this call rather than on the next Update.
		m_slotPanelPositionTweener.Reset();
		m_inventoryShownOrShowing = false;
		UpdateSlidingPanels();
		CarapaceWeaponCallout_OnScreenEnter();
	}

	public override void Exit()
	{
		// Destroys the pools created in Enter and hides the carapace callout, recording it as seen
		// if it was shown during this visit.
		m_inventoryItemList.DestroyObjectPools();
		CarapaceWeaponCallout_OnScreenExit();
		//  player data could have changed -> send
		BackEnd.GetInstance().TriggerKnightProfileSend();
		base.Exit();
	}

	/// <summary>
	/// The drag hint boundary and finger show only while all four hold: the drag-equip tutorial is
	/// unfinished, the inventory is shown or showing, the shield slot is selected, and the equipped
	/// shield fails mission entry conditions.
	/// </summary>
	private void UpdateObjectsBasedOnTutorials()
	{
		bool sliderIsTheSlot = (m_eSelectedSlot == ItemSlot.Shield);
		bool shieldIsSatisfied = (GameData.GetInstance().GetInventory().GetEquippedItem(ItemSlot.Shield).GetSatisfiesMissionEntryConditions());
		bool hintsShouldBeActive = !WargearTutorialsChecker.IsWargearDragEquipTutorialComplete() && m_inventoryShownOrShowing && sliderIsTheSlot && !shieldIsSatisfied;

		m_itemDropTutorialBoundary.SetActive(hintsShouldBeActive);
		m_itemDropTutorialFinger.SetActive(hintsShouldBeActive);
	}

	/// <summary>
	/// Per frame it animates the panels and updates the mission button, treating Normal and
	/// Multiplayer as normal mode. It also updates the advisor hurry timer and the crafting and
	/// customising notifications.
	/// </summary>
	void Update()
	{
		UpdateSlidingPanels();
		UpdateBeginMissionButton(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal || UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer);
		UpdateHotlinksIfRequired();
		m_craftingNotification.Refresh();
		m_customisingNotification.Refresh();
		// Only while the screen is active: every slot flagged as newly equipped pulses, one of
		// them picked at random plays the equip animation, and the flags are cleared so each batch
		// plays once. With three flagged slots, Random.Range(0, 3) picks index 0, 1 or 2.
		if (m_eScreenState == PTUIScreenState.Active)
		{
			List<ItemSlot> itemSlotsList = GameData.GetInstance().GetInventory().GetSlotsMarkedAsNewlyEquipped();
			if (itemSlotsList.Count > 0)
			{
				for (int index = 0; index < itemSlotsList.Count; ++index)
				{
					WargearManagers.Get(KnightInstance.Player).PulseSlot(itemSlotsList[index]);

				}
				WargearManagers.Get(KnightInstance.Player).PlayEquippedAnim(itemSlotsList[UnityEngine.Random.Range(0, itemSlotsList.Count)]);
				GameData.GetInstance().GetInventory().ClearSlotsMarkedAsNewlyEquipped();
			}
		}
	}

	/// <summary>
	/// Both position eases read the slot tweener after this frame's Update. Mathf.SmoothStep clamps
	/// its third argument to 0..1, so the panels stop at their end positions.
	/// </summary>
	private void UpdateSlidingPanels()
	{
		m_slotPanelPositionTweener.Update();
		float delta = m_slotPanelPositionTweener.GetValue();

		// update panel pos
		Vector2 restingSize = m_slotsPanelRect.sizeDelta;
		// Slot panel width eases from 0 to the offset times the aspect modifier clamped to 0..1.
		// With an offset of 400 and a modifier of 1.2, clamped to 1, the width at t = 0.5 is 200.
		restingSize.x = Mathf.SmoothStep(0.0f, m_slotPanelOffset * Mathf.Clamp01(FrontEnd.GetAspectModifier()), delta);
		m_slotsPanelRect.sizeDelta = restingSize;

		// update inventory
		Vector3 pos = m_inventoryPanelTrans.localPosition;
		// The inventory panel slides from m_inventoryPanelStart at t = 0 to x = 0 at t = 1.
		pos.x = Mathf.SmoothStep(m_inventoryPanelStart, 0.0f, delta);
		m_inventoryPanelTrans.localPosition = pos;

		// update requirement panel
		delta = m_inventoryHeightTweener.GetValue();
		// The requirements panel is deactivated at a value of 0 or below and activated above 0;
		// activeSelf is checked first so SetActive runs only on a change.
		if (delta <= 0.0f)
		{
			if (m_requirementsPanel.gameObject.activeSelf)
			{
				m_requirementsPanel.gameObject.SetActive(false);
			}
		}
		else if (delta > 0.0f && !m_requirementsPanel.gameObject.activeSelf)
		{
			m_requirementsPanel.gameObject.SetActive(true);
		}

		Vector3 reqScale = m_requirementsPanel.transform.localScale;
		reqScale.y = delta;
		m_requirementsPanel.transform.localScale = reqScale;
		// The height tweener is read before its Update, so the scale drawn this frame is the value
		// from its previous step.
		m_inventoryHeightTweener.Update();

		RectTransform invRect = m_inventoryPanel.GetComponent<RectTransform>();
		Vector2 invSize = invRect.sizeDelta;
		// The inventory height drops by the scaled requirements height less 20. With an original
		// height of 800, a requirements height of 220 and a scale of 1, it becomes 600; at a scale
		// of 0 it stays at 800.
		invSize.y = m_inventoryPanelOriginalHeight - reqScale.y * (m_requirementsPanel.GetComponent<RectTransform>().rect.height - 20);
		invRect.sizeDelta = invSize;
	}

	/// <summary>
	/// Only Deploy counts as not normal here. In Deploy, the advisor and auto-equip button update
	/// first so m_autoEquipHighlighted is current before the slot buttons and mission button read
	/// it; otherwise the highlight is cleared.
	/// </summary>
	public void Refresh()
	{
		bool normalMode = false;

		if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
		{
			FrontEnd.GetInstance().GetWargearAdvisor().Refresh(true);
			UpdateAutoEquipButton();
		}
		else
		{
			normalMode = true;
			m_autoEquipHighlighted = false;
		}

		// The customisation button is hidden only in Multiplayer.
		m_customisationButton.gameObject.SetActive(UIActions.GetInstance().GetWargearScreenMode() != WargearScreenMode.Multiplayer);

		UpdateBeginMissionButton(normalMode);

		RefreshItemPanels();

		for (int i = 0; i < m_slotButtonHolder.childCount; ++i)
		{
			WargearItemSlotButton wm = m_slotButtonHolder.GetChild(i).GetComponent<WargearItemSlotButton>();
			if (wm != null)
			{
				wm.Refresh(m_eSelectedSlot, normalMode, m_autoEquipHighlighted);
			}
		}

		RefreshInventoryItemList(normalMode);

		int overallGearScore = GameData.GetInstance().GetPlayerData().GetGearScore();

		// The text opens at the font's own size and switches to 1.25 times that size for the icon
		// and score. A font size of 40 gives <size=40> and <size=50>, with the (int) casts
		// truncating fractions.
		int originalTextSize = (int)m_overallGearScoreText.fontSize;
		int largerTextSize = (int)(originalTextSize * 1.25f);
		string originalTextSizeString = "<size=" + originalTextSize + ">";
		string largerTextSizeString = "<size=" + largerTextSize + ">";

		// The localized format takes the larger size tag plus the icon as its first argument and
		// the score as its second.
		m_overallGearScoreText.text = originalTextSizeString + string.Format(GameText.Get("STR_TOTAL_GEAR_SCORE_X"), largerTextSizeString + GEAR_ICON_CODE, overallGearScore);
	}

	/// <summary>
	/// With no slot, everything is hidden, the list is cleared and the requirements panel retracts.
	/// Otherwise it returns early, leaving panels as they were, if the inventory or slot list is
	/// null, or if a non-empty list has no equipped item.
	/// </summary>
	private void RefreshInventoryItemList(bool normalMode)
	{
		if (m_eSelectedSlot == ItemSlot.None)
		{
			m_inventoryItemWindow.gameObject.SetActive(false);
			NoItemsMessage.gameObject.SetActive(false);
			m_advisorWindow.gameObject.SetActive(false);
			m_inventoryItemList.ClearItemList();
			m_repaintButton.SetActive(false);
			// The tweener is null-checked because this runs through the public Refresh, which can
			// be called before Enter has created it.
			if (m_inventoryHeightTweener != null)
			{
				m_inventoryHeightTweener.Backward();
			}
			m_inventoryPanelTitleText.text = GameText.Get("STR_INVENTORY");
		}
		else
		{
			Inventory inv = GameData.GetInstance().GetInventory();
			if (inv == null)
				return;

			List<InventoryItem> itemlist = inv.GetItemListForSlot(m_eSelectedSlot);
			if (itemlist == null)
				return;

			InventoryItem unsatisfiedItem = null;
			bool hotlinks = DisplayHotlinks(itemlist);
			// The no-items message appears only when the list holds exactly one item and hotlinks
			// are off; an empty list hides it.
			if (itemlist.Count == 0)
			{
				NoItemsMessage.gameObject.SetActive(false);
			}
			else
			{
				if (hotlinks || itemlist.Count > 1)
				{
					NoItemsMessage.gameObject.SetActive(false);
				}
				else
				{
					NoItemsMessage.gameObject.SetActive(true);
				}

				InventoryItem equippedItem = itemlist.Find(x => x.IsEquipped());
				if (equippedItem == null)
				{
					return;
				}
				// Requirements are checked only in Deploy mode, and only against the equipped
				// item.
				if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy && !equippedItem.GetSatisfiesMissionEntryConditions())
				{
					unsatisfiedItem = equippedItem;
				}
			}

			if (unsatisfiedItem == null)
			{
				if (m_inventoryHeightTweener != null)
				{
					m_inventoryHeightTweener.Backward();
				}
			}
			else
			{
				m_requirementsPanel.Refresh(unsatisfiedItem);
				if (m_inventoryHeightTweener != null)
				{
					m_inventoryHeightTweener.Forward();
				}
			}

			// When hotlinks apply in Deploy mode, the advisor window replaces the item list and
			// the panel title changes to match.
			if (hotlinks && UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
			{
				m_inventoryItemWindow.gameObject.SetActive(false);
				m_inventoryItemList.ClearItemList();
				NoItemsMessage.gameObject.SetActive(false);
				m_advisorWindow.gameObject.SetActive(true);
				m_advisorWindow.Refresh();
				m_inventoryPanelTitleText.text = GameText.Get("STR_FORGE_ADVISOR");
			}
			else
			{
				m_inventoryItemWindow.gameObject.SetActive(true);
				m_inventoryItemList.PopulateItemList(itemlist, true);
				m_advisorWindow.gameObject.SetActive(false);
				m_inventoryPanelTitleText.text = GameText.Get("STR_INVENTORY");
			}
			m_repaintButton.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true only outside Normal and Multiplayer, after the crafting tutorial, when an
	/// equipped item fails mission entry conditions and no item in the list meets them. For
	/// example, three helms where the equipped one fails and another passes give false, and the
	/// list is shown instead.
	/// </summary>
	public bool DisplayHotlinks(List<InventoryItem> list)
	{
		bool hotlinks = true;

		bool normalWargear = (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal || UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer);
		if (normalWargear || !WargearTutorialsChecker.IsCraftingTutorialComplete())
		{
			hotlinks = false;
		}
		else
		{
			InventoryItem equipped = list.Find(x => x.IsEquipped());
			if (equipped == null || equipped.GetSatisfiesMissionEntryConditions())
			{
				hotlinks = false;
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].GetSatisfiesMissionEntryConditions())
					{
						hotlinks = false;
						break;
					}
				}
			}
		}

		return hotlinks;
	}

	/// <summary>
	/// Has three states: no slot (the item panels are hidden and drag is on), a slot with no
	/// selection (the equipped panel titled by slot name), and a comparison (the equipped and
	/// selected panels, a cancel button, drag off and the deployment bar hidden). Comparison needs
	/// DetailedEquip unlocked; while the detail-equip tutorial is active, cancel and drag are
	/// disabled.
	/// </summary>
	void RefreshItemPanels()
	{
		if (m_eSelectedSlot == ItemSlot.None)
		{
			EquippedItemPanel.gameObject.SetActive(false);
			m_itemCompareLayout.HideComparison(m_inventoryItemList.LastSelectedWorldPos);
			ComparisonCancelButton.SetActive(false);
			m_inventoryItemList.EnableDragAndDrop(true);

			RefreshButtonBar(true);
		}
		else
		{
			InventoryItem equippedItem = GameData.GetInstance().GetInventory().GetEquippedItem(m_eSelectedSlot);

			m_cancelCompareBtnComponent.interactable = !WargearTutorialsChecker.IsDetailEquipTutorialActive;
			m_inventoryItemList.EnableDragAndDrop(!WargearTutorialsChecker.IsDetailEquipTutorialActive);

			if (m_selected == null || !GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DetailedEquip))
			{
				EquippedItemPanel.gameObject.SetActive(true);
				EquippedItemPanel.ShowItem(equippedItem, WargearItemInfoPanel.TitleModes.SlotName);
				m_itemCompareLayout.RepositionEquippedStatPanel();
				m_itemCompareLayout.HideComparison(m_inventoryItemList.LastSelectedWorldPos);
				ComparisonCancelButton.SetActive(false);
				RefreshButtonBar(true);
			}
			else
			{
				EquippedItemPanel.gameObject.SetActive(true);
				EquippedItemPanel.ShowItem(equippedItem, WargearItemInfoPanel.TitleModes.Equipped);
				ComparisonItemPanel.ShowItem(m_selected, WargearItemInfoPanel.TitleModes.Selected);
				m_itemCompareLayout.RevealComparison(m_inventoryItemList.LastSelectedWorldPos);
				ComparisonCancelButton.SetActive(true);
				m_inventoryItemList.EnableDragAndDrop(false);

				RefreshButtonBar(false);
			}
		}
	}

	/// <summary>
	/// Passing None always reaches the overview, since only a non-None slot toggles.
	/// </summary>
	public void OverviewButtonPressed()
	{
		OnSlotButtonPressed(ItemSlot.None);
	}

	public void LootButtonPressed()
	{

	}

	//  wargear version
	public void CheatButtonPressed()
	{
	}

	/// <summary>
	/// Pressing the selected slot again toggles back to None, so pressing Shield twice opens and
	/// then closes it. The state, tweener direction and shown flag are set before Refresh and the
	/// tutorial check, which read them.
	/// </summary>
	public void OnSlotButtonPressed(ItemSlot eSlot)
	{
		//  cameras for each screen in order of eSlot
		string[] cameraNames = { "FEScreen_Wargear", "Wargear_Helm", "Wargear_Carapace", "Wargear_Pauldrons", "Wargear_Chest", "Wargear_Legs", "Wargear_Shield", "Wargear_Gun",
                                 "Wargear_Cannon", "Wargear_CarapaceWeapon", "Wargear_MeleeWeapon" };
		
		if (eSlot == m_eSelectedSlot && eSlot != ItemSlot.None)
		{
			eSlot = ItemSlot.None;
		}

		if (eSlot != m_eSelectedSlot)
		{
			m_eSelectedSlot = eSlot;
			m_selected = null;

			if (m_eSelectedSlot == ItemSlot.None)
			{
				m_slotPanelPositionTweener.Backward();
				m_inventoryShownOrShowing = false;
			}
			else
			{
				m_slotPanelPositionTweener.Forward();
				m_inventoryShownOrShowing = true;
			}
			// For example, an entry of 1.5 with an aspect modifier of 1.2 shifts the camera 1.8
			// along x.
			Vector3 cameraOffset = new Vector3(s_aspectRatioOffsets[(int)m_eSelectedSlot] * FrontEnd.GetAspectModifier(), 0.0f, 0.0f);
			string cameraName = cameraNames[(int)m_eSelectedSlot];
			if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer)
			{
				// Multiplayer uses a parallel camera set whose names carry this suffix.
				cameraName += "_Multiplayer";
			}
			FrontEnd.GetInstance().ChangeCameraWithOffset(cameraName, cameraOffset);

			//  clear new flags from item list
			m_inventoryItemList.ClearNewFlags();

			FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(eSlot);

			Refresh();

			Intervention.SetWargearSlotSelected(eSlot);

			//  extra catch to ensure the below only gets updated when the screen slider is visible
			UpdateObjectsBasedOnTutorials();

			//  locally generated intervention events triggered from here...
			if (eSlot == ItemSlot.Weapon_Carapace)
			{
				CarapaceWeaponCallout_OnClickCWSlot();
			}
		}
	}

	/// <summary>
	/// Searches only the direct children of the holder and returns the first button for the slot,
	/// or null.
	/// </summary>
	public WargearItemSlotButton GetSlotButton(ItemSlot slotType)
	{
		for (int i = 0; i < m_slotButtonHolder.childCount; ++i)
		{
			WargearItemSlotButton wm = m_slotButtonHolder.GetChild(i).GetComponent<WargearItemSlotButton>();
			if (wm != null && wm.GetSlotType() == slotType)
			{
				return wm;
			}
		}
		return null;
	}

	/// <summary>
	/// Ignored in the overview; the selection is reported to Intervention only once DetailedEquip
	/// is unlocked.
	/// </summary>
	public void OnItemSelected(InventoryItemListEntry entry)
	{
		if (m_eSelectedSlot != ItemSlot.None)
		{
			UpdateItemSelection(entry.GetItem());
			if (entry != null && GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DetailedEquip))
			{
				Intervention.SetWargearItemSelected(entry.GetItem());
			}
		}
	}

	public void OnItemDeselected(InventoryItemListEntry entry)
	{
		UpdateItemSelection();
	}

	/// <summary>
	/// Hands the entry to the destroy checker with EndScrapItem as the callback for ending the
	/// scrap gesture.
	/// </summary>
	public void OnItemScrapStart(InventoryItemListEntry entry)
	{
		m_destroyItemChecker.EarlyCheck(DestroyItemChecker.Mode.Scrapping, entry, EndScrapItem);
	}

	public void OnItemScrapped(InventoryItemListEntry entry)
	{
		// ScrapItem and EndScrapItem go to the late check; when it returns true, the advisor, a
		// soft-currency spew and the screen are refreshed.
		if (m_destroyItemChecker.LateCheck(DestroyItemChecker.Mode.Scrapping, entry, ScrapItem, EndScrapItem))
		{
			FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(m_eSelectedSlot);
			UICurrencySpew.GetInstance().SpewAtMousePos(ECurrencyType.Soft, true, 15);
			Refresh();
		}
	}

	/// <summary>
	/// Clears the selection before Refresh so the panels no longer refer to the scrapped item, then
	/// requests a save.
	/// </summary>
	public void ScrapItem(InventoryItemListEntry entry)
	{
		InventoryItem itemtoscrap = entry.GetItem();

		//Scrap it
		UIActions.GetInstance().ScrapItem(itemtoscrap);

		//Deselect it
		m_selected = null;


		FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(m_eSelectedSlot);
		Refresh();
		UpdateItemSelection();

		GameData.GetInstance().RequestSaveGame();
	}

	public void EndScrapItem(InventoryItemListEntry entry)
	{
		m_inventoryItemList.EndScrapItem(entry);
	}

	#region drag and drop

	/// <summary>
	/// The drop area stays active from drag start until OnItemDragEnd; the deploy flag goes to the
	/// dragged visual.
	/// </summary>
	public void OnItemDragStart(InventoryItemListEntry entry)
	{
		m_draggableItem.Show(entry, UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy);
		m_itemDropArea.SetActive(true);
		Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
	}

	public void OnItemDragEnd(InventoryItemListEntry entry)
	{
		m_itemDropArea.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Button equips go through the comparison animation (wasDragged false), then rebuild the
	/// knight state from the inventory.
	/// </summary>
	public void UI_EquipButtonPressed()
	{
		if (m_selected != null)
		{
			EquipItem(m_selected, false);
			Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
			GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
			WargearManagers.Get(KnightInstance.Player).RefreshKnight();

		}
	}

	/// <summary>
	/// Drag equips finish at once and recheck the tutorial hints, since the shield may now meet
	/// requirements.
	/// </summary>
	public void OnItemDragEquipped(InventoryItemListEntry entry)
	{
		EquipItem(entry.GetItem(), true);
		Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
		UpdateObjectsBasedOnTutorials();
	}

	/// <summary>
	/// The selection is cleared before finishing. Button equips wait for the comparison layout's
	/// animation to call ItemEquipFinishedHandler; drag equips call it directly.
	/// </summary>
	private void EquipItem(InventoryItem item, bool wasDragged)
	{
		Analytics.GetCastedInstance().RecordEvent_WargearUpdated(item);
		GameData.GetInstance().GetInventory().EquipItem(item);
		AchievementManager.GetInstance().OnItemEquipped(item);
		PTAudio.GetInstance().Play("FrontEnd_Equip", UnityEngine.Vector3.zero);

		m_selected = null;

		if (!wasDragged)
		{
			m_itemCompareLayout.EquipComparedItem(ItemEquipFinishedHandler);
		}
		else
		{
			ItemEquipFinishedHandler();
		}
	}

	private void ItemEquipFinishedHandler()
	{
		Refresh();
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();
		UpdateItemSelection();
		Intervention.SetWargearItemEquipped();
	}

	/// <summary>
	/// Returns early when the selection is unchanged. The default null deselects and updates the
	/// list highlight and panels.
	/// </summary>
	private void UpdateItemSelection(InventoryItem selected = null)
	{
		if (selected == m_selected)
			return;

		m_selected = selected;
		m_inventoryItemList.Select(m_selected);

		RefreshItemPanels();
	}

	/// <summary>
	/// Clears the selection and refreshes the panels directly, without calling Select on the list.
	/// </summary>
	public void CloseComparisonPanel()
	{
		GameData.GetInstance().RequestSaveGame();
		m_selected = null;
		RefreshItemPanels();
	}

	public void ReapplyLivery()
	{
		GameData.GetInstance().GetWargearData().ReapplyCurrentCustomisation();
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();
	}

	/// <summary>
	/// When full crafting is unavailable, the advisor requirement is forced to melee before it is
	/// read. The required item's slot, or None when there is no item, is passed to the crafting
	/// screen.
	/// </summary>
	public void GoToCrafting(CraftingScreenMode mode)
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		if (!GameDataUnlocking.IsFullCraftingAvailable())
		{
			//  just disguise all other stuff as random melee
			wargearAdvisor.ChangeCurrentRequirement(ItemSlot.Weapon_Melee, false);
		}
		InventoryItem item = wargearAdvisor.GetCurrentRequirementItem();
		ItemSlot itemSlot = ((item == null)? ItemSlot.None : item.GetSlot());
		UIScreen_Crafting.SetEntryMode(mode, itemSlot);
		UIActions.GetInstance().GoToScreen("Crafting");
	}

	/// <summary>
	/// Enum.Parse is case-sensitive and throws ArgumentException when the name matches no
	/// CraftingScreenMode member.
	/// </summary>
	public void GoToCrafting(String modeName)
	{
		CraftingScreenMode targetScreen = (CraftingScreenMode)Enum.Parse(typeof(CraftingScreenMode), modeName);
		GoToCrafting(targetScreen);
	}

	/// <summary>
	/// Sets which of five buttons can be pressed. Each flag starts from its default or feature
	/// unlock and is narrowed by tutorial and mission checks, and the supply-drop tutorial
	/// overrides all of them at the end.
	/// </summary>
	private void SetUpButtonBar(bool deployMode)
	{
		// auto equip button on right-hand side
		// each of these needs the appropriate state changing also.

		bool backButtonState = true;
		bool customisationState = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Customisation);
		bool craftingState = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Crafting);
		bool deployButtonState = true;
		bool autoEquipState = true;

		if (backButtonState && deployMode && !WargearTutorialsChecker.IsWargearDragEquipTutorialComplete())
		{
			//  disable Campaign button for specific missions only
			int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
			// A negative mission index skips the check and leaves the back button enabled.
			if (missionIndex >= 0)
			{
				backButtonState = (GameData.GetInstance().GetLevel(missionIndex).GetID() != "RS02");
			}
		}

		//  if somewhere where button has already been pressed, fake the state
		if (craftingState)
		{
			// In deploy mode before the crafting tutorial is complete, crafting stays enabled only
			// for one mission ID. Outside deploy, it needs that tutorial complete.
			if (deployMode)
			{
				if (!WargearTutorialsChecker.IsCraftingTutorialComplete())
				{
					//  disable CRAFTING info for specific missions only
					int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
					//  if *not* in main campaign...
					if (missionIndex >= 0)
					{
						//  ...then disable by default
						craftingState = (GameData.GetInstance().GetLevel(missionIndex).GetID() == "RS03");
					}
				}
			}
			else
			{
				craftingState = WargearTutorialsChecker.IsCraftingTutorialComplete();
			}
		}

		// override everything in supply intervention
		if(WargearTutorialsChecker.IsSupplyDropTutorialActive)
		{
			backButtonState = true;
			customisationState = false;
			craftingState = true;
			deployButtonState = false;
			autoEquipState = false;
		}
		
		m_backButton.SetInteractable(backButtonState);
		m_customisationButton.SetInteractable(customisationState);
		m_craftingButton.SetInteractable(craftingState);
		m_enterMissionButton.SetInteractable(deployButtonState);
		m_autoEquipButton.SetInteractable(autoEquipState);

	}

	/// <summary>
	/// Auto-equip is shown in Deploy and Multiplayer, the enter-mission button is hidden in
	/// Multiplayer, and the deployment bar follows the on argument, which RefreshItemPanels sets
	/// false during comparison.
	/// </summary>
	private void RefreshButtonBar(bool on)
	{
		bool multiplayerAffix = UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy || UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer;
		m_autoEquipButton.gameObject.SetActive(multiplayerAffix);

		if (multiplayerAffix)
		{
			m_enterMissionButtonText.text = GameText.Get("STR_DEPLOY");
		}
		else
		{
			m_enterMissionButtonText.text = GameText.Get("STR_CAMPAIGN");
		}

		m_enterMissionButton.gameObject.SetActive(UIActions.GetInstance().GetWargearScreenMode() != WargearScreenMode.Multiplayer);

		m_deploymentBar.SetActive(on);

		UpdateObjectsBasedOnTutorials();
	}

	/// <summary>
	/// Normal mode shows a plain button. Otherwise the button is fully interactable and
	/// highlighted, unless auto-equip is highlighted, only when the advisor allows entry and
	/// structural integrity is above the minimum; if not, it is semi-interactable.
	/// </summary>
	public void UpdateBeginMissionButton(bool normalMode)
	{
		UINavButton navButton = m_enterMissionButton.GetComponent<UINavButton>();

		if (navButton != null)
		{
			if (normalMode)
			{
				navButton.SetSemiInteractible(false);
				navButton.SetHighlighted(false);
			}
			else if(FrontEnd.GetInstance().GetWargearAdvisor().CanPlayerEnterMission()
				&& GameData.GetInstance().GetPlayerData().IsStructuralIntegrityAboveMinimumAllowed())
			{
				navButton.SetSemiInteractible(false);
				navButton.SetHighlighted(!m_autoEquipHighlighted);
			}
			else
			{
				navButton.SetSemiInteractible(true);
				navButton.SetHighlighted(false);
			}
		}
	}

	/// <summary>
	/// Interactable needs OtherWargearButtons unlocked, the crafting tutorial complete or an
	/// auto-equip available, and no supply-drop tutorial. When these fail, m_autoEquipHighlighted
	/// keeps its previous value.
	/// </summary>
	public void UpdateAutoEquipButton()
	{
		bool interactable = false;
	
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.OtherWargearButtons))
		{
			if (WargearTutorialsChecker.IsCraftingTutorialComplete() || FrontEnd.GetInstance().GetWargearAdvisor().CanAutoEquip(true))
			{
				//  override highlight based on eaxtly which tutorial disables the button...
				if(!WargearTutorialsChecker.IsSupplyDropTutorialActive)
				{
					interactable = true;
					
					WargearAdvisor wa = FrontEnd.GetInstance().GetWargearAdvisor();
					m_autoEquipHighlighted = wa.CanAutoEquipBetterItems();
					m_autoEquipButton.SetHighlighted(m_autoEquipHighlighted);
				}
			}
		}
	
		m_autoEquipButton.SetInteractable(interactable);
	}

	/// <summary>
	/// Entry continues in TryEnterMissionIntegrityOK, passed as the integrity check's callback.
	/// </summary>
	public void TryEnterMission()
	{
		GameData.GetInstance().GetPlayerData().DoIntegrityCheckForMissionStart(TryEnterMissionIntegrityOK);
	}

	/// <summary>
	/// When the loadout fails, the dialog depends on whether auto-equip could help and whether its
	/// button is interactable; otherwise the mission starts.
	/// </summary>
	public void TryEnterMissionIntegrityOK()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		if (!wargearAdvisor.CanPlayerEnterMission())
		{
			if (wargearAdvisor.CanAutoEquip(true))
			{
				if (m_autoEquipButton.IsInteractable())
					PTUIDialogManager.QueueDialog(m_warnLoadoutWithAutoEquipDialog, PTUIDialogManager.BackgroundMode.Blur);
				else
					PTUIDialogManager.QueueDialog(m_warnLoadoutManualEquipDialog, PTUIDialogManager.BackgroundMode.Blur);
			}
			else
			{
				PTUIDialogManager.QueueDialog(m_warnLoadoutDialog, PTUIDialogManager.BackgroundMode.Blur);
			}
		}
		else
		{
			UIActions_Missions.GetInstance().EnterMission();
		}
	}

	/// <summary>
	/// Outside Deploy, it returns to the campaign map and sets that screen's back target to Home.
	/// </summary>
	public void DeployButtonPressed()
	{
		if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
		{
			TryEnterMission();
		}
		else
		{
			PTUIScreenManager.GoBackToScreen("CampaignMap", PTUIScreenActivate.Normal);
			PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
		}
	}

	public void AutoEquipButtonPressed()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		// A true result means auto-equip failed; the dialog text depends on whether an auto-equip
		// is still possible.
		bool equipFailed = wargearAdvisor.AutoEquip();

		if (equipFailed)
		{
			if (wargearAdvisor.CanAutoEquip(true))
				m_warnAlreadyEquippedDialog.SetExtendedMessage(GameText.Get("STRDLG_MISSION_WARNING_BEST_EQUIPPED"));
			else
				m_warnAlreadyEquippedDialog.SetExtendedMessage(GameText.Get("STRDLG_MISSION_WARNING_BEST_EQUIPPED_BUT_NOT_SUFFICIENT"));
			PTUIDialogManager.QueueDialog(m_warnAlreadyEquippedDialog, PTUIDialogManager.BackgroundMode.Blur);
		}
		else
		{
			// On success it returns to the overview before refreshing.
			OnSlotButtonPressed(ItemSlot.None);
			Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);
			Refresh();
		}
	}

	public void BackButtonPressed()
	{
		PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
	}

	/// <summary>
	/// Runs only while the advisor window is shown and acts on the first HurryPipeline action with
	/// a non-negative index. A completed pipeline triggers a full advisor refresh; otherwise only
	/// the timer updates.
	/// </summary>
	private void UpdateHotlinksIfRequired()
	{
		if (m_advisorWindow.gameObject.activeSelf)
		{
			WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
			int numEntries = wargearAdvisor.GetNumActions();
			for (int i = 0; i < numEntries; ++i)
			{
				WargearAdvisorAction entry = wargearAdvisor.GetAction(i);
				if (entry.GetActionType() == WargearAdvisorActionType.HurryPipeline)
				{
					int mission = entry.GetPipelineOrMission();
					if (mission >= 0)
					{
						if (GameData.GetInstance().GetCraftingData().GetPipelineCompleted(mission))
						{
							wargearAdvisor.Refresh(true);
							m_advisorWindow.Refresh();
						}
						else
						{
							m_advisorWindow.RefreshHurryTimerOnly();
						}
						break;
					}
				}
			}
		}
	}

	//=============================================================================================
	//  carapace weapon callout
	//=============================================================================================

	private void CarapaceWeaponCallout_OnScreenEnter()
	{
		bool display = CarapaceWeaponCallout_CheckIfRequired();

		CarapaceWeaponCallout_SetActive(display);
	}

	private void CarapaceWeaponCallout_OnScreenExit()
	{
		CarapaceWeaponCallout_HideAndSaveIfNeeded();
	}

	private void CarapaceWeaponCallout_OnClickCWSlot()
	{
		CarapaceWeaponCallout_HideAndSaveIfNeeded();
	}

	/// <summary>
	/// The seen flag is set only if this screen showed the callout since the last hide, so hiding a
	/// callout that was never shown records nothing.
	/// </summary>
	private void CarapaceWeaponCallout_HideAndSaveIfNeeded()
	{
		CarapaceWeaponCallout_SetActive(false);
		if (m_carapaceWeaponCalloutShownJustNow)
		{
			InterventionData.ExtraSavedFlags.NewCarapaceWeaponCalloutSeen = true;
		}
		m_carapaceWeaponCalloutShownJustNow = false;
	}

	private bool CarapaceWeaponCallout_CheckIfRequired()
	{
		// Requires the callout not yet seen and at least one carapace weapon owned. The lowest
		// unlock value of the three subtypes goes to GetLevelCompleted, and the callout is wanted
		// while that check returns false.
		if (!InterventionData.ExtraSavedFlags.NewCarapaceWeaponCalloutSeen && GameData.GetInstance().GetInventory().GetItemListForSlot(ItemSlot.Weapon_Carapace).Count > 0)
		{
			GameData gameData = GameData.GetInstance();
			int sub1Unlocked = gameData.GetItemSubTypeUnlocked(ItemSubType.RocketLauncher);
			int sub2Unlocked = gameData.GetItemSubTypeUnlocked(ItemSubType.MissileLauncher);
			int sub3Unlocked = gameData.GetItemSubTypeUnlocked(ItemSubType.AutoCannon);
			int minSub = Mathf.Min(sub1Unlocked, sub2Unlocked, sub3Unlocked);

			int thatMissionIndex = gameData.GetLevelIndexByID("HH01");
			Debug.Log(thatMissionIndex);
			if (!GameDataUnlocking.GetLevelCompleted(minSub, 0, 0))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// SetActive is called only on a change. Activating also marks the callout as shown, for
	/// HideAndSaveIfNeeded.
	/// </summary>
	private void CarapaceWeaponCallout_SetActive(bool active)
	{
		if (m_newCarapaceWeaponCallout.activeSelf != active)
		{
			m_newCarapaceWeaponCallout.SetActive(active);
		}

		if (active)
		{
			//  e.g. if already shown, no need to rewrite
			m_carapaceWeaponCalloutShownJustNow = true;
		}
	}
}
