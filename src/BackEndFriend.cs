using UnityEngine;

/// <summary>
/// One row of the friends list. "NULL" and "UNKNOWN" are placeholders until the server data is
/// copied in.
/// </summary>
public class BackEndFriend
{
    public bool bIsLocalPlayer = false;

    public string strUID = "NULL";
    public string strDisplayName = "UNKNOWN";
    public string strFacebookID = string.Empty;
    public string strGameCenterID = string.Empty;

    public string strFacebookName = string.Empty;
    public string strGameCenterName = string.Empty;

    public int iLevel = 0;
    public int iGearRating = 0;

    public Texture2D texAvatar = null;
    /// <summary>
    /// Stays true until a real texture is assigned, and GetAvatarPics keeps retrying while it is
    /// true.
    /// </summary>
    public bool bHasDefaultAvatar = true;
    public int iDefaultAvatar = 0;

    public string strScoreBeatChallengeId = null;

    public BackEndFriend() { }

    public Texture2D GetDefaultAvatar()
    {
        // Loaded on every call. The result is null if the resource is missing or is not a
        // Texture2D.
        return Resources.Load("default_profile_pic") as Texture2D;
    }

    public Texture2D GetAvatar()
    {
        if (texAvatar != null)
            return texAvatar;

        return GetDefaultAvatar();
    }

    // Gets the social name of the player, if no social account, it uses the DisplayName.
    public string GetSocialName()
    {
        if (bIsLocalPlayer)
            // Get own 'social' name from BackEnd.
            return BackEnd.GetInstance().GetPlayerSocialName(true);

        // Use facebook or GameCenter name when available, use the account name as default.
        if (strFacebookID != string.Empty && strFacebookName != string.Empty)
        {
            return strFacebookName;
        }
        else if (strGameCenterID != string.Empty && strGameCenterName != string.Empty)
        {
            return strGameCenterName;
        }

        return strDisplayName;
    }

    // Gets the name that we're displayed to this friend as.
    public string GetOurNameDisplayedToThisFriend()
    {
        if (strFacebookID != string.Empty)
        {
            string playerFacebookName = BackEnd.GetInstance().GetFacebookName();
            if (playerFacebookName != null &&
                playerFacebookName != string.Empty)
            {
                return playerFacebookName;
            }
        }

        if (strGameCenterID != string.Empty)
        {
            string playerGameCenterName = BackEnd.GetInstance().GetGameCenterName();
            if (playerGameCenterName != null &&
                playerGameCenterName != string.Empty)
            {
                return playerGameCenterName;
            }
        }

        return GameData.GetInstance().GetPlayerData().GetKnightName();
    }
}
