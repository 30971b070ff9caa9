/*
 * Tracks one loading-screen tip: its text ID, the level whose unlock reveals it, and optional
 * replacement tip IDs keyed by input kind.
 */
using System.Collections.Generic;

public class GameDataLoadingTip
{
    public string           m_tipStringID;
    public int              m_levelIndex;
    public bool             m_unlocked;
    public bool             m_isSubTip;

    // The IDs of any sub-tips that we need to show if we're overriding this tip.
    private Dictionary<SubTipEnum, string>            m_subTips = new Dictionary<SubTipEnum, string>();

    public GameDataLoadingTip(string strID, string unlockAt, bool isSubTip)
    {
        m_tipStringID = strID;

        m_levelIndex = GameData.GetInstance().GetLevelIndexByID(unlockAt);
        m_unlocked = false;
        m_isSubTip = isSubTip;
    }

    public void TryUnlock()
    {
        // Once unlocked, a tip stays unlocked. A negative level index never triggers a check, and
        // the newly-unlocked flag is discarded.
        if (!m_unlocked && m_levelIndex >= 0)
        {
            bool bIsNewlyUnlocked = false;
            m_unlocked = GameDataUnlocking.GetLevelUnlocked(m_levelIndex, ref bIsNewlyUnlocked);
        }
    }

    public bool IsUnlocked()
    {
        return m_unlocked;
    }

    public string GetTipStringID()
    {
        return m_tipStringID;
    }

    public void SetSubTip(SubTipEnum subTip, string tipID)
    {
        // Passing null removes the sub-tip, so GetSubTip then returns null for that kind.
        if (tipID == null)
        {
            m_subTips.Remove(subTip);
        }
        else
        {
            m_subTips[subTip] = tipID;
        }
    }

    public string GetSubTip(SubTipEnum subTip)
    {
        string ret = null;
        m_subTips.TryGetValue(subTip, out ret);
        return ret;
    }

    public enum SubTipEnum
    {
        Pencil = 0,
        ForceTouch
    }

}
