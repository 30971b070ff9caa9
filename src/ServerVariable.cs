using System;
using UnityEngine;

/// <summary>
/// Super simple variable that can be synced with the server... for feature trial rollouts
/// </summary>
public class ServerVariable
{
  public enum SaveDestination { SaveData, PlayerPrefs };

  protected string m_uniqueID = null;
  protected string m_currentValue = null;
  private SaveDestination m_saveDestination = SaveDestination.SaveData;

  public ServerVariable(string uniqueID, object defaultValue, SaveDestination destination = SaveDestination.SaveData)
  {
    m_uniqueID = uniqueID;
    // defaultValue must be non-null, because ToString is called on it here.
    m_currentValue = defaultValue.ToString();

    m_saveDestination = destination;

    switch (m_saveDestination)
    {
      case SaveDestination.SaveData:
        // Values saved to save data keep their default until GameData calls OnLoad.
        GameData.GetInstance().RegisterSaveGameHandlers(OnLoad, OnSave); //load will happen post fb login
        break;
      case SaveDestination.PlayerPrefs:
        // PlayerPrefs values are read straight away in the constructor.
        OnLoadPlayerPrefs();  //no fb login needed for these saves
        break;
    }
  }


  //Has this been activated at some point?
  public bool HasBeenActivated { get; protected set; }
  public string CurrentValue { get { return m_currentValue; } }


  #region Useful utilities

  /// <summary>
  /// Utility function to request the server variable value converted to a type
  /// </summary>
  public bool GetValueAsType<T>(ref T convertedValue)
  {
    if (typeof(T) == typeof(String))
    {
      convertedValue = (T)(object)m_currentValue;
      return true;
    }
    if (typeof(T) == typeof(bool))
    {
      // Convert.ChangeType throws on values other than "true" or "false" (any case) rather than
      // returning false.
      convertedValue = (T)System.Convert.ChangeType(m_currentValue, typeof(T));
      return true;
    }
    if (typeof(T) == typeof(int)) //good for converting levels or to test win/loss feature trial
    {
      int parsedInt = 0;
      if (int.TryParse(m_currentValue, out parsedInt))
      {
        convertedValue = (T)(object)parsedInt;
        return true;
      }
    }
    else if (typeof(T).IsEnum)
    {
      // IsDefined is case-sensitive while Enum.Parse is not, so the value must match the enum name
      // exactly.
      if (Enum.IsDefined(typeof(T), m_currentValue))
      {
        convertedValue = (T)Enum.Parse(typeof(T), m_currentValue, true);
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Utility function to force value to a given obj
  /// </summary>
  public void SetValueFromObject(object obj)
  {
    SetValueFromString(Convert.ToString(obj));
  }

  /// <summary>
  /// Utility function to force value to a given string
  /// </summary>
  public void SetValueFromString(string stringValue)
  {
    m_currentValue = stringValue;
    HasBeenActivated = true;
    if (m_saveDestination == SaveDestination.PlayerPrefs)
    {
      // Only PlayerPrefs values are written here; save-data values wait for the next game save.
      OnSavePlayerPrefs();
    }
  }

  #endregion

  #region Save I/O

  /// <summary>
  /// Key prefix, e.g. id "Foo" gives "ABVars.Foo.Active" and "ABVars.Foo.Value".
  /// </summary>
  protected string SaveID_Prefix { get { return string.Format("ABVars.{0}.", m_uniqueID); } }
  protected string SaveID_Activated { get { return SaveID_Prefix + "Active"; } }
  protected string SaveID_Value { get { return SaveID_Prefix + "Value"; } }


  /// <summary>
  /// Handles loading the variable from the save data
  /// </summary>
  public virtual void OnLoad(RenleRen kvs)
  {
    if (kvs.GetBool(SaveID_Activated, false))
    {
      HasBeenActivated = true;
      m_currentValue = kvs.GetString(SaveID_Value, string.Empty);
    }
    else
    {
      HasBeenActivated = false;
    }
  }


  /// <summary>
  /// Handles saving the variable to the save data
  /// </summary>
  public virtual void OnSave(RenleRen kvs)
  {
    kvs.SetBool(SaveID_Activated, HasBeenActivated);
    if (HasBeenActivated)
    {
      kvs.SetString(SaveID_Value, m_currentValue.ToString());
    }
    else
    {
      kvs.Remove(SaveID_Value);
    }
  }


  //Load the serverVariable from PlayerPrefs (doesn't require FB login)
  private void OnLoadPlayerPrefs()
  {
    //Same code as file read
    if (PlayerPrefs.HasKey(SaveID_Activated) && PlayerPrefs.GetInt(SaveID_Activated) != 0)
    {
      HasBeenActivated = true;
      m_currentValue = PlayerPrefs.GetString(SaveID_Value, string.Empty);
    }
    else
    {
      HasBeenActivated = false;
    }
  }

  public virtual string DEBUG_GetName()
  {
    return m_uniqueID;
  }

  //Save the serverVariable to PlayerPrefs (doesn't require FB login)
  private void OnSavePlayerPrefs()
  {
    //Same code as file write
    PlayerPrefs.SetInt(SaveID_Activated, HasBeenActivated ? 1 : 0);
    if (HasBeenActivated)
    {
      PlayerPrefs.SetString(SaveID_Value, m_currentValue.ToString());
    }
    else
    {
      PlayerPrefs.DeleteKey(SaveID_Value);
    }
  }

  #endregion
}
