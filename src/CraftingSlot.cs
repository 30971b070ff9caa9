/*
 * Drives the on-screen state of one ingredient slot in the currently selected crafting pipeline.
 * Every method re-reads lock, progress and item state from GameData's crafting data rather than
 * caching it. Refresh sets icons, the lock, the remove button and the gear score text; OnPressed
 * sends locked slots to the unlock dialog and filled ones to removal. UpdateFillAmount, UpdateLid
 * and UpdateValve take progress values and animate the slot only while it is in progress,
 * resetting it otherwise. Awake caches the lid pieces' start positions that UpdateLid offsets
 * from.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingSlot : MonoBehaviour
{
	/// <summary>
	/// Index of this slot within the pipeline; used in every crafting-data query.
	/// </summary>
	[SerializeField] private int m_slotIndex;
	
	[SerializeField] private GameObject m_lockIcon;
	
	[SerializeField] private GameObject m_lid;
	[SerializeField] private GameObject m_leftLid;
	[SerializeField] private GameObject m_rightLid;
	[SerializeField] private GameObject m_lidLock;
	
	[SerializeField] private GameObject m_valve;
	
	[SerializeField] private GameObject m_arrowIcon;
	[SerializeField] private Image m_inProgressIcon;
	
	[SerializeField] private PTUIScreenButton m_removeButton;
	
	[SerializeField] private GameObject m_vipIndicator;
	
	[SerializeField] private Image m_iconBG;
	[SerializeField] private Image m_icon;
	[SerializeField] private Image m_PVPFlame;
	
	[SerializeField]	private DrateLinMeshPro m_gearScore;
	
	private bool m_locked;
	
	[SerializeField] private UIScreen_Crafting m_parentScreen;
	
	[SerializeField] private Sprite m_fillingUpSprite;
	[SerializeField] private PTAnimatingSprite m_animatedSprite;
	
	/// <summary>
	/// Resting x positions read in Awake, so the lid offsets are relative and can be restored
	/// exactly.
	/// </summary>
	private float m_leftLidXStart;
	private float m_rightLidXStart;
	private float m_lidLockXStart;
	
	private void Awake()
	{
		m_leftLidXStart = m_leftLid.transform.localPosition.x;
		m_rightLidXStart = m_rightLid.transform.localPosition.x;
		m_lidLockXStart = m_lidLock.transform.localPosition.x;
	}
	
	public void Init()
	{
		Refresh(false);
	}
	
	/// <summary>
	/// Removal is only offered when the remove button is visible, which Refresh limits to filled,
	/// idle slots after the tutorial.
	/// </summary>
	public void OnPressed()
	{
		if(m_locked)
		{
			m_parentScreen.ShowSlotUnlockDialog(m_slotIndex);
		}
		else if(m_removeButton.gameObject.activeSelf)
		{
			OnRemoveItemPressed();
		}
	}
	
	/// <summary>
	/// Does nothing while the slot is in progress, so an item being crafted cannot be pulled out.
	/// </summary>
	public void OnRemoveItemPressed()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		if (!craftingData.IsSlotInProgress(selectedPipelineIndex, m_slotIndex))
		{
			GameDataCraftingSlot craftingSlot = craftingData.GetSlot(selectedPipelineIndex, m_slotIndex);
			craftingSlot.UnassignItem();
			
			m_parentScreen.RefreshAll();
		}
	}

	public void Refresh(bool pipelineInProgress, bool forceLocked = false)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

		// forceLocked shows the slot as locked and makes it non-interactable. A slot that is
		// really locked stays pressable so OnPressed can open the unlock dialog.
		m_locked = forceLocked || craftingData.IsSlotLocked(selectedPipelineIndex, m_slotIndex);

		if (m_locked)
		{
			gameObject.GetComponent<PTUIScreenButton>().SetInteractable(!forceLocked);

			// show lock icon
			m_lockIcon.SetActive(true);
			m_inProgressIcon.gameObject.SetActive(false);

			if (m_vipIndicator != null)
				m_vipIndicator.gameObject.SetActive(GameData.GetInstance().GetPlayerData().GetVIPLevel() < 2);

			m_iconBG.gameObject.SetActive(false);
			m_icon.gameObject.SetActive(false);
            m_PVPFlame.gameObject.SetActive(false);

			m_removeButton.gameObject.SetActive(false);
			
			m_arrowIcon.SetActive(false);
		}
		else
		{
			gameObject.GetComponent<PTUIScreenButton>().SetInteractable(true);

			bool inProgress = craftingData.IsSlotInProgress(selectedPipelineIndex, m_slotIndex);

			// update in progress icon
			m_inProgressIcon.gameObject.SetActive(inProgress);

			// hide lock icon
			m_lockIcon.SetActive(false);

			GameDataCraftingSlot craftingSlot = craftingData.GetSlot(selectedPipelineIndex, m_slotIndex);
			ItemSubType subType = craftingSlot.GetSubType();

			// A subtype of None means the slot is empty. The arrow prompts for an item only when
			// the pipeline is idle.
			if (craftingSlot.GetSubType() == ItemSubType.None)
			{
				m_iconBG.gameObject.SetActive(false);
				m_icon.gameObject.SetActive(false);
                m_PVPFlame.gameObject.SetActive(false);

				m_removeButton.gameObject.SetActive(false);
				
				m_arrowIcon.SetActive(!pipelineInProgress);
			}
			else
			{
				m_iconBG.gameObject.SetActive(true);
				m_icon.gameObject.SetActive(true);

				m_iconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
				m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
				m_icon.color = InventoryItem.GetQualityColor(craftingSlot.GetQuality());

                ItemQuality itemQuality = craftingSlot.GetQuality();

                m_PVPFlame.gameObject.SetActive(craftingSlot.GetIsPVP());
                m_PVPFlame.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(itemQuality);

				// Hidden while in progress and until the crafting tutorial is complete.
				bool showRemoveButton = !inProgress && WargearTutorialsChecker.IsCraftingTutorialComplete();
				m_removeButton.gameObject.SetActive(showRemoveButton);

				// The gear score text is only rewritten when an item exists, so otherwise it keeps
				// its previous value.
				if (craftingSlot.GetItem() != null)
				{
					m_gearScore.text = GameText.GetGearScoreString(craftingSlot.GetItem().CalcGearScore());
				}

				m_arrowIcon.SetActive(false);
			}
			
			// Hides the gear score while crafting and shows it when idle.
			UpdateGearScoreFade(inProgress ? 0f : 1f);

			if (m_vipIndicator != null)
				m_vipIndicator.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The fill is forced to 0 when this slot is not in progress, whatever value is passed.
	/// </summary>
	public void UpdateFillAmount(float fillAmount)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		if (craftingData.IsSlotInProgress(selectedPipelineIndex, m_slotIndex))
		{
			m_inProgressIcon.fillAmount = fillAmount;
		}
		else
		{
			m_inProgressIcon.fillAmount = (0.0f);
		}
	}
	
	public void UpdateGearScoreFade(float alpha)
	{
		Color colour = m_gearScore.color;
		colour.a = alpha;
		m_gearScore.color = colour;
	}
	
	/// <summary>
	/// Each progress value runs from 0 to 1. While in progress the lid rises to 64 units, the
	/// halves close from ±90° to flat, the halves move 3 units apart and the lock slides 10 units
	/// left. When idle, everything returns to rest.
	/// </summary>
	public void UpdateLid(float lidProgress, float lidAngleProgress, float lidLockProgress)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		bool inProgress = craftingData.IsSlotInProgress(selectedPipelineIndex, m_slotIndex);

		if (inProgress)
		{
			Vector3 localPosition = m_lid.transform.localPosition;
			localPosition.y = lidProgress * 64f;
			m_lid.transform.localPosition = localPosition;

			// Example: a lidAngleProgress of 0.5 gives ±45°, and at 1 both halves lie flat.
			float angle = (1f - lidAngleProgress) * 90f;
			m_leftLid.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			m_rightLid.transform.rotation = Quaternion.Euler(0f, 0f, -angle);

			localPosition = m_leftLid.transform.localPosition;
			localPosition.x = m_leftLidXStart + (lidProgress * -3f);
			m_leftLid.transform.localPosition = localPosition;

			localPosition = m_rightLid.transform.localPosition;
			// Subtracting a negative offset moves the right half +3 at full progress, mirroring
			// the left half's -3.
			localPosition.x = m_rightLidXStart - (lidProgress * -3f);
			m_rightLid.transform.localPosition = localPosition;

			localPosition = m_lidLock.transform.localPosition;
			localPosition.x = m_lidLockXStart + (lidLockProgress * -10f);
			m_lidLock.transform.localPosition = localPosition;
		}
		else
		{
			Vector3 localPosition = Vector3.zero;

			m_lid.transform.localPosition = localPosition;

			m_leftLid.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			m_rightLid.transform.rotation = Quaternion.Euler(0f, 0f, -90f);

			localPosition = m_leftLid.transform.localPosition;
			localPosition.x = m_leftLidXStart;
			m_leftLid.transform.localPosition = localPosition;

			localPosition = m_rightLid.transform.localPosition;
			localPosition.x = m_rightLidXStart;
			m_rightLid.transform.localPosition = localPosition;

			localPosition = m_lidLock.transform.localPosition;
			localPosition.x = m_lidLockXStart;
			m_lidLock.transform.localPosition = localPosition;
		}
	}
	
	public void UpdateValve(float valveProgress)
	{
		bool inProgress = false;
		
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		inProgress = craftingData.IsSlotInProgress(selectedPipelineIndex, m_slotIndex);
		
		// At full progress the valve is hidden while in progress and the animated sprite takes
		// over the progress icon.
		if (valveProgress >= 1.0f)
		{
			m_valve.SetActive(inProgress == false);
			if(m_animatedSprite.enabled == false)
			{
				m_animatedSprite.enabled = true;
			}
		}
		else
		{
			// Turning the animation off also restores the filling sprite, but only on the
			// enabled-to-disabled change, not on every call.
			m_valve.SetActive(true);
			if(m_animatedSprite.enabled == true)
			{
				m_animatedSprite.enabled = false;
				m_inProgressIcon.sprite = m_fillingUpSprite;
			}
			
			// Sets an absolute x offset of up to 14 units, not one relative to a cached start, and
			// 0 when idle.
			float offset = 0.0f;
			if (inProgress)
			{
				offset = valveProgress * 14f;
			}
			
			Vector3 localPosition = m_valve.transform.localPosition;
			localPosition.x = offset;
			m_valve.transform.localPosition = localPosition;
		}
	}
}
