/*
 * Describes one timed event on a melee track, with optional sound and effect settings, along with
 * a comparer that MeleeAnimTrack uses to sort its event list by time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class MeleeAnimTrackEvent
{
    public float Time;
    public EMeleeTrackEvent EventType;

    public string SoundID = string.Empty;
    public EMeleeTrackSoundPos SoundPos;
    public int CustomSoundPosBoneIndex = 0;
    public float Volume = 1f;
    public bool Looping = false;

    public string EffectID = string.Empty;
}

public class MeleeAnimTrackEventComparer : IComparer<MeleeAnimTrackEvent>
{
    /// <summary>
    /// Compares only Time: earlier events sort first, and equal times return 0.
    /// </summary>
    public int Compare(MeleeAnimTrackEvent e1, MeleeAnimTrackEvent e2)
    {
        if (e1.Time < e2.Time)
        {
            return -1;
        }
        else if (e1.Time > e2.Time)
        {
            return 1;
        }
        return 0;
    }
}
