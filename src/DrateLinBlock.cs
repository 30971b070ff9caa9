using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

/// This facilitates loading all the strings for given platform at each scene
/// 
public class DrateLinBlockEntry
{
	/// <summary>
	/// An entry deserializes from an element like &lt;Str ID="..." Loc="..."/&gt;.
	/// </summary>
	[XmlAttribute("ID")]
	public string m_stringID;

	[XmlAttribute("Loc")]
	public string m_string;

	/// <summary>
	/// XmlSerializer needs a parameterless constructor.
	/// </summary>
	public DrateLinBlockEntry()
	{
	}

	public DrateLinBlockEntry(string id, string str)
	{
		m_stringID = id;
		m_string = str;
	} // DrateLinBlockEntry
} // DrateLinBlockEntry

/// Following docs from this overview:
/// http://net-informations.com/csharp/xml/serialization-arrays.htm
/// 
public class TextList
{
	/// <summary>
	/// An empty Platform or "all" in any case applies to every platform. Other values are matched
	/// case-insensitively against the name passed to TransferToDictionary.
	/// </summary>
	[XmlAttribute("Platform")]
	public string Platform = string.Empty;

	[XmlElement("Str")]
	public List<DrateLinBlockEntry> StringList = new List<DrateLinBlockEntry>();

	/// <summary>
	/// This returns the same list, not a copy.
	/// </summary>
	public static implicit operator List<DrateLinBlockEntry>(TextList tl)
	{
		return tl.StringList;
	}
} // TextList

/// <summary>
/// Xml resource subclass, for each game or app, this is used to create the XML text
/// resource structures that are expected to have a [string ID]/[string value] pair format
/// </summary>
public class DrateLinBlock : PTXmlResource
{
	private Dictionary<string, string> m_textDict;

	[XmlAttribute("Type")]
	public string Type { get {return "DrateLinBlock"; } set {;} }

	[XmlElement("TextList")]
	public List<TextList> TextLists;

	/// <summary>
	/// Only the first shared list and the first matching platform list are used, and later
	/// duplicates are ignored. TextLists is set to null at the end, so a later call on the same
	/// loaded block keeps the dictionary it made.
	/// </summary>
	public void TransferToDictionary(string platform)
	{
		if (TextLists == null)
			return;

		m_textDict = new Dictionary<string, string>();

		// // need to see if the given block was declared for this platform
		// // OR to get all platforms irrespective of the current platform
		TextList allTL = null;
		TextList platTL = null;

		// // loop through the list and get the first TextList that is for this platform
		// // for all platforms
		foreach (TextList tl in this.TextLists)
		{
			if (string.IsNullOrEmpty(tl.Platform) || tl.Platform.ToLower() == "all")
			{
				if (allTL == null)
					allTL = tl;
				else
				{
					// // this should not happen - we have at least 2 declarations for all platforms.
				}
			}
			else if (tl.Platform.ToLower() == platform.ToLower() && platTL == null)
				platTL = tl;
			else
			{
				// // either found more than one platform registration - programmer conflict? or we are not on
				// // a platform that was registered, or we are on a platform that was declared before.
			}
		}

		// after doing a block search for end of TextList, add entries to our dictionary
		if (allTL != null)
		{
			// Add throws ArgumentException if the shared list repeats an id.
			for (int i = 0; i < allTL.StringList.Count; i++)
				m_textDict.Add(allTL.StringList[i].m_stringID, allTL.StringList[i].m_string);
		}

		if (platTL != null)
		{
			for (int i = 0; i < platTL.StringList.Count; i++)
			{
				string id = platTL.StringList[i].m_stringID;
				string data = platTL.StringList[i].m_string;

				// // first check if we need to replace current entry - since current platform string data could 
				// // overwrite *all* platform entries with the same string ID
				if (m_textDict.ContainsKey(id))
				{
					m_textDict[id] = data;
				}
				else
				{
					m_textDict.Add(id, data);
				}
			} // for
		} // if

		// After this, only m_textDict holds the strings.
		TextLists = null;
	} // TransferToDictionary

	/// <summary>
	/// For Default or Touch, this tries the plain id, then id + "#INPUT:TOUCH". For other methods,
	/// it tries id + "#INPUT:" + the upper-cased enum name, then the plain id. When the flag is
	/// false, the controls manager is never queried.
	/// </summary>
	public string GetString(string strID, bool useInputMethodVariants = false)
	{
		string deviceBasedStr = string.Empty;

		InputMethod inputMethod = InputMethod.Default;

		if (useInputMethodVariants)
		{
			inputMethod = PT.ControlsManager.State.CurrentInputMethod();
		}
						
		if (inputMethod == InputMethod.Default || inputMethod == InputMethod.Touch)
		{
			// don't suffix
			if (m_textDict.TryGetValue(strID, out deviceBasedStr))
				return deviceBasedStr;
			if (m_textDict.TryGetValue(strID + "#INPUT:TOUCH", out deviceBasedStr))
				return deviceBasedStr;
		}
		else
		{
			string inputStr = inputMethod.ToString().ToUpper();

			// check 1x suffix
			if (m_textDict.TryGetValue(strID+ "#INPUT:" + inputStr, out deviceBasedStr))
				return deviceBasedStr;
			
			// if row not found for suffixed string ID, try the unsured string id row instead
			if (m_textDict.TryGetValue(strID, out deviceBasedStr))
				return deviceBasedStr;
		}

		// Reaching here means every TryGetValue failed, and a failed TryGetValue leaves this null
		// rather than empty.
		return deviceBasedStr;
	} // GetString

	public void Add(string strID, string str)
	{
		// This requires TransferToDictionary to have run. It throws if strID already exists.
		m_textDict.Add(strID, str);
	} // Add
} // DrateLinBlock
