using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The codex: nested lore entries read from the CodexData resource. An entry is unlocked once the
/// level named by its UnlockAt is unlocked (an entry without UnlockAt is always open).
/// </summary>
public class CodexData : PTXmlResource
{
	[XmlAttribute("Type")]
	public string Type
	{
		get { return "CodexData"; }
		set { }
	}

	public List<CodexEntry> CodexEntryList = new List<CodexEntry>();

	public void UpdateUnlocking()
	{
		UpdateUnlocking(CodexEntryList);
	}

	public int GetNumUnlocked()
	{
		return Count(CodexEntryList, true);
	}

	public int GetNumEntries()
	{
		return Count(CodexEntryList, false);
	}

	private static void UpdateUnlocking(List<CodexEntry> entries)
	{
		if (entries == null)
		{
			return;
		}

		foreach (CodexEntry entry in entries)
		{
			entry.Unlocked = string.IsNullOrEmpty(entry.UnlockAt) || GameDataUnlocking.GetLevelUnlocked(entry.UnlockAt);
			UpdateUnlocking(entry.CodexEntryList);
		}
	}

	private static int Count(List<CodexEntry> entries, bool unlockedOnly)
	{
		int count = 0;
		if (entries != null)
		{
			foreach (CodexEntry entry in entries)
			{
				if (!unlockedOnly || entry.Unlocked)
				{
					count++;
				}
				count += Count(entry.CodexEntryList, unlockedOnly);
			}
		}
		return count;
	}
}
