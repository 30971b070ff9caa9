// Stand-in for the ironSource ads SDK's error report.
public class IronSourceError
{
	private string m_description;

	public IronSourceError(string description)
	{
		m_description = description;
	}

	public string getDescription()
	{
		return m_description;
	}
}
