using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class deals with the interaction between the Graphics Options UI and the game itself.
/// </summary>
public class PerformanceSettingsUI : MonoBehaviour {

  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  Unity inspector variables:
  ///////////////////////////////////////////////////////////////////////////////////////////////////

  [SerializeField]  private PTUIScreenButton    Btn_reduceQualityLevel;      // Scroll quality level down button
  [SerializeField]  private PTUIScreenButton    Btn_increaseQualityLevel;    // Scroll quality level up button
  [SerializeField]  private DrateLinMeshPro       Txt_QualityLevel;            // Current quality level indicator

  [SerializeField]  private PTUIScreenButton    Btn_reduceResolution;        // Scroll resolution down button
  [SerializeField]  private PTUIScreenButton    Btn_increaseResolution;      // Scroll resolution up button
  [SerializeField]  private DrateLinMeshPro       Txt_Resolution;              // Current resolution indicator

  [SerializeField]  private PTUIScreenButton    Btn_reduceFPSCap;            // Scroll framerate cap down button
  [SerializeField]  private PTUIScreenButton    Btn_increaseFPSCap;          // Scroll framerate cap up button
  [SerializeField]  private DrateLinMeshPro       Txt_FPSCap;                  // Current framerate cap indicator
  
  [SerializeField]  private GameObject          WarningText;                 // Warning text
  
  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  Instance variables:
  ///////////////////////////////////////////////////////////////////////////////////////////////////
  private int m_fadeInDelay;

  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  Setup methods:
  ///////////////////////////////////////////////////////////////////////////////////////////////////

  private void Awake()
  {
    // Add method to all buttons:
    Btn_reduceQualityLevel.onClick.AddListener(UI_PlayerPressReduceQuality);
    Btn_increaseQualityLevel.onClick.AddListener(UI_PlayerPressIncreaseQuality);

    Btn_reduceResolution.onClick.AddListener(UI_PlayerPressReduceResolution);
    Btn_increaseResolution.onClick.AddListener(UI_PlayerPressIncreaseResolution);

    Btn_reduceFPSCap.onClick.AddListener(UI_PlayerPressReduceFPSCap);
    Btn_increaseFPSCap.onClick.AddListener(UI_PlayerPressIncreaseFPSCap);

    // The warning stays hidden until UpdateText decides from the current levels.
    WarningText.gameObject.SetActive(false);
  }

