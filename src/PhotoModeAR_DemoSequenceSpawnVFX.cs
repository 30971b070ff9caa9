/*
 * Describes one named effect the demo sequence can spawn. Trigger instantiates its prefab relative
 * to a child found by name under the knight or enemy root, optionally narrowing the search to a
 * named parent first. With m_stayAttached the instance follows that child; otherwise it is dropped
 * at the child's pose under the spawnables root.
 */
using UnityEngine;

public class PhotoModeAR_DemoSequenceSpawnVFX : MonoBehaviour
{
    public enum Source
    {
        Knight,
        Enemy
    }

    public string m_id;
    public Source m_source;
    public string m_attachObj;
    public string m_attachObjParent;
    public bool m_stayAttached;
    public bool m_attachAtParent;
    public GameObject m_prefab;

    public void Trigger (Transform spawnablesRoot, GameObject attachRoot)
    {
        var instance = GameObject.Instantiate(m_prefab);
        Transform parentRoot = null;

        if (instance != null)
        {
            if (!string.IsNullOrEmpty(m_attachObjParent))
            {
                // If the named parent is not found, attachRoot becomes null and parentRoot stays
                // null, and the next search starts from null.
                attachRoot = SceneUtil.FindChildGameObjectRecursive(attachRoot, m_attachObjParent);
                if (attachRoot != null)
                {
                    parentRoot = attachRoot.transform;
                }
            }

            var attachObj = SceneUtil.FindChildGameObjectRecursive(attachRoot, m_attachObj);

            // When the child is not found, the instance stays unparented with the prefab's own
            // transform.
            if (attachObj)
            {
                // Attach to parent transform
                if (m_stayAttached)
                {
                    instance.transform.localPosition = Vector3.zero;
                    instance.transform.localRotation = Quaternion.identity;
                    instance.transform.localScale = Vector3.one;
                    // Local values are set before parenting with worldPositionStays false, so the
                    // effect sits exactly on the child.
                    instance.transform.SetParent(attachObj.transform, false);

                    // Attach to character root instead of attach obj
                    if (m_attachAtParent && parentRoot != null)
                    {
                        // worldPositionStays true keeps the pose just taken from the child while
                        // moving the instance under the parent root.
                        instance.transform.SetParent(parentRoot, true);
                    }
                }
                // Attach to world space
                else
                {
                    instance.transform.position = attachObj.transform.position;
                    // The instance has no parent yet, so its local rotation equals the world
                    // rotation. SetParent with true then preserves it.
                    instance.transform.localRotation = attachObj.transform.rotation;
                    instance.transform.localScale = Vector3.one;
                    instance.transform.SetParent(spawnablesRoot, true);
                }
            }
        }
    }
}
