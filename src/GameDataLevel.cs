/*
 * Holds one level's settings read from an XML element, plus the list of challenges built from its
 * Challenge children, and answers questions about them. The constructor reads the flags and
 * strings, then creates one challenge object per child, choosing the patrol type by the level ID.
 * Load and Save hand a key-value store and a per-challenge key down to each challenge. Both share
 * one static StringBuilder that is cleared before every key. Unlock state, unlock animations and
 * stars all come from the challenges, with the first challenge standing for the level as a whole.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

public class GameDataLevel
{
    // General data
    protected bool m_devOnly;
    protected bool m_enabled;
    protected bool m_isOrks;
    protected bool m_isChaos;
    protected bool m_isVehicles;
    protected bool m_isMeleeEnemies;
    protected string m_id;
    protected string m_name;
    protected string m_desc;
    protected string m_descCharacter;
    protected string m_envScene;
    protected string m_challengeScenePrefixOverride;
    protected string m_tipRandom;
    protected string m_tipOverride;
    protected string m_imageRef;
    protected string m_postFXConfig;

    // Challenges
    protected List<GameDataChallenge> m_challenges;
    protected float m_npcDamageMod;

    // Current challenge
    protected int m_selectedChallenge;

    // ------------------------------------------------------------------
    // Constructor
    // ------------------------------------------------------------------
    public GameDataLevel(XmlElement xml)
    {
        // Created before the Challenge loop below appends to it. GetUnlocked and the other index-0
        // accessors assume at least one Challenge element was present; with none, the list indexer
        // throws.
        m_challenges = new List<GameDataChallenge>();

        // Read data from XML
        m_devOnly = XmlUtil.GetBool(xml, "DevOnly", false);
        m_enabled = XmlUtil.GetBool(xml, "Enabled", false);
        m_isOrks = XmlUtil.GetBool(xml, "IsOrks", false);
        m_isChaos = XmlUtil.GetBool(xml, "IsChaos", false);
        m_isVehicles = XmlUtil.GetBool(xml, "IsVehicles", false);
        m_isMeleeEnemies = XmlUtil.GetBool(xml, "IsMeleeEnemies", false);
        // ID, Name and Desc fall back to a visible placeholder. The optional strings fall back to
        // empty, so callers can test them with IsNullOrEmpty, as GetTipOverride does.
        m_id = XmlUtil.GetString(xml, "ID", "[MISSING]");
        m_name = XmlUtil.GetString(xml, "Name", "[MISSING]");
        m_desc = XmlUtil.GetString(xml, "Desc", "[MISSING]");
        m_descCharacter = XmlUtil.GetString(xml, "DescChar", string.Empty);
        m_tipRandom = XmlUtil.GetString(xml, "TipRandom", string.Empty);
        m_tipOverride = XmlUtil.GetString(xml, "TipOverride", string.Empty);
        m_envScene = XmlUtil.GetString(xml, "Env", string.Empty);
        m_challengeScenePrefixOverride = XmlUtil.GetString(xml, "ChallengeScenePrefixOverride", string.Empty);;
        m_imageRef = XmlUtil.GetString(xml, "Image", string.Empty);
        m_npcDamageMod = XmlUtil.GetFloat(xml, "NPCDamage", 1.0f);
        m_postFXConfig = XmlUtil.GetString(xml, "PostFX", string.Empty);

        // Current challenge
        m_selectedChallenge = -1;

        // Read challenge data
        XmlNodeList challengeList = xml.SelectNodes("Challenge");
        foreach (XmlNode childXmlNode in challengeList)
        {
            // The choice is made once per level, not per child. If the ID contains "PL" anywhere,
            // for example "PL03", every challenge becomes a GameDataPatrol, which GetMissionTitle
            // relies on when it casts challenge 0.
            if(m_id.Contains("PL"))
            {
                GameDataPatrol challengeData = new GameDataPatrol(this, childXmlNode as XmlElement);
                m_challenges.Add(challengeData);
            }
            else
            {
                GameDataChallenge challengeData = new GameDataChallenge(this, childXmlNode as XmlElement);
                m_challenges.Add(challengeData);
            }
        }
    }

    public void Load(RenleRen kvs)
    {
        // Generate base key name
        s_stringBuilder.Length = 0;
        s_stringBuilder.Append("Lv.");
        s_stringBuilder.Append(m_id);
        string baseKeyName = s_stringBuilder.ToString();

        // Load Challenges
        foreach(GameDataChallenge challenge in m_challenges)
        {
            // Each challenge gets its own key: level ID "L01" and challenge ID "C2" give
            // "Lv.L01.C2". Save builds identical keys, so a saved value is found again on Load.
            s_stringBuilder.Length = 0;
            s_stringBuilder.AppendFormat("{0}.{1}", baseKeyName, challenge.GetID());
            challenge.Load(kvs, s_stringBuilder.ToString());
        }
    }

    public void Save(RenleRen kvs)
    {
        // Generate base key name
        s_stringBuilder.Length = 0;
        s_stringBuilder.Append("Lv.");
        s_stringBuilder.Append(m_id);
        string baseKeyName = s_stringBuilder.ToString();

        // Save Challenges
        foreach(GameDataChallenge challenge in m_challenges)
        {
            s_stringBuilder.Length = 0;
            s_stringBuilder.AppendFormat("{0}.{1}", baseKeyName, challenge.GetID());
            // Only challenge state is written here; values changed through OverrideEnvironment or
            // SetSelectedChallenge are not part of any saved key.
            challenge.Save(kvs, s_stringBuilder.ToString());
        }
    }

    public void UnlockChallenge(int challengeIndex)
    {
        m_challenges[challengeIndex].SetUnlocked();
        // Clearing the selection after an unlock means a challenge must be chosen again through
        // SetSelectedChallenge.
        m_selectedChallenge = -1;
    }

    // ------------------------------------------------------------------
    // Has the player unlocked this level yet? Also reports whether or
    // not it's the first time that this level has been available.
    // ------------------------------------------------------------------
    public bool GetUnlocked(ref bool neverPlayed)
    {
        // First challenge must be unlocked!
        neverPlayed = m_challenges[0].GetNewlyUnlocked();
        // The level counts as unlocked exactly when its first challenge is. The ref flag is filled
        // from that same challenge before the result is returned.
        return m_challenges[0].GetUnlocked();
    }

    public bool GetUnlocked()
    {
        return m_challenges[0].GetUnlocked();
    }

    public bool GetNeedToPlayUnlockAnimOnMap()
    {
        // The map animation is the one belonging to challenge 0, matching how unlock state is read
        // from the first challenge.
        return GetNeedToPlayUnlockAnimChallenge(0);
    }

    public bool GetNeedToPlayUnlockAnimChallenge(int challengeIndex)
    {
        return m_challenges[challengeIndex].GetNeedToPlayUnlockAnim();
    }

    public void ClearNeedToPlayUnlockAnim(int challengeIndex = 0)
    {
        m_challenges[challengeIndex].ClearNeedToPlayUnlockAnim();
    }

    // ------------------------------------------------------------------
    // Does the level contain any challenges newly unlocked?
    // ------------------------------------------------------------------
    public bool HasANewlyUnlockedChallenge()
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            // Both flags must hold, so a challenge still flagged as new but locked does not count.
            if (m_challenges[i].GetUnlocked() && m_challenges[i].GetNewlyUnlocked())
            {
                return true;
            }
        }

        return false;
    }

    public bool GetDevOnly()
    {
        return m_devOnly;
    }

    public bool GetEnabled()
    {
        return m_enabled;
    }

    public bool GetIsOrks()
    {
        return m_isOrks;
    }

    public bool GetIsChaos()
    {
        return m_isChaos;
    }

    public bool GetIsVehicles()
    {
        return m_isVehicles;
    }

    public bool GetIsMeleeEnemies()
    {
        return m_isMeleeEnemies;
    }

    // ------------------------------------------------------------------
    // Accessors
    // ------------------------------------------------------------------
    public string GetID()
    {
        return m_id;
    }

    public string GetEnvScene()
    {
        return m_envScene;
    }

    public string GetGameplayScenePrefixOverride()
    {
        return m_challengeScenePrefixOverride;
    }

    public string GetName()
    {
        return m_name;
    }

    public string GetDescription()
    {
        return m_desc;
    }

    public string GetDescriptionCharacter()
    {
        return m_descCharacter;
    }

    public float GetNPCDamage()
    {
        return m_npcDamageMod;
    }
    
    public string GetTipRandom()
    {
        return m_tipRandom;
    }
    
    public string GetTipOverride()
    {
        if (string.IsNullOrEmpty(m_tipOverride))
        {
            return string.Empty;
        }
        else
        {
            // Sub-tips are checked in a fixed order: pencil first, then force touch, then the
            // plain override. A null result from either lookup falls through to the next step.
            GameData gameData = GameData.GetInstance();

            // Check for an override on pencil input.
            if (ForceTouchProcessor.IsPencilInUse)
            {
                string subTip = gameData.GetSubTipForOverride(GameDataLoadingTip.SubTipEnum.Pencil, m_tipOverride);
                if (subTip != null)
                    return subTip;
            }

            // Check for an override when on an iPhone with 3D Touch.
            if (ForceTouchProcessor.Is3DTouchActive)
            {
                string subTip = gameData.GetSubTipForOverride(GameDataLoadingTip.SubTipEnum.ForceTouch, m_tipOverride);
                if (subTip != null)
                    return subTip;
            }

            return m_tipOverride;
        }
    }

    public string GetImage()
    {
        return m_imageRef;
    }

    public void SetSelectedChallenge(int idx)
    {
        m_selectedChallenge = idx;
    }

    public int GetSelectedChallenge()
    {
        return m_selectedChallenge;
    }

    public List<GameDataChallenge> GetChallenges()
    {
        return m_challenges;
    }

    public GameDataChallenge GetChallenge(int challengeIndex)
    {
        // Out-of-range indices return null here, whereas UnlockChallenge and the animation methods
        // index the list directly and throw.
        if (challengeIndex < 0 || challengeIndex >= m_challenges.Count)
        {
            return null;
        }

        return m_challenges[challengeIndex];
    }

    public GameDataChallenge GetChallenge(string id)
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            // The first match wins if two challenges share an ID. GetChallengeIndex below uses the
            // same scan but returns -1 instead of null.
            if (m_challenges[i].GetID() == id)
            {
                return m_challenges[i];
            }
        }

        return null;
    }

    public string GetMissionTitle()
    {
        // Patrol levels take their title from the first challenge cast to GameDataPatrol; other
        // levels look up their Name key through GameText.
        if (m_challenges[0].IsPatrol())
        {
            GameDataPatrol gameDataPatrol = m_challenges[0] as GameDataPatrol;
            return gameDataPatrol.GetObfuscatedName();
        }
        else
        {
            return GameText.Get(m_name, false);
        }
    }

    public int GetChallengeIndex(string id)
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            if (m_challenges[i].GetID() == id)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetCurrentStars()
    {
        int currentStars = 0;

        // Dev-only levels report zero here and in GetMaxPossibleStars, whatever their challenges'
        // results.
        if (!m_devOnly)
        {
            for (int i = 0; i < m_challenges.Count; i++)
            {
                currentStars += m_challenges[i].GetBestStars();
            }
        }

        return currentStars;
    }

    public int GetMaxPossibleStars()
    {
        int maxStars = 0;

        if (!m_devOnly)
        {
            for (int i = 0; i < m_challenges.Count; i++)
            {
                maxStars += m_challenges[i].GetMaxPossibleStars();
            }
        }

        return maxStars;
    }

    public bool IsAnyChallengeCleared()
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            // A challenge counts as cleared once its best star count is above zero.
            if (m_challenges[i].GetBestStars() > 0)
            {
                return true;
            }
        }

        return false;
    }
    
    public void ClearChallenge(int challengeIndex)
    {
        // Records a fixed score together with three stars through the challenge's normal
        // high-score path.
        m_challenges[challengeIndex].UpdateHighScore(1337, 3);
    }

    public void OverrideEnvironment(string newEnv)
    {
        m_envScene = newEnv;
    }

    /// <summary>
    /// Replaces the XML-loaded scene, loading image, description and post-effects ID together; the
    /// one-argument overload above changes only the scene.
    /// </summary>
    public void OverrideEnvironment(string environmentScene, string loadingImage, string longDescription, string postFXConfigID)
    {
        m_envScene = environmentScene;
        m_imageRef = loadingImage;
        m_desc = longDescription;
        m_postFXConfig = postFXConfigID;
    }

    public string GetPostFXConfigID()
    {
        return m_postFXConfig;
    }

    /// <summary>
    /// Preallocated with capacity 512. Load and Save clear it before each key, so contents never
    /// carry over between calls.
    /// </summary>
    private static StringBuilder s_stringBuilder = new StringBuilder(512);
}
