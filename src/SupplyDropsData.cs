using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SupplyDropsData : PTXmlResource
{
	[XmlAttribute( "Type" )]
	public string Type
	{
		get { return "SupplyDropsData"; }
		set { }
	}

	public List<PremiumCrate> PremiumCrates;

    private static SupplyDropsData s_data = null;
	
	/// <summary>
	/// Returns null until Init has run.
	/// </summary>
	public static SupplyDropsData Get()
	{
		return s_data;
	}

	public static void Init()
	{
		// Looks up the loaded resource by its type name. A resource of another type under that
		// name makes the cast throw.
		s_data = (SupplyDropsData)PTXmlResources.Instance.Find( "SupplyDropsData" );
	}
}

public class PremiumCrate
{
	public ECurrencyType CurrencyType = ECurrencyType.Hard;	//Currency used to purchase this item
	public List<PremiumCrateRewardTemplate> RewardTemplates; //List of reward templates for this crate
	public string RandomItemsRewardSetID;			//Reward set to use when choosing random items
	public string GuaranteedItemsRewardSetID;		//Reward set to use when choosing guaranteed items
	public string UnlockAt;
	public string ImageReference;
	public List<PremiumPack> PremiumPacks;
	public ItemQuality ItemQuality;
	public int NumberRewards;						//Number of items rewarded from this crate
	public int ID;
	public bool IsFree;
}

public class PremiumPack
{
	public int Cost;
	/// <summary>
	/// Keeps 1 when the XML leaves it out.
	/// </summary>
	public int NumberRewardsMultiplier = 1;
}

public class PremiumCrateRewardTemplate
{
	public List<string> ItemTiers;					//List of item tiers this crate can roll from.
}
