/*
 * Tutorial base that carries data shared by its stages: the focused attackable object, a threat
 * indicator and a feature snapshot. It reports start, completion and abort to analytics, keyed by
 * the GameObject name.
 */
using System;
using UnityEngine;

public class FB_BaseTutorial : PTTutorial
{
	 public AttackableObject AttackableObject;
	 public HUDThreatIndicator ThreatIndicator;
     /// <summary>
     /// Written by the disable-input stage and read back by the restore stage.
     /// </summary>
     public GameFeaturesData GameFeaturesAvailableBeforeTutorial;

	 public override void Show()
	 {
		 base.Show();
		 Analytics.GetCastedInstance().GetStatsTracker().OnTutorialStarted();		 
         Analytics.GetCastedInstance().RecordEvent_TutorialStarted(gameObject.name);    
	 }

     public override void OnCompleted()
     {
		 base.OnCompleted();
		 Analytics an = Analytics.GetCastedInstance();
		 an.GetStatsTracker().OnTutorialCompleted();
         an.RecordEvent_Tutorial(gameObject.name);     		 
	 }

     public override void OnAbort()
     {
		 base.OnAbort();
		 Analytics analytics = Analytics.GetCastedInstance();
         analytics.RecordEvent_TutorialAborted(gameObject.name, String.Empty);
	 }
}
