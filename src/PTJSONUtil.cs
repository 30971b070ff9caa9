/*
 * Typed readers for values in a parsed JSON-style dictionary of objects. Each scalar getter
 * returns the caller's default when the key is absent. The numeric getters also return the default
 * when the stored value is not IConvertible, null included, and otherwise convert it with
 * System.Convert. GetStringList returns an empty list when the key is absent.
 */
using System;
using System.Collections.Generic;
//-----------------------------------------------
public class PTJSONUtil
{
	//-----------------------------------------------
	public static string GetString(IDictionary<string, object> dict, string strKey, string strDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			return oData.ToString();
		}
		
		return strDefault;
	}
	//-----------------------------------------------
	public static int GetInt(IDictionary<string, object> dict, string strKey, int iDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			IConvertible asConvertible = oData as IConvertible;
			
			if (asConvertible != null)
			{
				// Convert rounds fractions to the nearest even integer, so 2.5 gives 2 and 3.7
				// gives 4. A non-numeric string throws instead of falling back to the default.
				int iData = Convert.ToInt32(asConvertible);
      				return iData;			
			}
		}
		
		return iDefault;
	}
	public static long GetLong(IDictionary<string, object> dict, string strKey, long iDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			IConvertible asConvertible = oData as IConvertible;
			
			if (asConvertible != null)
			{
				// Same conversion rules as GetInt, but to a 64-bit value, so numbers beyond the
				// int range still fit.
				long iData = Convert.ToInt64(asConvertible);
      				return iData;			
			}
		}
		
		return iDefault;
	}
	//-----------------------------------------------
	public static float GetFloat(IDictionary<string, object> dict, string strKey, float fDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			IConvertible asConvertible = oData as IConvertible;
			
			if (asConvertible != null)
			{
				float fData = Convert.ToSingle(asConvertible);
      				return fData;			
			}
		}
		
		return fDefault;
	}
	//-----------------------------------------------
	public static double GetDouble(IDictionary<string, object> dict, string strKey, double fDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			IConvertible asConvertible = oData as IConvertible;
			
			if (asConvertible != null)
			{
				double fData = Convert.ToDouble(asConvertible);
      				return fData;			
			}
		}
		
		return fDefault;
	}
	//-----------------------------------------------
	public static bool GetBool(IDictionary<string, object> dict, string strKey, bool bDefault)
	{
		if (dict.ContainsKey(strKey) == true)
		{
			object oData = dict[strKey];
			
			string data = oData.ToString();
			
			// Only these exact spellings count as true. A present value such as "yes", "0" or
			// "1.5" gives false, not the default. A stored double 1.0 prints as "1" and so
			// matches.
			if (data == "true" || data == "True" || data == "TRUE" || data == "1" || data == "1.0")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		return bDefault;
	}
	//-----------------------------------------------
	public static List<string> GetStringList(IDictionary<string, object> dict, string strKey)
	{
		List<string> listStrings = new List<string>();
		
		if (dict.ContainsKey(strKey) == true)
		{
			// The value must be a list of objects. Each entry becomes its ToString text, so
			// numbers come back as digit strings.
			IList<object> oList = dict[strKey] as IList<object>;
			
			foreach (object oEntry in oList)
			{
				listStrings.Add(oEntry.ToString());
			}
		}
		
		return listStrings;
	}
	//-----------------------------------------------
}
