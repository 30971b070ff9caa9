/*
 * Objective entry with a label and a time text that each Refresh formats from a float timer
 * through ScoreData.FormatTimeString.
 */
using UnityEngine;
using TMPro;

public class HUDObjectiveTimer : HUDObjective 
{
	public TextMeshProUGUI InfoLabel;
	public TextMeshProUGUI CounterLabel;
	
	public void Init( string strInfoID )
	{
		InfoLabel.text = GameText.Get( strInfoID );
	}
	
	public void Refresh( float fTimer )
	{
		CounterLabel.text = ScoreData.FormatTimeString( fTimer, true, 19 );
	}
}
