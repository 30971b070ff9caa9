/*
 * Matches ingredient items against the recipe definitions in CoreValues and turns up to six
 * ingredients into crafting parameters, then rolls the finished item. FindBest scores each recipe
 * with Evaluate. ParseIngredients or SetIngredients fill m_ingredients, which CalculateParams
 * reads to work out level, quality, critical-craft chance, gear score, PVP chance, stat bias, cost
 * and time into a Parameters object. CreateItem takes those Parameters, may raise the quality by
 * one on a random roll, and asks the item generator for the item. Ingredients must be set before
 * CalculateParams runs, and CalculateQuality must run before the percentages, cost and time steps
 * because they read its results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CraftingRecipe
{
	/// <summary>
	/// Recipe requirement met when at least Count ingredients have this SubType; Evaluate checks
	/// it.
	/// </summary>
	public class SubTypeCount
	{
		public ItemSubType SubType;
		public int Count;
	};
	
	/// <summary>
	/// Recipe requirement met when at least Count ingredients have this exact Quality.
	/// </summary>
	public class QualityCount
	{
		public ItemQuality Quality;
		public int Count;
	};
	
	/// <summary>
	/// Recipe requirement matched with InventoryItem.ContainsName rather than string equality, so
	/// one item may satisfy it through any name it contains.
	/// </summary>
	public class NamedItemCount
	{
		public string ItemNameStrID;
		public int Count;
	};
	
	private float CostMultiplier;
	private float SubTypeMultiplier;
	private float LevelMultiplier;
	private float QualityMultiplier;
	public List<SubTypeCount> SubTypes;
	public List<QualityCount> Qualities;
	public List<NamedItemCount> NamedItems;

	/// <summary>
	/// Snapshot of one ingredient. The default constructor gives level 1, Common quality, no PVP
	/// flag and a neutral bias of 1 for each of the nine stats.
	/// </summary>
	public class Ingredient
	{
		public Ingredient()
		{
			Level = 1;
			Quality = ItemQuality.Common;
			StatBiases = new float[9];
			for (int i = 0; i < 9; ++i)
			{
				StatBiases[i] = 1f;
			}
		}
		/// <summary>
		/// Reads the level, quality, stat biases and PVP flag from the given item.
		/// </summary>
		public Ingredient(InventoryItem item)
		{
			this.Level = item.GetStats().m_iLevel;
			this.Quality = item.GetQuality();
			this.StatBiases = item.GetStats().GetStatBiases();
			this.IsPVP = item.HasPVPStats();
		}
		public int Level;
		public ItemQuality Quality;
		public float[] StatBiases;
        public bool IsPVP;
	};
	/// <summary>
	/// Result of CalculateParams and input to CreateItem. m_percentages holds, per ItemQuality
	/// index, the chance of the craft ending at that quality. m_bias is a stat letter or '\0' for
	/// none. m_costRampBand is the CPens index chosen when the gear score fell short.
	/// </summary>
	public class Parameters
	{
		public float[] m_percentages;
		
		public ItemQuality m_quality;
		public float m_chanceOfCriticalCraft;
		public int m_minGearScore;
		public int m_level;
		public ItemSlot m_slot;
		public ItemSubType m_subType;
		public int m_softCost;
		public int m_hardCost;
		public int m_timeInSeconds;
		public char m_bias;
		public int m_costRampBand;
		public bool m_wasCappedByForgeTier;
        public float m_pvpItemChance;
	};
	
	/// <summary>
	/// Six ingredient slots. ParseIngredients relies on this length, while SetIngredients can
	/// replace the array with one of a different length.
	/// </summary>
	public CraftingRecipe()
	{
		m_ingredients = new Ingredient[6];
	}
	
	/// <summary>
	/// Returns 0 as soon as any subtype, quality or named-item requirement is short. Otherwise it
	/// returns the sum of matching counts, so one item can add to the score once per requirement it
	/// meets. Example: two Common swords against a sword and a Common requirement score 4.
	/// </summary>
	private int Evaluate(List<InventoryItem> ingredients)
	{
		int totalScore = 0;

		// evaluate subtypes.
		for(int i = 0; i < SubTypes.Count; ++i)
		{
			List<InventoryItem> typeItems = ingredients.FindAll(x=>x.GetSubType() == SubTypes[i].SubType);
			if(typeItems.Count < SubTypes[i].Count)
				return 0;
			totalScore += typeItems.Count;
		}

		// evaluate qualities.
		for(int i = 0; i < Qualities.Count; ++i)
		{
			List<InventoryItem> typeItems = ingredients.FindAll(x=>x.GetQuality() == Qualities[i].Quality);
			if(typeItems.Count < Qualities[i].Count)
				return 0;
			totalScore += typeItems.Count;
		}

		// evaluate named items.
		for(int i = 0; i < NamedItems.Count; ++i)
		{
			List<InventoryItem> namedItems = ingredients.FindAll(x=>x.ContainsName(NamedItems[i].ItemNameStrID));
			if(namedItems.Count < NamedItems[i].Count)
				return 0;
			totalScore += namedItems.Count;
		}

		return totalScore;
	}

	/// <summary>
	/// Strict &gt; means ties keep the earlier recipe. Starting at -1 means the first recipe is
	/// taken even when every score is 0. Returns null only if the recipe list is empty.
	/// </summary>
	public static CraftingRecipe FindBest(List<InventoryItem> ingredients)
	{
		CraftingRecipe bestRecipe = null;
		int bestScore = -1;

		foreach(var eachRecipe in CoreValues.Get().CrRe)
		{
			int score = eachRecipe.Evaluate(ingredients);
			if(score > bestScore)
			{
				bestRecipe = eachRecipe;
				bestScore = score;
			}
		}
		return bestRecipe;
	}

	// takes a card from on-screen and sets it in the same order.
	public void ParseIngredients(List<InventoryItem> ingredientItems)
	{
		// Expects at most six items. Slots past the last item are nulled so that ingredients from
		// an earlier call are not counted by CalculateParams.
		int count;
		for(count = 0; count < ingredientItems.Count; ++count)
		{
			m_ingredients[count] = new Ingredient(ingredientItems[count]);
		}

		for(; count < 6; ++count)
		{
			m_ingredients[count] = null;
		}
	}
	
	public void SetIngredients(List<Ingredient> ingredients)
	{
		// The list length becomes the slot count. CalculateParams still stops at the first null
		// and indexes Mods and CostMods by the resulting count.
		m_ingredients = ingredients.ToArray();
	}
	
	private Ingredient[] m_ingredients;
	
	/// <summary>
	/// Derives every craft parameter for the target subtype. The ingredient levels give the item
	/// level. Level-weighted quality points give quality and critical chance. If the gear score
	/// falls short of requiredGearScore, quality points are penalised, quality and level are
	/// raised, and a cost penalty is built. Percentages, PVP chance, bias, cost and time then
	/// follow from the result.
	/// </summary>
	public Parameters CalculateParams(ItemSubType subType, float requiredGearScore)
	{
		Parameters newParams = new Parameters();
		CBV cbv = CoreValues.Get().CrBase;
		ItemSlot slot = WargearDatabase.GetInstance().GetItemDef(subType).slot;
		
		int ingredientCount = 0;
		// Counts only the leading non-null ingredients. Entries after a null gap are ignored here,
		// though the PVP count below still sees them.
		for (int i=0;i<m_ingredients.Length;++i)
		{
			if (m_ingredients[i] == null)
			{
				break;
			}
			
			++ingredientCount;
		}
		
		// Mods and CostMods are indexed by ingredient count, so they need an entry for every count
		// up to the array length.
		float modifier = cbv.Mods[ingredientCount];
		float costModifier = cbv.CostMods[ingredientCount];
		
		float averageLevel = 0;
		float minLevel = float.MaxValue;
		float maxLevel = float.MinValue;
		
		// Calculate our average, min and max levels
		for (int i=0;i<ingredientCount;++i)
		{
			float level = m_ingredients[i].Level;
			
			averageLevel += level;
			
			if (level < minLevel)
			{
				minLevel = level;
			}
			
			if (level > maxLevel)
			{
				maxLevel = level;
			}
		}
		
		averageLevel /= ingredientCount;
		
		// Rounds the highest ingredient level plus modifier times min/average. Example: levels 10,
		// 12 and 14 with modifier 0.6 give 0.5 + 14 + 0.6*10/12 = 15.0, so level 15.
		int minimumLevel = (int)(0.5f + maxLevel + (modifier * minLevel)/averageLevel);
		
		// Truncate to the max player level
		int playerLevelCap = GameDataLevelling.GetPlayerLevelCap();
		if (minimumLevel > playerLevelCap)
		{
			minimumLevel = playerLevelCap;
		}
		
		newParams.m_level = minimumLevel;
		
		// Calculate our quality points from ingredient levels and qualities
		float qualityPoints = 0;
		
		for (int i=0;i<ingredientCount;++i)
		{
			int qualityInt = (int)m_ingredients[i].Quality;
			float currentLevel = m_ingredients[i].Level;
			
			// Each ingredient's QPs entry is scaled by its level relative to the highest
			// ingredient level. A level 5 ingredient beside a level 10 one contributes half its
			// entry.
			float levelModifier = currentLevel/maxLevel;
			
			qualityPoints += levelModifier * cbv.QPs[qualityInt];
		}
		
		// First pass sets m_quality and m_chanceOfCriticalCraft from the unpenalised points.
		CalculateQuality(newParams, qualityPoints);
		
		int levelCap = GameData.GetInstance().GetCraftingData().GetCraftingLevel();
		// FacilityGL maps the crafting level to the highest item level the facility can make. It
		// caps the level in the shortfall loop and again after it.
		int gearScoreLevelCap = CoreValues.Get().FacilityGL[levelCap];
        
        int itemGearScore = InventoryItem.CalcGearScore(newParams.m_level, newParams.m_quality);
        float costRampPenaltyMultiplier = 0.0f;
		float qrampPenMult = 1.0f;
		float cRampPen = 0;
		
		// are we below our minimum gear score?  This can only occur if the player's crafting level is too low.
		if (itemGearScore < requiredGearScore)
		{
			// Fraction of the required score that is missing. Example: required 400 and item 300
			// give 0.25, so quality points are scaled by 0.75.
			float fMissingGS = (requiredGearScore - itemGearScore)/requiredGearScore;
			float fMissingGSPct = 1f - fMissingGS;
			
			// penalize quality
			qualityPoints *= fMissingGSPct;
			
			CalculateQuality(newParams, qualityPoints);
			
			// raise the quality until the required gear score is reachable at the item level cap
			while((int)newParams.m_quality < (int)ItemQuality.Artifact)
			{
				// Stops at the first quality whose gear score at the item level cap can reach the
				// requirement. Each step up multiplies qrampPenMult by QRampPen, which later
				// raises the cost.
				int gsMaxWithHigherQuality = InventoryItem.CalcGearScore(GameDataLevelling.GetItemLevelCap(), newParams.m_quality);
				if (requiredGearScore <= gsMaxWithHigherQuality)
				{
					break;
				}
				newParams.m_quality = newParams.m_quality + 1;
				qrampPenMult *= cbv.QRampPen;
			}
			
			// Raises the level one step at a time until the requirement is met, the player level
			// cap is reached, or the next level would pass the facility cap.
			while (itemGearScore < requiredGearScore && newParams.m_level < playerLevelCap)
			{
				int nextLevel = newParams.m_level + 1;
				int newItemGearScore = InventoryItem.CalcGearScore(nextLevel, newParams.m_quality);
				if (nextLevel > gearScoreLevelCap)
				{
					// no more, can't raise any higher
					break;
				}
				else
				{
					newParams.m_level = nextLevel;
					itemGearScore = newItemGearScore;
				}
			}
			
			// find out which cost ramp band we're in
			int numBands = cbv.CPens.Length;
			// Picks the first band whose Band is at least the missing fraction. If none qualifies,
			// the last band is used.
			newParams.m_costRampBand = numBands - 1;
			for (int i=0;i<numBands - 1;++i)
			{
				if (fMissingGS <= cbv.CPens[i].Band)
				{
					newParams.m_costRampBand = i;
					break;
				}
			}
			
			cRampPen = cbv.CPens[newParams.m_costRampBand].Mult;
			// Example: band Mult 2, missing 0.25, CPenMult 1 and one quality step with QRampPen
			// 1.5 give 0.75, so DetermineCost raises both costs by 75%. The penalty stays 0 when
			// there is no shortfall.
			costRampPenaltyMultiplier = cRampPen * fMissingGS * cbv.CPenMult * qrampPenMult;
		}
		
		// Applied on every path, so crafts without a shortfall are also held to the facility cap.
		newParams.m_level = Mathf.Min(newParams.m_level, gearScoreLevelCap);

		// We may need to recalc gear score now
		itemGearScore = InventoryItem.CalcGearScore(newParams.m_level, newParams.m_quality);	
		
		// Uses the base quality, so a later critical upgrade in CreateItem can only raise the real
		// score above this.
		newParams.m_minGearScore = itemGearScore;
		
		// Calculate our percentages
		newParams.m_percentages = new float[5];
		newParams.m_percentages[(int)ItemQuality.Common] = 0;
		newParams.m_percentages[(int)ItemQuality.Reinforced] = 0;
		newParams.m_percentages[(int)ItemQuality.Superior] = 0;
		newParams.m_percentages[(int)ItemQuality.Masterwork] = 0;
		newParams.m_percentages[(int)ItemQuality.Artifact] = 0;
		
		// Splits the base quality's slot and the next one. Example: Superior with a critical
		// chance of 0.3 gives [0, 0, 0.7, 0.3, 0]. Artifact has no higher quality, so it takes 1.
		if ((int)newParams.m_quality < (int)ItemQuality.Artifact)
		{
			int qualityIdx = (int)newParams.m_quality;
			newParams.m_percentages[qualityIdx] = 1f - newParams.m_chanceOfCriticalCraft;
			newParams.m_percentages[qualityIdx + 1] = newParams.m_chanceOfCriticalCraft;
		}
		else
		{
			newParams.m_percentages[(int)ItemQuality.Artifact] = 1f;
		}
		
		newParams.m_slot = slot;
		newParams.m_subType = subType;
		
		int numPVPIngredients = 0;
		int sumIngredients = 0;
		// Counts every non-null slot, including any past a null gap.
		foreach (var ingredient in m_ingredients)
		{
			if (ingredient != null)
			{
				sumIngredients++;
				if (ingredient.IsPVP)
				{
					numPVPIngredients++;
				}
			}
		}

		// Example: 2 PVP ingredients out of 4 give a 0.5 chance, which CreateItem passes to the
		// item generator.
		float chanceOfPVPItem = (float)numPVPIngredients / sumIngredients;
		newParams.m_pvpItemChance = chanceOfPVPItem;
		CalculateStatBias(newParams, m_ingredients);

		// Must follow the percentages step, since cost and time are weighted by them.
		DetermineCost(newParams.m_level, newParams, costModifier, costRampPenaltyMultiplier);
		DetermineTime(newParams.m_level, newParams);
		
		return newParams;
	}

	/// <summary>
	/// Picks the highest quality index whose QTs threshold the points reach. The critical chance is
	/// how far the points have gone from that threshold toward the next. At Artifact the two
	/// clamped indices match, so the chance is 0.
	/// </summary>
	void CalculateQuality(CraftingRecipe.Parameters craftingParams, float qualityPoints)
	{
		// What is the highest quality we can get, if any extra points are critical chance?
		ItemQuality maxQuality = ItemQuality.Artifact;
		for (int i = 0; i < CoreValues.Get().CrBase.QTs.Length; ++i)
		{
			if (qualityPoints >= CoreValues.Get().CrBase.QTs[i])
			{
				maxQuality = (ItemQuality)i;
			}
		}
		
		int maxQualityInt = Mathf.Clamp((int)maxQuality, (int)ItemQuality.Common, (int)ItemQuality.Artifact);
		int maxQualityPlusOne = Mathf.Clamp((int)maxQuality + 1, (int)ItemQuality.Common, (int)ItemQuality.Artifact);
		
		if (maxQualityInt != maxQualityPlusOne)
		{
			// Index 0 counts as 0 points, so progress from Common starts at zero whatever QTs[0]
			// holds.
			float currentQualityValue = maxQualityInt == 0 ? 0 : CoreValues.Get().CrBase.QTs[maxQualityInt];
			float nextQualityValue = maxQualityPlusOne == 0 ? 0 : CoreValues.Get().CrBase.QTs[maxQualityPlusOne];
			
			// Example: with thresholds 20 and 40 for the current and next quality, 25 points give
			// (25-20)/(40-20) = 0.25.
			craftingParams.m_chanceOfCriticalCraft = Mathf.Clamp01((qualityPoints - currentQualityValue) / (nextQualityValue - currentQualityValue));
		}
		else
		{
			craftingParams.m_chanceOfCriticalCraft = 0f;
		}
		
		craftingParams.m_quality = maxQuality;
	}

	/// <summary>
	/// Returns 0 unless targetGearLevel lies in (minTarget, maxTarget]. Inside that range the
	/// branch compares chance, still 0, with meanTarget, so a positive meanTarget yields
	/// 2*(target-min)/(max-min). Example: min 10, max 20 and target 15 give 1.0.
	/// </summary>
	float CalculateQualityChance(float targetGearLevel, float minTarget, float maxTarget, float meanTarget)
	{
		float chance = 0f;
		
		if (targetGearLevel > minTarget && targetGearLevel <= maxTarget)
		{
			if (chance < meanTarget)
			{
				chance = 2f * (targetGearLevel - minTarget) / (maxTarget - minTarget);
			}
			else
			{
				chance = (2f - (targetGearLevel / meanTarget));
				
				if (chance < 0f)
				{
					chance = 0f;
				}
			}
		}
		
		return chance;
	}
	
	/// <summary>
	/// Takes base soft and hard costs for the level, weights the per-quality QCMs multipliers by
	/// m_percentages, scales by the ingredient-count modifier, then adds the shortfall penalty.
	/// </summary>
	void DetermineCost(int targetGearLevel, CraftingRecipe.Parameters parameters, float costModifier, float costPenaltyMultiplier)
	{
		// Tables are indexed by level minus one, so the level must be at least 1 and within the
		// table length.
		float baseSoftCost = CoreValues.Get().CrBase.SCG[targetGearLevel - 1];
		float baseHardCost = CoreValues.Get().CrBase.HCG[targetGearLevel - 1];
		
		float qualityModifiedSoftCost_0 = baseSoftCost * CoreValues.Get().CrBase.QCMs[0].S;
		float qualityModifiedSoftCost_1 = baseSoftCost * CoreValues.Get().CrBase.QCMs[1].S;
		float qualityModifiedSoftCost_2 = baseSoftCost * CoreValues.Get().CrBase.QCMs[2].S;
		float qualityModifiedSoftCost_3 = baseSoftCost * CoreValues.Get().CrBase.QCMs[3].S;
		float qualityModifiedSoftCost_4 = baseSoftCost * CoreValues.Get().CrBase.QCMs[4].S;
		
		float qualityModifiedHardCost_0 = baseHardCost * CoreValues.Get().CrBase.QCMs[0].H;
		float qualityModifiedHardCost_1 = baseHardCost * CoreValues.Get().CrBase.QCMs[1].H;
		float qualityModifiedHardCost_2 = baseHardCost * CoreValues.Get().CrBase.QCMs[2].H;
		float qualityModifiedHardCost_3 = baseHardCost * CoreValues.Get().CrBase.QCMs[3].H;
		float qualityModifiedHardCost_4 = baseHardCost * CoreValues.Get().CrBase.QCMs[4].H;
		
		float softCost = parameters.m_percentages[0] * qualityModifiedSoftCost_0;
		softCost += parameters.m_percentages[1] * qualityModifiedSoftCost_1;
		softCost += parameters.m_percentages[2] * qualityModifiedSoftCost_2;
		softCost += parameters.m_percentages[3] * qualityModifiedSoftCost_3;
		softCost += parameters.m_percentages[4] * qualityModifiedSoftCost_4;
		
		float hardCost = parameters.m_percentages[0] * qualityModifiedHardCost_0;
		hardCost += parameters.m_percentages[1] * qualityModifiedHardCost_1;
		hardCost += parameters.m_percentages[2] * qualityModifiedHardCost_2;
		hardCost += parameters.m_percentages[3] * qualityModifiedHardCost_3;
		hardCost += parameters.m_percentages[4] * qualityModifiedHardCost_4;
		
		softCost *= costModifier;
		hardCost *= costModifier;
		
		// Multiplies by (1 + penalty). A penalty of 0.75 turns 200 into 350.
		softCost += softCost * costPenaltyMultiplier;
		hardCost += hardCost * costPenaltyMultiplier;

		// Truncates to int with a floor of 1, so a craft never costs nothing.
		parameters.m_softCost = (int)Mathf.Max(1, softCost);
		parameters.m_hardCost = (int)Mathf.Max(1, hardCost);
	}
	
	/// <summary>
	/// Base time TM.S times the level's SCG entry, weighted by the per-quality QTMs multipliers
	/// using m_percentages, divided by the VIP crafting speed, then truncated with a floor of one
	/// second.
	/// </summary>
	void DetermineTime(int targetGearLevel, CraftingRecipe.Parameters parameters)
	{
		CBV cbv = CoreValues.Get().CrBase;
		float baseCraftingTime = cbv.TM.S;
		float timeModifiedByLevel = baseCraftingTime * cbv.SCG[targetGearLevel - 1];
		
		float qualityModifiedTime_0 = timeModifiedByLevel * CoreValues.Get().CrBase.QTMs[0].S;
		float qualityModifiedTime_1 = timeModifiedByLevel * CoreValues.Get().CrBase.QTMs[1].S;
		float qualityModifiedTime_2 = timeModifiedByLevel * CoreValues.Get().CrBase.QTMs[2].S;
		float qualityModifiedTime_3 = timeModifiedByLevel * CoreValues.Get().CrBase.QTMs[3].S;
		float qualityModifiedTime_4 = timeModifiedByLevel * CoreValues.Get().CrBase.QTMs[4].S;
		
		float craftingTime = parameters.m_percentages[0] * qualityModifiedTime_0;
		craftingTime += parameters.m_percentages[1] * qualityModifiedTime_1;
		craftingTime += parameters.m_percentages[2] * qualityModifiedTime_2;
		craftingTime += parameters.m_percentages[3] * qualityModifiedTime_3;
		craftingTime += parameters.m_percentages[4] * qualityModifiedTime_4;
		
		int playerVipLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
		
		// A VIP CrSp of 2 halves the time. The player's VIP level must index into VIPBens.
		craftingTime /= CoreValues.Get().VIPBens[playerVipLevel].CrSp;
		
		parameters.m_timeInSeconds = (int)Mathf.Max(1, craftingTime);
	}

	/// <summary>
	/// Picks a stat letter when one stat's summed bias clearly dominates the rest, otherwise '\0'
	/// for no bias.
	/// </summary>
	void CalculateStatBias(CraftingRecipe.Parameters parameters, Ingredient[] ingredients)
	{
		float[] averageBiases = new float[9];
		
		// Sums the biases of the leading non-null ingredients. A sum works as well as an average
		// here because only the ratio of the top two values is compared.
		for (int i = 0; i < m_ingredients.Length; ++i)
		{
			if (m_ingredients[i] == null)
			{
				break;
			}
			
			float[] ingredientBiases = ingredients[i].StatBiases;
			
			for (int j = 0; j < 9; ++j)
			{
				averageBiases[j] += ingredientBiases[j];
			}
		}
		
		float max = 0f;
		int maxIdx = 0;
		
		// Strict > keeps the lowest index on ties, and a stat whose sum is 0 or less is never
		// chosen.
		for (int i = 0; i < 9; ++i)
		{
			if (averageBiases[i] > max)
			{
				max = averageBiases[i];
				maxIdx = i;
			}
		}
		
		float max2 = 0f;
		
		for (int i = 0; i < 9; ++i)
		{
			if (i != maxIdx && averageBiases[i] > max2)
			{
				max2 = averageBiases[i];
			}
		}
		
		// Example: SB 1.5, top sum 3 and second 1.8 give 3 > 2.7, so the top stat's letter is
		// used. A second of 2.1 would give no bias.
		if (max > CoreValues.Get().CrBase.SB * max2)
		{
			char[] bias_chars = new char[9]{'s','t','c','d','X','p','r','g','f'};
			parameters.m_bias = bias_chars[maxIdx];
		}
		else
		{
			parameters.m_bias = '\0';
		}
	}

	/// <summary>
	/// Rolls once against m_chanceOfCriticalCraft. A success raises m_quality by one and flags the
	/// selected pipeline. The roll writes into parameters, so reusing the same object for a second
	/// item can raise the quality again.
	/// </summary>
	static public InventoryItem CreateItem(Parameters parameters)
	{
		WargearItemDef wargearDef = WargearDatabase.GetInstance().GetItemDef(parameters.m_subType);
		
		float targetRoll = UnityEngine.Random.Range(0f, 1f);
		
		if ((int)parameters.m_quality < (int)ItemQuality.Artifact)
		{
			ItemQuality craftingQualityNext = (ItemQuality)((int)(parameters.m_quality) + 1);
			
			if (targetRoll < parameters.m_chanceOfCriticalCraft)
			{
				parameters.m_quality = craftingQualityNext;
				
				// Inform the game data that we resulting quality was higher than expected
				GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipeline().SetQualityHigherThanExpected(true);
			}
		}
		
		InventoryItem newItem = GameData.GetInstance().GetItemGenerator().GenerateItem(parameters.m_slot, parameters.m_quality, parameters.m_level, wargearDef.subType, null, parameters.m_bias, false, parameters.m_pvpItemChance);
		
		newItem.SetSatisfiesMissionEntryConditions(true);
		
		return newItem;
	}
};
