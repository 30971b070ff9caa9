/*
 * Holds one lazily created shared list of cached textures. GetCachedTextures returns that live
 * list, so callers add to and remove from the same storage.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only use to store asset information from the world
/// </summary>
public class WargearTexturerCache
{
    private static WargearTexturerCache m_instance = null;
    private List<WargearCachedTexture> m_textureCache = new List<WargearCachedTexture>();

    public WargearTexturerCache()
    {
    }

    public static WargearTexturerCache GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new WargearTexturerCache();
        }

        return m_instance;
    }

    public List<WargearCachedTexture> GetCachedTextures()
    {
        return m_textureCache;
    }
}
