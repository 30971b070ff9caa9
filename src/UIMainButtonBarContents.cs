/*
 * A MonoBehaviour whose Awake and LateUpdate callbacks contain no statements.
 */
using UnityEngine;

public class UIMainButtonBarContents : MonoBehaviour
{
	private void Awake()
	{
		
	}
	
	private void LateUpdate()
	{

	}

}
