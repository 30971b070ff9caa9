using UnityEngine;

/// <summary>
/// The existing note says other classes read EType as int. Member order fixes those values: GRIND
/// 0, PREMIUM 1, PREMIUM_GRIND 2, VALOUR 3. Reordering the members changes them.
/// </summary>
public class PTDeltaDNAVirtualCurrency
{
	//NOTE: DO NOT CHANGE THESE TO STRINGS! OTHER CLASSES NEED THESE AS INT
	public enum EType{ GRIND, PREMIUM, PREMIUM_GRIND, VALOUR};

	private string 					m_name;
	private EType 					m_type;
	private int 			 		m_amount;

	public PTDeltaDNAVirtualCurrency(string name, EType type, int amount )
	{
		m_name = name;
		m_type = type;
		m_amount = amount;
	}

	public string CurrencyName { get { return m_name; } set { m_name = value; } }
	public EType CurrencyType { get { return m_type; } set { m_type = value; } }
	public int CurrencyAmount { get { return m_amount; } set { m_amount = value; } }


}
