/*
 * Fills one row of the friends list from a BackEndFriend and, when the row is tapped, hands that
 * friend's UID back to the owning FriendsListPanel so it can request their profile.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FriendsListEntry : MonoBehaviour
{
    [SerializeField] private FriendsListPanel   m_friendsList               = null;
    [SerializeField] private Text               m_playerName                = null;
    [SerializeField] private Text               m_knightName                = null;
    [SerializeField] private TextMeshProUGUI    m_level                     = null;
    [SerializeField] private TextMeshProUGUI    m_gearRating                = null;
    [SerializeField] private RawImage           m_image                     = null;
    [SerializeField] private Image              m_background                = null;
    [SerializeField] private Color              m_bgCol0;
    [SerializeField] private Color              m_bgCol1;
    [SerializeField] private Color              m_bgColHighlight;
    [SerializeField] private Color              m_invertedTextCol;
    [SerializeField] private Color              m_standardKnightNameCol;
    [SerializeField] private Color              m_standardSocialNameCol;
    [SerializeField] private PTUIScreenButton   m_button                    = null;

    private string m_gameSparksUID = string.Empty;

    /// <summary>
    /// rank is the row's position in the sorted list and only chooses the stripe colour; the local
    /// player's row gets the highlight colour and inverted text instead.
    /// </summary>
    public void Init(BackEndFriend friend, bool isLocalPlayer = false, int rank = 0)
    {
        m_button.SetInteractable(true);
        m_knightName.text = friend.strDisplayName;
        m_playerName.text = friend.GetSocialName();

        // Clamped from 1 up to the level cap, so a stored 0 shows as 1.
        int level = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap());
        m_level.text = level.ToString();

        m_gameSparksUID = friend.strUID;

        // Set the avatar image.
        if (m_image != null)
        {
            // GetAvatar falls back to the bundled default picture; the image is hidden only if
            // that also yields null.
            var texture = friend.GetAvatar();
            m_image.gameObject.SetActive(texture != null);
            m_image.texture = texture;
        }

        // Zero or negative ratings hide the field rather than showing 0.
        if (friend.iGearRating <= 0)
        {
            m_gearRating.gameObject.SetActive(false);
        }
        else
        {
            m_gearRating.gameObject.SetActive(true);
            m_gearRating.text = GameText.GetGearScoreString(friend.iGearRating);
        }

        m_background.enabled = true;
        if (isLocalPlayer)
        {
            m_background.color = m_bgColHighlight;
            m_knightName.color = m_invertedTextCol;
            m_playerName.color = m_invertedTextCol;
        }
        else
        {
            // Odd ranks use m_bgCol0 and even ones m_bgCol1, so rows 0, 1, 2 alternate bgCol1,
            // bgCol0, bgCol1.
            m_background.color = ((rank & 1) != 0 ? m_bgCol0 : m_bgCol1);
            m_knightName.color = m_standardKnightNameCol;
            m_playerName.color = m_standardSocialNameCol;
        }
    }

    public void OnRowTapped()
    {
        m_friendsList.OnEntryTapped(m_gameSparksUID);
    }
}
