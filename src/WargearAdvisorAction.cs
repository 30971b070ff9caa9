/// <summary>
/// One thing the wargear advisor suggests: what to do, where (a forge pipeline or a mission,
/// depending on the action), with which item, and the subtype and gear score it aims for.
/// </summary>
public class WargearAdvisorAction
{
	private WargearAdvisorActionType m_actionType;
	private int m_pipelineOrMission;
	private InventoryItem m_item;
	private ItemSubType m_targetSubType;
	private int m_targetGearScore;

	public WargearAdvisorAction(WargearAdvisorActionType actionType, int pipelineOrMission, InventoryItem item, ItemSubType targetSubType, int targetGearScore)
	{
		m_actionType = actionType;
		m_pipelineOrMission = pipelineOrMission;
		m_item = item;
		m_targetSubType = targetSubType;
		m_targetGearScore = targetGearScore;
	}

	public WargearAdvisorActionType GetActionType()		{ return m_actionType; }
	public int GetPipelineOrMission()					{ return m_pipelineOrMission; }
	public InventoryItem GetItem()						{ return m_item; }
	public ItemSubType GetTargetSubType()				{ return m_targetSubType; }
	public int GetTargetGearScore()						{ return m_targetGearScore; }
}
