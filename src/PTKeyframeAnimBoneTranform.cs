using System;
using System.Runtime.InteropServices;

/// <summary>
/// Data type definitions and supporting enums used by runtime keyframe anim representation structures
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[Serializable]
public struct PTKeyframeAnimBoneTranform
{
    /// <summary>
    /// The struct has sequential layout, so field order is the memory layout. Don't reorder vPos
    /// and qOrient.
    /// </summary>
    public UnityEngine.Vector3 vPos;
    public UnityEngine.Quaternion qOrient;
};
