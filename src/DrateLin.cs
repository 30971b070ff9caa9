using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using TMPro;

public class DrateLin
{
	public enum Platform
	{
		Unknown,

		iOS,
		Android,
		Win10,
		Facebook,
		tvOS
	}

	private static Dictionary<string, DrateLinBlock> s_textBlocks = new Dictionary<string, DrateLinBlock>();
	private static Platform s_currentPlatform = Platform.Android;

	public static void LoadAndRegisterBlock(string blockID)
	{
		// The resource name is the block id, an underscore and the current language id, so the
		// same block loads a different file per language.
		string resourceFilename = blockID + "_" + PTLanguages.GetCurrentLanguageID();

		if (PTXmlResourceContainer.Load(resourceFilename))
		{
			RegisterBlock(blockID);
		}
	}

	public static void RegisterBlock(string blockID)
	{
		// Add the requested block to our dictionary
		DrateLinBlock blockToRegister = (DrateLinBlock)PTXmlResources.Instance.Find(blockID);
		// Dictionary.Add throws on an id that is already registered, so a block must be
		// unregistered before it is registered again.
		s_textBlocks.Add(blockID, blockToRegister);
		// The block is flattened for the platform in effect now; platform entries take precedence
		// over shared ones.
		s_textBlocks[blockID].TransferToDictionary(s_currentPlatform.ToString());
	}

	public static void UnregisterBlock(string blockID)
	{
		s_textBlocks.Remove(blockID);
	}

	/// <summary>
	/// Unregister then unload the block by id. Useful if you don't plan on accessing the DrateLinBlock's data again.
	/// NOTE that if you acquired a handle a DrateLinBlock before calling this, that handle will then be invalid.
	/// </summary>
	/// <param name="blockID">Block id.</param>
	public static void UnregisterBlockAndUnload(string blockID)
	{
		UnregisterBlock(blockID);
		PTXmlResources.Instance.Remove(blockID);
	}

	/// <summary>
	/// Reload registered text blocks, for use after a language change
	/// </summary>
	public static void ReloadAllBlocks()
	{
		// The keys are copied first because the loop below removes and re-adds entries, which
		// would break enumeration over s_textBlocks.Keys.
		List<string> blockIDs = new List<string>();

		// collect a copy of the block ids
		foreach (string blockID in s_textBlocks.Keys)
		{
			blockIDs.Add(blockID);
		}

		// unregister, unload,
		foreach (string blockID in blockIDs)
		{
			// register, and reload all text
			UnregisterBlockAndUnload(blockID);
			LoadAndRegisterBlock(blockID);
		}
	}

	public static string Get(string blockID, string strID, bool useInputMethodVariants = false)
	{
		// If block is not yet registered, check if it's loaded and register it. Otherwise load and register it.
		if (!s_textBlocks.ContainsKey(blockID))
		{
			var block = PTXmlResources.Instance.Get(blockID);
			if (block == null)
			{
				LoadAndRegisterBlock(blockID);
			}
			else
			{
				RegisterBlock(blockID);
			}
		}

		if (!s_textBlocks.ContainsKey(blockID))
			return "[MISSING!]";

		// requested block must be loaded already, find the string in the block
		string result = s_textBlocks[blockID].GetString(strID, useInputMethodVariants);
		// A null result means no key matched. The "[MISSING!]" marker is what
		// DrateLinStringID.EditorRefreshTextFromStringID checks for.
		if (result != null)
			return result;
		else
			return "[MISSING!]";
	}

	public static bool IsBlockRegistered(string blockID)
	{
		return s_textBlocks.ContainsKey(blockID);
	}
}
