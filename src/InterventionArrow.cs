using UnityEngine;

/// <summary>
/// The arrow a tutorial callout points at its button with.
/// </summary>
public class InterventionArrow : MonoBehaviour
{
	/// <summary>
	/// Places the arrow fOffset units from vCenter in the direction fAngle (degrees, counter-
	/// clockwise from the x axis), turned by that angle, in its parent's space.
	/// </summary>
	public void SetRotationAndOffset(Vector2 vCenter, float fAngle, float fOffset)
	{
		float fRadians = fAngle * Mathf.Deg2Rad;
		Vector2 vDirection = new Vector2(Mathf.Cos(fRadians), Mathf.Sin(fRadians));
		transform.localPosition = vCenter + vDirection * fOffset;
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, fAngle);
	}
}
