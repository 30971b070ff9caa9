using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the crates display in the supply drop screen. 
/// </summary>
public class SupplyDrop : MonoBehaviour
{
  #region Public Properties
  /// <summary>
  /// Green, Blue, Purple and VIP map to m_crates indices 0 to 3, ordered left to right. None has no
  /// case in SelectCrate and selects nothing.
  /// </summary>
  public enum ECrate
  {
    None = 0,
    Green,
    Blue,
    Purple,
    VIP
  }

  /// <summary>
  /// Stays true until the player has bought their first premium crate.
  /// </summary>
  public static bool IsItFTUE
  {
		get
    {
      return ( GameData.GetInstance().GetPlayerData().IsPurchasedFirstPremiumCrate()==false);
    }
  }

  #endregion

  #region Inspector Variable

  [SerializeField]
  private GameObject m_cameraGreenCrate;

  [SerializeField]
  private GameObject m_cameraBlueCrate;

  [SerializeField]
  private GameObject m_cameraPurpleCrate;

  [SerializeField]
  private GameObject m_cameraVIPCrate;

  [SerializeField]
  private GameObject m_light;

  /// <summary>
  /// Must hold four crates in the order Green, Blue, Purple, VIP, because SelectCrate indexes 0 to
  /// 3 directly.
  /// </summary>
  [SerializeField]
  private SupplyDropCrate[] m_crates;

  [SerializeField]
  private GameObject m_cameraAnimObj;

  [SerializeField]
  private GameObject m_cameraFollow;

  [SerializeField]
  private SupplyDropLight m_lightRotate;

  #endregion

  #region Private Variable

  private SupplyDropCrate    m_currentCrate;
  private GameObject         m_currentCamera;
  private bool               m_selectingCrate;
  private bool               m_collectingCrate;

  #endregion

  #region MonoBehaviour
  /// <summary>
  /// To make the camera follow the camera given an object with an animation
  /// </summary>
  void Update()
  {
    //camera follow on camera animation
    if (m_cameraFollow != null)
    {
      // The follow object copies the animated camera every frame, so it tracks whichever camera
      // clip is playing.
      m_cameraFollow.transform.position = m_cameraAnimObj.transform.position;
    }

    if (m_selectingCrate || m_collectingCrate)
    {
      // Collecting ends once Camera_Select is no longer playing. The flag is cleared first so the
      // salvage screen is entered only once.
      if (m_collectingCrate && !m_cameraAnimObj.GetComponent<Animation>().IsPlaying("Camera_Select"))
      {
        m_collectingCrate = false;
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen();
      }

      //camera return to origin
      if (m_selectingCrate && !m_cameraAnimObj.GetComponent<Animation>().isPlaying)
      {
        // After a move clip ends, the rig snaps back to its origin pose. Its parent is then moved
        // to the target camera's x and z, keeping its own height, so the origin pose frames the
        // new crate.
        m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Origin");

        if (m_currentCamera != null)
        {
          Vector3 camPos = m_currentCamera.transform.position;
          Vector3 Pos = m_cameraAnimObj.transform.parent.position;
          m_cameraAnimObj.transform.parent.position = new Vector3(camPos.x, Pos.y, camPos.z);
          m_currentCamera = null;
        }
        m_selectingCrate = false;
      }
    }
  }
  #endregion
  #region Public Method
  /// <summary>
  /// To initialize the supply drop screen
  /// To rotate the light of the supply drop
  /// To unselect the current crate
  /// To award the items for completed collections when no crates are left to collect
  /// </summary>
  public void OnEnter()
  {

    // RotateLight flips the light each call. The IsRotated checks here and in OnExit stop a
    // repeated enter or exit from flipping it back.
    if (!m_lightRotate.IsRotated())
    {
      m_lightRotate.RotateLight();
    }
    //unselect the crate when entering the screen
    if (m_currentCrate != null)
    {
      // ExitCrate must run before Reset, which drops the only reference to the crate.
      m_currentCrate.ExitCrate();
    }
    Reset();
    // Collection rewards are granted only when no purchased crates are still waiting to be
    // collected.
    if (!IsCollectingCrates())
    {
      GameDataSimpleCollectionsManager.AwardItemsForCompleteCollections();
    }
  }

