/*
 * Wraps one crate's drop tween and cloth animation. DropIt starts the position tween, and
 * IsDropped reports true once the tweener is no longer tweening. Reset stops the tween and puts
 * the cloth back on its idle clip.
 */
using UnityEngine;

public class SupplyDropsCrate : MonoBehaviour
{
	[SerializeField]
	private int m_id = 0;
	[SerializeField]
	private PTPositionTweener m_positionTweener = null;
	[SerializeField]
	private Animation m_clothAnim = null;

	public void Reset()
	{
		m_positionTweener.StopTweening();
		SetClothIdle();
	}

	public void PlayClothAnimation()
	{
		m_clothAnim.Play("Crate_Cloth_Anim");
	}
	public bool IsPlayingClothAnimation()
	{
		// Unity's isPlaying is true for any clip on the component, so the idle clip from
		// SetClothIdle also counts.
		return m_clothAnim.isPlaying;
	}
	public void SetClothIdle()
	{
		m_clothAnim.Play("Crate_Cloth_Anim_Idle");
	}
	public void DropIt()
	{
		m_positionTweener.StartTweening();
	}
	public int ID
	{
		get{return m_id;}
	}
	public bool IsDropped()
	{
		return !m_positionTweener.IsTweening();
	}
	public PTPositionTweener GetPositionTweener()
	{
		return m_positionTweener;
	}
}
