using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game's tuning values, loaded from the XML resource "CoreValues". Get returns null until Init
/// has run, or when no resource of that name was loaded.
/// </summary>
public class CoreValues : PTXmlResource
{
	private static CoreValues s_values = null;

	/// <summary>
	/// Facebook connect reward: hard (H) or, when that is 0, soft (S) currency.
	/// </summary>
	public class FacebookRewardCV
	{
		public int H;
		public int S;
	}

	public class SocialCV
	{
		/// <summary>Invited friends that can earn the player a reward.</summary>
		public int MaxRewardedFBInvite;
		public int HardCurrencyPerRewardedFBInvite;
	}

	public class PatrolsCV
	{
		/// <summary>Most rank points for ranks 1 to 4; more gives rank 5.</summary>
		public List<int> PointsForRank;
		/// <summary>Soft currency multiplier by rank.</summary>
		public List<float> SoftCurrencyMult;
		/// <summary>Ascending health-left thresholds (percent) for 1 to 5 points.</summary>
		public List<int> BonusHealthPercentage;
		/// <summary>Ascending kill thresholds (percent) for 1 to 5 points.</summary>
		public List<int> BonusKillsPercentage;
		/// <summary>Descending stop-time thresholds (percent of expected) for 1 to 5 points.</summary>
		public List<float> BonusTimeDiffPercentage;
		public int RechargeCost;
		/// <summary>Seconds for a new patrol sector at VIP level 0.</summary>
		public float RechargeTime;
		public int AmountOfInitialPatrols;
		public int InitialPatrolEnemyLevel;
		/// <summary>Highest enemy level by crafting level.</summary>
		public int[] EnemyLevel;
		public int InitialPatrolSoftCurrencyRewardLevelOffset;
		public int PatrolSoftCurrencyRewardLevelOffset;
		public int InitialPatrolBonusItemRewardLevelOffset;
		public int PatrolBonusItemRewardLevelOffset;
		public float ThreatMultiplier;
		public float ThreatBandMultiplier;
		/// <summary>Two level IDs between which enemy patrol damage moves from the first modifier to the second.</summary>
		public string[] EnemyPatrolDamageModifierLevelCompleted;
		public float[] EnemyPatrolDamageModifier;
		public float TwoMidSectionCountChanceChapter1;
		public float TwoMidSectionCountChanceChapter2;
		public float TwoMidSectionCountChanceChapter3;
		public float TwoMidSectionCountChanceChapter4;
		public float TwoMidSectionCountChanceChapter5;
		public float TwoMidSectionCountChanceChapter6;
		public float TwoMidSectionCountChanceChapter7;
		public float TwoMidSectionCountChanceChapter8Plus;
	}

	/// <summary>
	/// When the adaptive tutorials stop; level caps are level indices.
	/// </summary>
	public class TutorialsCV
	{
		public int DynamicMeleeSpawnLevelCap;
		public int CutsceneAndMeleeWeaponLockoutInfoLevelCap;
		public int DynamicShieldSpawnLevelCap;
		public int DynamicShieldMaxPlayerLevel;
		public int DynamicShieldMaxShieldBlocks;
		public int DynamicShieldConcecutiveBlockFailCount;
		public int DynamicCarapaceWeaponAllowFromLvlCompleted;
		/// <summary>ID of the level after whose unlocking the out-of-ammo hint stops.</summary>
		public string StopShowingAmmoHintLevel;
	}

	public class FailureTipsCV
	{
		public int OutOfAmmoCount;
		/// <summary>Health fraction under which an enemy counts as nearly beaten.</summary>
		public float EnemiesHealthPercentage;
		public int EnemiesHealthPercentageUnitCount;
	}

	/// <summary>
	/// Multipliers of the active blessings.
	/// </summary>
	public class ConsumablesCV
	{
		public float HPMUL;
		public float DMGMUL;
		public float CURMUL;
		public float XPMUL;
	}

	public class ReviewGameCV
	{
		public int AskToReviewMaxCount;
		public int AskToReviewMinMissionCountSinceLast;
		public int AskToReviewMaxReviveTokensUsed;
		/// <summary>An ItemQuality name.</summary>
		public string AskToReviewMinQualityItemLooted;
	}

	public class LootCV
	{
		/// <summary>Chance of a named item by quality.</summary>
		public float[] NamedItemChance;
	}

	[XmlAttribute("Type")]
	public string Type
	{
		get { return "CoreValues"; }
		set {}
	}

	/// <summary>Structural integrity thresholds and repair costs.</summary>
	public SI StrInt;

	public CBV CrBase;

	/// <summary>Crafting slots, by slot.</summary>
	public List<CS> CrSlots;

	public List<CraftingRecipe> CrRe;

	/// <summary>Highest gear level the forge makes, by crafting level.</summary>
	public int[] FacilityGL;

	/// <summary>Hard currency to unlock each crafting pipeline.</summary>
	public int[] PUC;

	/// <summary>VIP benefits by VIP level.</summary>
	public List<VIPBen> VIPBens;

	/// <summary>Hard currency from scrapping, per gear score point.</summary>
	public float ScrapH;

	/// <summary>Soft currency from scrapping, per gear score point.</summary>
	public float ScrapS;

	/// <summary>Scrap button hold rate by quality.</summary>
	public float[] ScrappingRates;

	/// <summary>Hard currency for each further salvage spin.</summary>
	public List<int> SupplyRunCosts;

	/// <summary>Hours between salvage runs.</summary>
	public int SupplyRunInterval;

	public int SupplyRunFreeRewardIndex;

	public int FacebookIncentiveHardCurrency;

	public FacebookRewardCV FBR;

	public SocialCV SocialValues;

	/// <summary>Added to a periodic challenge's level for its enemies.</summary>
	public int EnemyLevelOffset;

	/// <summary>Descending ratios grading an early melee input.</summary>
	public float[] MeleeSequenceFailVals;

	/// <summary>Bonus percent of score at no health left and at full health.</summary>
	public float[] DailyChallengeBonusHealthPercentage;

	/// <summary>Descending finish-time thresholds (percent of expected).</summary>
	public float[] DailyChallengeBonusTimeDiffPercentage;

	/// <summary>Bonus percent of score for each finish-time bracket.</summary>
	public float[] DailyChallengeTimeBonusPercentage;

	public MultiplayerCV MultiplayerValues;

	public PatrolsCV Patrols;

	public TutorialsCV Tutorials;

	public FailureTipsCV FailureTips;

	public ConsumablesCV Consumables;

	public ReviewGameCV ReviewGame;

	public LootCV Loot;

	public static CoreValues Get()
	{
		return s_values;
	}

	/// <summary>
	/// Takes the values loaded from the "CoreValues" resource (PTXmlResourceContainer.Load).
	/// </summary>
	public static void Init()
	{
		s_values = (CoreValues)PTXmlResources.Instance.Find("CoreValues");
	}
}
