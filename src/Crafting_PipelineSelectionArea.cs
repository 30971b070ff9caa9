using UnityEngine;

/// <summary>
/// The forge's pipelines, one button each, showing whether each is locked, forging (with the time
/// left), finished or free, and which one is selected.
/// </summary>
public class Crafting_PipelineSelectionArea : MonoBehaviour
{
	/// <summary>
	/// One for each pipeline, in pipeline order.
	/// </summary>
	[SerializeField]
	private UINavButton[] m_pipelineButtons;

	/// <summary>
	/// A finished pipeline first (its item waits to be collected), else a free one, else the
	/// first.
	/// </summary>
	public void SelectAppropriatePipeline()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = craftingData.GetFirstCompletedPipeline();
		if (pipelineIndex < 0)
		{
			pipelineIndex = craftingData.GetFirstFreePipeline();
		}
		if (pipelineIndex < 0)
		{
			pipelineIndex = 0;
		}
		craftingData.SetCurrentlySelectedPipeline(pipelineIndex);
	}

	public void SelectFirstPipeline()
	{
		GameData.GetInstance().GetCraftingData().SetCurrentlySelectedPipeline(0);
	}

	public void Refresh()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selected = craftingData.GetCurrentlySelectedPipelineIndex();
		for (int i = 0; i < m_pipelineButtons.Length && i < GameDataCrafting.NumPipelines; i++)
		{
			string status;
			if (!craftingData.IsPipelineUnlocked(i))
			{
				status = GameText.Get("STR_LOCKED");
			}
			else if (craftingData.GetPipelineCompleted(i))
			{
				status = GameText.Get("STR_COLLECT");
			}
			else if (craftingData.GetPipelineIsInProgress(i))
			{
				status = GameText.GetHoursMinsSecs(craftingData.GetPipelineTimeRemaining(i));
			}
			else
			{
				status = GameText.Get("STR_FORGE");
			}

			m_pipelineButtons[i].m_textLabel.text = status;
			m_pipelineButtons[i].SetSelected(i == selected);
		}
	}
}
