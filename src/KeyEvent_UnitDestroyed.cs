/// <summary>
/// Fires once units with UnitID have been seen and none of them is left alive.
/// </summary>
[System.Serializable]
public class KeyEvent_UnitDestroyed : KeyEvent
{
	public string UnitID = string.Empty;

	private bool m_bUnitSeen = false;

	protected override void InternalReset()
	{
		m_bUnitSeen = false;
	}

	protected override bool InternalProcess()
	{
		// Killed units leave the manager at once, so a count of zero after one was seen means all
		// of them are gone.
		int iCount = AttackableObjectManager.GetActiveObjectCountWithID(UnitID);
		if (iCount > 0)
		{
			m_bUnitSeen = true;
		}
		return m_bUnitSeen && iCount == 0;
	}
}
