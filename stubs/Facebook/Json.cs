// Stand-in for the MiniJSON helper that the Facebook SDK ships: the same reader as DeltaDNA's (stubs/DeltaDNA/Json.cs).
namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return DeltaDNA.MiniJSON.Json.Deserialize(json);
		}
	}
}
