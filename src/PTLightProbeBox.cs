using UnityEngine;

/// <summary>
/// This component generates a grid of light probes and parents them.
/// Make sure you match size and translation/rotation with the box you intend to use for lightprobe blending.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PTLightProbeBox : MonoBehaviour
{
	/// <summary>
	/// Toggles raycast blocking of probes.
	/// Disable this for a faster calculation inside empty grids. 
	/// </summary>
	public bool m_raycast = true; 
	
	/// <summary>
	/// The default distance between neighboring probes in world units. The actual distance may vary due to subdivisioning.
	/// </summary>
	public float m_baseSpacing = 25;
	
	/// <summary>
	/// How many times the algorithm will subdivide cells on average. 
	/// Subdivisions happen in places of high geometric complexity - further subdivisioning will capture more detail about local illumination.
	/// </summary>
	public int m_maxSubdivs = 3;
	
	/// <summary>
	/// Unity serializes this public field by name, so renaming it drops the values already stored
	/// in scenes.
	/// </summary>
	public int m_vcount = 3;
	
	/// <summary>
	/// A threshold for deciding how much subdivisioning is needed. Lower values will product more increased probe density.
	/// </summary>
	public float m_subdivThreshold = 0.25f;
}
