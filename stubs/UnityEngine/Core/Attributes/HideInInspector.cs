// Stands in for the Unity engine: UnityEngine.HideInInspector (editor display only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
