/*
 * Describes one codex entry read from XML string attributes, with its child entries nested in
 * CodexEntryList, plus four runtime fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CodexEntry
{
	public List<CodexEntry> CodexEntryList;

	[XmlAttribute("StringID")]
	public string StringID;

	[XmlAttribute("TextContent")]
	public string TextContent;

	[XmlAttribute("ImageContent")]
	public string ImageContent;

	[XmlAttribute("UnlockAt")]
	public string UnlockAt;



	/// <summary>
	/// Seen, Unlocked, Open and UIEntryIndex are marked [NonSerialized] and are set at runtime, not
	/// read from data.
	/// </summary>
	[NonSerialized]
	public bool Seen;
	[NonSerialized]
	public bool Unlocked;
	[NonSerialized]
	public bool Open;
	[NonSerialized]
	public int UIEntryIndex;
}
