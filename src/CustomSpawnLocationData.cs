using UnityEngine;

/// <summary>
/// The seats of a vehicle that units are spawned into, in the vehicle's local space, with the
/// random depth range a unit is placed at and the armour buff the seated units get.
/// </summary>
public class CustomSpawnLocationData : MonoBehaviour
{
	public Vector3[] SpawnLocations = new Vector3[0];

	public float VehicleUnitArmorBuff = 2.0f;

	[SerializeField]
	private float m_fZOffsetMin = 0.0f;
	[SerializeField]
	private float m_fZOffsetMax = 0.0f;

	public int iSpawnPoints
	{
		get { return SpawnLocations.Length; }
	}

	public float GetZOffsetMin()
	{
		return m_fZOffsetMin;
	}

	public float GetZOffsetMax()
	{
		return m_fZOffsetMax;
	}

	public Vector3 GetWorldPositionOfSpawnLocation(int iIndex)
	{
		return transform.TransformPoint(SpawnLocations[iIndex]);
	}
}
