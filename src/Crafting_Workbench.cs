/*
 * Component whose Start and Update do nothing.
 */
using UnityEngine;

public class Crafting_Workbench : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
