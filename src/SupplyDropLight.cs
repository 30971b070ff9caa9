/*
 * Switches a light between two serialized local rotations. Each RotateLight call flips the flag,
 * which starts at its Inspector value, and applies the matching angle.
 */
using UnityEngine;

public class SupplyDropLight : MonoBehaviour {
	[SerializeField]
	private GameObject m_light = null;
	[SerializeField]
	private bool m_isRotated = false;
	[SerializeField]
	private Vector3 m_eulerAngleWhenNotRotated;
	[SerializeField]
	private Vector3 m_eulerAngleWhenRotated;
	public bool IsRotated()
	{
		return m_isRotated;
	}
	public void RotateLight()
	{
		m_isRotated = !m_isRotated;
		m_light.transform.localEulerAngles = m_isRotated ? m_eulerAngleWhenRotated : m_eulerAngleWhenNotRotated;
	}
}
