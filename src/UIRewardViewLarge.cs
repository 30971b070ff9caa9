/*
 * Large reward view that swaps in its own two currency sprites and adds a callout line for
 * customisation rewards. The callout shows text for liveries and emblems and is hidden for any
 * other customisation type. Everything else, including tooltips and backing art, comes from the
 * base view.
 */
using UnityEngine;

public class UIRewardViewLarge : UIRewardView {

    [SerializeField] private Sprite m_OreCurrencySprite;
    [SerializeField] private Sprite m_GoldCurrencySprite;

    [SerializeField] private DrateLinMeshPro m_customisationUniqueCalloutText;


	/// <summary>
	/// Soft currency gets the ore sprite; every other currency type, including hard currency and
	/// valour medals, gets the gold sprite.
	/// </summary>
	protected override Sprite GetCurrencySprite(ECurrencyType m_curType) {
		if (m_curType == ECurrencyType.Soft) {
            return m_OreCurrencySprite;
        } else {
            return m_GoldCurrencySprite;
        }
    }

    protected override void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData) {
        // The base call fills text, thumbnail, tooltip and backing art first; the callout is set
        // afterwards, only when a callout text object is assigned.
        base.ShowCustomisation(inst, instData);

        if (m_customisationUniqueCalloutText != null) {
            switch (instData.m_type) {
                case RewardDefCustomisation.ECustomisationType.Livery:
                    m_customisationUniqueCalloutText.text = GameText.Get("STR_DAILY_EVENT_UNIQUE_LIVERY");
                    m_customisationUniqueCalloutText.gameObject.SetActive(true);
                    break;
                case RewardDefCustomisation.ECustomisationType.Emblem:
                    m_customisationUniqueCalloutText.text = GameText.Get("STR_DAILY_EVENT_UNIQUE_EMBLEM");
                    m_customisationUniqueCalloutText.gameObject.SetActive(true);
                    break;
                default:
                    m_customisationUniqueCalloutText.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
