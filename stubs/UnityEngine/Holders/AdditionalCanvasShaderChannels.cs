// Stands in for the Unity engine: AdditionalCanvasShaderChannels (flags).
using System;

namespace UnityEngine
{
	[Flags]
	public enum AdditionalCanvasShaderChannels
	{
		None = 0,
		TexCoord1 = 1,
		TexCoord2 = 2,
		Normal = 8,
		Tangent = 16
	}
}
