/*
 * Serializable set of animation clips for one melee track type: player, enemy and power fist
 * clips, three alternative camera clips, and a list of timed events. The FormerlySerializedAs
 * attributes keep data saved under the old camera field names loading into A, B and C.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MeleeAnimTrack
{
    public EMeleeTrack TrackType;
    public AnimationClip PlayerAnim;
    public AnimationClip EnemyAnim;
    public AnimationClip PowerFistAnim;

    [UnityEngine.Serialization.FormerlySerializedAs("CameraAnim")]
    public AnimationClip CameraAnimA;

    [UnityEngine.Serialization.FormerlySerializedAs("CameraAnimAlt")]
    public AnimationClip CameraAnimB;
    
    [UnityEngine.Serialization.FormerlySerializedAs("CameraAnimClose")]
    public AnimationClip CameraAnimC;

    public List<MeleeAnimTrackEvent> EventList = new List<MeleeAnimTrackEvent>();

    /// <summary>
    /// Orders events by ascending Time. List.Sort is not stable, so events with equal times may
    /// swap places.
    /// </summary>
    public void SortEventList()
    {
        this.EventList.Sort(new MeleeAnimTrackEventComparer());
    }

    /// <summary>
    /// Indices 0, 1 and 2 map to cameras A, B and C. Any other index returns null, which
    /// MeleeSequence.IsCameraValid treats as an invalid camera.
    /// </summary>
    public AnimationClip GetCameraAnimByIndex( int idx)
    {
        if( idx == 0)
        {
            return this.CameraAnimA;
        }
        else if( idx == 1)
        {
            return this.CameraAnimB;
        }
        else if (idx == 2)
        {
            return this.CameraAnimC;
        }
        return null;
    }
}
