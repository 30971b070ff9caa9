/*
 * Component holding a serialized list of source and target prefab pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTPrefabUpdater : MonoBehaviour 
{	
	//------------------------
	public List<PTPrefabToUpdate> m_prefabList;
}