  /// <summary>
  /// Rotates back the light of the supply drop screen
  /// Unselects the current crate
  /// </summary>
  public void OnExit()
  {
    if (m_lightRotate.IsRotated())
    {
      m_lightRotate.RotateLight();
    }

    if (m_currentCrate != null)
    {
      m_currentCrate.ExitCrate();
    }
    Reset();
  }

  /// <summary>
  /// Reset value for supply drop
  /// </summary>
  private void Reset()
  {
    m_currentCamera = null;
    m_currentCrate = null;
    m_selectingCrate = false;
    m_collectingCrate = false;
  }

  /// <summary>
  /// Opening the crate container and setting it to selected.
  /// </summary>
  public void CollectCrate()
  {
    // Requires a prior SelectCrate; m_currentCrate is null after OnEnter, OnExit or Reset.
    m_currentCrate.SelectCrate();
    m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Select");
    m_collectingCrate = true;
    m_selectingCrate = false;
  }

  /// <summary>
  /// Sets the selected crate based on the given color
  /// </summary>
  /// <param name="crate">color of crate to select</param>
  public void SelectCrate(ECrate crate)
  {
    m_collectingCrate = false;

    // On the first selection, SetUpCamera places the camera directly. Later selections play a move
    // clip and set m_selectingCrate, so Update re-centres the rig once the clip ends.
    // m_currentCamera must be set before SetUpCamera, which reads the field rather than its
    // parameter.
    switch (crate)
    {
      case ECrate.Green:
        m_currentCamera = m_cameraGreenCrate;
        if (m_currentCrate != null)
        {
          //Move the camera to the left
          m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Left");
          m_selectingCrate = true;
        }
        else
        {
          //Set Up Camera Position on first select
          SetUpCamera(m_cameraGreenCrate);
        }

        //unselect other crate
        m_crates[0].OpenDoorLeft();
        // Doors are closed only when not already Closed, so an already closed door gets no second
        // close call.
        if (m_crates[1].GetState() != SupplyDropCrate.EState.Closed)
        {
          m_crates[1].CloseDoorRight();
        }

        m_currentCrate = m_crates[0];
        break;
      case ECrate.Blue:
        m_currentCamera = m_cameraBlueCrate;
        if (m_currentCrate != null)
        {
          if (m_currentCrate == m_crates[0])
          {
            m_crates[1].OpenDoorRight();
            if (m_crates[0].GetState() != SupplyDropCrate.EState.Closed)
            {
              m_crates[0].CloseDoorLeft();
            }
            m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Right");
          }
          else if (m_currentCrate == m_crates[2])
          {
            m_crates[1].OpenDoorLeft();
            if (m_crates[2].GetState() != SupplyDropCrate.EState.Closed)
            {
              m_crates[2].CloseDoorRight();
            }
            m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Left");
          }
          m_selectingCrate = true;
        }
        else
        {
          m_crates[1].OpenDoorLeft();
          SetUpCamera(m_cameraBlueCrate);
        }

        m_currentCrate = m_crates[1];
        break;
      case ECrate.Purple:
        m_currentCamera = m_cameraPurpleCrate;
        if (m_currentCrate != null)
        {
          if (m_currentCrate == m_crates[1])
          {
            m_crates[2].OpenDoorRight();
            if (m_crates[1].GetState() != SupplyDropCrate.EState.Closed)
            {
              m_crates[1].CloseDoorLeft();
            }
            if (m_currentCrate != null)
            {
              m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Right");
            }
          }
          else if (m_currentCrate == m_crates[3])
          {
            m_crates[2].OpenDoorLeft();
            if (m_crates[3].GetState() != SupplyDropCrate.EState.Closed)
            {
              m_crates[3].CloseDoorRight();
            }
            if (m_currentCrate != null)
            {
              m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Left");
            }
          }
          m_selectingCrate = true;
        }
        else
        {
          m_crates[2].OpenDoorLeft();
          SetUpCamera(m_cameraPurpleCrate);
        }

        m_currentCrate = m_crates[2];
        break;
      case ECrate.VIP:
        // VIP always closes Purple's left door and, after any earlier selection, moves right,
        // whichever crate was selected before.
        m_crates[3].OpenDoorRight();
        if (m_crates[2].GetState() != SupplyDropCrate.EState.Closed)
        {
          m_crates[2].CloseDoorLeft();
        }
        m_currentCamera = m_cameraVIPCrate;
        if (m_currentCrate != null)
        {
          m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Move_Right");
          m_selectingCrate = true;
        }
        else
        {
          SetUpCamera(m_cameraVIPCrate);
        }

        m_currentCrate = m_crates[3];
        break;
    }
  }

