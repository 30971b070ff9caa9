/*
 * Defines one-shot quests that finish on a matching Complete event: painting a knight, taking a
 * picture, learning a codex entry or reaching a rank in a periodic challenge. The Complete setter
 * also picks the screen to open, and a non-empty StringID replaces the generated description.
 */
using System;

public class QuestTypeComplete : QuestTypeBase
{
	public enum EComplete
	{
		PaintKnight,
		TakePicture,
		LearnCodex,
		PeriodicChallengeTop
	};
	
	protected EComplete m_complete;
	protected string m_targetID;
	protected float m_targetValue;
	protected string m_stringID;
	
	/// <summary>
	/// Indexed by (int)m_complete, so its order must follow EComplete.
	/// </summary>
	private string[] m_stringIDs = new string[]{ "STR_QUEST_COMPLETE_PAINT_KNIGHT",
		"STR_QUEST_COMPLETE_TAKE_PICTURE",
		"STR_QUEST_COMPLETE_LEARN_CODEX",
		"STR_QUEST_COMPLETE_EVENT_TOP" };
	
	private string[] m_tierNames = new string[]{ "STR_RANK_1",
		"STR_RANK_2",
		"STR_RANK_3",
		"STR_RANK_4",
		"STR_RANK_5" };
	
	public QuestTypeComplete()
		: base()
	{
		m_isQuestDef = true;
	}
	
	public QuestTypeComplete(QuestTypeComplete src, EQuestSlot slot)
		: base(src, slot)
	{
		m_complete = src.m_complete;
		m_targetID = src.m_targetID;
		m_targetValue = src.m_targetValue;
		m_stringID = src.m_stringID;
	}
	
	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeComplete(this, slot);
	}
	
	public override string GetFormattedDescription()
	{
		if (!String.IsNullOrEmpty(m_stringID))
		{
			return GameText.Get(m_stringID);
		}
		else
		{
			switch(m_complete)
			{
			case EComplete.LearnCodex:
				return string.Format(GameText.Get(m_stringIDs[(int)m_complete]), DrateLin.Get("TextBlock_Codex", m_targetID));
			case EComplete.PeriodicChallengeTop:
				// Target values 1 to 5 map to the five rank keys after truncation: 3 gives index
				// 2, STR_RANK_3. Values outside that range index past the end of the array.
				string tier = GameText.Get(m_tierNames[((int)m_targetValue)-1]);
				return string.Format(GameText.Get(m_stringIDs[(int)m_complete]), tier);
			default:
				return GameText.Get(m_stringIDs[(int)m_complete]);
			}
		}
	}
	
	public override string GetFormattedProgress()
	{
		// No count is kept, so the progress text is fixed.
		return GameText.Get("STR_QUEST_NOT_COMPLETED");
	}
	
	public override bool IsQuestValid()
	{
		if (base.IsQuestValid())
		{
			// The setting is read with a default of false, so a server without the key makes
			// picture quests invalid.
			if (m_complete == EComplete.TakePicture)
			{
				//We need photo sharing to be turned on to be able to take photo for this quest to be valid.			
				return ServerSettingsInterface.GetInstance().GetBool("Sharing.PhotoSharing", false);
			}
			return true;
		}
		return false;
	}


	public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
	{
		if (evt == EQuestEvent.Complete)
		{
			if (param1 == null)
			{
				return;
			}

			// param1 is unboxed as EComplete. param2 is a codex ID string for LearnCodex and an
			// int position for PeriodicChallengeTop.
			if (m_complete == (EComplete)param1)
			{
				if (m_complete == EComplete.LearnCodex)
				{
					if (m_targetID == (string)param2)
					{
						m_isCompleted = true;
					}
				}
				else if (m_complete == EComplete.PeriodicChallengeTop)
				{
					int position = (int)param2;
					// With target 3, position 3 or 4 completes and 2 does not.
					if (position >= m_targetValue)
					{
						m_isCompleted = true;
					}
				}
				else
				{
					m_isCompleted = true;
				}
			}
		}
	}

	public EComplete Complete
	{
		get { return m_complete; }
		
		// Setting the kind also overwrites m_screen with the screen for that kind.
		set { m_complete = value;
			switch (m_complete)
			{
			case EComplete.PeriodicChallengeTop:
			   	m_screen = EScreen.PeriodicChallenge;
		 		break;
			case EComplete.LearnCodex:
				m_screen = EScreen.Codex;
				break;
			case EComplete.PaintKnight:
				m_screen = EScreen.Customisation;
				break;
			case EComplete.TakePicture:
				m_screen = EScreen.ViewKnight;
				break;
			}
		}
	}
	
	public float TargetValue
	{
		get { return m_targetValue; }
		set { m_targetValue = value; }
	}
	
	public string TargetID
	{
		get { return m_targetID; }
		set { m_targetID = value; }
	}
	
	public string StringID
	{
		get { return m_stringID; }
		set { m_stringID = value; }
	}
}
