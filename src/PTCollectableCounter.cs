using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many tokens of a collection campaign have been collected, as "collected/total".
/// Pressing it calls the handler given to Setup with the campaign reference.
/// </summary>
public class PTCollectableCounter : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_countText;

	[SerializeField]
	private Button m_button;

	private string m_campaignReference = string.Empty;
	private Action<string> m_onPressed = null;

	public void Setup(string campaignReference, Action<string> onPressed = null)
	{
		m_campaignReference = campaignReference;
		m_onPressed = onPressed;
		m_button.onClick.RemoveListener(OnPressed);
		m_button.onClick.AddListener(OnPressed);
		Refresh();
	}

	public void Refresh()
	{
		PTCollectableCampaign campaign = PTCollectablesManager.Instance.GetCollectionCampaign(m_campaignReference);
		m_countText.text = (campaign != null) ? string.Format("{0}/{1}", campaign.CurrentCollected, campaign.TotalCollectables) : string.Empty;
	}

	public void SetActive(bool bActive)
	{
		gameObject.SetActive(bActive);
	}

	private void OnPressed()
	{
		if (m_onPressed != null)
		{
			m_onPressed(m_campaignReference);
		}
	}
}
