/*
 * Mutable record of one attack: type, source, slot, damage, area-of-effect settings and hit
 * details. Constructors, CopyFrom or other code fill it, and it is then passed to damage helpers
 * such as ArmorDef's.
 */
using UnityEngine;

public class AttackInfo
{
  public static int PlayerAttackTypeCount = 10;

  public AttackDamageType DamageType  = AttackDamageType.Piercing;
  public AttackType Type              = AttackType.Normal;
  public AttackSource Source;
  public int Level;

  public ItemSlot Slot        = ItemSlot.Weapon_Gun;
  public bool Blockable       = false;
  public bool Blocked         = false;
  public AttackHitFlash HitFlash              = AttackHitFlash.NONE;
  public int NPCAttackID;

  public Vector3  HitPos      = Vector3.zero;
  public Vector3  HitNormal   = Vector3.zero;      // Normal to the hitposition from the attacked object
  public Vector3  SourcePos   = Vector3.zero;
  public Vector3  OriginPos   = Vector3.zero;

  /// <summary>
  /// Helpers such as armor resistance and level scaling multiply this in place, so its value
  /// depends on which of them have already run on this object.
  /// </summary>
  public float    Damage      = 0.0f;

  public float AoEPercentage        = 0.0f;
  public float BlastRadius      = 0.0f;
  public float FalloffPercentage    = 0.0f;

  // This could be passed around, but instead is updated each time a direct hit is found.
  public Collider HitCollider;

  public bool Crit = false;

  // Player/NPC stuff
  public string SourceUnitID = string.Empty;
  public FactionType SourceFaction = FactionType.Ork;
  public bool DirectHit = false;

  public AttackInfo()
  {
  }

  /// <summary>
  /// Marks the attack as a direct hit, and the other fields keep their defaults.
  /// </summary>
  public AttackInfo(AttackType t, AttackSource s, float fDamage, string sUnitID = "")
  {
    Type = t;
    Source = s;
    Damage = fDamage;
    this.DirectHit = true;
    SourceUnitID = sUnitID;
  }

  /// <summary>
  /// Copies only some fields. DamageType, Blocked, Crit, OriginPos, NPCAttackID, SourceUnitID,
  /// SourceFaction and DirectHit keep this object's current values.
  /// </summary>
  public void CopyFrom(AttackInfo src)
  {
    Type = src.Type;
    Source = src.Source;
    Slot = src.Slot;
    Blockable = src.Blockable;
    HitFlash = src.HitFlash;
    Damage = src.Damage;
    AoEPercentage = src.AoEPercentage;
    BlastRadius = src.BlastRadius;
    FalloffPercentage = src.FalloffPercentage;
    HitPos = src.HitPos;
    HitNormal = src.HitNormal;
    HitCollider = src.HitCollider;
    SourcePos = src.SourcePos;
    Level = src.Level;
  }
}