  /// <summary>
  /// Returns the list of all available crates
  /// </summary>
  public static List<PremiumCrate> GetAvailableCrates()
  {
    // Locked crates and free crates are excluded, so the list may be empty.
    List<PremiumCrate> crates = SupplyDropsData.Get().PremiumCrates;
    List<PremiumCrate> availableCrates = new List<PremiumCrate>();
    //get all the crate the player has unlock and are not free
    for (int i = 0; i < crates.Count; i++)
    {
      if ( GameDataUnlocking.GetLevelUnlocked(crates[i].UnlockAt ) && !crates[i].IsFree )
      {
        availableCrates.Add(crates[i]);
      }
    }
    return availableCrates;
  }
  /// <summary>
  /// Checks if there are any available crate to unlock
  /// </summary>
  /// <returns>Returns true if there is a premium crate available to buy</returns>
  public static bool IsAnyCrateAvailable()
  {
    List<PremiumCrate> crates = SupplyDropsData.Get().PremiumCrates;
    for (int i = 0; i < crates.Count; i++)
    {
      // Unlike GetAvailableCrates, free crates count here.
      if (GameDataUnlocking.GetLevelUnlocked(crates[i].UnlockAt))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Checks if the Supply Drop is Available as well as a crate is available.
  /// </summary>
  /// <returns>True if there is a crate available to buy</returns>
  public static bool IsSupplyDropAvailable()
  {
    // Relies on the LimitStatus order: AtCap and every value after it block the supply drop.
    if (GameData.GetInstance().GetInventory().GetLimitStatus() >= Inventory.LimitStatus.AtCap)
    {
      return false;
    }

    return (IsAnyCrateAvailable());
  }

  /// <summary>
  /// Awards the player with items for their current supply drop.
  /// </summary>
  public void AwardRewards(PremiumCrate premiumCrate, int packIndex, bool isFreeCrate = false)
  {
    //if free crate use the free version of the crate
    if(isFreeCrate)
    {
      // The free variant shares the paid crate's ID. If none exists, the paid crate's data is used
      // unchanged.
      PremiumCrate copyCrate = GetFreePremiumCrate(premiumCrate);
		if(copyCrate != null)
		{
			premiumCrate = copyCrate;
		}
	}
    GameData gameData = GameData.GetInstance();
    GameDataPlayer playerData = gameData.GetPlayerData();
    RewardSystem rewardSystem = gameData.GetRewardSystem();
    int currentPlayerLevel = playerData.GetCurrentLevel();
    int numberRewards = premiumCrate.NumberRewards;
    int chanceForToken = 0;
    RewardInstance tokenReward = null;

    // We are only allowed to give out a token if the player does not need FTUE
    // and did not just buy the first supply drop.
    if (!IsItFTUE)
    {
      GameDataSimpleCollectionsManager simpleCollections = gameData.GetSimpleCollectionsData();
      // Tokens are refreshed before HasCollectables so the check sees the current collection
      // state.
      simpleCollections.RefreshCollectableTokens();
      if (simpleCollections.HasCollectables(GameDataSimpleCollectionsManager.SimpleCampaignType.QuestorisKnight_S))
      {
        switch(premiumCrate.ItemQuality)
        {
          case ItemQuality.Reinforced:
          {
            chanceForToken = 5;
            break;
          }
          case ItemQuality.Superior:
          {
            chanceForToken = 20;
            break;
          }
          case ItemQuality.Masterwork:
          {
            chanceForToken = 60;
            break;
          }
          case ItemQuality.Artifact:
          {
            chanceForToken = 100;
            break;
          }
        }
        // Random.Range with ints excludes its maximum, so rolls run from 0 to 99. A chance of 20
        // passes on rolls 0 to 19, 100 always passes, and a quality not listed keeps 0 and never
        // passes.
        int randomChance = Random.Range(0,100);
        if(randomChance < chanceForToken)
        {
          tokenReward = CreateNewCollectableTokenReward(GameDataSimpleCollectionsManager.SimpleCampaignType.QuestorisKnight_S);
        }
      }
    }

    // Index 0 is the guaranteed item, so NumberRewards must be at least 1. The chosen template
    // needs NumberRewards minus 1 ItemTiers.
    RewardInstance[] rewards = new RewardInstance[numberRewards];

    //award the guaranteed item
      rewards[0] = GetGuaranteedItem(premiumCrate);

    //update  the cosmetic rewards
    UpdateCosmeticRewardsWeightings(premiumCrate.RandomItemsRewardSetID);

    // The template is picked uniformly; RewardTemplates must not be empty.
    PremiumCrateRewardTemplate rewardTemplate = premiumCrate.RewardTemplates[Random.Range(0, premiumCrate.RewardTemplates.Count)];
    for (int i = 1; i < rewards.Length; i++)
    {
      string itemTier = rewardTemplate.ItemTiers[i - 1];
      // These draws use the cosmetic weights just zeroed by UpdateCosmeticRewardsWeightings.
      rewards[i] = rewardSystem.GetRewardInstance(premiumCrate.RandomItemsRewardSetID, itemTier, currentPlayerLevel);
    }

    if (tokenReward != null)
    {
      tokenReward.Award(ItemCrateType.Bonus);
    }

    for (int i = 0; i < rewards.Length; i++)
    {
      rewards[i].Award(ItemCrateType.Bonus);
    }

    // For example, Masterwork gives "MASTERWORK SUPPLY DROP".
    string rewardItemName = premiumCrate.ItemQuality.ToString().ToUpper() + " SUPPLY DROP";
    PTDeltaDNAProducts products = AnalyticsHelper.CreateProducts(rewards, tokenReward);

    PTDeltaDNATransaction transaction = null;
    if (isFreeCrate)
    {
      // Free crates are recorded with a cost of 0. Paid ones use the pack at packIndex, which must
      // be valid only for paid crates.
      transaction = AnalyticsHelper.CreatePurchaseTransaction("Supply Drops", rewardItemName, premiumCrate.CurrencyType, 0, products);
    }
    else
    {
      transaction = AnalyticsHelper.CreatePurchaseTransaction("Supply Drops", rewardItemName, premiumCrate.CurrencyType, premiumCrate.PremiumPacks[packIndex].Cost, products);
    }
    Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
  }

  /// <summary>
  /// Returns the crate's title for the given quality
  /// </summary>
  /// <param name="quality"></param>
  /// <returns></returns>
  public static string GetCrateTitleStringID(ItemQuality quality)
  {
    // Uses the quality's integer value: quality 3 gives STR_SUPPLY_DROP_CRATE_TITLE_Q3.
    return string.Format("STR_SUPPLY_DROP_CRATE_TITLE_Q{0}", (int)quality);
  }

  public static string GetCrateTitle(ItemQuality quality)
  {
    return GameText.Get( GetCrateTitleStringID(quality) );
  }

  public static string GetDescription(ItemQuality quality)
  {
    string tmProColor = InventoryItem.GetTMProColor(InventoryItem.GetQualityColor(quality));
    string stringID = string.Format("STR_SUPPLY_DROP_DESC_Q{0}", (int)quality);
    // The description text must contain {0}, which receives the TextMesh Pro colour for the
    // quality.
    return string.Format(GameText.Get( stringID), tmProColor);
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Rebalances the weighting for the cosmetics as the player unlocks unlock them.
  /// </summary>
  private void UpdateCosmeticRewardsWeightings(string rewardSetID)
  {
    GameData gameData = GameData.GetInstance();
    RewardSystem rewardSystem = gameData.GetRewardSystem();
    UnlockDefs unlockDefs = gameData.GetUnlockDefs();

    RewardSet randomRewardSet = rewardSystem.GetRewardSet(rewardSetID);
    for (int i = 0; i < randomRewardSet.GetNumRewardDefs(); i++)
    {
      // Only customisation entries in the random set point to cosmetic subsets. Each unlocked
      // cosmetic gets weight 0, and once all are unlocked the parent entry is zeroed so it is
      // never drawn. An empty subset also zeroes its parent, since 0 >= 0. Weights are only ever
      // lowered here, never raised back.
      RewardDefCustomisation randomRewardDef = randomRewardSet.GetRewardDef(i) as RewardDefCustomisation;
      if (randomRewardDef != null)
      {
        RewardSet rewardSetCosmetics = rewardSystem.GetRewardSet(randomRewardDef.GetSubset() );

        int numCosmeticsUnlocked = 0;

        for (int j = 0; j < rewardSetCosmetics.GetNumRewardDefs(); j++)
        {
          RewardDefCustomisation cosmeticsDef = rewardSetCosmetics.GetRewardDef(j) as RewardDefCustomisation;
          if (unlockDefs.GetUnlockDef(cosmeticsDef.GetUnlockId()).m_isUnlocked)
          {
            cosmeticsDef.SetWeight(0.0f);
            numCosmeticsUnlocked++;
          }
        }

        if (numCosmeticsUnlocked >= rewardSetCosmetics.GetNumRewardDefs())
        {
          randomRewardDef.SetWeight(0.0f);
        }
      }
    }
  }

  /// <summary>
  /// Check whether we have any available reward from the customisation reward set.
  /// </summary>
  /// <param name="customisationSet"></param>
  /// <returns>True if any reward of the set is collectable, False if every reward from the set has already been unlocked.</returns>
  public static bool IsCosmeticRewardsAvailable(RewardSet customisationSet)
  {
    // A null set or an empty set both report no available cosmetics.
    if (customisationSet == null)
      return false;

    UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();

    for (int i = 0; i < customisationSet.GetNumRewardDefs(); i++)
    {
      RewardDefCustomisation cosmeticsDef = customisationSet.GetRewardDef(i) as RewardDefCustomisation;
      if (!unlockDefs.GetUnlockDef(cosmeticsDef.GetUnlockId()).m_isUnlocked)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// True if any customisation subset of the crate's random set still holds a locked cosmetic.
  /// </summary>
  public static bool IsCosmeticsRewardsAvailable(PremiumCrate premiumCrate)
  {
    RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
    RewardSet randomRewardSet = rewardSystem.GetRewardSet(premiumCrate.RandomItemsRewardSetID);
    for (int i = 0; i < randomRewardSet.GetNumRewardDefs(); i++)
    {
      RewardDefCustomisation randomRewardDef = randomRewardSet.GetRewardDef(i) as RewardDefCustomisation;
      if(randomRewardDef != null)
      {
        RewardSet rewardSetCosmetics = rewardSystem.GetRewardSet(randomRewardDef.GetSubset());
        if (IsCosmeticRewardsAvailable(rewardSetCosmetics))
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Generates a reward instance from the best item for sale
  /// </summary>
  private RewardInstance GetGuaranteedItem(PremiumCrate premiumCrate)
  {
    GameData gameData = GameData.GetInstance();
    Inventory inventory = gameData.GetInventory();
    GameDataPlayer playerData = gameData.GetPlayerData();
    int currentPlayerLevel = playerData.GetCurrentLevel();

    List<InventoryItem> inventoryItems = new List<InventoryItem>();
    int totalOfInventoryGearScores = 0;
    // Collects the best owned item for each slot and subtype pair, skipping None, and sums their
    // gear scores.
    foreach (ItemSlot slot in System.Enum.GetValues(typeof(ItemSlot)))
    {
      if ( slot == ItemSlot.None)
        continue;

      foreach (ItemSubType subType in System.Enum.GetValues(typeof(ItemSubType)))
      {
        if (subType == ItemSubType.None)
          continue;

        InventoryItem item = inventory.FindCurrentBestItem(slot, subType);

        if (item != null)
        {
          inventoryItems.Add(item);
          totalOfInventoryGearScores += InventoryItem.CalcGearScore(item.GetLevel(), item.GetQuality() );
        }
      }
    }

    RewardSystem rewardSystem = gameData.GetRewardSystem();
    RewardSet guaranteedItemsSet = rewardSystem.GetRewardSet(premiumCrate.GuaranteedItemsRewardSetID);

    for (int i = 0; i < guaranteedItemsSet.GetNumRewardDefs(); i++)
    {
      RewardDefItem rewardDef = guaranteedItemsSet.GetRewardDef(i) as RewardDefItem;

      if (rewardDef != null)
      {
        bool weaponLocked = !gameData.IsItemSubTypeUnlocked(rewardDef.GetItemSubType() );

        // Crates other than IDs 3 and 4 never give PowerFist or LightningCannon as the guaranteed
        // item.
        if (premiumCrate.ID != 3 && premiumCrate.ID != 4)
        {
          ItemSubType subType = rewardDef.GetItemSubType();

          if (subType == ItemSubType.PowerFist || subType == ItemSubType.LightningCannon)
          {
            weaponLocked = true;
          }
        }

        if (weaponLocked)
        {
          rewardDef.SetWeight(0);
        }
        else
        {
          rewardDef.SetWeight(1);
          rewardDef.SetQuality(premiumCrate.ItemQuality);

          // Weight is 1 minus the owned item's share of the total gear score; for example, 30 out
          // of 120 gives 0.75. Subtypes with no owned item keep weight 1, so weaker or missing
          // gear is more likely. gearscore is a float, so the share is not truncated.
          for( int j = 0; j < inventoryItems.Count; j++)
          {
            if (rewardDef.GetItemSubType() == inventoryItems[j].GetSubType())
            {
              float gearscore = InventoryItem.CalcGearScore(inventoryItems[j].GetLevel(), inventoryItems[j].GetQuality());
              float weight = gearscore / totalOfInventoryGearScores;
              weight -= 1.0f;
              weight = Mathf.Abs(weight);
            
              rewardDef.SetWeight(weight);
              break;
            }
          }
        }
      }
    }

    // Draws from the set just reweighted, with the crate's quality applied to every eligible item.
    return rewardSystem.CreateRewardInstance(premiumCrate.GuaranteedItemsRewardSetID, null, currentPlayerLevel);
  }

  /// <summary>
  /// Returns wether or not the player is allowed to buy a supply drop with the preferential rate
  /// A player is allowed to play for the preferential rate if he's qualified for FTUE and he never bought
  /// any premium crate or pack before
  /// </summary>
  /// <returns></returns>
  private bool IsUsePreferentialRates()
  {
    GameData gameData = GameData.GetInstance();
    GameDataPlayer playerData = gameData.GetPlayerData();
    PTIAPs iapManager = PTIAPs.GetInstance();
    // True when no premium crate has been bought, no in-app purchase has been made, or at least 7
    // days have passed since the last purchase by device time.
    System.DateTime firstPurchaseTime = iapManager.GetLastPurchaseDate();
    firstPurchaseTime = firstPurchaseTime.AddDays(7);

    if (!playerData.IsPurchasedFirstPremiumCrate())
      return true;

    if (!iapManager.APurchaseHasBeenMade())
      return true;

    if (PTAntiCheatTime.GetDeviceDateTimeUTC() >= firstPurchaseTime)
      return true;

    return false;
  }

  /// <summary>
  /// Set the camera to the origin position where he can see each crate
  /// </summary>
  private void SetUpCamera(GameObject camera)
  {
    m_cameraAnimObj.GetComponent<Animation>().Play("Camera_Origin");
    Vector3 camPos = m_currentCamera.transform.position;
    Vector3 Pos = m_cameraAnimObj.transform.parent.position;
    m_cameraAnimObj.transform.parent.position = new Vector3(camPos.x, Pos.y, camPos.z);
    m_cameraFollow.transform.position = m_cameraAnimObj.transform.position;
  }

  public SupplyDropCrate.EState GetCurrentCrateState()
  {
    // With no crate selected, the state reads as Closed.
    if (m_currentCrate != null)
      return m_currentCrate.GetState();
    return SupplyDropCrate.EState.Closed;
  }

  /// <summary>
  /// Returns the crates the player can still collect.
  /// </summary>
  public int GetCratesToCollect()
  {
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    string crateNumber = playerData.GetSupplyDropCratesToCollect();
    // The stored value is "id,count" and "-1" means none. Only the character at index 2 is read,
    // so "2,3" gives 3, and both the ID and the count must be single digits.
    if (crateNumber.Contains("-1"))
    {
      return 0;
    }
    string substring = crateNumber[2].ToString();
    return int.Parse(substring);
  }

  /// <summary>
  /// Returns true if the player can still collect crates.
  /// </summary>
  /// <returns></returns>
  public bool IsCollectingCrates()
  {
    return (GetCratesToCollect() > 0);
  }

  /// <summary>
  /// Reduce by one the number of crates the player has left to collect.
  /// </summary>
  public void ReduceCratesToCollect(int premiumCrateID, int amount = 1)
  {
    // The count never drops below zero.
    int cratesToCollect = GetCratesToCollect();
    cratesToCollect -= amount;
    if (cratesToCollect < 0)
    {
      cratesToCollect = 0;
    }

    // Written in the same "id,count" form that GetCratesToCollect and GetPurchasedPremiumCrateID
    // parse.
    string dataString = "" + premiumCrateID + "," + cratesToCollect;
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    playerData.SetSupplyDropCratesToCollect(dataString);
  }

  /// <summary>
  /// Sets the number of crates the player has left to collect.
  /// </summary>
  public void SetCratesToCollect(int premiumCrateID, int amount)
  {
    string dataString = "" + premiumCrateID + "," + amount;
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    playerData.SetSupplyDropCratesToCollect(dataString);
  }

  public int GetPurchasedPremiumCrateID()
  {
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    string crateID = playerData.GetSupplyDropCratesToCollect();
    if (crateID.Contains("-1"))
    {
      return -1;    // We can assume that no crates are available to collect.
    }
    // The ID is read from the first character, so "2,3" gives 2.
    return int.Parse(crateID[0].ToString());
  }

  public bool IsFirstPremiumCrateFree(PremiumCrate crate)
  {
		List<PremiumCrate> premiumCrates = SupplyDropsData.Get().PremiumCrates;
		for(int i=0; i < premiumCrates.Count; i++)
		{
			if(premiumCrates[i].IsFree && premiumCrates[i].ID == crate.ID)
			{
				return true;
			}
		}
		return false;
	}

  public PremiumCrate GetFreePremiumCrate(PremiumCrate crate)
  {
    List<PremiumCrate> premiumCrates = SupplyDropsData.Get().PremiumCrates;
    for (int i = 0; i < premiumCrates.Count; i++)
    {
      // Returns the first free entry with the same ID, or null if there is none.
      if (premiumCrates[i].IsFree && premiumCrates[i].ID == crate.ID)
      {
        return premiumCrates[i];
      }
    }
    return null;
  }

  private static RewardInstance CreateNewCollectableTokenReward(GameDataSimpleCollectionsManager.SimpleCampaignType type)
  {
    string prefixId = "Collectable_" + GameData.GetInstance().GetSimpleCollectionsData().GetTokenReference(type);
    // Level/Key are irrelevant for collectable tokens.
    RewardInstance token = new RewardInstance(prefixId,0,1 );

    return token;
  }

  #endregion
}
