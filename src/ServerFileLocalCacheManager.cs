using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Keeps the data files that the server settings can replace (newer GameData, CoreValues, ...) in
/// a local cache under Application.persistentDataPath. A file found there is used in place of the
/// copy shipped in Resources.
/// </summary>
public class ServerFileLocalCacheManager
{
	private const string k_strCachePrefix = "ServerFileCache_";

	/// <summary>
	/// The data files that are read through the cache: the GameData XML and the XML resource
	/// containers that GameData loads.
	/// </summary>
	private static readonly string[] s_serverFileIds =
	{
		"GameData",
		"CoreValues",
		"QuestsData",
		"InterventionData",
		"InAppPurchases",
		"ScoreDefs",
		"UnlockDefs",
		"CodexData",
		"SupplyDropsData",
		"AdvertisingData",
	};

	private static ServerFileLocalCacheManager s_instance = null;

	public static ServerFileLocalCacheManager P_cInstance
	{
		get { return s_instance; }
	}

	public static void Create()
	{
		if (s_instance == null)
		{
			s_instance = new ServerFileLocalCacheManager();
		}
	}

	public string[] GetServerFileIdsOfFilesPotentiallyInLocalCache()
	{
		return s_serverFileIds;
	}

	/// <summary>
	/// The server settings key that holds where the file is on the server.
	/// </summary>
	public static string FileIdGetServerSettingsId_Path(string fileId)
	{
		return "Files." + fileId + ".Path";
	}

	/// <summary>
	/// The server settings key that holds the file's version.
	/// </summary>
	public static string FileIdGetServerSettingsId_Version(string fileId)
	{
		return "Files." + fileId + ".Version";
	}

	public void SaveFileToLocalCache(string fileId, MemoryStream data)
	{
		PTFile.Save(k_strCachePrefix + fileId, data);
	}

	/// <summary>
	/// The cached copy of the resource, or null when the cache does not hold it.
	/// </summary>
	public MemoryStream OpenCachedFileForResource(string fileId)
	{
		return PTFile.LoadFileToMemoryStream(k_strCachePrefix + fileId);
	}

	/// <summary>
	/// The cached copy when there is one, else the copy in Resources. An empty document when
	/// neither exists.
	/// </summary>
	public static XmlDocument GetXMLDocumentFromLocalCacheIfExistsOrResourceIfNot(string fileId)
	{
		XmlDocument doc = new XmlDocument();

		MemoryStream cached = (s_instance != null) ? s_instance.OpenCachedFileForResource(fileId) : null;
		if (cached != null)
		{
			doc.Load(cached);
			return doc;
		}

		TextAsset asset = Resources.Load(fileId) as TextAsset;
		if (asset != null)
		{
			doc.LoadXml(asset.text);
		}
		return doc;
	}
}
