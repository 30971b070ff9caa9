using UnityEngine;

// represents one scene's available lightmap files
public struct SceneLightmaps
{
    /// <summary>
    /// lmIndex is the index of this scene's first lightmap, and farNearTexNames holds its texture
    /// names.
    /// </summary>
    public int lmMode;       // lightmap mode stored as an int
    public int lmIndex;      // index of the first lightmap
    public string[] farNearTexNames;
}
