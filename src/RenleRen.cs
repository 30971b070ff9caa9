/*
 * Keeps a save file as typed key/value pairs, with every value held as a string. The Set methods
 * encode values into strings and count changes, and the Get methods decode them with a default on
 * any failure. Load and Parse read "key=T:value" lines into the sorted dictionary, and
 * ConvertKeyValueDataToMemoryStream writes them back in key order. CalculateHash takes a SHA1 over
 * the values, skipping the hash and timestamp entries, so two saves can be compared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class RenleRen
{
	protected static PTModuleLog s_Log = PTModuleLog.Create("RenleRen");

	/// <summary>
	/// Counts keys changed since the last write: each key adds one at most, ClearAll sets it to the
	/// number of keys dropped, and a write resets it to zero.
	/// </summary>
	protected int m_iDirtyCount;

	/// <summary>
	/// Sorted so that writing and hashing always walk the keys in the same order.
	/// </summary>
	protected SortedDictionary<string, PTValue> m_Data = new SortedDictionary<string, PTValue>();
	protected string m_strFileName;

	protected const string TIME_STAMP_ID = "DateTimeStamp";
	protected const string DEVICE_NAME_ID = "DeviceName";
	protected const string SAVE_GUID_ID = "SaveGUID";
	protected const string HASH_ID = "Hash";

	/// <summary>
	/// Keys left out of CalculateHash. The constructor adds the hash and timestamp keys, so the
	/// device name and save GUID are still hashed.
	/// </summary>
	protected List<string> m_nonHashedIDs = new List<string>();

	/// <summary>
	/// Indexed by PTDataType: TypeFromChar casts the matching index to the enum and the writer
	/// indexes by the enum, so this order must match the enum's.
	/// </summary>
	private static string[] s_aTypeIDs = {
		"S",		// PTDataType.String
		"I",		// PTDataType.Int
		"F",		// PTDataType.Float
		"L",		// PTDataType.Double
		"B",		// PTDataType.Bool
		"D",		// PTDataType.Date
		"T",		// PTDataType.DateTime
		"s"			// PTDataType.StringList
	};
	
	private const char		c_stringListDelimiterChar = '*';
	
	private const string 	c_unInitStr = "u_n_i_n_i_t_i_a_l_i_z_e_d";
	
	/// <summary>
	/// ConvertKeyValueDataToMemoryStream refuses any data with this many keys or fewer, so at least
	/// 11 are needed.
	/// </summary>
	private const int		minimumKeyValuesForValidSave = 10;


	public RenleRen(string strFileName)
	{

		m_strFileName = strFileName;

		m_nonHashedIDs.Add(HASH_ID);
		m_nonHashedIDs.Add(TIME_STAMP_ID);
	}

	public static string GetTypeID(int index)
	{
		return s_aTypeIDs[index];
	}

	public bool ContainsKey(string strKey)
	{
		return m_Data.ContainsKey(strKey);
	}

	public void Remove(string strKey)
	{
		if (m_Data.ContainsKey(strKey))
		{
			m_Data.Remove(strKey);
		}
	}

	public int GetNumKeys()
	{
		return m_Data.Count;
	}

	public void ClearAll()
	{
		m_iDirtyCount = m_Data.Count;
		m_Data.Clear();
	}

	public virtual bool Load()
	{
		MemoryStream Stream = PTFile.LoadFileToMemoryStream(m_strFileName);
		if (Stream == null)
		{
			return false;
		}

		// Only cleared once a stream exists, so a missing file leaves the current data in place.
		m_Data.Clear();

		return Parse(Stream);
	}

	public virtual bool Load(MemoryStream ms)
	{
		if(ms == null)
		{
			return false;
		}
		
		m_Data.Clear();
		
		return Parse(ms);
	}

	public void SetGUIDIfUnset()
	{
		if (!ContainsKey(SAVE_GUID_ID))
		{
			SetString(SAVE_GUID_ID, Guid.NewGuid().ToString());
		}
	}

	public void SetSaveInfo(DateTime timeStamp, string deviceName)
	{
		SetDateTime(TIME_STAMP_ID, timeStamp);
		SetString(DEVICE_NAME_ID, deviceName);
	}

	public DateTime GetSaveTimeStamp()
	{
		return GetDateTime(TIME_STAMP_ID, DateTime.MinValue);
	}

	/// <summary>
	/// The timestamp defaults to the current UTC time and the device name to this device's model.
	/// The stored UTC time is shifted by the local offset and formatted as a short culture-specific
	/// date and time.
	/// </summary>
	public void GetSaveInfo(ref string timeStamp, ref string deviceName, bool getCloud)
	{
		DateTime time = DateTime.UtcNow;

		time = GetDateTime(TIME_STAMP_ID, DateTime.UtcNow);
		deviceName = GetString(DEVICE_NAME_ID, SystemInfo.deviceModel);

		TimeZone zone = TimeZone.CurrentTimeZone;

		TimeSpan ts = zone.GetUtcOffset(time);

		DateTime adjustedTime = new DateTime();
		adjustedTime = time.Add(ts);

		timeStamp = adjustedTime.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
	}

	private static string BytesToStr(byte[] bytes)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
			sb.AppendFormat("{0:X2}", bytes[i]);
		return sb.ToString();
	}

	/// <summary>
	/// Feeds the ASCII bytes of each value, not its key, in key order, skipping empty keys, empty
	/// values and m_nonHashedIDs. It ends with the bytes of "Hash" and returns 40 uppercase hex
	/// digits.
	/// </summary>
	public string CalculateHash() // SHA1
	{
		SHA1 sha = SHA1.Create();
		foreach (KeyValuePair<string, PTValue> pair in m_Data)
		{
			// don't hash the "Hash" id or the date time stamp (so that the same file can be compared w/ different time stamps)
			if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value.m_strValue) && !m_nonHashedIDs.Contains(pair.Key))
			{
				byte[] bytes = Encoding.ASCII.GetBytes(pair.Value.m_strValue);
				sha.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
			}
		}

		byte[] endBytes = Encoding.ASCII.GetBytes(HASH_ID);
		sha.TransformFinalBlock(endBytes, 0, endBytes.Length);
		string hashstring = BytesToStr(sha.Hash);
		return hashstring;
	}

	protected MemoryStream ConvertKeyValueDataToMemoryStream()
	{
		// Returns null rather than a stream when there are too few keys, and no flags or counters
		// change in that case.
		if(m_Data.Count <= minimumKeyValuesForValidSave)
		{
			//Not valid save to write out
			return null;
		}
	
		MemoryStream ms = new MemoryStream();
		
		StringBuilder newStr = new StringBuilder(256, 4096);
		using (TextWriter tw = new StreamWriter(ms))
		{
			foreach (KeyValuePair<string, PTValue> pair in m_Data)
			{
				newStr.Length = 0;
				// A key "Score" holding Int 42 becomes the line "Score=I:42", which is the form
				// Parse expects.
				newStr.AppendFormat("{0}={1}:{2}", pair.Key, s_aTypeIDs[(int)pair.Value.m_eType], pair.Value.m_strValue);
				string strOut = newStr.ToString();

				tw.WriteLine(strOut);

				// Everything written counts as saved, so the modified flags and dirty count are
				// cleared together.
				pair.Value.m_bModified = false;
			}
			tw.Flush();
			ms.Flush();
		}

		m_iDirtyCount = 0;

		return ms;
	}
	
	protected bool Parse(MemoryStream Stream)
	{
		using (TextReader tr = new StreamReader(Stream))
		{
			string strLine = tr.ReadLine();
			while (strLine != null)
			{
				// Empty lines and lines starting with '[' are skipped, so section headers may
				// appear in the file.
				if (strLine.Length > 0 && strLine[0] != '[')
				{
					int iEquals = strLine.IndexOf('=');

					// For "Score=I:42", iEquals is 5, the type char is at 6, and the value starts
					// at 8 after the ':'. The check needs the type and separator chars to exist,
					// though the value may be empty.
					if (iEquals >= 0 && strLine.Length >= iEquals + 3)
					{
						string strKey = strLine.Substring(0, iEquals);
						string strValue = strLine.Substring(iEquals + 3);
						char cType = strLine[iEquals + 1];

						PTDataType eType = TypeFromChar(cType);
						if (eType != PTDataType.Count)
						{
							// Loaded values are marked unmodified, and a repeated key keeps its
							// last line.
							m_Data[strKey] = new PTValue(strValue, eType, false);
						}
						else
						{
							// An unknown type char fails the whole parse, but entries read before
							// it stay in m_Data.
							tr.Close();
							return false;
						}
					}
					else
					{
						tr.Close();
						return false;
					}
				}
	
				strLine = tr.ReadLine();
			}
			tr.Close();
			Stream.Dispose();
		}
		Debug.Log("*** returning");
		return true;
	}

	//============
	private PTDataType TypeFromChar(char cType)
	{
		// Matches only the first char of each ID. PTDataType.Count means no match.
		for (int i = 0; i < (int)PTDataType.Count; ++i)
		{
			if (cType == s_aTypeIDs[i][0])
			{
				return (PTDataType)i;
			}
		}

		return PTDataType.Count;
	}

	//============
	private void SetValue(string strKey, string strVal, PTDataType eType)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			// A null stored value is swapped for the sentinel so that Equals can be called and any
			// new value counts as a change.
			if (ptValue.m_strValue == null)
			{
				ptValue.m_strValue = c_unInitStr;
			}
			// An existing key keeps its stored type; eType is used only when the key is new.
			if (ptValue.m_strValue.Equals(strVal) == false)
			{
				ptValue.m_strValue = strVal;

				// The modified flag makes each key add to the dirty count once between writes.
				if (!ptValue.m_bModified)
				{
					ptValue.m_bModified = true;
					++m_iDirtyCount;
				}
			}
		}
		else
		{
			m_Data[strKey] = new PTValue(strVal, eType, true);
			++m_iDirtyCount;
		}
	}

	//============
	public void SetString(string strKey, string strValue)
	{
		SetValue(strKey, strValue, PTDataType.String);
	}

	//============
	public void SetInt(string strKey, int iValue)
	{
		SetValue(strKey, iValue.ToString(), PTDataType.Int);
	}

	//============
	public void SetFloat(string strKey, float fValue)
	{
		// Stores the float's raw bits as a decimal uint, so the value round-trips exactly. For
		// example, 1.0f is stored as "1065353216".
		uint ui = BitConverter.ToUInt32(BitConverter.GetBytes(fValue), 0);
		SetValue(strKey, ui.ToString(), PTDataType.Float);
	}

	//============
	public void SetDouble(string strKey, double fValue)
	{
		// Stores the double's raw bits the same way, so 1.0 becomes "4607182418800017408".
		ulong ui = BitConverter.ToUInt64(BitConverter.GetBytes(fValue), 0);
		SetValue(strKey, ui.ToString(), PTDataType.Double);
	}

	//============
	public void SetBool(string strKey, bool bValue)
	{
		// Bool is just 0 or 1
		SetValue(strKey, (bValue == true) ? "1" : "0", PTDataType.Bool);
	}

	//============
	public void SetDate(string strKey, DateTime dtValue)
	{
		// ISO 8601 format (with no dashes) will sort as a string as well
		// as it will as a date
		SetValue(strKey, dtValue.ToString("yyyyMMdd", CultureInfo.InvariantCulture), PTDataType.Date);
	}

	//============
	public void SetDateTime(string strKey, DateTime dtValue)
	{
		// ISO 8601 format (with no dashes) will sort as a string as well
		// as it will as a date
		SetValue(strKey, dtValue.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture), PTDataType.DateTime);
	}

	//============
	public void SetEnum<TEnum>(string strKey, TEnum value)
	{
		SetString(strKey, value.ToString());
	}

	//============
	public void SetBitFlag(string strKey, int bitIndex, bool value)
	{
		// Flags are packed 32 per Int key named strKey plus the word index. Bit 37 goes to key
		// strKey+"1", bit 5.
		int intIndex = bitIndex / 32;
		bitIndex -= intIndex * 32;

		int curValue = GetInt(strKey + intIndex, 0);
		if (value)
		{
			// Setting bit 31 makes the stored int negative, which GetInt still parses.
			curValue |= 1 << bitIndex;
		}
		else
		{
			curValue &= ~(1 << bitIndex);
		}

		SetInt(strKey + intIndex, curValue);
	}

	//============
	public void SetStringList(string strKey, List<String> bValue)
	{
		StringBuilder strBuilder = new StringBuilder();
		
		for(int index=0; index<bValue.Count; index++)
		{
			// Entries holding a newline or the delimiter are dropped, since either would break the
			// line format or the split.
			if(bValue[index].Contains("\n") || bValue[index].Contains(c_stringListDelimiterChar))
			{
				continue;
			}
			
			strBuilder.Append(bValue[index]);
			// Joins with '*', so ["a","b"] is stored as "a*b".
			if(index!=(bValue.Count-1))
			{
				strBuilder.Append(c_stringListDelimiterChar);
			}
		}
		
		SetValue(strKey, strBuilder.ToString(), PTDataType.StringList);
	}

	//============
	public string GetString(string strKey, string strDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			// Returns the raw stored string whatever its type, including null if one was stored.
			return ptValue.m_strValue;
		}

		return strDefault;
	}

	//============
	public int GetInt(string strKey, int iDefault = 0)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			int iValue = 0;
			// A missing key or an unparsable value both give the default.
			if (int.TryParse(ptValue.m_strValue, out iValue))
			{
				return iValue;
			}
		}

		return iDefault;
	}

	//============
	public float GetFloat(string strKey, float fDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			uint ui = 0;
			// Reads back the bit pattern written by SetFloat, not a decimal float.
			if (uint.TryParse(ptValue.m_strValue, out ui))
			{
				float fValue = BitConverter.ToSingle(BitConverter.GetBytes(ui), 0);
				return fValue;
			}
		}

		return fDefault;
	}

	//============
	public double GetDouble(string strKey, double fDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			ulong ui = 0;
			if (ulong.TryParse(ptValue.m_strValue, out ui))
			{
				double fValue = BitConverter.ToDouble(BitConverter.GetBytes(ui), 0);
				return fValue;
			}
		}

		return fDefault;
	}

	//============
	public bool GetBool(string strKey, bool bDefault = false)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			// Bool is just 0 or 1
			return (ptValue.m_strValue == "1");
		}

		return bDefault;
	}

	//============
	public DateTime GetDate(string strKey, DateTime dtDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			// ISO 8601 format (with no dashes) will read as a straight date
			DateTime dtValue = new DateTime();
			if (DateTime.TryParseExact(ptValue.m_strValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
			{
				return dtValue;
			}
		}

		return dtDefault;
	}

	//============
	public DateTime GetDateTime(string strKey, DateTime dtDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			// ISO 8601 format (with no dashes) will sort as a string as well
			// as it will as a date
			DateTime dtValue = new DateTime();
			if (DateTime.TryParseExact(ptValue.m_strValue, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
			{
				return dtValue;
			}
		}

		return dtDefault;
	}

	//============
	public TEnum GetEnum<TEnum>(string strKey, TEnum eDefault)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			if (ptValue.m_strValue != null)
			{
				// Only an exact defined member name is accepted; anything else returns the default
				// instead of throwing from Parse.
				if (Enum.IsDefined(typeof(TEnum), ptValue.m_strValue) == false)
				{
					return eDefault;
				}
			}
			else
			{
				return eDefault;
			}

			TEnum value = (TEnum)System.Enum.Parse(typeof(TEnum), ptValue.m_strValue);
			return value;
		}

		return eDefault;
	}

	//============
	public bool GetBitFlag(string strKey, int bitIndex)
	{
		int intIndex = bitIndex / 32;
		bitIndex -= intIndex * 32;

		// Uses the same word key and bit position as SetBitFlag, and a missing word reads as all
		// flags clear.
		int curValue = GetInt(strKey + intIndex, 0);

		return ((curValue & 1 << bitIndex) != 0);
	}

	//============
	public List<String> GetStringList(string strKey)
	{
		PTValue ptValue = null;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			List<String> newList = ParseStringListValue(ptValue.m_strValue);
			return newList;
		}
		
		return new List<String>();	
	}	
	
	//============
	private void CheckTypeOnSet(string strKey, PTDataType eType)
	{
		PTValue ptValue;
		if (m_Data.TryGetValue(strKey, out ptValue))
		{
			Debug.Assert(eType == ptValue.m_eType);
		}

		// You will probably hit this assert if you have a string key with a newline ('\n') in it!
		// If it the string VALUE that has a newline, or if the value is the result
		// of a copy operation, you may handle the newline safely.
		Debug.Assert(strKey.Contains("=") == false && strKey.Contains("\n") == false);
	}

	//============
	private void CheckTypeOnGet(string strKey, PTDataType eType, PTDataType eExpectedType)
	{
	}

	//============
	public SortedDictionary<string, PTValue> GetData()
	{
		// Returns the live dictionary, so changes made through it skip the dirty count and
		// modified flags.
		return m_Data;
	}

	private List<String> ParseStringListValue(string m_strValue)
	{
		List<String> strList = new List<String>();
		// An empty stored string gives an empty list rather than a list holding one empty entry.
		if (m_strValue.Length == 0)
			return strList;
		string[] strArray = m_strValue.Split(c_stringListDelimiterChar);
		for(int index=0; index<strArray.Length; index++)
			strList.Add(strArray[index]);
		
		return strList;
	}
}
