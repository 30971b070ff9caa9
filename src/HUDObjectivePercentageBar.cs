/*
 * Objective entry showing a label, a percentage text and a fill bar driven by one fraction.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUDObjectivePercentageBar : HUDObjective 
{
	public TextMeshProUGUI InfoLabel;
	public TextMeshProUGUI CounterLabel;
	public Image           BarFill;
	
	public void Init( string strInfoID )
	{
		InfoLabel.text = GameText.Get( strInfoID );
	}
		
	public void Refresh( float fPercentage )
	{
		// A fraction of 0.25 is passed as 25 to the percentage format string, while the fill takes
		// the fraction itself, unclamped.
		CounterLabel.text = string.Format( GameText.Get( "STR_VALUE_PERCENTAGE" ), ( 100 * fPercentage ) );
		BarFill.fillAmount = fPercentage;
	}
}
