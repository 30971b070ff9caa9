using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Input for building OutputAnimSet from MeshPrefab and the listed animation clips.
/// </summary>
public class PTKeyframeAnimSetDef : ScriptableObject
{
    public PTKeyframeAnimSet OutputAnimSet;
    public GameObject MeshPrefab;
    public List<PTKeyframeAnimDef> AnimDefs = new List<PTKeyframeAnimDef>();
    public List<PTKeyframeAnimTrackedBoneDef> BonesToTrack = new List<PTKeyframeAnimTrackedBoneDef>();
}

[System.Serializable]
public class PTKeyframeAnimDef
{
    public string ID;
    public AnimationClip Clip; // The animation clip to use
    /// <summary>
    /// Number of meshes to sample from Clip.
    /// </summary>
    public int NumFrames;
}

[System.Serializable]
public class PTKeyframeAnimTrackedBoneDef
{
    /// <summary>
    /// Looked up by FindTrackedBone.
    /// </summary>
    public string ID = string.Empty;                // Referenced by other parts of the game code
    public string NameInRig = string.Empty;         // Bone name in the Armeture
}
