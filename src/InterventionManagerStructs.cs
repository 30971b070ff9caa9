/*
 * Plain data holders describing when an intervention applies: screen and trigger-point conditions
 * plus an array of typed triggers.
 */
using UnityEngine;

public class ConditionsData
{
  public string Screen = string.Empty;
  public bool AsAbove;
  public bool AsBelow;
  public PTUIInterventionTriggerPoint When;
  public string AnyOrAll = "All";
  public InterventionTrigger[] Triggers;
  public string DisableOnPlatforms;
}

public class InterventionTrigger
{
  public InterventionTriggerType TriggerType;
  public string Data;
}
