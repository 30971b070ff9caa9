/*
 * Reads an int or string from a GSData by key, returning the caller's default when the lookup
 * gives null; the long is cast to int.
 */
using GameSparks.Core;

public class GSDataHelper
{
    public static int GetIntWithDefault(GSData data, string key, int deflt)
    {
        long? val = data.GetNumber(key);
        if (val == null)
            return deflt;
        return (int)val;
    }

    public static string GetStringWithDefault(GSData data, string key, string deflt)
    {
        string val = data.GetString(key);
        if (val == null)
            return deflt;
        return val;
    }
}
