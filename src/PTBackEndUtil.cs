/*
 * Static helpers that read a typed value from a string-keyed object dictionary, returning the
 * caller's default when the key is absent.
 */
using System.Collections;
using System.Collections.Generic;

public class PTBackEndUtil
{
    /// <summary>
    /// A key that is present with a null value returns the text "NULL", not strDefault.
    /// </summary>
    public static string GetString(IDictionary<string, object> dict, string strKey, string strDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return "NULL";
            }
        }
        return strDefault;
    }

    /// <summary>
    /// Any IConvertible value is converted, strings included; a null or non-convertible value gives
    /// iDefault. Convert rules apply: 2.5 rounds to 2 and 3.5 to 4, while text such as "abc" or an
    /// out-of-range number throws.
    /// </summary>
    public static int GetInt(IDictionary<string, object> dict, string strKey, int iDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            if (obj is System.IConvertible)
            {
                return System.Convert.ToInt32((System.IConvertible)obj);
            }
            else
            {
                return iDefault;
            }
        }
        return iDefault;
    }

    /// <summary>
    /// Same rules as GetInt, with the 64-bit range.
    /// </summary>
    public static long GetLong(IDictionary<string, object> dict, string strKey, long iDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            if (obj is System.IConvertible)
            {
                return System.Convert.ToInt64((System.IConvertible)obj);
            }
            else
            {
                return iDefault;
            }
        }
        return iDefault;
    }

    /// <summary>
    /// Strings are parsed with the current culture, so the decimal separator depends on device
    /// settings.
    /// </summary>
    public static float GetFloat(IDictionary<string, object> dict, string strKey, float fDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            if (obj is System.IConvertible)
            {
                return System.Convert.ToSingle((System.IConvertible)obj);
            }
            else
            {
                return fDefault;
            }
        }
        return fDefault;
    }

    /// <summary>
    /// Same conversion and default rules as GetFloat, at double precision.
    /// </summary>
    public static double GetDouble(IDictionary<string, object> dict, string strKey, double fDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            if (obj is System.IConvertible)
            {
                return System.Convert.ToDouble((System.IConvertible)obj);
            }
            else
            {
                return fDefault;
            }
        }
        return fDefault;
    }

    /// <summary>
    /// The default applies only when the key is absent. A present value is true only for the texts
    /// listed below, so "yes" or "2" read as false.
    /// </summary>
    public static bool GetBool(IDictionary<string, object> dict, string strKey, bool bDefault)
    {
        if (dict.ContainsKey(strKey))
        {
            var obj = dict[strKey];
            var strBool = obj.ToString();

            // Accept the common textual representations of true.
            switch (strBool)
            {
                case "true":
                case "True":
                case "TRUE":
                case "1":
                case "1.0":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        return bDefault;
    }

    /// <summary>
    /// Always returns a new list, empty when the key is absent; each element is stored through
    /// ToString.
    /// </summary>
    public static List<string> GetStringList(IDictionary<string, object> dict, string strKey)
    {
        // Lists will contain stringified IDs
        List<string> Ids = new List<string>();

        // Verify that the list exists in our server response
        if (dict.ContainsKey(strKey))
        {
            var val = dict[strKey] as IList<object>;

            foreach (object t in val)
            {
                Ids.Add(t.ToString());
            }
        }
        return Ids;
    }
}
