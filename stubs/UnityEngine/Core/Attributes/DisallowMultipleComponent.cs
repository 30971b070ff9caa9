// Stands in for the Unity engine: UnityEngine.DisallowMultipleComponent (editor only here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
