/// <summary>
/// Masks an integer with a fixed key, so that a value shown to the player (such as a patrol's seed)
/// does not show the raw number.
/// </summary>
public class PTIntegerXOREncrypt
{
	private int m_iKey;

	public PTIntegerXOREncrypt(int iKey)
	{
		m_iKey = iKey;
	}

	public int Encrypt(int iValue)
	{
		return iValue ^ m_iKey;
	}
}
