/*
 * An editor-filled list of character portraits, each pairing a sprite with an ID and name string
 * IDs, stored in one asset that is loaded lazily from Resources. FindBySpriteName and FindById
 * scan the list in order and return the first match, or null if nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



[Serializable]
public class UICharacterPortrait
{
    public UnityEngine.Sprite m_portrait;
    public string m_ID = "";
    public string m_nameStringID = "STR_NO_NAME";
    public string m_shortNameID  = "STR_NO_SHORT_NAME";
}

public class UICharacterPortraits : ScriptableObject
{
    // Editor-populated table of character portraits
    public List<UICharacterPortrait> m_Portraits = new List<UICharacterPortrait>();
    

    // Asset load & dependency-injection settings
    const string k_strUIIconsAssetName = "UICharacterPortraits";
    const string k_strUIIconsAssetPath = "Bravadex/UI/UI Prefabs";
    const string k_strUIIconsAssetExt = ".asset";
    static UICharacterPortraits s_Instance = null;
    
    public static UICharacterPortraits GetInstance()
    {
        // Same lazy load as the other UI tables: load the asset by name, otherwise create an empty
        // instance. The result is cached statically, so an empty list is used if the asset is
        // missing.
        if (object.ReferenceEquals(s_Instance, null))
        {
            s_Instance = Resources.Load(k_strUIIconsAssetName) as UICharacterPortraits;

            if (object.ReferenceEquals(s_Instance, null))
            {
                s_Instance = CreateInstance<UICharacterPortraits>();
            }
        }

        return (s_Instance);
    }


    public UICharacterPortrait FindBySpriteName(string spriteName)
    {
        for (int i = 0; i < m_Portraits.Count; ++i)
        {
            // Entries without a sprite are skipped; the comparison uses the Unity object name of
            // the sprite.
            if (m_Portraits[i].m_portrait != null && m_Portraits[i].m_portrait.name == spriteName)
            {
                return m_Portraits[i];
            }
        }
        return null;
    }

    public UICharacterPortrait FindById(string id)
    {
        for (int i = 0; i < m_Portraits.Count; ++i)
        {
            // The null check stops a null id from matching entries whose m_ID is null, since
            // string equality treats two nulls as equal.
            if (m_Portraits[i].m_ID != null && m_Portraits[i].m_ID == id)
            {
                return m_Portraits[i];
            }
        }
        return null;
    }


    public static void _SetDirty() { }
}
