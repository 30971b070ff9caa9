/*
 * Displays a single reward by switching on the GameObject group that matches its instance-data
 * type. ShowReward hides every group, tries each known data type by cast, and calls a virtual Show
 * method for each match. Each Show method fills in text and icons and records the tooltip string
 * that GetToolTipString later returns. ShowReward also stores a key colour for GetRewardColour and
 * raises RewardSetEvent. Subclasses override the Show methods and GetCurrencySprite to vary the
 * layout, and m_mode picks small or large sprites where SetSprite is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIRewardView : MonoBehaviour {
    public enum Mode {
        SmallSprite,
        LargeSprite
    }
    public Mode m_mode;

    public GameObject m_currencyGroup;
    public GameObject m_consumableGroup;
    public GameObject m_itemGroup;
    public GameObject m_customisationGroup;
    public GameObject m_vipTokenGroup;
    public GameObject m_mysteryGroup;
    public GameObject m_collectableGroup;

	public Image       m_backingArt;

    public DrateLinMeshPro m_currencyText;
    public Image         m_currencyIcon;
    public DrateLinMeshPro m_consumableText;
    public Image         m_consumableIcon;
    public DrateLinMeshPro m_itemText;
    public Image         m_itemIconPlain;
    public Image         m_itemIconMain;
    public Image         m_itemIconGlow;
    public Image         m_itemIconFlames;
	public DrateLinMeshPro m_custText;
	public RawImage      m_custThumbnail;
	public Image         m_custColor;

    public DrateLinMeshPro m_vipTokenText;
    public DrateLinMeshPro m_collectableText;
    public Image m_collectableIcon;

    [Serializable]
    public class RewardTypeFlags {
       public bool Item;
       public bool Currency;
       public bool Consumable;
       public bool Customisation;
       public bool VIPToken;
       public bool CollectableToken;
    }
    /// <summary>
    /// Per reward type, whether the shared backing art is shown. Each Show method passes its own
    /// flag to SetBackingArt, which hides the art when the flag is false.
    /// </summary>
    public RewardTypeFlags m_showBackingArt;

    /// <summary>
    /// Raised at the end of each ShowReward, after the groups, tooltip and key colour are set.
    /// </summary>
    public Action RewardSetEvent;

    /// <summary>
    /// Reset to empty at the start of ShowReward, so a Show method that sets no tooltip leaves it
    /// empty rather than stale.
    /// </summary>
    private string m_tooltipForLastDisplayedItem = string.Empty;
    private Color m_keyColourForReward = Color.black;

    public string GetToolTipString() {
        return m_tooltipForLastDisplayedItem;
    }
    public Color GetRewardColour() {
        return m_keyColourForReward;
    }

    /// <summary>
    /// itemGenSeed is only used when the reward is an item of known type, to seed the item
    /// generated for its tooltip.
    /// </summary>
    public void ShowReward(RewardInstance reward, uint? itemGenSeed = null) {
        m_tooltipForLastDisplayedItem = string.Empty;

        // Every group is hidden first, so nothing stays visible from an earlier reward.
        m_itemGroup.SetActive(false);
        m_currencyGroup.SetActive(false);
        m_consumableGroup.SetActive(false);
		m_customisationGroup.SetActive(false);
        if (m_vipTokenGroup != null) {
            m_vipTokenGroup.SetActive(false);
        }
        if (m_collectableGroup != null) {
            m_collectableGroup.SetActive(false);
        }
        if (m_mysteryGroup != null) {
            m_mysteryGroup.SetActive(false);
        }

        // Each as-cast gives null unless the data is of that type, and a Show method runs for
        // every cast that succeeds. Null data shows nothing and leaves all groups hidden.
        RewardInstanceData instData = reward.GetInstanceData();    
        if (instData != null) {
           RewardInstanceDataItem itemInst = instData as RewardInstanceDataItem;
           RewardInstanceDataCurrency curInst = instData as RewardInstanceDataCurrency;
		   RewardInstanceDataConsumable consumableInst = instData as RewardInstanceDataConsumable;
       	   RewardInstanceDataCustomisation customisationInst = instData as	RewardInstanceDataCustomisation;
		   RewardInstanceDataVIPToken vipTokenInst = instData as RewardInstanceDataVIPToken;
		   RewardInstanceDataCollectableToken collectableInst = instData as RewardInstanceDataCollectableToken;

           if (itemInst != null) {
                ShowItem(reward, itemInst, itemGenSeed);
           }
           if (curInst != null) {
                ShowCurrency(reward, curInst);
           }
		   if (consumableInst != null) {
				ShowConsumable(reward, consumableInst);
		   }
                if (customisationInst != null) {
                ShowCustomisation(reward, customisationInst);
    }
		   if (vipTokenInst != null) {
				ShowVIPToken(reward, vipTokenInst);
		   }
           if (collectableInst != null) {
               ShowCollectableToken(reward, collectableInst);
           }
        }

        //Color it red by default if the reward instance was null
        m_keyColourForReward = (instData == null) ? Color.red : instData.GetKeyColor();

        if (RewardSetEvent != null) {
           RewardSetEvent();
        }
    }

    /// <summary>
    /// Group switching only happens when a mystery group is assigned; the tooltip, grey key colour
    /// and hidden backing art apply either way.
    /// </summary>
    public void ShowMystery(string tooltip = "") {
        if (m_mysteryGroup != null) {
            m_itemGroup.SetActive(false);
            m_currencyGroup.SetActive(false);
            m_consumableGroup.SetActive(false);
            m_customisationGroup.SetActive(false);
            m_vipTokenGroup.SetActive(false);
            m_mysteryGroup.SetActive(true);
        }

        m_tooltipForLastDisplayedItem = tooltip;
        m_keyColourForReward = Color.grey;
        HideBackingArt();
    }
           
    protected virtual void ShowItem(RewardInstance inst, RewardInstanceDataItem instData, uint? itemGenSeed = null) {
        m_itemGroup.SetActive(true);

		if(m_itemText != null) {
			m_itemText.text = GameText.Get(instData.m_nameStringID) + "\n<#ffffff>" + GameText.GetGearScoreString(instData.m_gearScore);
            m_itemText.color = InventoryItem.GetQualityColor(instData.m_quality);
		}

        m_itemIconMain.color = InventoryItem.GetQualityColor(instData.m_quality);

        // A known item type with a subtype shows weapon main and glow sprites; anything else is
        // shown as a loot crate.
        if (instData.m_itemTypeKnown && instData.m_subType != ItemSubType.None) {
            m_itemIconMain.sprite = instData.GetWeaponSprite_Main();
            m_itemIconGlow.sprite = instData.GetWeaponSprite_Glow();

            m_itemIconMain.enabled = true;
            m_itemIconGlow.enabled = true;
            m_itemIconPlain.enabled = false;
            if (m_itemIconFlames != null) {
                m_itemIconFlames.gameObject.SetActive(false);
            }

            RewardDefItem itemRewardDef = inst.GetRewardDef() as RewardDefItem;
            if (itemRewardDef != null) {
                
                // With a seed, generation gets a PTRandom built from it; without one, null is
                // passed and the generator's default applies.
                PTRandom itemGenRandom = itemGenSeed.HasValue ? new PTRandom(itemGenSeed.Value) : null;
                InventoryItem item = itemRewardDef.GenerateItemFromRewardInst(instData, itemGenRandom);
                if (item != null) {
                    m_tooltipForLastDisplayedItem = item.GetInfoPanelText();

                    // The flame effect shows only if the generated item has PVP stats and a flames
                    // image is assigned, with its material chosen by the item's quality.
                    if (item.HasPVPStats() && m_itemIconFlames != null) {
                        m_itemIconFlames.gameObject.SetActive(true);
                        m_itemIconFlames.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(item.GetQuality());
                    }
                }
			}
		}
        else {
            m_itemIconPlain.sprite = instData.GetCrateSprite();

            m_itemIconMain.enabled = false;
            m_itemIconGlow.enabled = false;
            m_itemIconPlain.enabled = true;
            if (m_itemIconFlames != null) {
                m_itemIconFlames.gameObject.SetActive(instData.m_isPVPCrate);
                m_itemIconFlames.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(instData.m_quality);
            }

            // Builds a localisation key from the quality colour and PVP flag. For example, a
            // Superior PVP crate gives "STR_TOOLTIP_REWARD_BLUE_PVP_LOOT_CRATE". A quality not
            // listed leaves the colour empty, so the key becomes "STR_TOOLTIP_REWARD__LOOT_CRATE".
            string fmtString = "STR_TOOLTIP_REWARD_{0}" + (instData.m_isPVPCrate ? "_PVP" : string.Empty) + "_LOOT_CRATE";
            string qualityColour = string.Empty;
            switch (instData.m_quality) {
                case ItemQuality.Reinforced: qualityColour = "GREEN";  break;
                case ItemQuality.Superior:   qualityColour = "BLUE";   break;
                case ItemQuality.Masterwork: qualityColour = "PURPLE"; break;
                case ItemQuality.Artifact:   qualityColour = "ORANGE"; break;
            }
            m_tooltipForLastDisplayedItem = GameText.Get(string.Format(fmtString, qualityColour), false);
        }

        // Only items tint the backing art with the reward's key colour; the other types use white.
        SetBackingArt(m_showBackingArt.Item, instData, true);
    }


    protected virtual void ShowCurrency(RewardInstance inst, RewardInstanceDataCurrency instData) {
        m_currencyGroup.SetActive(true);

        if(m_currencyText != null) {
            m_currencyText.text = GameText.GetCurrencyName(instData.m_curType) + "\n" + 
                                  GameText.GetCurrencyStringWithoutIcon(instData.m_curType, instData.m_count);
        }

        // Only these three currency types set a tooltip; any other type keeps the empty string
        // from ShowReward.
        switch(instData.m_curType) {
            case ECurrencyType.Hard:
                m_tooltipForLastDisplayedItem = GameText.Get("STR_TOOLTIP_REWARD_HARD_CURRENCY");
                break;
            case ECurrencyType.Soft:
                m_tooltipForLastDisplayedItem = GameText.Get("STR_TOOLTIP_REWARD_SOFT_CURRENCY");
                break;
            case ECurrencyType.ValourMedal:
                m_tooltipForLastDisplayedItem = GameText.Get("STR_TOOLTIP_REWARD_VALOUR_MEDAL_CURRENCY");
                break;
        }
		// Virtual lookup, so subclasses can swap in their own currency sprites.
		m_currencyIcon.sprite = GetCurrencySprite(instData.m_curType);

        SetBackingArt(m_showBackingArt.Currency, instData);
    }
    protected virtual void ShowConsumable(RewardInstance inst, RewardInstanceDataConsumable instData) {
        m_consumableGroup.SetActive(true);

		GameDataConsumable consumableData = GameData.GetInstance().GetConsumables().Get(instData.m_consumable);

		if (m_consumableText != null) {
			// The first line carries the localised name; the second starts with the off-white
			// colour tag and shows the count as "x5" for a count of 5.
			m_consumableText.text = string.Format("<#ffbe06>{0}\n{1}x{2}",
												  GameText.Get(consumableData.GetNameStringId()),
												  GameText.GetOffWhiteColor(),
												  instData.m_count);
		}

        string tooltipStringId = string.Empty;
        switch (instData.m_consumable) {
		    case EConsumable.BoostXP:       tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_XP";        break;
		    case EConsumable.BoostKnight:   tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_KNIGHT";    break;
		    case EConsumable.BoostLoot:     tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_LOOT";      break;
	        case EConsumable.BoostCurrency: tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_CURRENCY";  break;
		    case EConsumable.Revive:        tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_REVIVE";    break;
		    case EConsumable.Random:        tooltipStringId = "STR_TOOLTIP_REWARD_BOOST_RANDOM";    break;
        }

        m_tooltipForLastDisplayedItem = GameText.Get(tooltipStringId);
		SetSprite(m_consumableIcon, instData);

        SetBackingArt(m_showBackingArt.Consumable, instData);
    }
    protected virtual void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData) {
        m_customisationGroup.SetActive(true);

		if (m_custText != null) {
			m_custText.text = GameText.Get(instData.m_nameStringID) + "\n" +
							  GameText.GetOffWhiteColor() + GameText.Get(instData.m_typeStringID);
		}

		// A thumbnail, when present, replaces the flat colour swatch; without one, the swatch
		// shows m_uiColor and the thumbnail texture is cleared.
		if (instData.m_thumbnail != null) {
			m_custThumbnail.texture = instData.m_thumbnail;
			m_custColor.gameObject.SetActive(false);
			m_custThumbnail.gameObject.SetActive(true);
		} else {
			m_custThumbnail.texture = null;
			m_custColor.color = instData.m_uiColor;
			m_custColor.gameObject.SetActive(true);
			m_custThumbnail.gameObject.SetActive(false);
		}

		// Only emblems and liveries with a bonus stat get a tooltip. The percentage is multiplied
		// by 100 and truncated, so 0.125 shows as 12.
		switch (instData.m_type) {
			case RewardDefCustomisation.ECustomisationType.Emblem:
				WargearTextureListEntry emblemEntry = WargearDatabase.GetInstance().GetEmblem(instData.m_id);
				if((null != emblemEntry) && (emblemEntry.m_bonusStatType != EItemEffectType.None) ) {
					m_tooltipForLastDisplayedItem = GameText.Get("STR_EMBLEMBONUS") + ":\n<#ffff00>" +
																  ItemEffects.GetInstance().GetFormattedEffectString(emblemEntry.m_bonusStatType, (int)(emblemEntry.m_bonusStatPercentage * 100.0f));
				}
				break;

			case RewardDefCustomisation.ECustomisationType.Livery:
				WargearLiveryData liveryData = WargearDatabase.GetInstance().GetLivery(instData.m_id);
				if((null != liveryData) && (liveryData.m_bonusStatType != EItemEffectType.None) ) {
					m_tooltipForLastDisplayedItem = GameText.Get("STR_LIVERYBONUS") + ":\n<#ffff00>" +
																  ItemEffects.GetInstance().GetFormattedEffectString(liveryData.m_bonusStatType, (int)(liveryData.m_bonusStatPercentage * 100.0f));
				}
				break;
		}	

        SetBackingArt(m_showBackingArt.Customisation, instData);
    }

    protected virtual void ShowVIPToken(RewardInstance inst, RewardInstanceDataVIPToken instData) {
        m_vipTokenGroup.SetActive(true);

		if (m_vipTokenText != null) {
            m_vipTokenText.text = GameText.Get("STR_VIP") + "\n" +
                                  GameText.GetOffWhiteColor() + instData.m_count;
		}

        m_tooltipForLastDisplayedItem = GameText.Get("STR_VIP");

        SetBackingArt(m_showBackingArt.VIPToken, instData);
    }

    protected virtual void ShowCollectableToken(RewardInstance inst, RewardInstanceDataCollectableToken instData) {
        // Both string keys are built from the token type's enum name in upper case, so each token
        // type needs matching _TOOLTIP and _SI entries.
        m_tooltipForLastDisplayedItem = GameText.Get("STR_COLLECTABLE_TOKEN_" + instData.m_tokenType.ToString().ToUpper() + "_TOOLTIP");

        m_collectableGroup.SetActive(true);
        if (m_collectableText != null) {
            m_collectableText.text = GameText.Get("STR_COLLECTABLE_TOKEN_" + instData.m_tokenType.ToString().ToUpper() + "_SI");
        }
        m_collectableIcon.sprite = instData.GetSmallSprite();

        SetBackingArt(m_showBackingArt.CollectableToken, instData);
    }

    protected virtual Sprite GetCurrencySprite(ECurrencyType m_curType) {
        return UIIcons.GetInstance().GetCurrencyIcon(m_curType);
    }

    /// <summary>
    /// Small mode reads the already available small sprite, and any other mode calls
    /// LoadLargeSprite.
    /// </summary>
    protected void SetSprite(Image target, RewardInstanceData reward) {
        if (m_mode == Mode.SmallSprite) {
            target.sprite = reward.GetSmallSprite();
        } else {
            target.sprite = reward.LoadLargeSprite();
        }
    }

    /// <summary>
    /// Keeps the image's current alpha and replaces only its RGB. For example, an alpha of 0.6
    /// stays 0.6 whether the tint is white or the key colour.
    /// </summary>
    private void SetBackingArt(bool show, RewardInstanceData reward, bool tintWithKeyColor = false) {
        if (show == false) {
            HideBackingArt();
            return;
        }

        if (m_backingArt != null) {
            m_backingArt.sprite = reward.GetBackingArt();
            float alpha = m_backingArt.color.a;
            Color tint = tintWithKeyColor ? reward.GetKeyColor() : Color.white;
            tint.a = alpha;
            m_backingArt.color = tint;
            m_backingArt.enabled = true;
        }
    }
    private void HideBackingArt() {
        if (m_backingArt != null) {
            m_backingArt.enabled = false;
        }
    }
}
