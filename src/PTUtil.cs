/// <summary>
/// General helpers.
/// </summary>
public static class PTUtil
{
	/// <summary>
	/// Debug-build assert: reports strInfo when bCondition is false (see PTDebug.Assert).
	/// </summary>
	public static void MyAssert(bool bCondition, string strInfo)
	{
		PTDebug.Assert(bCondition, strInfo);
	}
}
