/*
 * Holds one livery's settings: colour ids, texture file names, bonus stat and the lists of pattern
 * maps and layouts it offers. The lookups search those lists by id or unlock id and fall back to
 * the first entry when nothing matches, returning null only when the list is empty. The random
 * pickers first keep only entries whose unlock definition reports Unlocked, then choose one of
 * those uniformly. WargearTextureListEntry describes one selectable pattern or layout, and
 * WargearColor describes one named colour with its gradient texture.
 */
using System.Linq;
using System.Collections.Generic;
using System.Resources;
using UnityEngine;

[System.Serializable]
public class WargearLiveryData
{
    public WargearLiveryType m_type;
    public bool m_hidden;
    public float m_bonusStatPercentage;

    public string m_id = string.Empty;
    public string m_name = string.Empty;
    public string m_thumbnailFileName = string.Empty;
    public KnightModel.MeshType m_knightModelMeshType = KnightModel.MeshType.ImperialKnight;
    public string m_primaryCol = string.Empty;
    public string m_secondaryCol = string.Empty;
    public string m_trimCol = string.Empty;
    public string m_unlockId = string.Empty;
    public EItemEffectType m_bonusStatType = EItemEffectType.None;
    public string m_diffuseMapFileName = string.Empty;
    public string m_specularMapFileName = string.Empty;
    public string m_baseColMaskFileName = string.Empty;
    public string m_trimMaskFileName = string.Empty;
    public List<WargearTextureListEntry> m_patternMaps = new List<WargearTextureListEntry>();
    public List<WargearTextureListEntry> m_patternLayouts = new List<WargearTextureListEntry>();

    /// <summary>
    /// Linear search by m_id. For example, with ids a and b, GetPattern("b") returns b, while
    /// GetPattern("c") falls back to a.
    /// </summary>
    public WargearTextureListEntry GetPattern(string id)
    {
        for (int i = 0; i < m_patternMaps.Count; i++)
        {
            if (m_patternMaps[i].m_id == id)
            {
                return m_patternMaps[i];
            }
        }

        if (m_patternMaps.Count > 0)
        {
            return m_patternMaps[0];
        }
        return null;
    }

    public WargearTextureListEntry GetPatternFromUnlockID(string unlockID)
    {
        // Find returns the first entry whose unlock id matches, or null, and null triggers the
        // same first-entry fallback as GetPattern.
        WargearTextureListEntry pattern = m_patternMaps.Find(delegate(WargearTextureListEntry t) { return t.m_unlockId == unlockID;});
        if (pattern == null && m_patternMaps.Count > 0)
        {
            pattern = m_patternMaps[0];
        }

        return pattern;
    }

    /// <summary>
    /// Falls back like GetPattern: an unknown id yields the first layout, and an empty list yields
    /// null.
    /// </summary>
    public WargearTextureListEntry GetPatternLayout(string id)
    {
        for (int i = 0; i < m_patternLayouts.Count; i++)
        {
            if (m_patternLayouts[i].m_id == id)
            {
                return m_patternLayouts[i];
            }
        }

        if (m_patternLayouts.Count > 0)
        {
            return m_patternLayouts[0];
        }

        return null;
    }

    public WargearTextureListEntry GetRandomPattern()
    {
        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();

        List<WargearTextureListEntry> list = new List<WargearTextureListEntry>();

        // An entry is kept only when its unlock definition's state is exactly Unlocked, so any
        // other state excludes it.
        foreach(WargearTextureListEntry entry in m_patternMaps)
        {
            UnlockDef unlock = unlockDefs.GetUnlockDef(entry.m_unlockId);

            if(unlock.GetUnlockState() == UnlockState.Unlocked)
                list.Add(entry);
        }

        // The int overload of Random.Range excludes its upper bound, so with three unlocked
        // entries the index is 0, 1 or 2.
        int randomIndex = Random.Range(0, list.Count);

        return list[randomIndex];
    }

    /// <summary>
    /// Applies the same unlock filtering and uniform pick as GetRandomPattern to m_patternLayouts.
    /// </summary>
    public WargearTextureListEntry GetRandomLayout()
    {
        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();

        List<WargearTextureListEntry> list = new List<WargearTextureListEntry>();

        foreach (WargearTextureListEntry entry in m_patternLayouts)
        {
            UnlockDef unlock = unlockDefs.GetUnlockDef(entry.m_unlockId);

            if (unlock.GetUnlockState() == UnlockState.Unlocked)
                list.Add(entry);
        }

        int randomIndex = Random.Range(0, list.Count);

        return list[randomIndex];
    }

    public KnightModel.MeshType KnightModelMeshType
    {
        get { return m_knightModelMeshType; }
    }
}

[System.Serializable]
public class WargearTextureListEntry
{
    public string m_id;
    public string m_name;
    public string m_textureFileName;
    public string m_maskFileName;
    public string m_thumbnailFileName;
    public float m_bonusStatPercentage;
    public string m_unlockId = string.Empty;
    public EItemEffectType m_bonusStatType = EItemEffectType.None;
}

[System.Serializable]
public class WargearColor
{
    public int m_idx;
    public string m_id = string.Empty;
    public Texture2D m_gradientTex;
    public string m_name = string.Empty;
    public Color m_uiColor = Color.white;
    public string m_unlockId = string.Empty;
    public bool m_validForLoot;
}
