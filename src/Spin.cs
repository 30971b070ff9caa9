/*
 * Drives the rotation through the Rigidbody in FixedUpdate when one exists, and through the
 * Transform in Update otherwise, so physics bodies are not moved directly.
 */
using UnityEngine;

/// <summary>
/// Very basic script that continuously rotates the attached game object.
/// </summary>

[AddComponentMenu("NGUI/Examples/Spin")]
public class Spin : MonoBehaviour
{
	private Rigidbody mRb;
	private Transform mTrans;
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

	void Start () 
    {
		mTrans = transform;
		mRb = transform.GetComponent<Rigidbody>();
	}

	void Update () 
    {
		if (mRb == null) ApplyDelta(Time.deltaTime);
	}

	void FixedUpdate () 
    {
		if (mRb != null) ApplyDelta(Time.deltaTime);
	}

	public void ApplyDelta(float delta)
    {
		// Turns revolutions into degrees: 0.1 per second over a 0.02 second step gives 0.72
		// degrees.
		delta *= 360f;
		Quaternion offset = Quaternion.Euler(rotationsPerSecond * delta);

		if (mRb == null)
        {
			mTrans.rotation = mTrans.rotation * offset;
		}
        else
        {
			// MoveRotation has physics carry the body to the new rotation instead of setting its
			// transform.
			mRb.MoveRotation(mRb.rotation *	offset);
		}
	}
}
