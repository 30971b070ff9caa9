// Stands in for the Unity engine: UnityEngine.SerializeField, marks a private field as saved with the scene.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
