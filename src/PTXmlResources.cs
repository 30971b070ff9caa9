using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Class that inherits from this needs an entry in PTSerializerCache

internal class PTXmlResources
{
	public delegate void ResourceIterator(string key, PTXmlResource res);

	// This class is responsible for managing resources.
	private Hashtable m_resourceHashTable = null;

	public static PTXmlResources Instance = new PTXmlResources();

	public PTXmlResources()
	{
		//Only create the hashtable once in constructor, *NEVER* in Init()
		m_resourceHashTable = new Hashtable();
	}
	
	/// <summary>
	/// Later adds for a key already present are ignored without notice.
	/// </summary>
	public void Add(string key, PTXmlResource ires)
	{
		if(!m_resourceHashTable.ContainsKey(key)) //don't allow more than one per key
		{
			m_resourceHashTable.Add(key, ires);
		}
	}
	
	public void Remove(string key)
	{
		m_resourceHashTable.Remove(key);
	}

	/// <summary>
	/// A missing key gives null, since Hashtable returns null rather than throwing.
	/// </summary>
	public PTXmlResource Get(string key)
	{
		return (PTXmlResource)m_resourceHashTable[key];
	}

	public PTXmlResource Find(string key)
	{
		return (PTXmlResource)m_resourceHashTable[key];
	}

	public void Clear(uint LSR)
	{
		// Keys are copied first because removing from a Hashtable while enumerating it throws.
		List<object> experimentIndexHandles = new List<object>();

		foreach (DictionaryEntry entry in m_resourceHashTable)
		{
			experimentIndexHandles.Add(entry.Key);
		}

		foreach (string handle in experimentIndexHandles)
		{
			Remove(handle);
		}
	}

	//Used for debugging resources, to print them at the start and end
	public void PrintResources(string name)
	{
		MonoBehaviour.print("-----------------------");
		MonoBehaviour.print("At: " + name);
		MonoBehaviour.print("Current Resource List: ");
		foreach (DictionaryEntry entry in m_resourceHashTable)
		{
			MonoBehaviour.print(entry.Key);
		}
		MonoBehaviour.print("-----------------------");
	}

	/// <summary>
	/// Hashtable order is not defined, so callers must not rely on it.
	/// </summary>
	public void IterateOver(ResourceIterator iterator)
	{
		foreach (DictionaryEntry entry in m_resourceHashTable)
		{
			iterator((string) entry.Key, (PTXmlResource) entry.Value);
		}
	}

	public int GetNumResources()
	{
		return m_resourceHashTable.Count;
	}
}
