/*
 * An editor-filled table of chapter art settings kept in one ScriptableObject asset. Each entry
 * holds a resource name, an atlas mode, and a vertical alignment per view. Three lookups pick an
 * entry by campaign chapter number, by the first two characters of a mission ID, or by a periodic
 * challenge reference. Each lookup falls back to a catch-all entry and returns null if that entry
 * is missing too. GetInstance loads the asset once from Resources by name and caches it in a
 * static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ChapterArtResource
{
    public string DevName = "Friendly Name";
    /// <summary>
    /// A CampaignMapRef of -1 marks the catch-all entry for campaign lookups. The string "default"
    /// plays that role for EnvironmentRef and PeriodicChallengeRef.
    /// </summary>
    public int CampaignMapRef = 0;
    public string PeriodicChallengeRef = "[HHPatrol]";
    public string EnvironmentRef = "HH";
    public string ResourceName = "resource_path";
    public PTAutocroppedImage.AtlasModes AtlasMode = PTAutocroppedImage.AtlasModes.Disabled;
    public PTAutocroppedImage.VerticalAlign ImageAlignV_PeriodicChallenge = PTAutocroppedImage.VerticalAlign.Top;
    public PTAutocroppedImage.VerticalAlign ImageAlignV_CampaignMapBanner = PTAutocroppedImage.VerticalAlign.Bottom;
    public PTAutocroppedImage.VerticalAlign ImageAlignV_CampaignMapFull = PTAutocroppedImage.VerticalAlign.Center;
}

public class UIChapterArt : ScriptableObject
{
    // Editor-populated table of chapter art resource IDs.
    [SerializeField] private List<ChapterArtResource> m_chapterArtResources = new List<ChapterArtResource>();


    // Asset load & dependency-injection settings.
    const string k_strAssetName = "UIChapterArt";
    const string k_strAssetPath = "Bravadex/UI/UI Prefabs";
    const string k_strAssetExt = ".asset";
    static UIChapterArt s_Instance = null;
    

    // Look up the appropriate art given a campaign chapter number
    public ChapterArtResource GetChapterArtResource_ForCampaign(int chapterNumber)
    {
        // List.Find returns the first match, so if two entries share a chapter number, only the
        // earlier one is ever used.
        ChapterArtResource resource = m_chapterArtResources.Find(r => r.CampaignMapRef == chapterNumber);
        if (resource == null)
        {
            resource = m_chapterArtResources.Find(r => r.CampaignMapRef == -1);
        }
        return resource;
    }

    
    // Look up the appropriate art given a mission reference
    public ChapterArtResource GetChapterArtResource_ForMission(GameDataLevel mission)
    {
        // For example, an ID beginning "HH" matches an entry whose EnvironmentRef is "HH". An ID
        // shorter than two characters makes Substring throw.
        string envRef = mission.GetID().Substring(0, 2);

        ChapterArtResource resource = m_chapterArtResources.Find(r => r.EnvironmentRef == envRef);
        if (resource == null)
        {
            resource = m_chapterArtResources.Find(r => r.EnvironmentRef == "default");
        }
        return resource;
    }


    // Look up the appropriate art given a periodic challenge reference
    public ChapterArtResource GetChapterArtResource_ForPerChallenge(string periodicChallengeEnvRef)
    {
        ChapterArtResource resource = m_chapterArtResources.Find(r => r.PeriodicChallengeRef == periodicChallengeEnvRef);
        if (resource == null)
        {
            resource = m_chapterArtResources.Find(r => r.PeriodicChallengeRef == "default");
        }
        return resource;
    }


    // Get the number of resources in the table
    public int GetCount()
    {
        return m_chapterArtResources.Count;
    }

    public static UIChapterArt GetInstance()
    {
        // ReferenceEquals tests only the C# reference, not Unity's overloaded null check, so once
        // set, the cached object is reused. If no asset named "UIChapterArt" exists in Resources,
        // an empty instance is created, and every lookup on it returns null.
        if (object.ReferenceEquals(s_Instance, null))
        {
            s_Instance = Resources.Load(k_strAssetName) as UIChapterArt;

            if (object.ReferenceEquals(s_Instance, null))
            {
                s_Instance = CreateInstance<UIChapterArt>();
            }
        }

        return (s_Instance);
    }
}