  /// <summary>
  /// m_fadeInDelay counts frames, not seconds. When it is set to 4, the fade back in starts on the
  /// fourth Update after that. At zero or below, Update does nothing.
  /// </summary>
  private void Update()
  {
    if (m_fadeInDelay > 0)
    {
      m_fadeInDelay -= 1;
      if (m_fadeInDelay <= 0)
      {
        // Start fading back to normal
        Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.Default, 4f);
      }
    }
  }

  /// <summary>
  /// Refreshes the labels each time the panel is shown, so they match PerformanceManager's current
  /// and auto levels.
  /// </summary>
  private void OnEnable()
  {
    UpdateText();
  }

  private void OnDestroy()
  {
    // Removes exactly the listeners added in Awake; keep both lists in step when adding buttons.
    Btn_reduceQualityLevel.onClick.RemoveListener(UI_PlayerPressReduceQuality);
    Btn_increaseQualityLevel.onClick.RemoveListener(UI_PlayerPressIncreaseQuality);

    Btn_reduceResolution.onClick.RemoveListener(UI_PlayerPressReduceResolution);
    Btn_increaseResolution.onClick.RemoveListener(UI_PlayerPressIncreaseResolution);

    Btn_reduceFPSCap.onClick.RemoveListener(UI_PlayerPressReduceFPSCap);
    Btn_increaseFPSCap.onClick.RemoveListener(UI_PlayerPressIncreaseFPSCap);
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  Button response methods:
  ///////////////////////////////////////////////////////////////////////////////////////////////////

  private void UI_PlayerPressReduceQuality()
  {
    IncrementQuality(-1);
  }

  private void UI_PlayerPressIncreaseQuality()
  {
    IncrementQuality(+1);
  }

  private void UI_PlayerPressReduceResolution()
  {
    IncrementResolution(-1);
  }

  private void UI_PlayerPressIncreaseResolution()
  {
    IncrementResolution(+1);
  }

  private void UI_PlayerPressReduceFPSCap()
  {
    IncrementFPSCap(-1);
  }

  private void UI_PlayerPressIncreaseFPSCap()
  {
    IncrementFPSCap(+1);
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  UI update methods:
  ///////////////////////////////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// Increments the local quality level variable and, if valid, updates graphics options screen text and changes
  /// the quality level.
  /// </summary>
  /// <param name="delta">Change value.</param>
  private void IncrementQuality(int delta)
  {
    // Stepping past either end gives a value that IsDefined rejects, so the press does nothing.
    // Stepping by one only reaches every level if the enum values have no gaps.
    int newLevel = (int)PerformanceManager.UserQualityLevel + delta;

    // Is it a valid level?
    if (System.Enum.IsDefined(typeof(EUserVisualQualityLevels), newLevel))
    {
      PerformanceManager.UserQualityLevel = (EUserVisualQualityLevels)newLevel;
      // Store the level before applying, and apply before UpdateText, so the labels and warning
      // read the settings now in force.
      PerformanceManager.ApplyPerformanceSettings();

      UpdateText();
    }
  }

  /// <summary>
  /// Increments the local resolution variable and, if valid, updates graphics options screen text and changes
  /// the resolution.
  /// </summary>
  /// <param name="delta">Change value.</param>
  private void IncrementResolution(int delta)
  {
    int newResolution = (int)PerformanceManager.UserResolutionLevel + delta;

    // Is it a valid resolution?
    if (System.Enum.IsDefined(typeof(EUserResolutionLevels), newResolution))
    {
      PerformanceManager.UserResolutionLevel = (EUserResolutionLevels)newResolution;
      PerformanceManager.ApplyPerformanceSettings();

      UpdateText();

      // Fade the screen to black and back in to remove potential black bars.
      Global.ForceToFadedOut(ScreenFades.Style.Default);
      // The screen stays forced dark for four frames while the new resolution takes effect, then
      // Update starts the fade in. Pressing again within those frames restarts the count at 4.
      m_fadeInDelay = 4;
    }
  }

  /// <summary>
  /// Toggles the fps cap option and, if valid, updates graphics options screen text and changes
  /// the fps.
  /// </summary>
  /// <param name="delta">Change value.</param>
  private void IncrementFPSCap(int delta)
  {
    // The value really doesn't matter since we just toggle it, we should probably have an actual toggle!
    bool newFPSCap = !PerformanceManager.UserLimitTo30FPS;

    // Apply FPS
    PerformanceManager.UserLimitTo30FPS = newFPSCap;
    PerformanceManager.ApplyPerformanceSettings();

    UpdateText();
  }

  /// <summary>
  /// Updates the on screen text with the current quality, resolution and framerate values.
  /// Also shows the warning text when a setting is above its automatic level.
  /// </summary>
  private void UpdateText()
  {
    // The auto suffix is shown only when the user level equals the auto level. The warning below
    // compares the enums' underlying integers, so a higher value must mean a heavier setting.
    bool qualityIsAuto = PerformanceManager.UserQualityLevel == PerformanceManager.AutoQualityLevel;
    Txt_QualityLevel.text = GetVisualQualityString(PerformanceManager.UserQualityLevel, qualityIsAuto);

    bool resolutionIsAuto = PerformanceManager.UserResolutionLevel == PerformanceManager.AutoResolutionLevel;
    Txt_Resolution.text = GetResolutionString(PerformanceManager.UserResolutionLevel, resolutionIsAuto);

    Txt_FPSCap.text = GetFPSCapString();
    
    // show warning if any setting is set higher than the auto level
    bool showWarning = (PerformanceManager.UserQualityLevel > PerformanceManager.AutoQualityLevel) || 
                       (PerformanceManager.UserResolutionLevel > PerformanceManager.AutoResolutionLevel);
    WarningText.SetActive(showWarning);
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////////
  //  Localisation methods:
  ///////////////////////////////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// Converts current resolution user level to a localised string.
  /// </summary>
  /// <returns></returns>
  private string GetResolutionString(EUserResolutionLevels resLevel, bool isAuto)
  {
    // The text key comes from the enum member name in upper case, so a member named Medium looks
    // up STR_RESOLUTION_MEDIUM. Renaming a member needs a matching text key.
    string stringID = "STR_RESOLUTION_" + resLevel.ToString().ToUpper();
    string value = GameText.Get(stringID, false);

    return value + (isAuto ? GetAutoSuffix() : string.Empty);
  }
  
  /// <summary>
  /// Converts current visual quality user level to a localised string.
  /// </summary>
  /// <returns></returns>
  private string GetVisualQualityString(EUserVisualQualityLevels resLevel, bool isAuto)
  {
    string stringID = "STR_QUALITY_" + resLevel.ToString().ToUpper();
    string value = GameText.Get(stringID, false);

    return value + (isAuto ? GetAutoSuffix() : string.Empty);
  }

  /// <summary>
  /// Returns the text string to append to a setting slider to say that it's been automatically set.
  /// </summary>
  /// <returns>String with xml colour tags attached.</returns>
  private string GetAutoSuffix()
  {
    // The TextMesh Pro colour tag is never closed, so everything after it, including the leading
    // space, takes that colour. Keep the suffix at the end of the string.
    return "<#77ddff> " + GameText.Get("STR_PERFORMANCE_AUTO_SUFFIX", false);
  }

  /// <summary>
  /// Converts current framerate user level to a localised string.
  /// </summary>
  /// <returns></returns>
  private string GetFPSCapString()
  {
    // Both branches share the STR_FRAMERATECAP_1 label; only the value text after it changes.
    return PerformanceManager.UserLimitTo30FPS ?
        string.Format("{0} {1}", GameText.Get("STR_FRAMERATECAP_1", false), GameText.Get("STR_FRAMERATECAP_30", false)):
        string.Format("{0} {1}", GameText.Get("STR_FRAMERATECAP_1", false), GameText.Get("STR_FRAMERATECAP_NOLIMIT", false));
  }
  
}
