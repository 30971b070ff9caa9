/*
 * Adds or enables mesh colliders when AR mode turns on and removes or disables them when it turns
 * off. It polls PhotoModeAR.GetArEnabled() each frame and acts only on changes. Awake makes the
 * required Rigidbody kinematic and gravity-free, so physics does not move the object while its
 * colliders can still receive trigger events. Triggers from colliders tagged
 * ARCameraProximitySensor are forwarded to PhotoModeAR's enter, stay and exit handlers.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PhotoModeAR_MeshCollision : MonoBehaviour
{
    /// <summary>
    /// SearchChildrenForRenders adds MeshColliders to child renderers and destroys them later.
    /// OnAttachedAROnly toggles an existing MeshCollider on this object. OnAttachedPerminent
    /// matches neither branch, so AR changes leave its collider as it is.
    /// </summary>
    private enum CollisionMode {SearchChildrenForRenders = 0, OnAttachedPerminent = 1, OnAttachedAROnly = 2}
    [SerializeField] private CollisionMode m_collisionMode = CollisionMode.OnAttachedAROnly;

    private Rigidbody m_rb;
    private Renderer[] m_renderers;
    /// <summary>
    /// Starts false, so if AR is already on at the first Update the colliders are enabled then. If
    /// AR is off, nothing happens.
    /// </summary>
    private bool m_arPrevEnabled = false;

    private PhotoModeAR m_photoModeAr;
    
    private void Awake()
    {
        m_rb = GetComponent(typeof(Rigidbody)) as Rigidbody;
        m_rb.useGravity = false;
        m_rb.isKinematic = true;
    }

    private void Update()
    {
        if(m_photoModeAr == null)
        {
            SetPhotoModeArReference();
        }

        // Acts only on a change of the AR flag, not on every frame.
        if(m_arPrevEnabled != PhotoModeAR.GetArEnabled())
        {
            if(PhotoModeAR.GetArEnabled() == true)
            {
                EnableCollisionMesh();
            }
            else
            {
                DisableCollisionMesh();
            }
        }

        m_arPrevEnabled = PhotoModeAR.GetArEnabled();
    }

    private void EnableCollisionMesh()
    {
        if(m_collisionMode == CollisionMode.SearchChildrenForRenders)
        {
            // Renderers are fetched again on each change, so children added since the last change
            // are included.
            m_renderers = GetComponentsInChildren<Renderer>();
            if(m_renderers != null)
            {
                for(int i=0; i<m_renderers.Length; ++i)
                {
                    if(m_renderers[i] != null)
                    {
                        MeshCollider collider = m_renderers[i].gameObject.GetComponent<MeshCollider>();

                        // Prevents duplicate MeshColliders when AR is switched on again before a
                        // previous Destroy has completed.
                        if(collider == null)
                        {
                            m_renderers[i].gameObject.AddComponent<MeshCollider>();
                        }
                    }
                }
            }
        }
        else if(m_collisionMode == CollisionMode.OnAttachedAROnly)
        {
            MeshCollider collider = GetComponent<MeshCollider>();

            if(collider != null)
            {
                collider.enabled = true;
            }
        }
    }

    private void DisableCollisionMesh()
    {
        if(m_collisionMode == CollisionMode.SearchChildrenForRenders)
        {
            m_renderers = GetComponentsInChildren<Renderer>();
            if(m_renderers != null)
            {
                for(int i=0; i<m_renderers.Length; ++i)
                {
                    MeshCollider collider = m_renderers[i].gameObject.GetComponent<MeshCollider>();

                    if(collider != null)
                    {
                        // Destroy completes at the end of the frame, so the collider still exists
                        // during the rest of this frame.
                        Destroy(collider);
                    }
                }
            }
        }
        else if(m_collisionMode == CollisionMode.OnAttachedAROnly)
        {
            MeshCollider collider = GetComponent<MeshCollider>();

            if(collider != null)
            {
                collider.enabled = false;
            }
        }
    }

    private void SetPhotoModeArReference()
    {
        // Until FrontEnd and its photo capture exist the reference stays null, and the trigger
        // callbacks below do nothing.
        if(FrontEnd.GetInstance() != null && FrontEnd.GetInstance().GetPhotoCapture() != null)
        {
            m_photoModeAr = FrontEnd.GetInstance().GetPhotoCapture().GetPhotoModeAR();
        }
    }

    // If Collider has tag "ARCameraProximitySensor"
    private void OnTriggerEnter(Collider other)
    {
        // Only the proximity sensor tag is forwarded; every other collider is ignored.
        if(m_photoModeAr != null && other.tag == "ARCameraProximitySensor")
        {
            m_photoModeAr.OnKnightProximitySensorTriggerEntered();
        }
    }


    private void OnTriggerExit(Collider other)
    {
        if(m_photoModeAr != null && other.tag == "ARCameraProximitySensor")
        {
            m_photoModeAr.OnKnightProximitySensorTriggerExit();
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if(m_photoModeAr != null && other.tag == "ARCameraProximitySensor")
        {
            m_photoModeAr.OnKnightProximitySensorTriggerStay();
        }
    }
}
