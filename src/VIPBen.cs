using UnityEngine;

/// <summary>
/// The benefits of one VIP level (CoreValues.VIPBens, indexed by VIP level). Multipliers are 1 for
/// no bonus.
/// </summary>
public class VIPBen
{
	/// <summary>VIP tokens needed to reach this level.</summary>
	public int UnlockAt;

	public Color Colour;

	/// <summary>Loot drop quality multiplier.</summary>
	public float LDQ;

	/// <summary>Currency reward multiplier.</summary>
	public float CuRe;

	/// <summary>Repair rate multiplier.</summary>
	public float RR;

	/// <summary>Crafting speed multiplier.</summary>
	public float CrSp;

	/// <summary>Extra patrols.</summary>
	public int PInc;

	/// <summary>Patrol recharge speed multiplier.</summary>
	public float PReg;

	public bool LoyaltyCrates;
}
