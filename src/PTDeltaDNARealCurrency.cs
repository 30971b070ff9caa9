/*
 * Holds a real-money currency type string and an integer amount; the public fields and the two
 * properties read and write the same storage.
 */
using UnityEngine;

public class PTDeltaDNARealCurrency
{
	public string 					m_currencyType;
	public int 			 			m_amount;

	public PTDeltaDNARealCurrency(){}

	public PTDeltaDNARealCurrency(string type, int amount )
	{
		m_currencyType = type;
		m_amount = amount;
	}

	public string CurrencyType { get { return m_currencyType; } set { m_currencyType = value; } }
	public int CurrencyAmount { get { return m_amount; } set { m_amount = value; } }

}
