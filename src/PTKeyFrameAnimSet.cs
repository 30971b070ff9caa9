/*
 * Plays a clip by the index its ID has in ClipIDs.
 */
using UnityEngine;

public class PTKeyframeAnimSet : ScriptableObject {

    [HideInInspector] public string[] ClipIDs;
    [HideInInspector] public string[] TrackedBoneIDs;
    [HideInInspector] public PTKeyframeAnimClip[] Clips;
}
