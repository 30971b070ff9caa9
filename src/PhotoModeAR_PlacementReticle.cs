/*
 * Updates the AR placement reticle UI each frame from the plane detector's state. It sorts the
 * state into searching for a plane, placing the knight, or knight visible, the last also used
 * while the demo sequence plays. It shows or hides the searching and placing canvas groups to
 * match and exposes the result through GetSearchModeInfo. It pushes plane-detection progress to
 * the animation nodes and eases the fill image toward item-placement progress through a curve. It
 * rotates the reticle toward the gaze-intersection rotation at a capped speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoModeAR_PlacementReticle : MonoBehaviour
{
    public enum ArSearchMode
    {
        None,
        SearchingForPlane,
        PlacingKnight,
        KnightVisible
    }
    
    [SerializeField] private Transform m_reticleContainer;
    [SerializeField] private CanvasGroupAlphaController m_searchingContainer;
    [SerializeField] private CanvasGroupAlphaController m_placingContainer;
    [SerializeField] private Image m_placementFill;
    [SerializeField] private AnimationCurve m_animationCurveFill;
    [SerializeField] private Transform m_defaultReticleRotationMarker;
    /// <summary>
    /// Fill progress units per second for MoveTowards in UpdatePlacementFill.
    /// </summary>
    [SerializeField] private float m_animationFillBlendSpeed = 2.5f;
    /// <summary>
    /// Maximum reticle turn in degrees per second.
    /// </summary>
    [SerializeField] private float m_reticleRotationBlendSpeed = 200.0f;
    private Quaternion m_targetRotation = Quaternion.identity;
    private float m_animationPreviousBlendAmount = 0f;
    /// <summary>
    /// Only changes inside Update's guarded block; it stays at its last value while references are
    /// missing.
    /// </summary>
    private ArSearchMode m_searchModeInfo = ArSearchMode.SearchingForPlane;
    
    private PhotoModeAR m_photoMode;
    private PhotoModeAR_PlaneHitController m_planeDetector;
    
    [SerializeField] private System.Collections.Generic.List<PhotoModeAR_PlacementReticleAnimationMarkup> m_placementNodes = new System.Collections.Generic.List<PhotoModeAR_PlacementReticleAnimationMarkup>();

    [SerializeField] private Transform m_debugItemToTrack;
    [SerializeField] private bool m_debugBlendToTrackedItem = false;

    

    private void GetReferences()
    {
        m_photoMode = FrontEnd.GetInstance().GetPhotoCapture().GetPhotoModeAR();
        m_planeDetector = m_photoMode.GetPlaneDetector();
    }

    /// <summary>
    /// Passes true to Hide, unlike the per-frame calls, which pass false. It snaps the reticle
    /// straight to the default marker rotation instead of blending.
    /// </summary>
    public void Reset()
    {
        if(m_searchingContainer != null && m_placingContainer != null)
        {
            m_searchingContainer.Hide(true);
            m_placingContainer.Hide(true);
        }

        m_targetRotation = m_defaultReticleRotationMarker.rotation;
        m_reticleContainer.rotation = m_targetRotation;
    }

    public ArSearchMode GetSearchModeInfo()
    {
        return m_searchModeInfo;
    }

    private void Update()
    {
        // First run: aim at the default marker before references exist. References are fetched
        // again while m_photoMode is null.
        if(m_photoMode == null)
        {
            m_targetRotation = m_defaultReticleRotationMarker.rotation;
            GetReferences();
        }

        // Nothing is updated, including the fill and rotation, until the detector and both
        // containers exist.
        if(m_planeDetector != null && m_searchingContainer != null && m_placingContainer != null)
        {
            // The demo sequence counts as knight visible, so placement prompts stay hidden during
            // playback.
            if(m_photoMode.IsKnightVisible() == true || PhotoModeAR_DemoSequence.IsPlaying())
            {
                m_searchingContainer.Hide(false);
                m_placingContainer.Hide(false);

                m_searchModeInfo = ArSearchMode.KnightVisible;
            }
            else if(m_photoMode.IsKnightVisible() == false)
            {

                // InTestMode always returns false, so this branch depends only on whether a plane
                // was found this frame.
                if(m_planeDetector.GetPlaneFoundThisFrame() == false && InTestMode() == false)
                {
                    m_searchModeInfo = ArSearchMode.SearchingForPlane;
                    m_searchingContainer.Show(false);
                    m_placingContainer.Hide(false);

                    // Debug Angle
                    m_targetRotation = m_defaultReticleRotationMarker.rotation;
                }
                else
                {
                    m_searchingContainer.Show(false);

                    // Plane has been found, check if progress has reached 1, meaning that Knight is being placed.
                    if(m_planeDetector.GetNormalisedPlaneDetectionProgress() >= 1) // Knight placed
                    {
                        m_searchModeInfo = ArSearchMode.PlacingKnight;
                        m_placingContainer.Show(false);
                    }
                    else // Knight not placed, still waiting
                    {
                        m_searchModeInfo = ArSearchMode.SearchingForPlane;
                        m_placingContainer.Hide(false);
                    }

                    // Debug Angle
                    if(InTestMode() == true)
                    {
                        m_targetRotation = m_defaultReticleRotationMarker.rotation;
                        if(m_debugBlendToTrackedItem == true)
                        {
                            m_targetRotation = m_debugItemToTrack.rotation;
                        }
                    }
                    else if(m_planeDetector.GetPlaneGazeIntersectionTransform() != null)
                    {
                        m_targetRotation = m_planeDetector.GetPlaneGazeIntersectionTransform().rotation;
                    }
                }
            }

            // Push in new values to nodes
            for(int i=0; i<m_placementNodes.Count; ++i)
            {
                // Nodes get the detection progress every frame, including while the knight is
                // visible.
                m_placementNodes[i].UpdateScaleAnimationTarget(m_planeDetector.GetNormalisedPlaneDetectionProgress());
            }

            UpdatePlacementFill();
            UpdateReticleRotation();
        }
    }

    private void UpdatePlacementFill()
    {
        // Moves at most m_animationFillBlendSpeed per second. At 2.5 and 60 fps the step is about
        // 0.042, so going from 0 to 1 takes 0.4 s.
        m_animationPreviousBlendAmount = Mathf.MoveTowards(m_animationPreviousBlendAmount, 
                                                            m_planeDetector.GetNormalisedItemPlacementProgress(), 
                                                            m_animationFillBlendSpeed * Time.deltaTime);
    
        m_placementFill.fillAmount = m_animationCurveFill.Evaluate(m_animationPreviousBlendAmount);
    }

    private void UpdateReticleRotation()
    {
        // At 200 degrees per second, a 90-degree turn takes 0.45 s.
        float blend = m_reticleRotationBlendSpeed * Time.deltaTime;
        m_reticleContainer.rotation = Quaternion.RotateTowards(m_reticleContainer.rotation, m_targetRotation, blend);
    }

    /// <summary>
    /// Always false, so the debug tracking rotation in Update is not used.
    /// </summary>
    private bool InTestMode()
    {
        return false;
    }
}
