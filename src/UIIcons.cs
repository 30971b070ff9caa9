using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  Container for sprites and other ui assets across the UI.
/// </summary>
public class UIIcons : ScriptableObject
{
    // Properties ------------------------------------------------------
    private const string k_strUIIconsAssetName = "UIIcons";		    // Name of the asset
    /// <summary>
    /// The folder path and extension are not used by GetInstance, which loads by asset name alone
    /// from a Resources folder.
    /// </summary>
    private const string k_strUIIconsAssetPath = "Bravadex/UI/UI Prefabs";			// Resources path for the asset
    private const string k_strUIIconsAssetExt = ".asset";			// File extension for the asset

	/// <summary>
	/// Each list is indexed by the integer value of its matching enum, so list order must follow
	/// enum declaration order and have one entry per value.
	/// </summary>
	public List<UISpriteInfo> m_WargearSlot = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_WargearSlotCutout = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_WargearSlotSmall = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_WargearSlotSmallCutout = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_Crates = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_Consumables = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_Currencies = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_Misc = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_WargearSlotLocked = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_WargearAdvisorActions = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_ChallengeRanks = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_MultiplayerRanks = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_CollectableTokens = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_CollectableTokenBGs = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_RewardBackings = new List<UISpriteInfo>();
	public List<UISpriteInfo> m_LoyaltyIcons = new List<UISpriteInfo>();

	public List<Material> m_pvpFlameMaterials = new List<Material>();



    // Accessors ----------------------------------------------------------
  
    // Singleton. Ensures that one "manager" is available at any time and gives easy access to it.
    public static UIIcons GetInstance()
	{
        // Instance missing, load it
        if (s_Instance == null)
        {
            // Attempt to load the instance from the resources.
            s_Instance = Resources.Load(k_strUIIconsAssetName) as UIIcons;

            // If the instance does not exist, create one
            if (s_Instance == null)
            {
                // Generating instance in case resource does not exist
                s_Instance = ScriptableObject.CreateInstance<UIIcons>();
            }
        }

        // return the manager
        return s_Instance;
    }



	/// <summary>
	/// Returns the wargear icon for the item passed in from memory.
	/// Icons must be added specifically to the class
	/// </summary>
	/// <returns>The wargear icon.</returns>
	/// <param name="item">Item.</param>
	public Sprite GetWargearIcon(ItemSubType item, bool cutout)
	{
		// The enum value is used directly as a list index, so reordering ItemSubType shifts every
		// wargear icon.
		int index = (int)item;
		
		if (cutout)
		{

			// Wargear lookups return null when out of range instead of throwing, so callers must
			// handle a null sprite.
			if (index < 0 || index >= m_WargearSlotCutout.Count)
				return null;
			
			// UISpriteInfo is cast to Sprite, so it needs a conversion to Sprite; the same cast is
			// used by every sprite getter below.
			return (Sprite)m_WargearSlotCutout[index];
		}

		if (index < 0 || index >= m_WargearSlot.Count)
			return null;
		
		return (Sprite)m_WargearSlot[index];
	}

	public Sprite GetWargearIconSmall(ItemSubType item, bool cutout)
	{
		int index = (int)item;
		
		if (cutout)
		{

			if (index < 0 || index >= m_WargearSlotSmallCutout.Count)
				return null;
			
			return (Sprite)m_WargearSlotSmallCutout[index];
		}

		if (index < 0 || index >= m_WargearSlotSmall.Count)
			return null;
		
		return (Sprite)m_WargearSlotSmall[index];
	}



    /// <summary>
    /// Returns the wargear icon shown when unearned
    /// </summary>
    /// <returns>The wargear icon.</returns>
    /// <param name="locked">Locked state.</param>
    public Sprite GetItemSlotLockedIcon(EWargearLocked locked)
    {
        // Unlike the wargear getters, this and the lookups below have no range check and throw
        // when the enum value has no entry in the list.
        return (Sprite)m_WargearSlotLocked [(int)locked];
    }



	/// <summary>
	/// Returns the consumable icon passed in from memory.
	/// Icons must be added specifically to the class
	/// </summary>
	/// <returns>The consumable icon.</returns>
	/// <param name="cons">Cons.</param>
	public Sprite GetConsumableIcon(EConsumable cons)
	{
		return (Sprite)m_Consumables [(int)cons];
	}


