/*
 * On entry, checks whether the active knight's item in the configured slot has the required
 * subtype, and succeeds or fails at once. Process only reports that result. The check runs once,
 * so later equipment changes do not affect this stage.
 */
using UnityEngine;

public class BaseTutorial_IsPlayerEquipedWithItem : PTTutorialStage
{
    [SerializeField] private ItemSlot m_RequiredItemSlot;
    [SerializeField] private ItemSubType m_RequiredItemSubtype;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
        
        bool bRequiredItemFound = IsPlayerWieldingRequiredItem();
        
        if ( bRequiredItemFound )
        {
            OnSucceeded();
        }
        else
        {
            OnFailed();
        }
    }

    bool IsPlayerWieldingRequiredItem()
    {
        ItemSubType swordSubType = GameData.GetInstance().GetActiveKnightState().GetEquippedItem( m_RequiredItemSlot ).GetSubType();
        
        if ( swordSubType == m_RequiredItemSubtype )
        {
            return true;
        }
        return false; 
    }

	public override bool Process(float fTimeStep)
	{
		return GetStageIsCompleted();
	}    
}
