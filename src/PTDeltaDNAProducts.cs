/*
 * Collects the products of one exchange: at most one real currency plus lists of virtual
 * currencies and items, and formats them as one text line for logging. The getters return the live
 * lists, so anything a caller adds to them changes this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTDeltaDNAProducts {

	private PTDeltaDNARealCurrency 				m_realCurrency;
	private List<PTDeltaDNAVirtualCurrency> 	m_virtualCurrencies = new List<PTDeltaDNAVirtualCurrency>();
	private List<PTDeltaDNAItem> 				m_items = new List<PTDeltaDNAItem>();

	public PTDeltaDNAProducts(){}

	//Virtual Currency
	public List<PTDeltaDNAVirtualCurrency> GetVirtualCurrencies() { return m_virtualCurrencies; }

	public void AddVirtualCurrency( PTDeltaDNAVirtualCurrency virtualCurrency ){
		m_virtualCurrencies.Add ( virtualCurrency );
	}

	public void AddVirtualCurrency(string name, PTDeltaDNAVirtualCurrency.EType type, int amount ){
		m_virtualCurrencies.Add ( new PTDeltaDNAVirtualCurrency( name, type, amount ) );
	}

	//Real Currency
	public PTDeltaDNARealCurrency GetRealCurrency() { return m_realCurrency; }
	public void SetRealCurrency(PTDeltaDNARealCurrency realCurrency) { m_realCurrency = realCurrency;	}

	//Items
	public List<PTDeltaDNAItem> GetItems() { return m_items; }

	/// <summary>
	/// Skips a null item, while the name-based overload and both AddVirtualCurrency overloads add
	/// without any check.
	/// </summary>
	public void AddItem(PTDeltaDNAItem item){
		if(item != null) {
			m_items.Add ( item );
		}
	}

	public void AddItem(string name, string type, int amount ){
		m_items.Add ( new PTDeltaDNAItem( name, type, amount ) );
	}

	/// <summary>
	/// Example: one virtual currency named Gold, type PREMIUM, amount 5, and nothing else gives "{
	/// VC:{Gold, PREMIUM, 5},  } ", because every entry keeps a trailing comma and space.
	/// </summary>
	public override string ToString()
	{ 
		string a = "{ ";

		if (m_virtualCurrencies.Count > 0) {
			a+= "VC:";
			foreach (PTDeltaDNAVirtualCurrency currency in m_virtualCurrencies)
				a+= "{" + currency.CurrencyName + ", " + currency.CurrencyType + ", " + currency.CurrencyAmount + "}, ";
		}

		if (m_realCurrency != null) 
		{
			a+="RC:";
			a+= "{" + m_realCurrency.CurrencyType + ", " + m_realCurrency.CurrencyAmount + "}, ";
		}

		if (m_items.Count > 0)
		{
			a+="Items:";
			foreach (PTDeltaDNAItem item in m_items)
				a+= "{" + item.ItemName + ", " + item.ItemType + ", " + item.ItemAmount + "}, ";
		}

		a+=" } ";

		return a;
	}


}
