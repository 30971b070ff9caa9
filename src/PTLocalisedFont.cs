/*
 * Picks a TextMeshPro font and size multiplier for the current language. Awake chooses the
 * matching list entry, or entry 0 when none matches. After a language change, RefreshAll
 * re-chooses the entry on every group that FindObjectsOfType returns.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class DrateLinModifier
{
    public TextMeshProFont m_font;
    public PTLanguage m_language;
    public float m_sizeMultiplier = 1.0f;
}

[System.Serializable]
public class DrateLinModifierGroup : MonoBehaviour
{
    [SerializeField]
    public List<DrateLinModifier> m_fontList = new List<DrateLinModifier>();

    private int m_fontIndexForCurrentLanguage = -1;
    
    void Awake()
    {
        UpdateSettingIndex();
    }

    public TextMeshProFont GetCurrentLanguageFont(ref float sizeMultiplier)
    {
        // Uses the index set by UpdateSettingIndex; an empty m_fontList throws here.
        sizeMultiplier = m_fontList[m_fontIndexForCurrentLanguage].m_sizeMultiplier;
        return m_fontList[m_fontIndexForCurrentLanguage].m_font;
    }

    public void UpdateSettingIndex()
    {
        // Entry 0 is the fallback when no entry has the current language.
        m_fontIndexForCurrentLanguage = 0;
        PTLanguage language = PTLanguages.GetCurrentLanguage();
        for (int i = 0; i < m_fontList.Count; ++i)
        {
            if (m_fontList[i].m_language == language)
            {
                m_fontIndexForCurrentLanguage = i;
                break;
            }
        }
    }

    public static void RefreshAll()
    {
        DrateLinModifierGroup[] groups = FindObjectsOfType(typeof(DrateLinModifierGroup)) as DrateLinModifierGroup[];
        foreach (DrateLinModifierGroup g in groups)
        {
            g.UpdateSettingIndex();
        }
    }
}
