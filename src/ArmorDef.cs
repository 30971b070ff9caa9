/*
 * Armor asset holding base HP and a 22-entry table of damage multipliers, indexed by attack type.
 * Static helpers scale an attack by the target's multiplier, compute rounded starting HP and count
 * the hits needed to kill.
 */
using UnityEngine;

public class ArmorDef : ScriptableObject
{
  public bool IsPlayer;
  public float BaseHP = 100.0f;
  public float[] Resistances = new float[22];
  public string UnitTypeUID = "Default";

  public static void ApplyResistances(AttackInfo incomingAttack, AttackableObject obj)
  {
    if (obj.Armor)
    {
      int iAtkType = (int)incomingAttack.Type;
      float fCurResistance = 1.0f;
      // Types past the end of the table keep a multiplier of 1.
      if (iAtkType < obj.Armor.Resistances.Length)
      {
        fCurResistance = obj.Armor.Resistances[iAtkType];
      }
      incomingAttack.Damage *= fCurResistance;
    }
  }

  public static float ReturnResistance(AttackInfo incomingAttack, AttackableObject obj)
  {
    
    if (obj.Armor)
    {
      int iAtkType = (int)incomingAttack.Type;
      float fCurResistance = 1.0f;
      if (iAtkType < obj.Armor.Resistances.Length)
      {
        fCurResistance = obj.Armor.Resistances[iAtkType];
      }
      return fCurResistance;
    } 

    return 1.0f;
  }

  // Return the HP
  public static float CalcInitialHP(AttackableObject obj)
  {
    float fRet = 1.0f;
    if (obj.Armor)
    {
      // Players ignore the asset's BaseHP and use the levelling player base HP times the stat HP
      // scale.
      if ((obj as Player) != null)
      {
        float fBaseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();
        fRet = fBaseHP * GameData.GetInstance().GetPlayerData().GetStats().m_fHPScale;
      }
      else
      {
        // LEVEL ENEMY: get base and scaled HP returned for level scaling
        float fBaseHP = obj.Armor.BaseHP;
        fRet = fBaseHP * GameData.GetInstance().GetLevellingData().GetEnemyScalingData(obj.GetLevel()).fHPScale;
      }

      // necessary else ethereal warp gate and anything else with fractional hp wrecks the game
      fRet = Mathf.Round(fRet);
    }
    return fRet;
  }

  /// <summary>
  /// This also changes the caller's Damage, because resistance is applied to incomingAttack itself.
  /// Example: 250 HP against 100 damage at 0.5 gives ceil(250/50) = 5.
  /// </summary>
  public static int GetMaxLockOns(AttackableObject obj, AttackInfo incomingAttack)
  {
    ApplyResistances(incomingAttack,obj);
    return Mathf.CeilToInt(obj.GetHP() / incomingAttack.Damage);
  }

  public bool ValidateResistances()
  {
    int iOriginalSize = 0;
    if (Resistances != null)
    {
      iOriginalSize = Resistances.Length;
    }

    // A null table counts as size 0. Short tables are padded with 0, which cancels that type's
    // damage, and long ones are cut to 22.
    if (iOriginalSize != 22)
    {
      float[] tempResistances = new float[22];
      for (int i = 0; i < tempResistances.Length; i++)
      {
        if (i < iOriginalSize)
        {
          tempResistances[i] = Resistances[i];
        }
        else
        {
          tempResistances[i] = 0.0f;
        }
      }
      Resistances = tempResistances;
      return true;
    }
    return false;
  }
}
