/*
 * Each frame compares the player and opponent fury meters and shows who leads. It tints an icon
 * with the leader's colour and shows a fire image with that side's material. When the two levels
 * are equal the icon turns the neutral colour and the fire image is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFuryWinningIcon : MonoBehaviour
{
    [SerializeField]
    private HUDFuryMeter m_playerFuryMeter;
    [SerializeField]
    private HUDFuryMeter m_opponentFuryMeter;

    [SerializeField]
    private Image m_FuryIcon;
    [SerializeField]
    private Color m_playerColour;
    [SerializeField]
    private Color m_OpponentColour;
    [SerializeField]
    private Color m_neutralColour;

    [SerializeField]
    private Material m_playerFireMaterial;
    [SerializeField]
    private Material m_OpponentFireMaterial;
    [SerializeField]
    private Image m_fireImage;

    private const int c_neutral = 0;
    private const int c_playerWinning = 1;
    private const int c_opponentWinning = -1;

    // Update is called once per frame
    void Update()
    {
        // The case labels are the literal values of c_neutral, c_playerWinning and
        // c_opponentWinning, so they must be kept in step with those constants.
        switch (GetWinningParty())
        {
            case 0:
                {
                    m_FuryIcon.color = m_neutralColour;
                    m_fireImage.enabled = false;
                    break;
                }
            case 1:
                {
                    m_FuryIcon.color = m_playerColour;
                    m_fireImage.enabled = true;
                    // The material is reassigned every frame the player leads, even if it has not
                    // changed.
                    m_fireImage.material = m_playerFireMaterial;
                    break;
                }
            case -1:
                {
                    m_FuryIcon.color = m_OpponentColour;
                    m_fireImage.enabled = true;
                    m_fireImage.material = m_OpponentFireMaterial;
                    break;
                }
        }
    }

    // Allow the script to determine which knight has the most fury
    int GetWinningParty()
    {
        int winParty = c_neutral;
        // Compares exact float values, so any non-zero gap picks a side. Neutral happens only when
        // both levels are identical, for example both at 0.
        float difference = m_playerFuryMeter.GetFuryPercentage() - m_opponentFuryMeter.GetFuryPercentage();
        if (difference > 0)
        {
            winParty = c_playerWinning;
        }
        else if (difference < 0)
        {
            winParty = c_opponentWinning;
        }
        return winParty;
    }
}
