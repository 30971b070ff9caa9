/*
 * Asset that groups the melee tracks with the player, enemy and camera prefabs and tuning values
 * for distances, timing and the three cameras. Cameras are addressed by index 0 to 2, mapping to
 * A, B and C, both in the per-camera flags and field-of-view values here and in
 * MeleeAnimTrack.GetCameraAnimByIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeSequence : ScriptableObject
{
    public List<MeleeAnimTrack> Tracks;

    public GameObject PlayerPrefab;
    public GameObject EnemyPrefab;
    public GameObject CameraPrefab;

    public bool HasErrors = false;

    public bool ConfinedSpacesCameraA = false;

    public bool ConfinedSpacesCameraB = false;

    public float PlayerChargeDistance = 30;

    public float EnemyChargeDistance = 30;

    public float IdleSeparation = 10;

    public AnimationCurve SeparationDistanceToStartTime = new AnimationCurve();

    public float ActionTime = 1.5f;

    public float MaxAnimStartTime = 0.5f;

    public bool ConfinedSpacesCameraC = true;

    public float CameraFoVA = 45;

    public float CameraFoVB = 45;

    public float CameraFoVC = 45;

    /// <summary>
    /// Linear search that returns the first track whose type matches, or null when none does.
    /// </summary>
    public MeleeAnimTrack GetTrack(EMeleeTrack eTrack)
    {
        for (int i = 0; i < Tracks.Count; ++i)
        {
            if (eTrack == Tracks[i].TrackType)
            {
                return Tracks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 2 gives C and 1 gives B. Every other value, including out-of-range ones, falls back to A,
    /// unlike GetCameraAnimByIndex, which returns null for them.
    /// </summary>
    public float GetFoV(int cam)
    {
        if (cam == 2)
        {
            return this.CameraFoVC;
        }
        if (cam == 1)
        {
            return this.CameraFoVB;
        }
        return this.CameraFoVA;
    }

    /// <summary>
    /// A camera is valid only if every track has a clip at that index and, when confinedSpace is
    /// true, that camera's confined-space flag is set. With an empty Tracks list the loop never
    /// runs, so any camera passes. For example, cam 2 with confinedSpace true passes when every
    /// track has CameraAnimC, because ConfinedSpacesCameraC defaults to true.
    /// </summary>
    public bool IsCameraValid(int cam, bool confinedSpace)
    {
        for (int i = 0; i < Tracks.Count; ++i)
        {
            if (Tracks[i].GetCameraAnimByIndex(cam) == null)
            {
                return false;
            }
            bool isConfinedSpaceCamera = (cam == 0 && this.ConfinedSpacesCameraA) || 
                                         (cam == 1 && this.ConfinedSpacesCameraB) || 
                                         (cam == 2 && this.ConfinedSpacesCameraC);
            if (confinedSpace && !isConfinedSpaceCamera)
                return false;
        }
        return true;
    }
}
