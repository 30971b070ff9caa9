/*
 * Places a wargear item's attachment objects onto named points of a player hierarchy. Each entry
 * in m_Attachments pairs a child object with an attach-point key, which WargearDatabase resolves
 * to a transform name that SceneUtil then searches for under the player. DoPreviewAttachment only
 * copies each point's world pose onto its child, while Attach reparents the children so they keep
 * following the points. Entries lacking a child, a definition or a matching point are skipped in
 * both paths.
 */
using UnityEngine;
using System.Collections.Generic;

public class WargearItem : MonoBehaviour
{
    [SerializeField]
    Texture2D m_DiffuseMap;
    [SerializeField]
    Texture2D m_SpecularMap;
    [SerializeField]
    Texture2D m_NormalMap;
    [SerializeField]
    Texture2D m_PrimaryMask;
    [SerializeField]
    Texture2D m_SecondaryMask;
    [SerializeField]
    Texture2D m_TrimMask;
    [SerializeField]
    Texture2D m_DamageMap;

    /// <summary>
    /// Each entry is handled on its own, and its m_attachPoint is a database key rather than the
    /// transform name.
    /// </summary>
    public List<WargearItemAttachment> m_Attachments = new List<WargearItemAttachment>();
   
    public string m_DiffuseMapFileName = string.Empty;
    public string m_SpecularMapFileName = string.Empty;
    public string m_NormalMapFileName = string.Empty;
    public string m_PrimaryMaskFileName = string.Empty;
    public string m_SecondaryMaskFileName = string.Empty;
    public string m_TrimMaskFileName = string.Empty;
    public string m_DamageMapFileName = string.Empty;

    /// <summary>
    /// Snaps children to their points in world space without reparenting them, so they stay put if
    /// the player later moves.
    /// </summary>
    public void DoPreviewAttachment()
    {
        // Resets this object's own local transform first, so it sits exactly at its parent's
        // origin.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        GameObject player = GameObject.Find("Player");
        if (player != null)
        {
            foreach (WargearItemAttachment att in m_Attachments)
            {
                if (att.m_child != null)
                {
                    WargearAttachmentDef attDef = WargearDatabase.GetInstance().FindAttachmentDef(att.m_attachPoint);
                    if (attDef != null)
                    {
                        GameObject point = SceneUtil.FindChildGameObjectRecursive(player, attDef.attachPoint);
                        if (point)
                        {
                            att.m_child.transform.position = point.transform.position;
                            att.m_child.transform.rotation = point.transform.rotation;
                            // lossyScale is the point's world scale, so the child matches its
                            // visible size without being parented to it.
                            att.m_child.transform.localScale = point.transform.lossyScale;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns only the children that were actually attached, in m_Attachments order, and an empty
    /// list when player is null or nothing resolves.
    /// </summary>
    public List<GameObject> Attach(GameObject player, bool doQuestorisKnightHelmPosTweak)
    {
        List<GameObject> attachments = new List<GameObject>();
        if (player != null)
        {
            foreach (WargearItemAttachment att in m_Attachments)
            {
                if (att.m_child != null)
                {
                    WargearAttachmentDef attDef = WargearDatabase.GetInstance().FindAttachmentDef(att.m_attachPoint);
                    if (attDef != null)
                    {
                        GameObject point = SceneUtil.FindChildGameObjectRecursive(player, attDef.attachPoint);
                        if (point)
                        {
                            // Reparenting comes before the local writes, so the zeroed rotation
                            // and scale and the chosen position are relative to the point, and the
                            // child moves with it.
                            att.m_child.transform.parent = point.transform;
                            
                            if (doQuestorisKnightHelmPosTweak)
                                att.m_child.transform.localPosition = new Vector3(0, -0.15f, -0.63f);
                            else
                                att.m_child.transform.localPosition = Vector3.zero;

                            att.m_child.transform.localRotation = Quaternion.identity;
                            att.m_child.transform.localScale = Vector3.one;

                            attachments.Add(att.m_child);
                        }
                    }
                }
            }
        }
        return attachments;
    }
}
