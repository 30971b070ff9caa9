using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3D crate opened on the salvage screen: one look per CrateModelType (its variation), an
/// opening that runs over m_openDuration seconds of real time at the screen's speed, and an icon
/// of the wargear inside.
/// </summary>
public class AnimatedCrate : MonoBehaviour
{
	[SerializeField]
	private AnimatedCrateVariation[] m_variations;
	[SerializeField]
	private Image m_contentsIcon;
	[SerializeField]
	private float m_openDuration = 1.5f;

	private AnimatedCrateVariation m_variation;
	private float m_speedScale = 1.0f;
	private float m_openingProgress = 0.0f;
	private bool m_opening = false;

	public void Init(CrateModelType type)
	{
		m_variation = null;
		foreach (AnimatedCrateVariation variation in m_variations)
		{
			if (variation.m_type == type)
			{
				m_variation = variation;
				variation.EnableDecor();
			}
		}
		m_openingProgress = 0.0f;
		m_opening = false;
	}

	public void SetSpeedScale(float speedScale)
	{
		m_speedScale = speedScale;
	}

	public void Play()
	{
		m_opening = true;
		m_openingProgress = 0.0f;
		if (m_variation != null)
		{
			Animation anim = GetComponent<Animation>();
			if (anim != null)
			{
				anim.Play(m_variation.m_animName);
			}
			PTAudio.GetInstance().Play2D(m_variation.m_openingSoundID);
			m_variation.StartParticles();
		}
	}

	/// <summary>
	/// 0 before the opening, 1 once it has finished.
	/// </summary>
	public float GetOpeningProgress()
	{
		return m_openingProgress;
	}

	public void SetContentsWargear(InventoryItem item)
	{
		m_contentsIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(item.GetSubType(), false);
		m_contentsIcon.enabled = true;
	}

	/// <summary>
	/// Rewards are shown by the salvage screen's reward view, so the crate shows no icon for them.
	/// </summary>
	public void SetContentsReward(RewardInstance reward)
	{
		m_contentsIcon.enabled = false;
	}

	private void Update()
	{
		if (!m_opening)
		{
			return;
		}

		m_openingProgress = Mathf.Min(1.0f, m_openingProgress + RealTime.deltaTime * m_speedScale / m_openDuration);
		if (m_variation != null)
		{
			m_variation.UpdateParticles();
		}
		if (m_openingProgress >= 1.0f)
		{
			m_opening = false;
		}
	}
}
