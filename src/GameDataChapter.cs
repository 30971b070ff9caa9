/*
 * Describes one chapter loaded from XML: its ordered level IDs, the medal and patrol requirements
 * to open it, and whether it is a patrol chapter and whether it is available. The constructor
 * registers Load and Save with GameData, so the only saved state, a flag that the map should play
 * this chapter's unlock animation, is stored under the chapter ID. The positions of its levels in
 * an outside level list are filled in later through SetLevelIndex.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class GameDataChapter
{
	private String m_id;
	private List<String> m_levelIDs;
	private int[] m_chapterLevelIndices;
	private int m_starsRequired;
    private int m_patrolMedalsRequired;
	private bool m_patrolChapter;
	private bool m_available;

	private bool m_needToPlayUnlockAnimOnMap;

    public GameDataChapter(XmlElement xml)
	{
		m_id = XmlUtil.GetString(xml, "ID", "[MISSING]");

        m_levelIDs = new List<string>();
        XmlNodeList levels = xml.SelectNodes("Level");
        foreach (XmlElement levelXML in levels)
        {
            m_levelIDs.Add( XmlUtil.GetString(levelXML, "ID", "[MISSING]") );
        }

        // Has the same length as the level ID list; every entry is 0 until SetLevelIndex writes
        // it, so ContainsLevel(0) matches unset entries.
        m_chapterLevelIndices = new int[m_levelIDs.Count];

		// The star requirement is read from the MedalsRequired tag.
		m_starsRequired = XmlUtil.GetInt(xml, "MedalsRequired", 0);
        m_patrolMedalsRequired = XmlUtil.GetInt(xml, "PatrolsRequired", 0);
		m_patrolChapter = XmlUtil.GetBool(xml, "Patrol", false);
		m_available = XmlUtil.GetBool(xml, "Available", false);

		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	public String GetID()
	{
		return m_id;
	}

    public int GetNumLevels()
    {
        return m_levelIDs.Count;
    }

    public String GetLevelID(int index)
    {
        return m_levelIDs[index];
    }

	public bool IsPatrolChapter()
	{
		return m_patrolChapter;
	}
	
	public bool IsAvailable()
	{
		return m_available;
	}
	
	public void SetLevelIndex(int indexInChapter, int indexInLevelList)
	{
		// indexInChapter must be below GetNumLevels, or the array access throws.
		m_chapterLevelIndices[indexInChapter] = indexInLevelList;
	}
	
	public int GetLevelIndex(int index)
	{
		return m_chapterLevelIndices[index];
	}
	
	public int GetStarsRequired()
	{
		return m_starsRequired;
	}

    public int GetPatrolMedalsRequired()
    {
        return m_patrolMedalsRequired;
    }

	public bool ContainsLevel(String levelID)
	{
        // Find returns null when no ID matches, which the null check below relies on.
        String val = m_levelIDs.Find(x => x == levelID);

        return val != null;
	}
	
	public bool ContainsLevel(int levelIndex)
	{
		for (int i = 0; i < m_chapterLevelIndices.Length; i++)
		{
			if (m_chapterLevelIndices[i] == levelIndex)
				return true;
		}

		return false;
	}
	
	public void SetNeedToPlayUnlockAnim(bool val)
	{
		m_needToPlayUnlockAnimOnMap = val;
	}

	public bool GetNeedToPlayUnlockAnim()
	{
		return m_needToPlayUnlockAnimOnMap;
	}
	
	
    public void Load(RenleRen kvs)
    {
		m_needToPlayUnlockAnimOnMap = kvs.GetBool(m_id + ".needToPlayUnlockAnimOnMap", false);
	}

    public void Save(RenleRen kvs)
    {	
		kvs.SetBool(m_id + ".needToPlayUnlockAnimOnMap", m_needToPlayUnlockAnimOnMap);
    }
}
