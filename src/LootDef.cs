using UnityEngine;

public class LootDef : ScriptableObject
{       
	public float[] ItemQualityDropRates;            // > Also known as Drop chance. This determines if any items at all will drop.
	public AnimationCurve[] ItemQualityCurves;      // > This is the distribution at which the item qualities will be dropped.                                                    
	public float LootTableDropChance = 100.0f;		// > Determines the loot table distribution chance.

	/// <summary>
	/// Whenever the curve array is null or not exactly five long, both arrays are replaced: five
	/// flat zero curves over 0..1 and five zero drop rates, so any old values are lost.
	/// </summary>
	public void Validate()
	{
		int numItemQualities = 5;

		if (ItemQualityCurves == null || ItemQualityCurves.Length != numItemQualities)
		{
			// Set up for the new controls
			AnimationCurve[] new_curves = new AnimationCurve[numItemQualities];
			for (int i = 0; i < numItemQualities; i++)
			{
				new_curves[i] = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
			}

			ItemQualityCurves = new_curves;
			ItemQualityDropRates = new float[numItemQualities];
		}
	}
}
