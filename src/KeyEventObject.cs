using UnityEngine;

/// <summary>
/// Scene object that responds to key events; subclasses subscribe its responder in Start.
/// </summary>
public class KeyEventObject : MonoBehaviour
{
	[SerializeField]
	protected KeyEventResponder m_KeyEventResponder;

	/// <summary>
	/// This object's subscription reference, filled in by its first subscription.
	/// </summary>
	protected string m_sRefID = string.Empty;

	protected virtual void Start()
	{
	}
}
