/*
 * An editor-filled asset mapping string IDs to sprites, loaded once by name from Resources and
 * cached in a static field. GetSpriteFromRef returns the sprite of the first entry whose ID
 * matches exactly, and falls back to the entry with ID "default" for any unknown ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UIEventIcons : ScriptableObject
{
    [Serializable]
    public class EventIconRefMap
    {
        public Sprite Sprite;
        public string ID = "ref";
    }

    // Editor-populated table of event icon IDs.
    [SerializeField] private List<EventIconRefMap> m_eventIconRefs = new List<EventIconRefMap>();


    // Asset load & dependency-injection settings.
    const string k_strAssetName = "UIEventIcons";
    const string k_strAssetPath = "Bravadex/UI/UI Prefabs";
    const string k_strAssetExt = ".asset";
    static UIEventIcons s_Instance = null;


    public Sprite GetSpriteFromRef(string spriteID)
    {
        // IDs are compared case-sensitively, and only the first of any duplicates is used.
        EventIconRefMap resource = m_eventIconRefs.Find(r => r.ID == spriteID);
        if (resource == null)
        {
            resource = m_eventIconRefs.Find(r => r.ID == "default");
        }
        return resource.Sprite;
    }


    public static UIEventIcons GetInstance()
    {
        // ReferenceEquals checks the plain reference, so once assigned, the cached asset is
        // reused. If no "UIEventIcons" asset is found, an empty instance with no entries is
        // created.
        if (object.ReferenceEquals(s_Instance, null))
        {
            s_Instance = Resources.Load(k_strAssetName) as UIEventIcons;

            if (object.ReferenceEquals(s_Instance, null))
            {
                s_Instance = CreateInstance<UIEventIcons>();
            }
        }

        return (s_Instance);
    }
}
