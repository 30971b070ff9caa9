// Stands in for the Unity engine: UnityEngine.SystemLanguage (the members the game names).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Turkish = 37,
		ChineseSimplified = 40,
		ChineseTraditional = 41
	}
}
