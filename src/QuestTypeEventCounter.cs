/*
 * Base quest that completes after one configured event has fired a target number of times. A
 * definition stores the event, the text keys and a count range. Instantiate copies it for a slot,
 * resets the count and draws the target from that range. Descriptions and progress format the
 * stored keys with the target and count, and Load and Save persist only the count and target under
 * the given prefix.
 */
using UnityEngine;

public class QuestTypeEventCounter : QuestTypeBase
{
	protected EQuestEvent 	m_evt;
	protected string 		m_progressStringID;
	protected string 		m_descriptionStringID;
	protected int 			m_minCount;
	protected int 			m_maxCount;

	protected int 			m_count;
	protected int 			m_target;
	
	public QuestTypeEventCounter()
		: base()
	{
		m_isQuestDef = true;
	}
	
	public QuestTypeEventCounter(QuestSettings settings, EQuestEvent evt, int minCount, int maxCount, string descString, string progressString)
		: base(settings)
	{
		m_minCount = minCount;
		m_maxCount = maxCount;

		m_evt = evt;
		m_progressStringID = progressString;
		m_descriptionStringID = descString;

		Settings = settings;
		m_isQuestDef = true;
	}
	
	public QuestTypeEventCounter(QuestTypeEventCounter src, EQuestSlot slot)
		: base(src, slot)
	{
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;

		m_evt = src.m_evt;
		m_progressStringID = src.m_progressStringID;
		m_descriptionStringID = src.m_descriptionStringID;
		
		m_count = 0;
		// The target is drawn once per instance, so two slots made from the same definition can
		// need different counts.
		m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
	}	

	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeEventCounter(this, slot);
	}
	
	public override bool IsQuestValid()
	{
		if (base.IsQuestValid())
		{
			return true;
		}
		return false;
	}

	public override string GetFormattedDescription()
	{
		// The description key takes the target as argument 0; progress keys take the count, then
		// the target.
		return string.Format(GameText.Get(m_descriptionStringID), m_target);
	}
	
	public override string GetFormattedProgress()
	{
		return string.Format(GameText.Get(m_progressStringID), m_count, m_target);
	}
	
	public override float GetProgressBarValue()
	{
		// A target of 0, the Load default, makes this float division give NaN or infinity instead
		// of throwing.
		float factor = (float) m_count / (float) m_target;
		return factor;
	}
	
	public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
	{
		if (evt == m_evt)
		{
			// Every matching event counts, with no parameter checks, and counting continues after
			// completion.
			m_count ++;
			if (m_count >= m_target)
			{
				m_isCompleted = true;
			}
		}
	}

	public override void Load(RenleRen kvs, string prefix)
	{
		m_count = kvs.GetInt(prefix + ".count", 0);
		m_target = kvs.GetInt(prefix + ".target", 0);
	}
	
	public override void Save(RenleRen kvs, string prefix)
	{
		kvs.SetInt(prefix + ".count", m_count);
		kvs.SetInt(prefix + ".target", m_target);
	}
	
	public override void Reset()
	{
		base.Reset();
		m_count = 0;
	}

	public override int GetTargetCount()
    {
        return m_target;
    }
	
	public EQuestEvent QuestEvent
	{
		get { return m_evt; }
		set { m_evt = value; }
	}
	
	public string ProgressStringID
	{
		get { return m_progressStringID; }
		set { m_progressStringID = value; }
	}
	
	public string DescriptionStringID
	{
		get { return m_descriptionStringID; }
		set { m_descriptionStringID = value; }
	}
	
	public int MinCount
	{
		get { return m_minCount; }
		set { m_minCount = value; }
	}
	
	public int MaxCount
	{
		get { return m_maxCount; }
		set { m_maxCount = value; }
	}
}
