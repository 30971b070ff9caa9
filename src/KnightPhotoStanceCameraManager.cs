using UnityEngine;

/// <summary>
/// Aims the photo mode's zoomed camera for each of the knight's stances: it moves the zoomed
/// camera's position and pivot to the ones placed for the stance, smoothly or at once.
/// </summary>
public class KnightPhotoStanceCameraManager : MonoBehaviour
{
	/// <summary>
	/// The zoomed camera position and pivot that the front end's photo camera follows.
	/// </summary>
	[SerializeField]
	private Transform m_zoomedTransform;

	[SerializeField]
	private Transform m_zoomedPivot;

	/// <summary>
	/// Per stance, by stance index; a stance without an entry keeps the current aim.
	/// </summary>
	[SerializeField]
	private Transform[] m_stanceTransforms;

	[SerializeField]
	private Transform[] m_stancePivots;

	[SerializeField]
	private float m_moveRate = 3.0f;

	private static KnightPhotoStanceCameraManager s_instance = null;

	private Transform m_targetTransform = null;
	private Transform m_targetPivot = null;

	public static KnightPhotoStanceCameraManager GetInstance()
	{
		return s_instance;
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public void SetStance(int stance, bool instant)
	{
		if (stance < 0 || stance >= m_stanceTransforms.Length || stance >= m_stancePivots.Length)
		{
			return;
		}

		m_targetTransform = m_stanceTransforms[stance];
		m_targetPivot = m_stancePivots[stance];
		if (instant)
		{
			MoveTowardsTarget(1.0f);
		}
	}

	private void Update()
	{
		MoveTowardsTarget(Mathf.Clamp01(m_moveRate * RealTime.deltaTime));
	}

	private void MoveTowardsTarget(float fraction)
	{
		if (m_targetTransform == null || m_targetPivot == null)
		{
			return;
		}

		m_zoomedTransform.position = Vector3.Lerp(m_zoomedTransform.position, m_targetTransform.position, fraction);
		m_zoomedTransform.rotation = Quaternion.Slerp(m_zoomedTransform.rotation, m_targetTransform.rotation, fraction);
		m_zoomedPivot.position = Vector3.Lerp(m_zoomedPivot.position, m_targetPivot.position, fraction);
	}
}
