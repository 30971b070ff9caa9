/*
 * Pairs a reward name with the products it grants; both are fixed at construction, but the
 * products object returned can still be added to.
 */
using UnityEngine;

public class PTDeltaDNAReward {

	private PTDeltaDNAProducts					m_rewardProducts;
	private string 								m_rewardName;

	public PTDeltaDNAReward( string rewardName, PTDeltaDNAProducts rewardProducts ){
		m_rewardProducts = rewardProducts;
		m_rewardName = rewardName;
	}

	public PTDeltaDNAProducts 	GetRewardProducts( ){ return m_rewardProducts; }
	public string 				GetRewardName() { return m_rewardName;}

}
