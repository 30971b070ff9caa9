using UnityEngine;

// Default attack info for things which have custom attacks
// NOTE: for attacks without their own ScriptableObject, turn gameobject off!!!!
public class AttackDef : ScriptableObject
{
  public AttackSource Source;
  public AttackType Type                    = AttackType.Normal;
  public AttackDamageType DamageType    = AttackDamageType.Piercing;

  public ItemSlot PlayerSlot                = ItemSlot.Weapon_Gun;

  public bool Blockable                     = false;
  public AttackHitFlash HitFlash            = AttackHitFlash.NONE;
  public bool MultiLockOn                   = false;
  
  public float Damage                       = 0.0f;
  public float AoEPercentage                = 0.0f;
  public float BlastRadius                  = 0.0f;
  public float FalloffPercentage            = 0.0f;

  public float NPCDamageModifier            = 1.0f;
  public float PlayerDamageScale            = 1.0f;
  
  public void GetAttackInfo(AttackInfo inf, int iLevel = 1)
  {
    inf.Source = Source;
    inf.Type = Type;
    inf.Slot = PlayerSlot;

    inf.Blockable = Blockable;
    // Reset so an AttackInfo reused from an earlier hit does not carry over its blocked state.
    inf.Blocked = false;

    inf.HitFlash = HitFlash;

    inf.Damage = Damage;
    inf.AoEPercentage = AoEPercentage;
    inf.BlastRadius = BlastRadius;
    inf.FalloffPercentage = FalloffPercentage;
    inf.Crit = false;

    inf.DamageType = DamageType;
    inf.Level = iLevel;

    // Only modify player data, not stomp, when level scaling...
    if (Source == AttackSource.Player && Type != AttackType.Stomp)
    {
      CalcRealPlayerDamage(inf);
      // This changes the shared asset's field, not the attack, so every later use of this asset
      // sees 1.
      NPCDamageModifier = 1.0f;
    }
    else
    {
      EnemyLevelScaling temp = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(iLevel);

      // Stomp is NOT granted the damage bonus of Bob's Booting Boots,
      // Unicorn's Revenge, Wrath of Khan and the like unless this calc is
      // moved up as well.
      inf.Damage *= temp.fDamageScale;
    }

  }  

  public void CalcRealPlayerDamage(AttackInfo attackInfo)
  {
    GameDataPlayer data = GameData.GetInstance().GetPlayerData();
    PlayerStats stats = data.GetStats();
    
      // apply player Damage
      if (attackInfo.Slot == ItemSlot.Weapon_Gun)
        {
            // Replaces the asset's Damage with the player's stat for that weapon slot.
            attackInfo.Damage = stats.m_fGunDamage;
        }
        else if (attackInfo.Slot == ItemSlot.Weapon_Cannon)
        {
            attackInfo.Damage = stats.m_fCannonDamage;
            // Lightning cannons keep the asset's blast radius. Other cannons take the stat value,
            // but only when it is above zero.
            if (stats.m_cannonSubtype != ItemSubType.LightningCannon && stats.m_fCannonBlastRadius > 0) //lightning gets it from AOE pattern
            {
                attackInfo.BlastRadius = stats.m_fCannonBlastRadius;
            }
        }
        else if (attackInfo.Slot == ItemSlot.Weapon_Carapace)
        {
            attackInfo.Damage = stats.m_fCarapaceDamage;
        }
        else if (attackInfo.Slot == ItemSlot.Weapon_Melee)
        {
            attackInfo.Damage = stats.m_fMeleeDamage;
        }

        // apply additional damage calculations
        attackInfo.Damage *= Random.Range(0.95f, 1.05f);
        attackInfo.Damage *= stats.m_fBaseDamageScale;

        // CRIT... no crit for melee
        if (attackInfo.Slot != ItemSlot.Weapon_Melee && Random.Range(0.0f, 1.0f) <= stats.m_fCritChance)
        {
          // Crit damage is a bonus fraction: 0.5 gives ×1.5.
          attackInfo.Damage *= 1.0f + stats.m_fCritDamage;
          attackInfo.Crit = true;
        }

        //apply dmg increses from modules
        float f_dmgFx = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.DamageIncrease);
        float f_dmgQuestorisFx = 0;
        f_dmgQuestorisFx = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.QuestorisDamageIncrease);

   
        // The two bonuses add together and apply once, e.g. 0.1 + 0.2 turns 100 damage into 130.
        if (f_dmgFx + f_dmgQuestorisFx > 0)
        {
            //add up modded dmg
          attackInfo.Damage += attackInfo.Damage * (f_dmgFx + f_dmgQuestorisFx);
        }

        // apply depower
        attackInfo.Damage *= PlayerDamageScale; // 1.0 is default = not depowered at all
    }
}
