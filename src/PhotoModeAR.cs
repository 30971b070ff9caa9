/*
 * Controls an AR photo mode in which the player's knight model is placed, scaled and rendered over
 * a camera feed. ActivateArMode saves the knight's scale, light shadow settings and quality shadow
 * distance, switches the knight to the ARItem layer and swaps to the AR camera; DeactivateArMode
 * puts each of these back. While a placement is active, Update moves the knight onto the
 * interaction transform every frame and resizes the shadow distance to fit the current scale.
 * LateUpdate hides the knight's renderers on frames where a proximity trigger fired and shows them
 * again after a short delay. A separate weapon swap writes its state to PlayerPrefs so that
 * RemoveItemIfRequired can undo it later if RestoreNormalWeapons never ran.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

public class PhotoModeAR : MonoBehaviour
{
    /// <summary>
    /// Placeholder ids given to weapons that have an empty id, so they can be found again by id in
    /// PlayerPrefs and the inventory.
    /// </summary>
    private const string restoreCannonId = "restore_cannon";
    private const string restoreGunId = "restore_gun";
    private const string removeCannonId = "remove_cannon";
    private const string removeGunId = "remove_gun";

    /// <summary>
    /// PlayerPrefs keys that record a weapon swap in progress; itemSwitchNeeded is 1 from
    /// SetActionSequenceWeapons until RestoreNormalWeapons or RemoveItemIfRequired clears it.
    /// </summary>
    private const string saveKey_itemSwitchNeeded = "ArMode_ItemSwitchNeeded";
    private const string saveKey_restoreCannon = "ArMode_ItemToRestore_Cannon";
    private const string saveKey_restoreGun = "ArMode_ItemToRestore_Gun";
    private const string saveKey_removeCannon = "ArMode_ItemToRemove_Cannon";
    private const string saveKey_removeGun = "ArMode_ItemToRemove_Gun";

    /// <summary>
    /// Static state shared by every instance; the static getters read it without needing a scene
    /// reference.
    /// </summary>
    private static bool m_photoSceneLoaded = false;
    private static bool m_arEnabled = true;
    /// <summary>
    /// Only AdjustScaleNormalised updates this, so the preset scale setters leave it holding the
    /// previous value.
    /// </summary>
    private static float m_modelScaleMagnitude = 1.0f;
    /// <summary>
    /// Assigned in Awake and read by the viewport checks; if several instances exist, the last one
    /// to wake sets it.
    /// </summary>
    public static Camera m_arCameraStatic;
    public static bool m_arUsedThisSession = false;

    #region inspector references
    [SerializeField]
    private Transform m_knightModel;
    /// <summary>
    /// Null until ActivateArMode caches the knight's scale, so DeactivateArMode only restores a
    /// scale that was actually saved.
    /// </summary>
    private Vector3? m_originalModelScale;
    [SerializeField]
    private Transform m_interactionPosition;
    [SerializeField]
    private Camera m_arCamera;
    [SerializeField]
    private Camera m_normalCamera;
    [SerializeField]
    private PhotoModeAR_PlaneHitController m_planeDetector;
    [SerializeField]
    private PhotoModeAR_PlacementReticle m_planeDetectorReticle;
    [SerializeField]
    private Light m_light;
    [SerializeField]
    private EnvironmentModifier m_environmentModifier;
    [SerializeField]
    private Material m_clearMaterial;
    [SerializeField]
    private Material m_clearMaterialWideAspectRatio;
    #endregion

    #region internal references
    private GameObject m_reflectionRoot;
    private float m_lightOriginalBias;
    /// <summary>
    /// Overwritten by ActivateArMode before DeactivateArMode writes it back to the light.
    /// </summary>
    private LightShadowResolution m_lightOriginalShadowResolution = (LightShadowResolution)(-1);
    /// <summary>
    /// Used by DeactivateArMode if it runs without a prior ActivateArMode.
    /// </summary>
    private float m_originalShadowDistance = 40f;

    /// <summary>
    /// Set from outside through SetProxyTransformPlaced; when false, Update keeps the knight
    /// hidden.
    /// </summary>
    private bool m_proxyTransformPlaced = false;

    private PhotoModeAR_VisibilityMarker m_knightVisibilityReference;

    /// <summary>
    /// Scale range in uniform units; min and max must differ, because GetScaleNormalised divides by
    /// their difference.
    /// </summary>
    [SerializeField]
    private float m_modelScale_min = 1.0f;
    [SerializeField]
    private float m_modelScale_med = 2.0f;
    [SerializeField]
    private float m_modelScale_max = 10.0f;

    /// <summary>
    /// Shadow distance range mapped linearly from the normalised scale in
    /// SetShadowDistanceForScale.
    /// </summary>
    [SerializeField]
    private float m_shadowDistance_min = 2.0f;
    [SerializeField]
    private float m_shadowDistance_max = 40.0f;

    private Vector3 m_modelScale = Vector3.one;

    private Renderer[] m_knightRenderers = null;

    //To remove A/R knight flickering when tall shadows cross the player
    private bool m_arCameraProximityClipThisFrame = false;
    /// <summary>
    /// Seconds since the last clipping frame; renderers come back only once this passes
    /// m_enableRendererTimeDelay.
    /// </summary>
    private float m_enableRendererTimeCounter = 0.0f;
    private float m_enableRendererTimeDelay = 0.3f;
    private bool m_renderersEnabled = true;

    //To remove the currently equipped item (if applicable) to ensure its hidden from scene
    private InventoryItem m_currentCannonItem;
    private InventoryItem m_currentGunItem;
    private InventoryItem m_photoCannonItem;
    private InventoryItem m_photoGunItem;

    [SerializeField]
    private List<GameObject> m_objectsToActivate = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_objectsToDeactivate = new List<GameObject>();
    #endregion

    void Awake()
    {
        m_arCameraStatic = m_arCamera;
    }

    void OnEnable()
    {
        GetKnightReferences();
    }

    private void StartSession()
    {
    }

    /// <summary>
    /// Switches cameras while the screen is forced to black, waits 0.2 seconds, then fades in. The
    /// clear mode then changes to Depth, so the AR camera clears only depth and keeps the colour
    /// already drawn behind it.
    /// </summary>
    private IEnumerator StartCameraBackground()
    {
        Global.ForceToFadedOut(ScreenFades.Style.FadeToBlack);
        m_arCamera.clearFlags = CameraClearFlags.SolidColor;
        m_arCamera.enabled = true;
        m_normalCamera.enabled = false;

        yield return new WaitForSeconds(0.2f);

        Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.FadeToBlack);

        m_arCamera.clearFlags = CameraClearFlags.Depth;
    }

    /// <summary>
    /// Clears to a solid colour for one frame before switching back to the normal camera, then
    /// resets the reticle. It fades to black when AR is available and the photo scene is loaded.
    /// </summary>
    private IEnumerator StopCameraBackground()
    {
        m_arCamera.clearFlags = CameraClearFlags.SolidColor;
        bool removedVideo = false;

        yield return null;

        m_arCamera.enabled = false;
        m_normalCamera.enabled = true;

        m_planeDetectorReticle.Reset();

        //Only restore video texture if photo scene was loaded at startup
        if (!removedVideo)
        {
            if (GetArAvailable() && GetPhotoSceneLoaded())
            {
                Global.ForceToFadedOut(ScreenFades.Style.FadeToBlack);
            }
        }
    }

    /// <summary>
    /// Entry point for AR mode. Each value overwritten here (scale, light bias and resolution,
    /// shadow distance, layers, active objects, audio listener) is saved or has a counterpart in
    /// DeactivateArMode.
    /// </summary>
    public void ActivateArMode()
    {
        m_arUsedThisSession = true;

        m_planeDetectorReticle.Reset();

        StartSession();
        // Started on the environment modifier, so the coroutine runs on that component and not on
        // this one.
        m_environmentModifier.StartCoroutine(StartCameraBackground());
        for (int i = 0; i < m_objectsToActivate.Count; i++)
        {
            m_objectsToActivate[i].SetActive(true);
        }

        for (int i = 0; i < m_objectsToDeactivate.Count; i++)
        {
            m_objectsToDeactivate[i].SetActive(false);
        }

        //Knight object
        EnableParticleSystemsRecursively(m_knightModel, false);
        SetLayerRecursively(m_knightModel, "ARItem");

        // Cached before SetModelScale_Small changes m_modelScale; Update later applies that scale
        // to the knight.
        m_originalModelScale = m_knightModel.localScale;

        SetModelScale_Small();      //knight model tiny

        //Knight reflection
        m_reflectionRoot = FrontEnd.GetInstance().GetActiveReflectedPlayerKnight();
        if (m_reflectionRoot != null)
        {
            m_reflectionRoot.SetActive(false);
        }

        //Enlarge shadow distance (depends on ar item size)
        m_lightOriginalBias = m_light.shadowBias;
        m_lightOriginalShadowResolution = m_light.shadowResolution;
        m_light.shadowBias = 0f;
        m_light.shadowResolution = LightShadowResolution.VeryHigh;
        m_originalShadowDistance = QualitySettings.shadowDistance;

        //Initialise knight shadow distance
        SetShadowDistanceForScale(GetScaleNormalised());

        m_environmentModifier.ToggleARKitAmbientLight(true);

        AudioListenerAssistant.Instance.Attach(m_arCamera.transform);
    }

    /// <summary>
    /// Reverses ActivateArMode and clears the placement flag, so the next session starts with the
    /// knight hidden until it is placed again.
    /// </summary>
    public void DeactivateArMode()
    {
        m_environmentModifier.StartCoroutine(StopCameraBackground());
        for (int i = 0; i < m_objectsToActivate.Count; i++)
        {
            m_objectsToActivate[i].SetActive(false);
        }

        for (int i = 0; i < m_objectsToDeactivate.Count; i++)
        {
            m_objectsToDeactivate[i].SetActive(true);
        }

        //Knight object
        if (m_originalModelScale.HasValue)
        {
            m_knightModel.localScale = m_originalModelScale.Value;
        }
        m_knightModel.gameObject.SetActive(true);

        //Knight reflection
        if (m_reflectionRoot != null)
        {
            m_reflectionRoot.SetActive(true);
        }

        SetLayerRecursively(m_knightModel, "Default");

        EnableRenderers(true);
        EnableParticleSystemsRecursively(m_knightModel, true);

        m_environmentModifier.ToggleARKitAmbientLight(false);

        //Reset
        m_proxyTransformPlaced = false;

        //Setup Knight (if we need to)
        if (GetPhotoSceneLoaded())
        {
            FrontEnd.GetInstance().SetupKnight(FEKnightLocation.OtherKnightProfile);
        }

        //Restore lighting
        QualitySettings.shadowDistance = m_originalShadowDistance;
        m_light.shadowBias = m_lightOriginalBias;
        m_light.shadowResolution = m_lightOriginalShadowResolution;

        AudioListenerAssistant.Instance.Attach(m_normalCamera.transform);
    }

    /// <summary>
    /// The body runs only while GetArEnabled is true.
    /// </summary>
    void Update()
    {
        if (GetArEnabled())
        {
            //Housekeeping
            if (m_proxyTransformPlaced)
            {
                // The knight is re-activated here because the else branch deactivates it on frames
                // without a placement.
                if (!m_knightModel.gameObject.activeSelf)
                {
                    m_knightModel.gameObject.SetActive(true);
                }

                if (m_reflectionRoot != null)
                {
                    m_reflectionRoot.SetActive(false);
                }

                // The knight copies the interaction transform's pose every frame, so moving that
                // transform is how it gets placed. The scale comes from m_modelScale, not from the
                // transform.
                m_knightModel.transform.position = m_interactionPosition.position;
                m_knightModel.transform.rotation = m_interactionPosition.rotation;
                m_knightModel.localScale = m_modelScale;

                // Recomputed every frame because both the scale and the camera distance can
                // change.
                SetShadowDistanceForScale(GetScaleNormalised());
            }
            else
            {
                m_knightModel.gameObject.SetActive(false);
            }            
        }
    }

    /// <summary>
    /// Runs after the trigger callbacks have set the flag for this frame. A clipping frame hides
    /// the renderers and restarts the timer. Otherwise time builds up, and with a 0.3 second delay
    /// at 60 fps the renderers come back after about 19 frames without clipping.
    /// </summary>
    void LateUpdate()
    {
        if (m_arCameraProximityClipThisFrame)
        {
            m_enableRendererTimeCounter = 0.0f;
            EnableRenderers(false);
        }
        else if (!m_arCameraProximityClipThisFrame)
        {
            m_enableRendererTimeCounter += Time.deltaTime;
            if (m_enableRendererTimeCounter > m_enableRendererTimeDelay)
            {
                EnableRenderers(true);
            }
        }

        //Reset flag
        m_arCameraProximityClipThisFrame = false;
    }

    /// <summary>
    /// Swaps the equipped cannon and gun for those of the "arMode" default inventory. The cached
    /// items must be non-null, since their ids are read without a null check.
    /// </summary>
    public void SetActionSequenceWeapons()
    {
        Inventory playerInventory = GameData.GetInstance().GetInventory();
        m_currentCannonItem = playerInventory.GetEquippedItem(ItemSlot.Weapon_Cannon);
        m_currentGunItem =  playerInventory.GetEquippedItem(ItemSlot.Weapon_Gun);

        // Loading the AR inventory changes the equipped items, which is why the originals are
        // cached first and the AR items are read afterwards.
        playerInventory.LoadDefaultInventory("arMode", null);

        // The knight is re-queried and switched back to AR rendering after the inventory load.
        GetKnightReferences();
        EnableParticleSystemsRecursively(m_knightModel, false);
        SetLayerRecursively(m_knightModel, "ARItem");

        m_photoCannonItem = playerInventory.GetEquippedItem(ItemSlot.Weapon_Cannon);
        m_photoGunItem = playerInventory.GetEquippedItem(ItemSlot.Weapon_Gun);

        //Rename cached item ids, to ensure they are removed (if they have previously been given by store/help items etc.)
        if (string.IsNullOrEmpty(m_currentCannonItem.GetItemId()))
        {
            m_currentCannonItem.SetItemId(restoreCannonId);
        }

        if (string.IsNullOrEmpty(m_currentGunItem.GetItemId()))
        {
            m_currentGunItem.SetItemId(restoreGunId);
        }

        if (string.IsNullOrEmpty(m_photoCannonItem.GetItemId()))
        {
            m_photoCannonItem.SetItemId(removeCannonId);
        }

        if (string.IsNullOrEmpty(m_photoGunItem.GetItemId()))
        {
            m_photoGunItem.SetItemId(removeGunId);
        }
        

        //Save out state to ensure weapons are reset in case of crash
        PlayerPrefs.SetInt(saveKey_itemSwitchNeeded, 1);
        PlayerPrefs.SetString(saveKey_restoreCannon, m_currentCannonItem.GetItemId());
        PlayerPrefs.SetString(saveKey_restoreGun, m_currentGunItem.GetItemId());
        PlayerPrefs.SetString(saveKey_removeCannon, m_photoCannonItem.GetItemId());
        PlayerPrefs.SetString(saveKey_removeGun, m_photoGunItem.GetItemId());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Counterpart of SetActionSequenceWeapons. It re-equips the cached originals, resets their
    /// placeholder ids to empty, removes the AR items and clears the saved keys, so a later
    /// RemoveItemIfRequired does nothing.
    /// </summary>
    public void RestoreNormalWeapons()
    {
        Inventory playerInventory = GameData.GetInstance().GetInventory();

        playerInventory.EquipItemAndRefreshKnight(m_currentCannonItem);
        playerInventory.EquipItemAndRefreshKnight(m_currentGunItem);

        //Restore original names if they were originally given by a store item etc.
        if (m_currentCannonItem.GetItemId() == restoreCannonId)
        {
            m_currentCannonItem.SetItemId(string.Empty);
        }
        
        if (m_currentGunItem.GetItemId() == restoreGunId)
        {
            m_currentGunItem.SetItemId(string.Empty);
        }

        playerInventory.RemoveItem(m_photoCannonItem);
        playerInventory.RemoveItem(m_photoGunItem);

        m_currentCannonItem = null;
        m_currentGunItem = null;
        m_photoCannonItem = null;
        m_photoGunItem = null;

        // The knight is re-queried and set back to AR rendering after the equipment change, as in
        // SetActionSequenceWeapons.
        GetKnightReferences();
        EnableParticleSystemsRecursively(m_knightModel, false);
        SetLayerRecursively(m_knightModel, "ARItem");

        //Update flags
        PlayerPrefs.SetInt(saveKey_itemSwitchNeeded, 0);
        PlayerPrefs.SetString(saveKey_restoreCannon, string.Empty);
        PlayerPrefs.SetString(saveKey_restoreGun, string.Empty);
        PlayerPrefs.SetString(saveKey_removeCannon, string.Empty);
        PlayerPrefs.SetString(saveKey_removeGun, string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Static replay of RestoreNormalWeapons that uses only PlayerPrefs, for when the swap flag is
    /// still 1. It matches items by id: the first pass re-equips the saved originals and empties
    /// their placeholder ids, and the second pass removes the AR items. An empty saved id is
    /// skipped, so nothing is matched on an empty string.
    /// </summary>
    public static void RemoveItemIfRequired()
    {
        //Check if weapons need to be restored
        if (PlayerPrefs.GetInt(saveKey_itemSwitchNeeded, 0) == 1)
        {
            string cannonIdToRestore = PlayerPrefs.GetString(saveKey_restoreCannon);
            string gunIdToRestore = PlayerPrefs.GetString(saveKey_restoreGun);

            string cannonIdToRemove = PlayerPrefs.GetString(saveKey_removeCannon);
            string gunIdToRemove = PlayerPrefs.GetString(saveKey_removeGun);

            Inventory playerInventory = GameData.GetInstance().GetInventory();

            //Pass 1. Check if any remaining weapons need to be restored
            List<InventoryItem> allPlayerItems = playerInventory.GetAllItems();
            for (int i = 0; i < allPlayerItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(cannonIdToRestore) && allPlayerItems[i].GetItemId() == cannonIdToRestore)
                {
                    playerInventory.EquipItemAndRefreshKnight(allPlayerItems[i]);

                    //Restore original names if they were originally given by a store item etc.
                    if (allPlayerItems[i].GetItemId() == restoreCannonId)
                    {
                        allPlayerItems[i].SetItemId(string.Empty);
                    }
                }

                if (!string.IsNullOrEmpty(gunIdToRestore) && allPlayerItems[i].GetItemId() == gunIdToRestore)
                {
                    playerInventory.EquipItemAndRefreshKnight(allPlayerItems[i]);

                    //Restore original names if they were originally given by a store item etc.
                    if (allPlayerItems[i].GetItemId() == restoreGunId)
                    {
                        allPlayerItems[i].SetItemId(string.Empty);
                    }
                }
            }

            //Check if weapons in scene need to be destroyed
            allPlayerItems = playerInventory.GetAllItems();
            for (int i = 0; i < allPlayerItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(cannonIdToRemove) && allPlayerItems[i].GetItemId() == cannonIdToRemove)
                {
                    playerInventory.RemoveItem(allPlayerItems[i]);
                }

                if (!string.IsNullOrEmpty(gunIdToRemove) && allPlayerItems[i].GetItemId() == gunIdToRemove)
                {
                    playerInventory.RemoveItem(allPlayerItems[i]);
                }
            }

            //Update flags
            PlayerPrefs.SetInt(saveKey_itemSwitchNeeded, 0);
            PlayerPrefs.SetString(saveKey_restoreCannon, string.Empty);
            PlayerPrefs.SetString(saveKey_restoreGun, string.Empty);
            PlayerPrefs.SetString(saveKey_removeCannon, string.Empty);
            PlayerPrefs.SetString(saveKey_removeGun, string.Empty);
            PlayerPrefs.Save();
        }
    }

    #region Setters and Getters
    /// <summary>
    /// True only when the photo scene is loaded, AR is available and the static flag is set; Update
    /// and StopCameraBackground depend on this.
    /// </summary>
    public static bool GetArEnabled()
    {
        if (GetPhotoSceneLoaded() && GetArAvailable() && m_arEnabled)
        {
            return true;
        }
        return false;
    }

    public static bool GetArAvailable()
    {
        return false;
    }

    public static bool GetPhotoSceneLoaded()
    {
        return m_photoSceneLoaded;
    }

    public static void SetPhotoSceneLoaded(bool value)
    {
        // Only assigns the value when it differs from the current one.
        if (m_photoSceneLoaded != value)
        {
            m_photoSceneLoaded = value;
        }
    }
    /// <summary>
    /// Changes the flag only when AR is available. Turning it on while video capture permission is
    /// denied shows an alert and leaves the flag false.
    /// </summary>
    public static void SetArEnabled(bool value)
    {
        if (GetArAvailable())
        {
            if (m_arEnabled != value)
            {
                m_arEnabled = value;
            }

            if (value && (AVPermissionBridge.GetAVCapturePermission(AVCaptureType.Video) == AVCapturePermission.DeniedByUser))
            {
                string[] buttonText = { DrateLin.Get("TextBlock_Main", "STR_OK") };
                UIAlert.ShowAlert(DrateLin.Get("TextBlock_Main", "STR_PERMISSION_DENIED_AR_HEADER"), DrateLin.Get("TextBlock_Main", "STR_PERMISSION_DENIED_AR"), buttonText, null);
                m_arEnabled = false;
            }
        }
    }

    public Transform GetKnightTransform()
    {
        return m_knightModel;
    }

    public void SetProxyTransformPlaced(bool value)
    {
        m_proxyTransformPlaced = value;
    }

    public bool GetProxyTransformPlaced()
    {
        return m_proxyTransformPlaced;
    }

    /// <summary>
    /// The presets set m_modelScale, which Update applies to the knight only while a placement
    /// exists.
    /// </summary>
    public void SetModelScale_Small()
    {
        m_modelScale = new Vector3((float)m_modelScale_min, (float)m_modelScale_min, (float)m_modelScale_min);
    }

    public void SetModelScale_Medium()
    {
        m_modelScale = new Vector3((float)m_modelScale_med, (float)m_modelScale_med, (float)m_modelScale_med);
    }

    public void SetModelScale_Large()
    {
        m_modelScale = new Vector3((float)m_modelScale_max, (float)m_modelScale_max, (float)m_modelScale_max);
    }

    public void SetModelScale_Custom(Vector3 value)
    {
        m_modelScale = value;
    }

    public Vector3 GetModelScale()
    {
        return m_modelScale;
    }

    public static float GetModelScaleMagnitude()
    {
        return m_modelScaleMagnitude;
    }

    /// <summary>
    /// Maps the y scale onto 0 to 1 over the min to max range. For example, with min 1 and max 10,
    /// a scale of 2 gives (2 - 1) / 9, about 0.111. Values outside the range, such as a custom
    /// scale, give results below 0 or above 1.
    /// </summary>
    private float GetScaleNormalised()
    {
        float result = (m_modelScale.y - m_modelScale_min) / (m_modelScale_max - m_modelScale_min);
        return result;
    }

    /// <summary>
    /// Adds the offset in normalised units, clamps the result to 0 to 1 and maps it back to a
    /// uniform scale. For example, 0.111 plus 0.2 gives 0.311, and 1 + 9 × 0.311 is about 3.8.
    /// </summary>
    public void AdjustScaleNormalised(float adjustValue)
    {
        float adjustedScale = Mathf.Clamp01(GetScaleNormalised() + adjustValue);
        adjustedScale = (float)(m_modelScale_min + (m_modelScale_max - m_modelScale_min) * adjustedScale);
        m_modelScale = new Vector3(adjustedScale, adjustedScale, adjustedScale);

        m_modelScaleMagnitude = m_modelScale.magnitude;
    }

    /// <summary>
    /// Interpolates between the min and max shadow distances; a normalised value of 0.111 with 2
    /// and 40 gives about 6.2. The distance is never shorter than the camera-to-knight distance, so
    /// a knight placed far away still casts shadows.
    /// </summary>
    private void SetShadowDistanceForScale(float normalisedScale)
    {
        float shadowDistance = m_shadowDistance_min + (m_shadowDistance_max - m_shadowDistance_min) * normalisedScale;

        float cameraKnightDistance = Vector3.Distance(m_arCamera.transform.position, m_knightModel.transform.position);

        QualitySettings.shadowDistance = Mathf.Max(shadowDistance, cameraKnightDistance);
    }
    #endregion

    #region AR visibility queries
    /// <summary>
    /// A clipping frame counts as visible. Otherwise the knight is visible when it has been placed
    /// and any transform listed on its visibility marker projects inside the AR camera's viewport.
    /// </summary>
    public bool IsKnightVisible()
    {
        //Check for clipping
        if (m_arCameraProximityClipThisFrame)
        {
            return true;
        }

        //Check for frustum visibility
        if(m_proxyTransformPlaced && m_knightVisibilityReference != null)
        {
            return VisibleFromViewPort(m_knightVisibilityReference.m_transformsToMonitor);
        }
        return false;
    }

    private bool VisibleByCamera(Camera camera, Bounds bounds)
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(m_arCameraStatic);
        return GeometryUtility.TestPlanesAABB(planes, bounds);
    }

    private bool VisibleFromViewPort(List<Transform> transformList)
    {
        if(transformList != null)
        {
            for (int i = 0; i < transformList.Count; i++)
            {
                if (VisibleFromViewPort(transformList[i]))
                {
                    return true;
                }
            }             
        }
        return false;        
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1 on x and y, and z is the depth in front of the camera.
    /// A point such as (0.5, 0.5, 3) passes, while one with z of -2 is behind the camera and fails.
    /// </summary>
    private bool VisibleFromViewPort(Transform testTransform)
    {
        Vector3 viewPointPosition = m_arCameraStatic.WorldToViewportPoint(testTransform.position);
        if (viewPointPosition.z > 0 && viewPointPosition.y >= 0 && viewPointPosition.y <= 1 && viewPointPosition.x >= 0 && viewPointPosition.x <= 1)
        {
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Both the enter and stay callbacks set the flag, so it stays raised for every frame the
    /// sensor overlaps; LateUpdate clears it each frame.
    /// </summary>
    public void OnKnightProximitySensorTriggerEntered()
    {
        m_arCameraProximityClipThisFrame = true;
    }

    public void OnKnightProximitySensorTriggerStay()
    {
        m_arCameraProximityClipThisFrame = true;
    }

    public void OnKnightProximitySensorTriggerExit()
    {
    }

    /// <summary>
    /// True after LateUpdate or EnableRenderers(false) has hidden the renderers, until they are
    /// enabled again.
    /// </summary>
    public bool IsKnightHiddenDueToClipping()
    {
        return !m_renderersEnabled;
    }

    /// <summary>
    /// Reads the marker and renderers from whatever FrontEnd reports as the active knight at call
    /// time. It is called again after each inventory change, so the cached references follow the
    /// current knight, and set to null when no knight exists.
    /// </summary>
    private void GetKnightReferences()
    {
        GameObject knightActive = FrontEnd.GetInstance().GetActivePlayerKnight();
        if (knightActive != null)
        {
            m_knightVisibilityReference = knightActive.GetComponentInChildren<PhotoModeAR_VisibilityMarker>();
            m_knightRenderers = knightActive.GetComponentsInChildren<Renderer>();
        }
        else
        {
            m_knightVisibilityReference = null;
            m_knightRenderers = null;
        }
    }

    public bool GetTouchInteractionThisFrame()
    {
        return m_planeDetector.GetTouchManipulationActive();
    }

    /// <summary>
    /// Does nothing, and leaves m_renderersEnabled unchanged, when no renderers are cached. Null
    /// entries, such as destroyed renderers, are skipped.
    /// </summary>
    private void EnableRenderers(bool value)
    {
        if(m_knightRenderers != null)
        {
            m_renderersEnabled = value;
            for (int r = 0; r < m_knightRenderers.Length; r++)
            {
                if (m_knightRenderers[r] != null)
                {
                    m_knightRenderers[r].enabled = value;
                }
            }
        }
    }

    #region Switching knight layers/particles
    /// <summary>
    /// Applies the layer to the transform and all its descendants. The layer name must exist in the
    /// project's layer settings, since NameToLayer is used unchecked.
    /// </summary>
    private void SetLayerRecursively(Transform trans, string layer)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(layer);

        if (trans.childCount > 0)
        {
            foreach (Transform child in trans)
            {
                SetLayerRecursively(child, layer);
            }
        }
    }

    private void EnableParticleSystemsRecursively(Transform trans, bool enable)
    {
        // Passing true includes inactive children, so particle objects switched off earlier can be
        // found and turned back on. Whole GameObjects are toggled, so other components on those
        // objects are hidden with them.
        ParticleSystem[] particleSysArray = trans.gameObject.GetComponentsInChildren<ParticleSystem>(true);
        if (particleSysArray != null && particleSysArray.Length > 0)
        {
            for (int p = 0; p < particleSysArray.Length; p++)
            {
                particleSysArray[p].gameObject.SetActive(enable);
            }
        }
    }
    #endregion

    public PhotoModeAR_PlaneHitController GetPlaneDetector()
    {
        return m_planeDetector;
    }

    public PhotoModeAR_PlacementReticle GetPlaneDetectorReticle()
    {
        return m_planeDetectorReticle;
    }

    public Camera GetArCamera()
    {
        return m_arCamera;
    }
}
