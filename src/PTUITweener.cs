using UnityEngine;

/// <summary>
/// The tween surface that UI screens drive without knowing which tweener a prefab holds.
/// </summary>
public abstract class PTUITweener : MonoBehaviour
{
	public abstract void Play(bool bForward = true);

	/// <summary>
	/// With glide the tween plays on from its current value, as Play does; without, it first goes
	/// back to the end it plays away from.
	/// </summary>
	public void Play(bool glide, bool bForward = true)
	{
		if (!glide)
		{
			if (bForward) Reset(); else Skip();
		}
		Play(bForward);
	}

	public abstract void Skip();
	public abstract void Reset();
	public abstract bool IsTweening();
	public abstract float GetRate();
	public abstract float GetTweenValue();
}
