/*
 * Shows one premium crate: title, description and a quality-coloured minimum gear score, one price
 * per paid button, and a cosmetics marker while the crate's unlocks remain. SetUp always leaves
 * the panel in its paid state. Calling SetPackFree(true) afterwards swaps the paid buttons for the
 * free button, so it must come after SetUp.
 */
using UnityEngine;

public class UISupplyDropsPackPanel : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro m_titleText;
    [SerializeField]
    private DrateLinMeshPro m_descriptionText;
    [SerializeField]
    private DrateLinMeshPro m_gearScoreText;
    [SerializeField]
    private DrateLinMeshPro[] m_priceText;
    [SerializeField]
    private GameObject[] m_buttons;
    [SerializeField]
    private DrateLinMeshPro m_freeText;
    [SerializeField]
    private GameObject m_freeButton;
    [SerializeField]
    private GameObject m_itemCosmetics;

    private PremiumCrate m_premiumPack;
    /// <summary>
    /// Changed only by SetPackFree and read back through IsPackFree.
    /// </summary>
    private bool m_isFree = false;

    public void SetUp(PremiumCrate premiumCrate)
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer dataPlayer = gameData.GetPlayerData();

        m_premiumPack = premiumCrate;

        // Colour tag from the crate quality, passed into the gear score string along with the
        // score.
        string colorStr = InventoryItem.GetTMProColor(InventoryItem.GetQualityColor(premiumCrate.ItemQuality));
        m_titleText.text = SupplyDrop.GetCrateTitle(premiumCrate.ItemQuality);
        m_descriptionText.text = SupplyDrop.GetDescription(premiumCrate.ItemQuality);

        // The minimum gear score depends on the player's current level and the crate quality.
        int minGearScore = InventoryItem.CalcGearScore(dataPlayer.GetCurrentLevel(), premiumCrate.ItemQuality);
        m_gearScoreText.text = string.Format(GameText.Get("STR_SUPPLY_DROP_MIN_GEARSCORE"), colorStr, minGearScore);

        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].SetActive(true);
        }

        m_freeButton.SetActive(false);

        // Price text i shows PremiumPacks[i], so the crate needs at least as many packs as there
        // are price labels.
        for (int i = 0; i < m_priceText.Length; i++)
        {
            m_priceText[i].text = GameText.GetCurrencyString(m_premiumPack.CurrencyType, m_premiumPack.PremiumPacks[i].Cost);
        }

        // The cosmetics marker is hidden once every item under this unlock key is unlocked.
        if (gameData.GetUnlockDefs().IsAllItemsUnlocked("STR_UNLOCK_PREMIUM_CRATE"))
        {
            m_itemCosmetics.SetActive(false);
        }
        else
        {
            m_itemCosmetics.SetActive(true);
        }
    }

    /// <summary>
    /// The free button and the paid buttons are never shown together; false restores the paid
    /// layout SetUp sets.
    /// </summary>
    public void SetPackFree(bool isFree)
    {
        m_isFree = isFree;

        if (isFree)
        {
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].SetActive(false);
            }

            m_freeButton.SetActive(true);
            m_freeText.text = GameText.Get("STR_SHOP_FREE");
        }
        else
        {
            m_freeButton.SetActive(false);

            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].SetActive(true);
            }
        }
    }

    public bool IsPackFree()
    {
        return m_isFree;
    }

    public PremiumCrate GetPremiumPack()
    {
        return m_premiumPack;
    }
} // UISupplyDropsPackPanel
