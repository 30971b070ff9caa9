/*
 * Debug panel for dialling in the player level, a quality bias, a set tier and a weapon subtype
 * per weapon slot, then generating and equipping items for slots 1 to 10 from them. The Adjust and
 * Cycle methods change panel state and redraw; GenerateEquipmentSet replaces the items,
 * recalculates stats, reapplies customisation and refreshes the player knight. Only the level is
 * written back to player data as soon as it changes; quality, tier and weapon choices live in this
 * panel until a set is generated.
 */
using System;
using TMPro;
using UnityEngine;

public class WargearCheatPanel : MonoBehaviour
{
	public TextMeshProUGUI LevelLabel;

	public TextMeshProUGUI QualityLabel;

	public TextMeshProUGUI TierLabel;

	public TextMeshProUGUI[] WeaponTemplateNames;

	private int m_iQuality;

	private int m_iTier;

	/// <summary>
	/// Chosen subtype index per weapon slot, indexed by slot value minus 7, so slots 7 to 10 map to
	/// entries 0 to 3.
	/// </summary>
	private int[] m_weaponTemplateIdx = new int[4];

	private int m_iLevel = 1;

	private void Start()
	{
		this.m_iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		this.Refresh();
	}

	private void Update()
	{
	}

	public void AdjustLevel(int iAdjust)
	{
		// The stored level is re-read first so a change made elsewhere is not lost; the sum is
		// clamped to 1–55, e.g. 54 + 5 gives 55.
		this.m_iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		this.m_iLevel = Mathf.Clamp(this.m_iLevel + iAdjust, 1, 55);
		GameData.GetInstance().GetPlayerData().SetCurrentLevel(this.m_iLevel);
		this.Refresh();
	}

	public void AdjustQuality(int iAdjust)
	{
		this.m_iQuality = Mathf.Clamp(this.m_iQuality + iAdjust, -10, 10);
		this.Refresh();
	}

	public void AdjustTier(int iAdjust)
	{
		this.m_iTier = Mathf.Clamp(this.m_iTier + iAdjust, 0, 10);
		this.Refresh();
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	public void GenerateEquipmentSet()
	{
		ItemGenerator itemGenerator = GameData.GetInstance().GetItemGenerator();
		int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		for (int i = 1; i <= 10; i++)
		{
			ItemSlot itemSlot = (ItemSlot)i;
			// A negative quality lowers the level floor but a positive one never raises it; e.g.
			// level 20 with quality -3 gives 17, then 16 after the minus one, so items roll 16–20,
			// while quality +5 gives 19–20.
			int minLevel = Mathf.Min(playerLevel + this.m_iQuality, playerLevel);
			minLevel = Mathf.Clamp(minLevel - 1, 1, 55);
			int maxLevel = playerLevel;
			// Random.Range with ints excludes the upper bound, hence the + 1.
			int itemLevel = UnityEngine.Random.Range(minLevel, maxLevel + 1);
			// The roll spans 0–19 shifted by quality, and each later test overrides the earlier
			// one: at quality 0 the result is Reinforced, Superior or Masterwork, never Common or
			// Artifact; Artifact needs a roll above 22, so a quality of at least 4.
			int qualityRoll = UnityEngine.Random.Range(0, 20) + this.m_iQuality;
			ItemQuality itemQuality = ItemQuality.Reinforced;
			if (qualityRoll < -3)
			{
				itemQuality = ItemQuality.Common;
			}
			if (qualityRoll > 10)
			{
				itemQuality = ItemQuality.Superior;
			}
			if (qualityRoll > 16)
			{
				itemQuality = ItemQuality.Masterwork;
			}
			if (qualityRoll > 22)
			{
				itemQuality = ItemQuality.Artifact;
			}
			ItemSubType subType = ItemSubType.None;
			if (itemSlot == ItemSlot.Weapon_Gun || itemSlot == ItemSlot.Weapon_Cannon || itemSlot == ItemSlot.Weapon_Carapace || itemSlot == ItemSlot.Weapon_Melee)
			{
				ItemSubType[] weaponSubtypes = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(itemSlot);
				// Uses the index picked with CycleWeaponTemplate for this weapon slot.
				subType = weaponSubtypes[this.m_weaponTemplateIdx[(int)itemSlot - 7]];
			}
			InventoryItem inventoryItem = itemGenerator.GenerateItem(itemSlot, itemQuality, itemLevel, subType, null, '\0', true, 0f);
			// A positive tier tags the helm and the weapons with a set ID made of a prefix and the
			// tier number; other slots are not given one here.
			if (this.m_iTier > 0)
			{
				if (itemSlot == ItemSlot.Helm)
				{
					inventoryItem.SetSetID("AT" + this.m_iTier.ToString());
				}
				else if (itemSlot == ItemSlot.Weapon_Gun || itemSlot == ItemSlot.Weapon_Cannon || itemSlot == ItemSlot.Weapon_Carapace || itemSlot == ItemSlot.Weapon_Melee)
				{
					inventoryItem.SetSetID("WT" + this.m_iTier.ToString());
				}
			}
			if (inventoryItem != null)
			{
				GameData.GetInstance().GetInventory().ReplaceItem(itemSlot, inventoryItem);
			}
		}
		// Stats, customisation and the player knight are refreshed once, after all slots are
		// replaced.
		GameData.GetInstance().GetPlayerData().RecalcStats();
		GameData.GetInstance().GetWargearData().ReapplyCurrentCustomisation();
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();
		this.Refresh();
	}

	public void Refresh()
	{
		GameData.GetInstance().GetPlayerData().RecalcStats();
		UIScreen_Wargear.GetInstance().Refresh();
		this.LevelLabel.text = this.m_iLevel.ToString();
		this.QualityLabel.text = this.m_iQuality.ToString();
		this.TierLabel.text = this.m_iTier.ToString();
		this.RefreshWeaponTemplates();
	}

	public void CycleWeaponTemplate(int iWeaponSlot)
	{
		ItemSlot slot = (ItemSlot)(iWeaponSlot + 7);
		ItemSubType[] weaponSubtypes = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(slot);
		// Advances and wraps, e.g. with three subtypes index 2 goes back to 0.
		this.m_weaponTemplateIdx[iWeaponSlot]++;
		if (this.m_weaponTemplateIdx[iWeaponSlot] >= weaponSubtypes.Length)
		{
			this.m_weaponTemplateIdx[iWeaponSlot] = 0;
		}
		this.RefreshWeaponTemplates();
	}

	public void RefreshWeaponTemplates()
	{
		// WeaponTemplateNames needs one label per weapon slot, four in all.
		for (int i = 0; i < 4; i++)
		{
			ItemSlot slot = (ItemSlot)(i + 7);
			ItemSubType[] weaponSubtypes = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(slot);
			this.WeaponTemplateNames[i].text = weaponSubtypes[this.m_weaponTemplateIdx[i]].ToString();
		}
	}
}
