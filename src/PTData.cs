// The encoded configuration values; their resource is not in this project.
/// <summary>
/// The game's encoded configuration values (service keys). Their resource is not part of this
/// project, so no value is found and GetValue returns null.
/// </summary>
public class PTData
{
	private static PTData s_instance = null;

	public static PTData GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new PTData();
		}
		return s_instance;
	}

	public string GetValue(string key)
	{
		return null;
	}
}
