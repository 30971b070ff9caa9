using System;

public enum AttackType
{
    // Player
    Stubber,
    MeltaGun,
    ThermalCannon,
    BattleCannon,
    GatlingCannon,
    RocketLauncher,
    MissileLauncher,
    AutoCannon,
    Chainsword,
    PowerFist,
    // Ground
    GroundTroops,
    GroundHeavy,
    APC,
    // Cars
    TankLight,
    TankHeavy,
    // Aerial
    Aerial,
    // Large Enemy
    Large,
    LargeBoss,
    // Environment
    VehicleExplosion,
    Stomp,
    LightningCannon,
    Graviton,
    // Delivery: Normal is the default; Instant hits at once (shown as rapid-fire damage text)
    Normal,
    Instant,
    /// <summary>
    /// Keep last: with implicit values from zero, Count equals the number of attack types above it.
    /// </summary>
    Count
}

public enum AttackSource
{
    Player,
    Enemy,
    Environment,
    NPCKnight,
    NPCSporebomb,
    // No source: the player takes no damage from it
    Null
}
