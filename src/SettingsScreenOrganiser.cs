using System.Collections.Generic;
using UnityEngine;

public class SettingsScreenOrganiser : MonoBehaviour
{
  #region Vars
  public Transform LeftColumn;
  public Transform RightColumn;
  public bool UseAndroidBehaviourOnWin10;
  public List<Transform> MoveToLeftOnAndroid = new List<Transform>();
  public List<Transform> MoveToRightOnAndroid = new List<Transform>();
  public List<Transform> ShowOnlyOnAndroid = new List<Transform>();
  #endregion

  #region Initialisation

  private void Awake()
  {
    bool useAndroidBehaviour = false;
  #if UNITY_ANDROID
    useAndroidBehaviour = true;
  #elif UNITY_WINRT_10_0
    useAndroidBehaviour = UseAndroidBehaviourOnWin10;
  #endif

    foreach (Transform trans in ShowOnlyOnAndroid)
    {
      if (useAndroidBehaviour)
        trans.gameObject.SetActive(true);
      else
        trans.gameObject.SetActive(false);
    }

    if (useAndroidBehaviour)
    {
      foreach (Transform trans in MoveToLeftOnAndroid)
      {
        trans.SetParent(LeftColumn, false);
        trans.SetAsLastSibling();
      }
    }

    if (useAndroidBehaviour)
    {
      foreach (Transform trans in MoveToRightOnAndroid)
      {
        trans.SetParent(RightColumn, false);
        trans.SetAsLastSibling();
      }
    }
  }

  #endregion
}
