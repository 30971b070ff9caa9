/// <summary>
/// Fires once the first unit with UnitID has less than Health (a fraction of its initial HP) left,
/// or has gone after being seen.
/// </summary>
[System.Serializable]
public class KeyEvent_UnitHealthUnder : KeyEvent
{
	public string UnitID = string.Empty;
	public float Health = 0.5f;

	private bool m_bUnitSeen = false;

	protected override void InternalReset()
	{
		m_bUnitSeen = false;
	}

	protected override bool InternalProcess()
	{
		AttackableObjectReference unitRef = AttackableObjectManager.GetFirstActiveObjectRefWithID(UnitID);
		if (unitRef == null || !unitRef.IsValid())
		{
			return m_bUnitSeen;
		}

		m_bUnitSeen = true;
		AttackableObject unit = unitRef.Attackable;
		return unit.GetHP() < unit.GetInitialHP() * Health;
	}
}
