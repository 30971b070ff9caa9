/*
 * Draws one stats panel of the upgrade view in one of three modes: the item as it is, a preview
 * after proposed upgrades, or a dimmed past view. Each mode first shows the object, turns off
 * particles and resets tweens, so switching modes leaves no earlier effect running; the future
 * mode then starts its own glow pulse. The existing and future modes then fit the panel height to
 * the stats text. TriggerUpgradedEffects turns on the hit and sparkle particles and plays both
 * pulses. Crafting_UpgradesArea makes these calls according to its upgrade state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradingItemStats : MonoBehaviour
{
    /// <summary>
    /// Height floor and padding for the resize; 200 units of text give 305, while 100 give 205,
    /// which is raised to 250.
    /// </summary>
    private const float c_minHeight = 250.0f;
    private const float c_heightOffsetFromText = 105.0f;

    [SerializeField]
    private string m_currentItemTitleID = "STR_UPGRADE_CURRENT_STATS_UC";

    [SerializeField]
    private string m_futureItemTitleID = "STR_UPGRADE_UPGRADED_STATS_UC";

    [SerializeField]
    private DrateLinMeshPro m_titleText;

    [SerializeField]
    private DrateLinMeshPro m_gearScoreText;

    [SerializeField]
    private ItemUpgradeDots m_upgradeDots;

    [SerializeField]
    private DrateLinMeshPro m_statsText;

    [SerializeField]
    private GameObject m_questionMark;

    [SerializeField]
    private DrateLinMeshPro m_missionReqText;

    [SerializeField]
    private GameObject m_obscuringElement;

    [SerializeField]
    private ParticleSystem[] m_upgradedParticleHits;

    [SerializeField]
    private ParticleSystem[] m_upgradedParticleSparkles;

    [SerializeField]
    private PTTweenerExtended m_glowTweener;

    [SerializeField]
    private PTTweenerExtended m_scaleTweener;

    //------------------------------------------------------------------------

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    //------------------------------------------------------------------------

    public void ShowAsExistingItem(InventoryItem item)
    {
        ShowGameObject();
        TurnOffAllParticles();
        ResetGlowTween();
        ResetScaleTween();

        m_titleText.text = GameText.Get(m_currentItemTitleID);
        m_gearScoreText.text = GetGearscoreText(item.CalcGearScore());
        // One dot per possible upgrade, lit for upgrades already done, with none glowing.
        m_upgradeDots.SetUp(item.GetMaxNumUpgrades(), item.GetNumUpgrades(), 0);
        m_statsText.gameObject.SetActive(true);
        m_statsText.text = GetStatsText(item);
        m_questionMark.SetActive(false);
        m_missionReqText.gameObject.SetActive(false);
        m_obscuringElement.gameObject.SetActive(false);

        HORRIBLE_ResizeTransformBasedOnText();
    }

    //------------------------------------------------------------------------

    public void ShowAsFutureItem(int proposedGearScore, int proposedFinalUpgradeDots, InventoryItem item, bool showRequirement, int requiredGearScore = 0, bool showWarningColorOnReq = false)
    {
        ShowGameObject();
        TurnOffAllParticles();
        StartGlowPulse();
        ResetScaleTween();

        m_titleText.text = GameText.Get(m_futureItemTitleID);
        m_gearScoreText.text = GetGearscoreText(proposedGearScore);
        // The glow count is the proposed minus the current upgrades; with 5 dots, 2 done and 4
        // proposed, dots 0 to 3 are lit and dots 2 and 3 glow.
        m_upgradeDots.SetUp(item.GetMaxNumUpgrades(), proposedFinalUpgradeDots, proposedFinalUpgradeDots - item.GetNumUpgrades());
        m_statsText.gameObject.SetActive(false);
        // Future stats are not listed; a question mark stands in their place.
        m_questionMark.SetActive(true);
        m_missionReqText.gameObject.SetActive(showRequirement);
        m_obscuringElement.gameObject.SetActive(false);

        if (showRequirement)
        {
            m_missionReqText.text = GetRequirementsText(requiredGearScore);
            // Warning colour marks a requirement that this item cannot reach.
            m_missionReqText.color = showWarningColorOnReq ? InventoryItem.GetWarningColor() : Color.white;
        }
        
        HORRIBLE_ResizeTransformBasedOnText();
    }

    //------------------------------------------------------------------------

    public void DemoteToPastItem()
    {
        ShowGameObject();
        TurnOffAllParticles();
        ResetGlowTween();
        ResetScaleTween();

        // Only the title and the obscuring overlay change, so the dots and stats from the earlier
        // mode stay underneath.
        m_titleText.text = string.Empty;
        m_obscuringElement.gameObject.SetActive(true);
    }

    //------------------------------------------------------------------------

    public void TriggerUpgradedEffects()
    {
        // Leaves the current text as it is and only adds effects on top of it.
        TurnOnAllParticles();
        StartGlowPulse();
        StartScalePulse();
    }

    //------------------------------------------------------------------------

    void ShowGameObject()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    //------------------------------------------------------------------------

    void TurnOnOrOffAllParticles(bool turnOn)
    {
        // Particles are switched by activating their objects, so turning them on again replays
        // them from the start.
        for (int i = 0; i < m_upgradedParticleHits.Length; ++i)
        {
            m_upgradedParticleHits[i].gameObject.SetActive(turnOn);
        }

        for (int i = 0; i < m_upgradedParticleSparkles.Length; ++i)
        {
            m_upgradedParticleSparkles[i].gameObject.SetActive(turnOn);
        }
    }

    //------------------------------------------------------------------------

    void TurnOnAllParticles()
    {
        TurnOnOrOffAllParticles(true);
    }

    //------------------------------------------------------------------------

    void TurnOffAllParticles()
    {
        TurnOnOrOffAllParticles(false);
    }

    //------------------------------------------------------------------------

    void StartGlowPulse()
    {
        // The reset methods disable each tweener, so it is re-enabled before Play.
        m_glowTweener.enabled = true;
        m_glowTweener.Play(glide: true);
    }

    //------------------------------------------------------------------------

    void ResetGlowTween()
    {
        m_glowTweener.enabled = false;
        m_glowTweener.Reset();
    }

    //------------------------------------------------------------------------

    void StartScalePulse()
    {
        m_scaleTweener.enabled = true;
        m_scaleTweener.Play(glide: true);
    }

    //------------------------------------------------------------------------

    void ResetScaleTween()
    {
        m_scaleTweener.enabled = false;
        m_scaleTweener.Reset();
    }

    //------------------------------------------------------------------------

    void HORRIBLE_ResizeToMinimum()
    {
        // Keeps the width and sets the height to the floor.
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 vSize = rectTransform.sizeDelta;
        vSize.y = c_minHeight;
        rectTransform.sizeDelta = vSize;
    }

    //------------------------------------------------------------------------

    void HORRIBLE_ResizeTransformBasedOnText()
    {
        // Forces a mesh rebuild so the bounds reflect the text set just before, not the previous
        // frame's.
        m_statsText.ForceMeshUpdate();

        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 vSize = rectTransform.sizeDelta;
        vSize.y = m_statsText.bounds.size.y + c_heightOffsetFromText;
        // The height never drops below c_minHeight, however short the text.
        vSize.y = Mathf.Max(vSize.y, c_minHeight);
        rectTransform.sizeDelta = vSize;
    }

    //------------------------------------------------------------------------

    string GetGearscoreText(int score)
    {
        return GameText.GetGearScoreString(score);
    }

    //------------------------------------------------------------------------

    string GetStatsText(InventoryItem item)
    {
        return item.GetItemStatsText();
    }

    //------------------------------------------------------------------------

    string GetRequirementsText(int requiredGearScore)
    {
        // Joins the localized prefix and the score string with a single space.
        return GameText.Get("STR_REQUIRES_GS") + " " + GameText.GetGearScoreString(requiredGearScore);
    }
}
