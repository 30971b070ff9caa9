/*
 * Fills a reward dialog with a reason line, an optional image, extra text lines and at most three
 * reward previews. Setup writes the texts first, then passes the reward list and seed to
 * SetupRewardPreviewList, which shows one view per reward and hides the spare views. Extra strings
 * fill the regular fields first and then overflow into the special fields. With font checking on,
 * only the first string is placed, in whichever of the two first fields can draw it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ServerRewardSubDialogPanel : MonoBehaviour
{
	private const int c_maxRewardViewObjectsInLayout = 3;

	[SerializeField]
	private DrateLinMeshPro m_RewardReasonDesc;

	[SerializeField]
	private DrateLinMeshPro[] m_ExtraStrings;

	[SerializeField]
	private Text[] m_ExtraSpecialStrings;

	[SerializeField]
	private UIRewardView[] m_rewardPreviewObjs;

	[SerializeField]
	private Image m_image;

	public void Setup(List<RewardInstance> rewardInstanceList, string rewardReasonText, List<string> extraStrings, Sprite imgSprite, uint? itemGenSeed = null, bool checkCharsAreInFont = false)
	{
		m_RewardReasonDesc.text = rewardReasonText;

		if(null != m_image)
		{
			m_image.sprite = imgSprite;
		}

		// Extra strings are skipped entirely when null or when they outnumber both field arrays
		// together: 5 strings against 3 regular and 1 special fields are dropped, while a fourth
		// string would go to special field 0.
		if (extraStrings != null && extraStrings.Count <= m_ExtraStrings.Length + m_ExtraSpecialStrings.Length)
		{
			if(checkCharsAreInFont && extraStrings.Count > 0)
			{
				if(AreCharactersInFont(m_ExtraStrings[0].font, extraStrings[0]))
				{
					m_ExtraStrings[0].text = extraStrings[0];
					m_ExtraStrings[0].gameObject.SetActive(true);
					m_ExtraSpecialStrings[0].gameObject.SetActive(false);
				}
				else
				{
					m_ExtraSpecialStrings[0].text = extraStrings[0];
					m_ExtraSpecialStrings[0].gameObject.SetActive(true);
					m_ExtraStrings[0].gameObject.SetActive(false);
				}
			}
			else
			{
				for (int i = 0; i < extraStrings.Count; i++)
				{
					if (i < m_ExtraStrings.Length)
					{
						m_ExtraStrings[i].text = extraStrings[i];
					}
					else
					{
						int newI = i - m_ExtraStrings.Length;
						if(newI >= 0 && newI < m_ExtraSpecialStrings.Length)
						{
							m_ExtraSpecialStrings[newI].text = extraStrings[i];
						}
					}
				}
			}
		}

		SetupRewardPreviewList(rewardInstanceList, itemGenSeed);
	}

	/// <summary>
	/// Returns false at the first distinct character code missing from the font's character
	/// dictionary; repeated characters are checked only once.
	/// </summary>
	private bool AreCharactersInFont(TMPro.TextMeshProFont font, string text)
	{

		MonoBehaviour.print("Check font: " + font.name);
		List<int> textList = new List<int>();
		for (int i = 0; i < text.Length; i++)
		{
			if (textList.FindIndex(item => item == (int)text[i]) == -1 )
			{
				textList.Add((int)text[i]);
				if (!font.characterDictionary.ContainsKey(textList[textList.Count - 1]))
				{
					return false;
				}
			}
		}
		return true;
	}

	private void SetupRewardPreviewList(List<RewardInstance> rewardInstanceList, uint? itemGenSeed = null)
	{
		int listCount = rewardInstanceList.Count;

		int length = Mathf.Min(m_rewardPreviewObjs.Length, c_maxRewardViewObjectsInLayout);
		// Views past the reward count are deactivated, so with 2 rewards and 3 views the third
		// view is hidden.
		for (int i = 0; i < length; i++)
		{
			if (i < listCount)
			{
				m_rewardPreviewObjs[i].gameObject.SetActive(true);
				m_rewardPreviewObjs[i].ShowReward(rewardInstanceList[i], itemGenSeed);
			}
			else
			{
				m_rewardPreviewObjs[i].gameObject.SetActive(false);
			}
		}
	}
}
