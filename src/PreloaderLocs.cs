using System;
using UnityEngine;

// self contained class independent of main localisation data
// contains full data for all languages

//--------------------------------------------------------------------
/// Localisation for Preloader
/// Self-contained, since it is separate from main localisation bundle.
/// Fetches localisation from Preloader instance.
//--------------------------------------------------------------------
public class PreloaderLocs : ScriptableObject
{
    // These should be populated by custom editor, however they are marked as SerializeField for development, to help
    // us debug if we find the custom editor is erasing them, or somesuch.
    [SerializeField] protected string[] m_stringIds;
    /// <summary>
    /// Each language holds its strings in the same order as m_stringIds, so string i of any
    /// language belongs to ID i.
    /// </summary>
    [SerializeField] protected PreloaderLanguage[] m_languages;

    PTLanguage m_currentLanguage;

    /// <summary>
    /// Depends on the Preloader singleton being awake; this is never a standalone asset lookup.
    /// </summary>
    public static PreloaderLocs GetInstance()
    {
        return Preloader.GetInstance().GetLocsInstance();
    }

    /// <summary>
    /// Fetches string for given language.
    /// Default language is platform language.
    /// </summary>
    public string GetString(string stringId)
    {
        // The language is resolved lazily on the first lookup and kept for all later calls.
        if( m_currentLanguage == PTLanguage.None )
        {
            m_currentLanguage = PTLanguages.systemPTLanguage;
        }

        if( m_stringIds != null )
        {
            int stringIndex = Array.IndexOf(m_stringIds, stringId);
            if( stringIndex >= 0 )
            {
                // search applicable language
                foreach( PreloaderLanguage preloaderLang in m_languages )
                {
                    if( preloaderLang.GetLanguage() == m_currentLanguage )
                    {
                        string[] strings = preloaderLang.GetStrings();
                        if( stringIndex < strings.Length )
                        {
                            return strings[stringIndex];
                        }
                        else
                        {
                            // A language with fewer strings than there are IDs produces this
                            // marker instead of an index error.
                            return "STRING LIST LENGTH MISMATCH!";
                        }
                    }
                }
                // This is reached when no entry matches the current language; no other language is
                // tried as a fallback.
                return "LANGUAGE NOT FOUND";
            }
            else
            {
                // An unknown ID returns the ID itself, so the key shows on screen as the text.
                return stringId;
            }
        }
        else
        {
            return ("NO DATA");
        }
    }
}


/// hold strings ordered as per string IDs
[Serializable]
public class PreloaderLanguage
{
    // These should be populated by custom editor, however they are marked as SerializeField for development, to help
    // us debug if we find the custom editor is erasing them, or somesuch.
    [SerializeField] protected PTLanguage   m_lang;
    [SerializeField] protected string[]     m_strings;

    /// <summary>
    /// The strings must be ordered to match the owning asset's m_stringIds.
    /// </summary>
    public PreloaderLanguage( PTLanguage lang, string[] strings)
    {
        m_lang = lang;
        m_strings = strings;
    }

    public string[] GetStrings() { return m_strings; }
    public PTLanguage GetLanguage() { return m_lang; }
}
