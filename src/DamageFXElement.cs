using UnityEngine;

/// <summary>
/// A damage effect (smoke, sparks, fire) shown while its owner's health is below HealthThreshold,
/// a fraction of its initial health.
/// </summary>
public class DamageFXElement : MonoBehaviour
{
	public float HealthThreshold = 0.5f;
}
