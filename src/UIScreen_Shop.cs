using UnityEngine;

public class UIScreen_Shop : UIScreen
{
	[SerializeField] private GameObject m_sixPanelRoot = null;

	private UIShopCategory[] m_sixPanelCategories = null;

	[SerializeField] private GameObject m_freeGoldButton = null;

	private UIShopCategory[] m_currentCategories = null;

	/// <summary>
	/// Set by whichever shop instance woke last; GetInstanceOrNull returns null until Awake has
	/// run.
	/// </summary>
	private static UIScreen_Shop s_instance = null;

	private void Awake()
	{
		s_instance = this; 
		return;
	}

	public static UIScreen_Shop GetInstanceOrNull()
	{
		return s_instance;
	}

    public override void BeginEnter()
    {
		if( !Global.IsInGame() ) 
        { 
            FrontEnd.GetInstance().ChangeCamera( "FEScreen_Shop", false ); 
        }

		m_sixPanelRoot.SetActive(true);

		m_currentCategories = m_sixPanelRoot.GetComponentsInChildren< UIShopCategory >(true);
    }

    public override void Enter()
    {
		// Records the screen open before the shop, before base.Enter runs.
		UIActions.GetInstance().StoreScreenPriorToShop();
		base.Enter();
		if( !Global.IsInGame() )
        {
			FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
        }
		
		// Update if IAP Packs are available for unlock
		IAPPackManager.CheckForUnlockedDeals();
		
        bool layoutHasChanged = true; 

		if (m_currentCategories == null && m_sixPanelRoot != null)
        {          
			m_currentCategories = m_sixPanelRoot.GetComponentsInChildren< UIShopCategory >(true);
        }

		// Failsafe: if the shop categories can't be found, go back to the previous screen
		if ( m_currentCategories == null )
		{
			UIActions.GetInstance().GoToPreviousScreen();
			return;
		}
		
        foreach (UIShopCategory category in m_currentCategories)
        {
            // Hack for null shop category
            if ( category == null )
            {
				UIActions.GetInstance().GoToPreviousScreen();
				return; 
            }

            category.Refresh( layoutHasChanged ); 
        }
		
		if (m_freeGoldButton != null)
		{
			// The free currency button only shows where the offer wall is supported.
			m_freeGoldButton.SetActive(PTAdvertisingOfferwall.IsSupported);
		}

		return; 
    }

	public override void Exit()
	{
		UIActions.SetScrapWorstItemsCallback( null );

		base.Exit();
	}
	
	public void DisplayOfferwall()
	{
		if( PTAdvertisingOfferwall.IsSupported )
		{
            PTAdvertisingOfferwall.DisplayOfferwall();

			GameData game = GameData.GetInstance();
			GameDataAdvertising advertsData = game.GetAdvertisingData();
			// The visit count goes up before it is read, so the recorded count includes this
			// visit.
			advertsData.IncrementOfferwallVisitsCount();
			int offerwallVisitsCount = advertsData.GetOfferwallVisitsCount();
			int offerwallSuccessCount = advertsData.GetOfferwallSuccessCount();
            Analytics.GetCastedInstance().RecordEvent_OfferwallState( Analytics.EOfferwallType.View, "offerwall_shop", 0, offerwallVisitsCount, offerwallSuccessCount );
		}
	}

	// Reward gold when the offerwall finishes
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		// Pending offer wall rewards are only paid while this screen is idle.
		if (PTAdvertisingOfferwall.IsSupported && IdleOnCurrentScreen && OfferwallProvider.GetInstance().AnyPendingAwards)
		{
			OfferwallProvider.GetInstance().RewardPendingGold();
		}
	}
	
	// Goto next category if there is one (used by tabbing/shift-tabbing through shop categories)
	public void GotoNextCategory(FB_IAPItem.IAPType currentFilterType)
	{
		if (m_currentCategories == null)
		{
			return;
		}

		// Find first item with the same current filter
		int firstCategoryIdx = -1;
		for (int i = 0; i < m_currentCategories.Length; i++)
		{
			if (m_currentCategories[i].CompoundItemFilter == currentFilterType)
			{
				firstCategoryIdx = i;
				break;
			}
		}

		// Set up our next category
		if (firstCategoryIdx == -1)
		{
			// An unmatched filter starts the search after index 0, so index 0 is reached last.
			firstCategoryIdx = 0;
		}

		// Go to the next category that's available and not a supply drop
		if (firstCategoryIdx > -1)
		{
			int nextCategory = (firstCategoryIdx + 1) % m_currentCategories.Length;

			// Tries every category once in order after the start, wrapping around; supply drop
			// categories are never chosen, and if none is active nothing happens.
			for (int i = 0; i < m_currentCategories.Length; i++)
			{
				nextCategory = (firstCategoryIdx + 1 + i) % m_currentCategories.Length;

				UIShopCategory uiShopCat = m_currentCategories[nextCategory];
				if (uiShopCat.IsSupplyDrops == true)
				{
					continue; // skip this item and move to the next
				}

				// We might have new items, so refresh the next category
				uiShopCat.Refresh( false );
				
				if (uiShopCat.CategoryIsActive)
				{
					UIActions.GetInstance().TryGoToShopPackDetails( uiShopCat.CompoundItemFilter );
					break; // break if this category is active
				}
			}
		}
	}
}
