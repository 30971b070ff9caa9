// Stands in for the Unity engine: AOT.MonoPInvokeCallbackAttribute (marks native callbacks for AOT builds).
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