	/// <summary>
	/// Gets the consumable icon colour.
	/// </summary>
	/// <returns>The consumable icon colour.</returns>
	/// <param name="cons">Cons.</param>
	public Color GetConsumableIconColour(EConsumable cons)
	{
		// KeyColour is read from the same entry as the sprite, so colour and icon share one index.
		return m_Consumables [(int)cons].KeyColour;
	}


	/// <summary>
	/// Returns the currency icon passed in from memory.
	/// Icons must be added specifically to the class
	/// </summary>
	/// <returns>The currency icon.</returns>
	/// <param name="curr">Curr.</param>
	public Sprite GetCurrencyIcon(ECurrencyType curr)
	{
		return (Sprite)m_Currencies [(int)curr];
	}

	/// <summary>
	/// Gets the currency icon colour.
	/// </summary>
	/// <returns>The currency icon colour.</returns>
	/// <param name="curr">Curr.</param>
	public Color GetCurrencyIconColour(ECurrencyType curr)
	{
		return m_Currencies [(int)curr].KeyColour;
	}

	/// <summary>
	/// Returns the misc icon passed in from memory.
	/// Icons must be added specifically to the class
	/// </summary>
	/// <returns>The misc icon.</returns>
	/// <param name="icon">Icon.</param>
	public Sprite GetMiscIcon(EMiscUIIcon icon)
	{
		return (Sprite)m_Misc [(int)icon];
	}

	/// <summary>
	/// Gets the misc icon colour.
	/// </summary>
	/// <returns>The misc icon colour.</returns>
	/// <param name="icon">Icon.</param>
	public Color GetMiscIconColour(EMiscUIIcon icon)
	{
		return m_Misc [(int)icon].KeyColour;
	}

	/// <summary>
	/// Gets the wargear advisor action icon.
	/// </summary>
	/// <returns>The wargear advisor action icon.</returns>
	/// <param name="icon">Icon.</param>
	public Sprite GetWargearAdvisorActionIcon(EWargearAdvisorActionIcon icon)
	{
		return (Sprite)m_WargearAdvisorActions [(int)icon];
	}

	/// <summary>
	/// Gets the crate icon for UI
	/// </summary>
	/// <returns>The crate icon.</returns>
	/// <param name="icon">Icon.</param>
	public Sprite GetCrateIcon(EUICrateIcon icon)
	{
		return (Sprite)m_Crates [(int)icon];
	}
	
	public Color GetCrateIconColour(EUICrateIcon icon)
	{
		return m_Crates [(int)icon].KeyColour;
	}

	public Sprite GetRewardBacking(ERewardBackings icon)
	{
		return (Sprite)m_RewardBackings [(int)icon];
	}


	/// <summary>
	/// Enum overloads forward to the int versions, so the enum value must equal the zero-based
	/// rank.
	/// </summary>
	public Sprite GetChallengeRankIcon(EUIChallengeRank icon)
	{
		return GetChallengeRankIcon((int)icon);
	}

	public Sprite GetMultiplayerRankIcon(EUIMultiplayerRank icon)
	{
		return GetMultiplayerRankIcon((int)icon);
	}

	public Sprite GetChallengeRankIcon(int rank_base0)
	{
		// Challenge ranks are not clamped and throw when out of range.
		return (Sprite)m_ChallengeRanks [rank_base0];
	}
	
	public Sprite GetMultiplayerRankIcon(int rank_base0)
	{
		// Multiplayer ranks are clamped, so a rank past the end shows the last icon and a negative
		// rank shows the first. An empty list still throws, because the clamp gives index -1.
		return (Sprite)m_MultiplayerRanks [Mathf.Clamp(rank_base0, 0, m_MultiplayerRanks.Count-1)];
	}

    public Sprite GetLoyaltyIcon(ELoyaltyLevels loyaltyLevel)
    {

        return (Sprite)m_LoyaltyIcons [(int)loyaltyLevel];
    }

    public Material GetItemQualityPVPFlameMaterial(ItemQuality qual)
    {
        // Indexed by ItemQuality, so the materials list must follow that enum's order.
        return m_pvpFlameMaterials[(int)qual];
    }

    public Sprite GetCollectableTokenIcon(int rank_base0)
    {
        return (Sprite)m_CollectableTokens [rank_base0];
    }

    public Sprite GetCollectableTokenBackground(int rank_base0)
    {
        return (Sprite)m_CollectableTokenBGs [rank_base0];
    }

    /// <summary>
    /// Stays null until the first GetInstance call; afterwards it holds either the loaded asset or
    /// a fresh empty instance.
    /// </summary>
    private static UIIcons s_Instance = null;				// Singleton

	public static void _SetDirty()
	{
	}
}
