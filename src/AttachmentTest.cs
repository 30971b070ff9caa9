/*
 * While a clip is playing, copies a named bone's tracked local position and rotation onto this
 * transform each frame.
 */
using UnityEngine;

public class AttachmentTest : MonoBehaviour {

  public string           BoneID;
  public PTKeyframeAnim   KFAnimation;

  void LateUpdate()
  {
    if (KFAnimation.m_CurrentClip != null)
    {
      int iBoneIdx = KFAnimation.FindTrackedBone(BoneID, false);
      if (iBoneIdx >= 0)
      {
        PTKeyframeAnimBoneTranform xform = KFAnimation.GetTrackedBoneTransform(iBoneIdx);
        transform.localPosition = xform.vPos;
        transform.localRotation = xform.qOrient;
      }
    }
  }
}
