/*
 * Stores a transform together with a snapshot of its local position, scale and rotation, which
 * MeleeAnimator captures at animation-mode switches and blends the live pose toward.
 */
using UnityEngine;

public class MeleeTransform
{
    public Transform t;
    public Vector3 localPosition;
    public Vector3 localScale;
    public Quaternion localRotation;
    public MeleeTransform()
    {

    }
    public void Capture()
    {
        // With no transform set, the previous snapshot is kept.
        if (t != null )
        {
            localPosition = t.localPosition;
            localScale = t.localScale;
            localRotation = t.localRotation;
        }
    }

    public void Blend(float fWeight)
    {
        // A weight of 0 leaves the pose unchanged, and a weight of 1 snaps it to the snapshot.
        t.localPosition = Vector3.Lerp(t.localPosition, localPosition, fWeight);
        t.localScale = Vector3.Lerp(t.localScale, localScale, fWeight);
        t.localRotation = Quaternion.Slerp(t.localRotation, localRotation, fWeight);
    }

}
