/*
 * Compact reward view that replaces the item, currency, consumable and customisation displays with
 * icon-focused versions using UIIcons and its own two currency sprites. These overrides set no
 * tooltip and no backing art. As a result, after ShowReward the tooltip for those types stays
 * empty, and the backing art keeps whatever state it had before. VIP and collectable tokens still
 * use the base methods.
 */
using UnityEngine;

public class UIRewardViewSimple : UIRewardView {
    [SerializeField] private Sprite m_OreCurrencySprite;
    [SerializeField] private Sprite m_GoldCurrencySprite;

    /// <summary>
    /// Unlike the base method, this builds no item text, generates no item, ignores itemGenSeed and
    /// never touches the flames image.
    /// </summary>
    protected override void ShowItem(RewardInstance inst, RewardInstanceDataItem instData, uint? itemGenSeed) {
        m_itemGroup.SetActive(true);

        m_itemIconMain.color = InventoryItem.GetQualityColor(instData.m_quality);

        if (instData.m_itemTypeKnown && instData.m_subType != ItemSubType.None) {
            m_itemIconMain.sprite = UIIcons.GetInstance().GetWargearIconSmall(instData.m_subType, false);
            m_itemIconGlow.sprite = UIIcons.GetInstance().GetWargearIconSmall(instData.m_subType, true);
            
            m_itemIconMain.enabled = true;
            m_itemIconGlow.enabled = true;
            m_itemIconPlain.enabled = false;
		} else {
		    // The quality value is cast straight to the crate-icon enum, so the two enums'
		    // numbering must line up for the right crate icon to appear.
		    m_itemIconPlain.sprite = UIIcons.GetInstance().GetCrateIcon((EUICrateIcon)instData.m_quality);

            m_itemIconMain.enabled = false;
            m_itemIconGlow.enabled = false;
            m_itemIconPlain.enabled = true;
		}     
	}
    protected override void ShowCurrency(RewardInstance inst, RewardInstanceDataCurrency instData) {
        m_currencyGroup.SetActive(true);

        if(m_currencyText != null) {
			// Shows only the formatted amount, without the currency name line the base view adds.
			m_currencyText.text = GameText.GetCurrencyStringWithoutIcon(instData.m_curType, instData.m_count);
        }
		m_currencyIcon.sprite = GetCurrencySprite(instData.m_curType);
    }
    protected override void ShowConsumable(RewardInstance inst, RewardInstanceDataConsumable instData) {
        m_consumableGroup.SetActive(true);

        if(m_consumableText != null) {
			// Shows only a coloured count such as " X3" beside an icon from UIIcons, without the
			// consumable name or m_mode sprite choice.
			m_consumableText.text = "<#ffbe06> X" + instData.m_count;
        }
		m_consumableIcon.sprite = UIIcons.GetInstance().GetConsumableIcon(instData.m_consumable);
    }
    protected override void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData) {
        // Repeats only the base view's thumbnail-or-swatch choice, with no name text and no bonus
        // tooltip.
        m_customisationGroup.SetActive(true);
		if(instData.m_thumbnail != null) {
			m_custThumbnail.texture = instData.m_thumbnail;
			m_custColor.gameObject.SetActive(false);
			m_custThumbnail.gameObject.SetActive(true);
		} else {
			m_custThumbnail.texture = null;
			m_custColor.color = instData.m_uiColor;
			m_custColor.gameObject.SetActive(true);
			m_custThumbnail.gameObject.SetActive(false);
		}
	}

	protected override Sprite GetCurrencySprite(ECurrencyType m_curType) {
		if (m_curType == ECurrencyType.Soft) {
            return m_OreCurrencySprite;
        } else {
            return m_GoldCurrencySprite;
        }
    }
}
