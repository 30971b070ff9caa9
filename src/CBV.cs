/// <summary>
/// Crafting base values (CoreValues.CrBase): the tables the forge prices, times and grades an
/// item from. Per-quality tables are indexed by ItemQuality, per-level tables by item level - 1.
/// </summary>
public class CBV
{
	/// <summary>
	/// A soft-currency (S) and hard-currency (H) value.
	/// </summary>
	public class SH
	{
		public float S;
		public float H;
	}

	/// <summary>
	/// A cost ramp band: up to Band (the fraction of the gear score still missing) the cost
	/// penalty is Mult.
	/// </summary>
	public class CPen
	{
		public float Band;
		public float Mult;
	}

	/// <summary>Level bonus by number of ingredients.</summary>
	public float[] Mods;

	/// <summary>Cost multiplier by number of ingredients.</summary>
	public float[] CostMods;

	/// <summary>Quality points an ingredient adds, by its quality.</summary>
	public float[] QPs;

	/// <summary>Quality points needed for each quality.</summary>
	public float[] QTs;

	/// <summary>Cost penalty for each quality raised to reach a required gear score.</summary>
	public float QRampPen;

	public CPen[] CPens;

	public float CPenMult;

	/// <summary>Soft cost by level; also the time base for the level.</summary>
	public float[] SCG;

	/// <summary>Hard cost by level.</summary>
	public float[] HCG;

	/// <summary>Cost multipliers by quality.</summary>
	public SH[] QCMs;

	/// <summary>Time multipliers by quality (S).</summary>
	public SH[] QTMs;

	/// <summary>Seconds of crafting per unit of SCG (S).</summary>
	public SH TM;

	/// <summary>Upgrade cost multiplier by the number of upgrades already made.</summary>
	public float[] UM;

	/// <summary>How many times the runner-up stat the top stat must be for a stat bias.</summary>
	public float SB;

	/// <summary>Seconds in one hurry step.</summary>
	public int HCI;

	/// <summary>Hurry cost per second, as a multiple of the craft's hard cost per second.</summary>
	public float HCF;

	/// <summary>Crafts shorter than this many seconds can't be hurried.</summary>
	public int HT;

	/// <summary>Cost ramp bands above this one count as a high cost.</summary>
	public int CBT;
}
