/*
 * Settings for a camera placed relative to the player: camera and look-at offsets in player space,
 * field of view and roll. A switching camera snapshots the current values with CopyFrom and
 * refills its working set each tick with Lerp.
 */
using UnityEngine;

public class CameraDefOffsetFromPlayer : CameraDef
{
    public CameraConfigOffsetFromPlayer Config = new CameraConfigOffsetFromPlayer();
}

[System.Serializable]
public class CameraConfigOffsetFromPlayer
{
    public float RollAmount = 0;
    public Vector3 CamOffset = new Vector3(0, 10, 0);
    public Vector3 LookAtOffset = new Vector3(0, 0, 10);
    public float FOV = 55;

    public void Lerp(CameraConfigOffsetFromPlayer c0, CameraConfigOffsetFromPlayer c1, float fLerp)
    {
        CamOffset = Vector3.Lerp(c0.CamOffset, c1.CamOffset, fLerp);
        LookAtOffset = Vector3.Lerp(c0.LookAtOffset, c1.LookAtOffset, fLerp);
        FOV = Mathf.Lerp(c0.FOV, c1.FOV, fLerp);
        RollAmount = Mathf.Lerp(c0.RollAmount, c1.RollAmount, fLerp);
    }
    public void CopyFrom(CameraConfigOffsetFromPlayer src)
    {
        CamOffset = src.CamOffset;
        LookAtOffset = src.LookAtOffset;
        FOV = src.FOV;
        RollAmount = src.RollAmount;
    }
};
