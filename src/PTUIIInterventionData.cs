/*
 * Interface for a collection of interventions. It gives their count, finds one by index, save id
 * or string, and can reset the collection.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public interface PTUIIInterventionData
{
	int GetInterventionCount();
	PTUIIIntervention GetIntervention(int index);
	PTUIIIntervention GetInterventionBySaveID(int saveID);
	PTUIIIntervention GetIntervention(string data);
	void Reset();
}
