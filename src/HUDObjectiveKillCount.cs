/*
 * Objective entry with a label from a text ID and a counter whose text is shown exactly as the
 * caller passes it.
 */
using UnityEngine;
using TMPro;

public class HUDObjectiveKillCount : HUDObjective 
{
	public TextMeshProUGUI InfoLabel;
	public TextMeshProUGUI CounterLabel;
	
	public void Init( string strInfoID )
	{
		InfoLabel.text = GameText.Get( strInfoID );
	}
	
	public void Refresh( string strKillCount )
	{
		CounterLabel.text = strKillCount;
	}
}
