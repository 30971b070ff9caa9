// Stands in for the Unity engine: UnityEngine.SelectionBaseAttribute (editor only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SelectionBaseAttribute : Attribute
	{
	}
}
