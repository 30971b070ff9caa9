// Stands in for the Unity engine: UnityEngine.RequireComponent, components that AddComponent adds first.
using System;

namespace UnityEngine
{
	/// <summary>When a component with this attribute is added, each named type that the object lacks is added first.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
