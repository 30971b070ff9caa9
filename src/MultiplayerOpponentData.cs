/*
 * Holds one multiplayer opponent's data, along with the list entry that shows it. The data object
 * gets rank figures when it is built, and its knight name, level and gear score later through
 * UpdateKnightState. The view's Setup then copies these into its text fields and draws the stat
 * bars from the knight state. Because of this, UpdateKnightState must be given a non-null state
 * before Setup runs, or UpdateStatsBars will dereference null. Selection visuals and the
 * selectable flag are separate: ToggleSelection only changes the visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerOpponentDataView : MultiplayerPVPStatsDataView
{
    [SerializeField]
    private DrateLinMeshPro           m_displayNameField;
    [SerializeField]
    private DrateLinMeshPro           m_playerIDField;
    [SerializeField]
    private DrateLinMeshPro           m_opponentLevel;
    [SerializeField]
    private DrateLinMeshPro           m_wargearRating;
    [SerializeField]
    private DrateLinMeshPro           m_rankPoints;
    [SerializeField]
    private Image                   m_rankIcon;
    [SerializeField]
    private Image                   m_selectionBrackets;
    [SerializeField]
    private Sprite                  m_selectedBrackets;
    [SerializeField]
    private Sprite                  m_unselectedBrackets;
    [SerializeField]
    private GameObject              m_selectedBackground;
    [SerializeField]
    private GameObject              m_unselectedOverlay;
    [SerializeField]
    private GameObject              m_selectedPulseObj;
    [SerializeField]
    private DrateLinMeshPro           m_rankpointWin;
    [SerializeField]
    private DrateLinMeshPro           m_rankpointLoss;

    /// <summary>
    /// This stays null until Setup runs, so ToggleSelectable called earlier changes the flag but
    /// not the alpha.
    /// </summary>
    MultiplayerOpponentData         m_opponentData = null;
    CanvasGroup                     m_canvasGrp = null;
    // locking it so only 1 can be selected per UIMultiplayerSelectOpponent Dialog
    bool                            m_selectable = true;

    public void Setup(MultiplayerOpponentData data)
    {
        m_opponentData = data;

        m_displayNameField.text = m_opponentData.KnightName;
        m_opponentLevel.text = m_opponentData.KnightLevel.ToString();
        m_wargearRating.text = "<sprite=8>" + m_opponentData.WargearRating.ToString();
        m_rankPoints.text = GameText.Get("STR_MP_RANK_POINTS") + ": " + m_opponentData.RankPoints.ToString();
        // Rank is 1-based and the icon index is 0-based, so Rank 1 uses icon 0.
        m_rankIcon.sprite = UIIcons.GetInstance().GetMultiplayerRankIcon(m_opponentData.Rank - 1);
        
        UpdateStatsBars(m_opponentData.GetOpponentKnightState());

        // The win value gets a "+" prefix and a colour tag. The loss value is printed exactly as
        // stored.
        m_rankpointWin.text = GameText.Get("STR_WIN") + "<#0099ff> +" + m_opponentData.RankpointWin;
        m_rankpointLoss.text = GameText.Get("STR_LOSE") + " " + m_opponentData.RankpointLoss;

        m_canvasGrp = GetComponent<CanvasGroup>();
        // Every Setup makes the entry selectable again at full alpha, which clears any earlier
        // greying.
        ToggleSelectable();

        m_playerIDField.gameObject.SetActive(false);
    }

    public MultiplayerOpponentData GetOpponentData()
    {
        return m_opponentData;
    }

    /// <summary>
    /// This changes only the visuals and does not check m_selectable.
    /// </summary>
    public void ToggleSelection(bool selected)
    {
        m_selectionBrackets.sprite = selected ? m_selectedBrackets : m_unselectedBrackets;
        m_selectedPulseObj.SetActive(selected);
        m_selectedBackground.SetActive(selected);
        m_unselectedOverlay.SetActive(!selected);
    }
    
    // grey out the button if no cloud result
    public void ToggleSelectable(bool selectable = true)
    {
        m_selectable = selectable;
        if (null != m_canvasGrp)
        {
            // An unselectable entry is dimmed to alpha 0.3 and is not hidden.
            m_canvasGrp.alpha = selectable ? 1f : 0.3f;
        }
    }
    public bool GetSelectable()
    {
        return m_selectable;
    }

}

public class MultiplayerOpponentData
{
    public string       GSPlayerID      = string.Empty;
    public string       KnightName      = string.Empty;
    public int          KnightLevel     = 1;
    public int          WargearRating   = 1;
    public int          RankPoints      = 1;
    public int          Rank            = 1;
    public int          RankpointWin    = 0;
    public int          RankpointLoss   = 0;

    /// <summary>
    /// Medium and Hard get the implicit values 2 and 3.
    /// </summary>
    public enum EDifficulty
    {
        Unknown = 0,
        Easy = 1,
        Medium,
        Hard,
    }
    public EDifficulty Difficulty               = EDifficulty.Unknown;
    /// <summary>
    /// This defaults to false, so HasValidKnightState returns false until something sets it.
    /// </summary>
    public bool        LevelMatchedWithMatchmaking = false;

    private KnightState m_knightState = null;

    public MultiplayerOpponentData(string gsPlayerID, int gsRankPoints, int gsRank, int gsRankpointWin, int gsRankpointLoss, EDifficulty difficulty)
    {
        GSPlayerID = gsPlayerID;
        RankPoints = gsRankPoints;
        Rank = gsRank;
        RankpointWin = gsRankpointWin;
        RankpointLoss = gsRankpointLoss;
        Difficulty = difficulty;
    }

    /// <summary>
    /// Passing null clears the state but leaves the name, level and rating from the last state in
    /// place.
    /// </summary>
    public void UpdateKnightState(KnightState ks)
    {
        m_knightState = ks;
        if (m_knightState != null)
        {
            KnightName = m_knightState.KnightName;
            KnightLevel = m_knightState.Level;
            WargearRating = m_knightState.CalcTotalGearScore();
        }
    }
    public KnightState GetOpponentKnightState()
    {
        return m_knightState;
    }

    /// <summary>
    /// This needs a knight state and the matchmaking level flag to both be set.
    /// </summary>
    public bool HasValidKnightState()
    {
        return ((m_knightState != null) && LevelMatchedWithMatchmaking);
    }
}
