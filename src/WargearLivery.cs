/*
 * Holds one livery's serialized data together with its texture references. GetLiveryData returns
 * the stored data object itself, so edits made through it change this component's data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WargearEditorTextureListEntry
{
}

public class WargearLivery : MonoBehaviour
{
    [SerializeField]
    protected WargearLiveryData m_liveryData = new WargearLiveryData();

    public Texture2D m_diffuseMap;
    public Texture2D m_specularMap;
    public Texture2D m_baseColMask;
    public Texture2D m_trimMask;
    public Texture2D m_thumbnail;

    public List<WargearEditorTextureListEntry> m_patternMaps;
    public List<WargearEditorTextureListEntry> m_patternLayouts;

    public WargearLiveryData GetLiveryData()
    {
        return m_liveryData;
    }

    public void StoreAndValidateLiveryData()
    {
    }
}
