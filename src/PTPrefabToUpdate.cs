/*
 * Serializable pair holding a source GameObject and a target prefab GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class PTPrefabToUpdate 
{
	//------------------------
	public GameObject m_srcObject;
	public GameObject m_targetPrefab;
	//-----------------------
}
