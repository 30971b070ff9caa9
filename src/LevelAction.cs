/// <summary>
/// One step of a level's action list. InternalProcess resets the step when it starts and runs
/// Process until that reports done; OnEndOfEventList is called once the whole list has finished.
/// </summary>
[System.Serializable]
public class LevelAction
{
	private bool m_bStarted = false;

	public bool InternalProcess(float fTimeStep)
	{
		if (!m_bStarted)
		{
			Reset();
			m_bStarted = true;
		}

		bool bDone = Process(fTimeStep);
		if (bDone)
		{
			// A list that runs again starts this step afresh.
			m_bStarted = false;
		}
		return bDone;
	}

	public virtual void OnEndOfEventList()
	{
	}

	protected virtual bool Process(float fTimeStep)
	{
		return true;
	}

	protected virtual void Reset()
	{
	}

	public virtual string GetEditorName()
	{
		return "!ERROR!";
	}
}
