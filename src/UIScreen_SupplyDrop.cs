/*
 * Runs a front-end screen where the player browses the available premium crates, buys a single or
 * triple pack, and then watches the crates get collected. Enter builds one navigation dot per
 * crate, selects a crate and disables input. Update turns input back on, or starts collection,
 * once the SupplyDrop reports the current crate as opened. Purchases go through SpendCurrency with
 * PurchaseSuccessful as the callback, which queues crates, awards rewards and saves. Enter, Exit
 * and CollectCrate share the m_collectingCrates flag, so re-entering during collection reuses the
 * existing crate list and dots instead of rebuilding them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_SupplyDrop : UIFrontEndScreen
{
	[SerializeField]
	private DrateLinMeshPro m_titleLabel;
	[SerializeField]
	private DrateLinMeshPro m_subtitleLabel;
	[SerializeField]
	private DrateLinMeshPro m_randomCratesLabel;
	[SerializeField]
	private DrateLinMeshPro m_questorisTokenChanceLabel;
	[SerializeField]
	private DrateLinMeshPro m_cratesX1Cost;
	[SerializeField]
	private PTUIScreenButton m_cratesX1Button;
	[SerializeField]
	private DrateLinMeshPro m_cratesX3Cost;
	[SerializeField]
	private PTUIScreenButton m_cratesX3Button;
	[SerializeField]
	private RawImage m_crateImage;
	[SerializeField]
	private PTUIScreenButton m_nextButton;
	[SerializeField]
	private PTUIScreenButton m_previousButton;
	[SerializeField]
	private PTUIScreenButton m_backButton;
	[SerializeField]
	private GameObject m_navigationDotTemplate;
	[SerializeField]
	private GameObject m_buttonBar;
	[SerializeField]
	private GameObject m_cratePanel;
	[SerializeField]
	private GameObject m_customisationIconQuestorisTokens;
	[SerializeField]
	private GameObject m_customisationIconNoQuestorisTokens;
	[SerializeField]
	private RectTransform m_swipeArea;
	[SerializeField]
	private GameObject m_questorisTokensAvailableNode;
	[SerializeField]
	private GameObject m_questorisTokensUnavailableNode;

	private TouchKit m_touchKit;
	private TKArbitrarySwipeRecognizer m_swipeRecognizer;
	private PTUIIndexBasedSpriteToggler m_spriteToggler;
	private int m_selectedCrateIndex;
	/// <summary>
	/// 0 for the single pack and 1 for the triple pack; it indexes crate.PremiumPacks and picks the
	/// crate count in PurchaseSuccessful.
	/// </summary>
	private int m_selectedPackIndex;
	private GameObject[] m_navigationDots;
	private SupplyDrop m_supplyDrop;
	/// <summary>
	/// Set by SelectCrate for the shown crate and cleared after a purchase; when true, BuyPackX1
	/// skips spending currency.
	/// </summary>
	private bool m_freePack;
	/// <summary>
	/// When true, Update starts collection once the crate is opened and no dialog is active.
	/// </summary>
	private bool m_triggerCrateCollection;
	/// <summary>
	/// Set by CollectCrate and not cleared by Exit, so the next Enter skips rebuilding the list and
	/// dots.
	/// </summary>
	private bool m_collectingCrates;
	private List<PremiumCrate> m_availableCrates = new List<PremiumCrate>();

	public override void Enter()
	{
		UIActions.GetInstance().StoreScreenPriorToShop();
		RegisterTouchGestures();
		SelectCorrectQKTokensAvailableNodes();

		if (m_supplyDrop == null)
		{
			m_supplyDrop = FrontEnd.GetInstance().GetSupplyDrops();
		}

		if (!m_collectingCrates)
		{
			// Dots are made only when there is more than one crate; a single crate gets an empty
			// array, so the colouring loop below does nothing.
			m_availableCrates = SupplyDrop.GetAvailableCrates();
			if (m_availableCrates.Count > 1)
			{
				m_navigationDots = CreateObjectsFromTemplate(m_availableCrates.Count, m_navigationDotTemplate, "Nav-Dot-");
			}
			else
			{
				m_navigationDots = CreateObjectsFromTemplate(0, m_navigationDotTemplate, "Nav-Dot-");
			}

			m_spriteToggler = gameObject.GetComponent<PTUIIndexBasedSpriteToggler>();
			m_spriteToggler.SetTogglesManually(m_navigationDots);

			for (int dotIndex = 0; dotIndex < m_navigationDots.Length; dotIndex++)
			{
				Image dotImage = m_navigationDots[dotIndex].GetComponent<Image>();
				// Dot i is coloured by crate i's quality, which relies on the dot array matching
				// the crate list in length.
				dotImage.color = InventoryItem.GetQualityColor(m_availableCrates[dotIndex].ItemQuality);
			}

			// By default the last crate in the list is selected.
			m_selectedCrateIndex = m_availableCrates.Count - 1;
		}

		m_supplyDrop.OnEnter();

		// Crates still waiting to be collected: the purchased crate ID is used directly as an
		// index into m_availableCrates, and that crate's rewards are awarded as a paid pack before
		// the count drops by one.
		if (m_supplyDrop.GetCratesToCollect() > 0)
		{
			m_selectedCrateIndex = m_supplyDrop.GetPurchasedPremiumCrateID();
			SelectCrate(m_selectedCrateIndex);
			m_supplyDrop.AwardRewards(m_availableCrates[m_selectedCrateIndex], m_selectedPackIndex, false);
			GameData gameData = GameData.GetInstance();
			gameData.RequestSaveGame();
			m_supplyDrop.ReduceCratesToCollect(m_selectedCrateIndex, 1);
			m_triggerCrateCollection = true;
		}
		else
		{
			SelectCrate(m_selectedCrateIndex);
			foreach (GameObject dot in m_navigationDots)
			{
				dot.SetActive(true);
			}
			m_cratePanel.SetActive(true);
			m_buttonBar.SetActive(true);
			m_collectingCrates = false;
			m_triggerCrateCollection = false;
		}

		// Input stays off until Update sees the crate reach the Opened state.
		SetInputEnabled(false);
		UICurrencyBar.GetInstance().SetButtonsEnabled(false);
	}

	public override void Exit()
	{
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);

		// During collection the list and dots are kept so the next Enter can reuse them.
		if (!m_collectingCrates)
		{
			m_availableCrates.Clear();
			for (int dotIndex = 0; dotIndex < m_navigationDots.Length; dotIndex++)
			{
				Object.Destroy(m_navigationDots[dotIndex]);
				m_navigationDots[dotIndex] = null;
			}
			m_supplyDrop.OnExit();
		}

		TouchKit.removeGestureRecognizer(m_swipeRecognizer);
		m_swipeRecognizer = null;
		m_touchKit = null;
	}

	private void Update()
	{
		// Nothing happens until the current crate is opened; after that, either collection starts
		// (a purchase is pending) or input is re-enabled.
		if (m_supplyDrop.GetCurrentCrateState() == SupplyDropCrate.EState.Opened)
		{
			if (m_triggerCrateCollection)
			{
				// Collection waits until no dialog is active, and the trigger is cleared only
				// after it starts.
				if (!PTUIDialogManager.IsDialogActive())
				{
					CollectCrate();
					m_triggerCrateCollection = false;
				}
			}
			else
			{
				SetInputEnabled(true);
			}
		}
	}

	private void CollectCrate()
	{
		// Hides the browsing UI and dots while the supply drop collects the crate.
		m_buttonBar.SetActive(false);
		m_cratePanel.SetActive(false);
		foreach (GameObject dot in m_navigationDots)
		{
			dot.SetActive(false);
		}
		m_collectingCrates = true;
		m_supplyDrop.CollectCrate();
	}

	public void BuyPackX1()
	{
		// Ignores taps while any dialog is showing or queued, which avoids a second purchase.
		if (PTUIDialogManager.IsDialogActiveOrQueued())
		{
			return;
		}

		PremiumCrate crate = m_availableCrates[m_selectedCrateIndex];
		m_selectedPackIndex = 0;

		// A free first crate bypasses currency spending and goes straight to the success path.
		if (m_freePack)
		{
			PurchaseSuccessful();
		}
		else
		{
			UIActions.GetInstance().SpendCurrency(GameText.Get("STR_SUPPLY_DROP", false), false, crate.CurrencyType, crate.PremiumPacks[0].Cost, PurchaseSuccessful, null, false, false, false, false, false);
		}
	}

	public void BuyPackX3()
	{
		if (PTUIDialogManager.IsDialogActiveOrQueued())
		{
			return;
		}

		// The triple pack is never free, so it always goes through SpendCurrency.
		PremiumCrate crate = m_availableCrates[m_selectedCrateIndex];
		m_selectedPackIndex = 1;
		UIActions.GetInstance().SpendCurrency(GameText.Get("STR_SUPPLY_DROP", false), false, crate.CurrencyType, crate.PremiumPacks[1].Cost, PurchaseSuccessful, null, false, false, false, false, false);
	}

	public void PurchaseSuccessful()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		// Pack index 0 queues 1 crate and index 1 queues 3; any other value leaves the count
		// unchanged.
		switch (m_selectedPackIndex)
		{
			case 0:
				m_supplyDrop.SetCratesToCollect(m_selectedCrateIndex, 1);
				break;
			case 1:
				m_supplyDrop.SetCratesToCollect(m_selectedCrateIndex, 3);
				break;
		}

		// Rewards use m_freePack before it is cleared on the next line, so the order matters.
		m_supplyDrop.AwardRewards(m_availableCrates[m_selectedCrateIndex], m_selectedPackIndex, m_freePack);
		m_triggerCrateCollection = true;
		m_freePack = false;
		playerData.SetPurchasedFirstPremiumCrate(true);
		gameData.RequestSaveGame();
		// The count is set first and then reduced by one for the crate whose rewards were just
		// awarded.
		m_supplyDrop.ReduceCratesToCollect(m_selectedCrateIndex, 1);
	}

	public void SelectNextCrate()
	{
		// Clamps at the end of the list: with 3 crates and index 2, it becomes 3, is clamped back
		// to 2, and SelectCrate is skipped.
		m_selectedCrateIndex++;
		if (m_selectedCrateIndex > m_availableCrates.Count - 1)
		{
			m_selectedCrateIndex = m_availableCrates.Count - 1;
		}
		else
		{
			SelectCrate(m_selectedCrateIndex);
		}
		// Input is always disabled afterwards; Update re-enables it when the crate state returns
		// to Opened.
		SetInputEnabled(false);
	}

	public void SelectPreviousCrate()
	{
		// Clamps at 0 the same way; stepping below the first crate reselects nothing.
		m_selectedCrateIndex--;
		if (m_selectedCrateIndex < 0)
		{
			m_selectedCrateIndex = 0;
		}
		else
		{
			SelectCrate(m_selectedCrateIndex);
		}
		SetInputEnabled(false);
	}

	public void SelectCrate(int index)
	{
		SupplyDrop supplyDrop = FrontEnd.GetInstance().GetSupplyDrops();
		// Crate IDs 1 to 4 map to the four crate visuals; any other ID leaves the supply drop's
		// current selection as it is.
		switch (m_availableCrates[index].ID)
		{
			case 1:
				supplyDrop.SelectCrate(SupplyDrop.ECrate.Green);
				break;
			case 2:
				supplyDrop.SelectCrate(SupplyDrop.ECrate.Blue);
				break;
			case 3:
				supplyDrop.SelectCrate(SupplyDrop.ECrate.Purple);
				break;
			case 4:
				supplyDrop.SelectCrate(SupplyDrop.ECrate.VIP);
				break;
		}

		PremiumCrate crate = m_availableCrates[index];
		string qualityColor = InventoryItem.GetTMProColor(InventoryItem.GetQualityColor(crate.ItemQuality));

		m_titleLabel.text = SupplyDrop.GetCrateTitle(crate.ItemQuality);
		m_subtitleLabel.text = SupplyDrop.GetDescription(crate.ItemQuality);
		// The count shown is NumberRewards minus one, so a crate with 4 rewards displays 3.
		m_randomCratesLabel.text = string.Format(GameText.Get("STR_SUPPLY_DROP_RANDOM_ITEMS", false), crate.NumberRewards - 1);

		string x3CostString = GameText.GetCurrencyString(crate.CurrencyType, crate.PremiumPacks[1].Cost);
		m_cratesX3Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X3", false), x3CostString);

		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		// The single pack shows as free only when the crate allows a free first purchase and the
		// player has not yet made one.
		if (m_supplyDrop.IsFirstPremiumCrateFree(crate) && !playerData.IsPurchasedFirstPremiumCrate())
		{
			m_freePack = true;
			m_cratesX1Cost.text = GameText.Get("STR_SUPPLY_DROP_FREE", false);
		}
		else
		{
			m_freePack = false;
			string x1CostString = GameText.GetCurrencyString(crate.CurrencyType, crate.PremiumPacks[0].Cost);
			m_cratesX1Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X1", false), x1CostString);
		}

		Texture2D crateTexture = Resources.Load<Texture2D>(crate.ImageReference);
		m_crateImage.texture = crateTexture;
		// Highlights the navigation dot at the same index as the crate.
		m_spriteToggler.TriggerRefresh(index);

		if (SupplyDrop.IsCosmeticsRewardsAvailable(crate))
		{
			m_customisationIconQuestorisTokens.SetActive(true);
			m_customisationIconNoQuestorisTokens.SetActive(true);
		}
		else
		{
			m_customisationIconQuestorisTokens.SetActive(false);
			m_customisationIconNoQuestorisTokens.SetActive(false);
		}

		int minGearScore = InventoryItem.CalcGearScore(playerData.GetCurrentLevel(), crate.ItemQuality);
		// Appends the minimum gear score, in the crate's quality colour, to the description set
		// above.
		m_subtitleLabel.text = m_subtitleLabel.text + "\n" + string.Format(GameText.Get("STR_SUPPLY_DROP_MIN_GEARSCORE", false), qualityColor, minGearScore);

		string tokenChance = string.Empty;
		// Common shows a literal placeholder, and qualities not listed leave the text empty.
		switch (crate.ItemQuality)
		{
			case ItemQuality.Common:
				tokenChance = "???";
				break;
			case ItemQuality.Reinforced:
				tokenChance = GameText.Get("STR_SUPPLY_SCREEN_CHANCE_LOW", false);
				break;
			case ItemQuality.Superior:
				tokenChance = GameText.Get("STR_SUPPLY_SCREEN_CHANCE_MEDIUM", false);
				break;
			case ItemQuality.Masterwork:
				tokenChance = GameText.Get("STR_SUPPLY_SCREEN_CHANCE_HIGH", false);
				break;
			case ItemQuality.Artifact:
				tokenChance = GameText.Get("STR_SUPPLY_SCREEN_CHANCE_GUARANTEED", false);
				break;
		}
		// Wraps the chance text in the quality colour tag and then switches back to white.
		m_questorisTokenChanceLabel.text = qualityColor + tokenChance + "<#ffffff>";
	}

	private GameObject[] CreateObjectsFromTemplate(int numObjects, GameObject template, string rootName)
	{
		GameObject[] createdObjects = new GameObject[numObjects];
		// The template is activated before cloning so the clones start active, and it is hidden
		// again afterwards; a count of 0 returns an empty array.
		template.SetActive(true);
		Transform parent = template.transform.parent;

		for (int objectIndex = 0; objectIndex < numObjects; objectIndex++)
		{
			GameObject newObject = Object.Instantiate<GameObject>(template);
			// Clones are parented next to the template without keeping world position, keep its
			// scale, and get z set to 0.
			newObject.transform.SetParent(parent, false);
			newObject.transform.localScale = template.transform.localScale;
			Vector3 localPosition = newObject.transform.localPosition;
			localPosition.z = 0f;
			newObject.transform.localPosition = localPosition;
			newObject.name = rootName + objectIndex;
			createdObjects[objectIndex] = newObject;
		}

		template.SetActive(false);
		return createdObjects;
	}

	private void SetInputEnabled(bool enabled)
	{
		bool tutorialActive = WargearTutorialsChecker.IsSupplyDropTutorialActive;
		// During the supply-drop tutorial only the single-pack button follows the enabled state;
		// the triple-pack and back buttons stay locked.
		m_cratesX1Button.SetInteractable(enabled);
		m_cratesX3Button.SetInteractable(tutorialActive ? false : enabled);
		m_backButton.SetInteractable(tutorialActive ? false : enabled);

		// Needs a non-empty crate list and a valid selected index, so it must run after Enter has
		// filled m_availableCrates.
		PremiumCrate crate = m_availableCrates[m_selectedCrateIndex];

		if (!enabled)
		{
			m_previousButton.SetInteractable(false);
			m_nextButton.SetInteractable(false);
			// While disabled, the cost text is formatted with an empty price.
			m_cratesX3Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X3", false), string.Empty);
		}
		else
		{
			if (WargearTutorialsChecker.IsSupplyDropTutorialActive)
			{
				m_nextButton.SetInteractable(false);
				m_previousButton.SetInteractable(false);
			}
			else if (m_availableCrates.Count == 1)
			{
				m_previousButton.SetInteractable(false);
				m_nextButton.SetInteractable(false);
			}
			else if (m_selectedCrateIndex <= 0)
			{
				m_previousButton.SetInteractable(false);
				m_nextButton.SetInteractable(true);
			}
			else if (m_selectedCrateIndex >= m_availableCrates.Count - 1)
			{
				m_previousButton.SetInteractable(true);
				m_nextButton.SetInteractable(false);
			}
			else
			{
				m_previousButton.SetInteractable(true);
				m_nextButton.SetInteractable(true);
			}

			string x3CostString = GameText.GetCurrencyString(crate.CurrencyType, crate.PremiumPacks[1].Cost);
			m_cratesX3Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X3", false), x3CostString);
		}

		// m_touchKit is set by RegisterTouchGestures, which Enter calls first.
		m_touchKit.enabled = enabled;

		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		// The free label is shown even while input is disabled, so it does not flicker during
		// selection.
		if (m_supplyDrop.IsFirstPremiumCrateFree(crate) && !playerData.IsPurchasedFirstPremiumCrate())
		{
			m_cratesX1Cost.text = GameText.Get("STR_SUPPLY_DROP_FREE", false);
		}
		else if (enabled)
		{
			string x1CostString = GameText.GetCurrencyString(crate.CurrencyType, crate.PremiumPacks[0].Cost);
			m_cratesX1Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X1", false), x1CostString);
		}
		else
		{
			m_cratesX1Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X1", false), string.Empty);
		}
	}

	private void RegisterTouchGestures()
	{
		m_touchKit = TouchKit.instance;
		m_touchKit.runtimeDistanceModifier = Screen.height / 1080f;
		// Design resolution is normalised to a height of 1080 with width scaled by aspect, so a
		// 2400x1080 screen gives 2400x1080 and a distance modifier of 1.
		m_touchKit.designTimeResolution = new Vector2(1080f * ((float)Screen.width / Screen.height), 1080f);
		m_touchKit.initScalers();

		m_swipeRecognizer = new TKArbitrarySwipeRecognizer(100f);
		m_swipeRecognizer.gestureRecognizedEvent += SwipeAction;

		int areaX = (int)m_swipeArea.offsetMin.x;
		int areaY = (int)m_swipeArea.offsetMin.y;
		int areaWidth = (int)m_swipeArea.rect.width;
		int areaHeight = (int)m_swipeArea.rect.height;
		// The swipe area's offsetMin and rect size are truncated to ints to form the recognizer's
		// boundary.
		m_swipeRecognizer.boundaryFrame = new TKRect(areaX, areaY, areaWidth, areaHeight);

		TouchKit.addGestureRecognizer(m_swipeRecognizer);
	}

	private void SwipeAction(TKArbitrarySwipeRecognizer recognizer)
	{
		// Swipes are ignored during collection or when supply drops are unavailable; a left swipe
		// moves to the next crate and a right swipe to the previous one.
		if (SupplyDrop.IsSupplyDropAvailable() && !m_collectingCrates)
		{
			if (recognizer.closestUDLRDirection == TKSwipeDirection.Left)
			{
				SelectNextCrate();
			}
			else if (recognizer.closestUDLRDirection == TKSwipeDirection.Right)
			{
				SelectPreviousCrate();
			}
		}
	}

	private void SelectCorrectQKTokensAvailableNodes()
	{
		bool hasTokens = false;
		GameDataSimpleCollectionsManager collections = GameData.GetInstance().GetSimpleCollectionsData();
		if (collections.HasCollectables(GameDataSimpleCollectionsManager.SimpleCampaignType.QuestorisKnight_S))
		{
			hasTokens = true;
		}

		// The tokens-available node shows only outside the first-time flow and when collectables
		// exist for that campaign type; otherwise the unavailable node shows.
		if (!SupplyDrop.IsItFTUE && hasTokens)
		{
			m_questorisTokensAvailableNode.SetActive(true);
			m_questorisTokensUnavailableNode.SetActive(false);
		}
		else
		{
			m_questorisTokensAvailableNode.SetActive(false);
			m_questorisTokensUnavailableNode.SetActive(true);
		}
	}
}
