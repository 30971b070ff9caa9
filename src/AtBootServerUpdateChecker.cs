using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Checks to see whether there are any updates to script.
/// </summary>
public class AtBootServerUpdateChecker : MonoBehaviour
{
	enum EState
	{
		Initial,
		FetchServerSettings,
		ServerSettingsFetched,
		FetchingFileUpdates,
		Done,
		Failed,
	}
	private EState m_eState = EState.Initial;
	private EState m_eStateLast = EState.Initial;

	enum EFileFetchState
	{
		Idle,
		Fetching
	}
	private EFileFetchState m_eFileFetchState = EFileFetchState.Idle;
	
	
	private ServerSettingsInterface			m_cServerInterface	= null;
	private PTServerSettingsParser			m_cCachedSettings	= null;
	
	private class RequiredFileUpdate
	{
		public string m_strServerFileId;
		public string m_strServerPath;
		public RequiredFileUpdate(string strServerFileId, string strServerPath)
		{
			m_strServerFileId	= strServerFileId;
			m_strServerPath		= strServerPath;
		}
	}
	private List<RequiredFileUpdate> m_lstRequiredFileUpdates = new List<RequiredFileUpdate>();
	
	
	public static AtBootServerUpdateChecker Create(GameObject cParentObject)
	{
		GameObject cObj = new GameObject("[AtBootServerUpdateChecker]");
		cObj.transform.parent = cParentObject.transform;
		AtBootServerUpdateChecker cUpdater = cObj.AddComponent<AtBootServerUpdateChecker>();
		return cUpdater;
	}
	
	public bool HasFetchedServerSettings()
	{
		// True for every state reached after the settings callback, including Done when the
		// callback got no settings.
		return		CurrentStateIs(EState.ServerSettingsFetched)
				||	CurrentStateIs(EState.FetchingFileUpdates)
				||	CurrentStateIs(EState.Done);
	}
	
	public bool AsyncFetchServerSettings()
	{
		if(CurrentStateIs(EState.Initial))
		{
			SetState(EState.FetchServerSettings);
			m_cCachedSettings = ServerSettingsInterface.GetInstance().LoadCachedServerSettings();
			// The cached copy must be loaded before the download starts, because the callback
			// compares against it.
			return ServerSettingsInterface.GetInstance().AtBoot_DownloadSettingsAndCallback(cbOnServerSettingsFetched);
		}
		// Only the first call from Initial starts a fetch; later calls do nothing.
		return false;
	}
	
	public bool LocalFilesRequireUpdating()
	{
		return (m_lstRequiredFileUpdates.Count > 0);
	}
		
	public bool AsyncBeginUpdatingRequiredLocalFilesFromServer()
	{
		if(LocalFilesRequireUpdating() == false)
		{
			return false;
		}
		
		// The Update loop reads from this point on and downloads the queue one file at a time.
		SetState(EState.FetchingFileUpdates);
		return true;
	}	
	
	public bool IsStillUpdatingRequiredLocalFilesFromServer()
	{
		return CurrentStateIs(EState.FetchingFileUpdates);
	}
	
	public bool HasSuccessfullyUpdatedRequiredLocalFilesFromServer()
	{
		return CurrentStateIs(EState.Done);
	}
		
	private void SetState(EState eNewState)
	{
		m_eStateLast = m_eState;
		m_eState = eNewState;
	}
	private bool CurrentStateIs(EState eArgState)
	{
		return (eArgState == m_eState);
	}
	private bool IsFirstFrameOfCurrentState()
	{
		// True until the next SetState, because only SetState moves the last state along.
		return (m_eStateLast != m_eState);
	}
	private bool IsInitialised()
	{
		return (null != m_cServerInterface);
	}
	
	private RequiredFileUpdate PopRequiredFileUpdate()
	{
		RequiredFileUpdate cFileUpdate = null;
		if(m_lstRequiredFileUpdates.Count > 0)
		{
			// Takes from the front of the queue, the same order Update downloads in.
			cFileUpdate = m_lstRequiredFileUpdates[0];
			m_lstRequiredFileUpdates.Remove(cFileUpdate);
		}
		return cFileUpdate;
	}
	
	void Update()
	{
		switch(m_eState)
		{
		case EState.Initial:
		{
		}
		break;
			
		case EState.FetchServerSettings:
		{
		}
		break;
		
		case EState.ServerSettingsFetched:
		{
		}
		break;
		
		case EState.FetchingFileUpdates:
		{
			switch(m_eFileFetchState)
			{
			case EFileFetchState.Idle:
			{
				// Fetch the next file!
				if(m_lstRequiredFileUpdates.Count > 0)
				{
					// The entry stays queued while its download runs; the callback reads index 0
					// to know which file arrived and removes it only after saving.
					RequiredFileUpdate cFileToGet = m_lstRequiredFileUpdates[0];
					ServerSettingsInterface.GetInstance().AtBoot_DownloadServerFileAndCallback(cFileToGet.m_strServerPath, cbOnServerFileDownloaded);
					// Blocks another request until the callback sets Idle again, so only one
					// download is ever in flight.
					m_eFileFetchState = EFileFetchState.Fetching;
				}
				else
				{
					// An empty queue ends the update successfully.
					SetState(EState.Done);
				}
			}
			break;
			
			case EFileFetchState.Fetching:
			{
			}
			break;
			}
		}
		break;
		
		case EState.Done:
		break;
		}

	}
	
	private void cbOnServerSettingsFetched(PTServerSettingsParser cServerSettingsParser)
	{
		string strMethodName = MethodBase.GetCurrentMethod().Name;
		
		// If we totally failed, then just stop!
		if(null == cServerSettingsParser)
		{
			// A failed settings download ends as Done with nothing queued, so callers see it as
			// success.
			SetState(EState.Done);
			return;
		}
		

		// We had no cached version, so refresh everything!
		if(null == m_cCachedSettings)
		{
			// Grab all the files potentially in the local cache
			// and build all the file update needs straight from the server settings
			
			// Get the Ids of all the files we think are part of the local cache.
			string[] strLocalFileIds = ServerFileLocalCacheManager.P_cInstance.GetServerFileIdsOfFilesPotentiallyInLocalCache();
		
			// Get the required URI for them, and then get them!
			foreach(string strLocalFileId in strLocalFileIds)
			{
				string strFilePathInServerSettings	= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Path(strLocalFileId);
				// A missing path entry gives an empty path, which is still queued.
				string strFilePath					= cServerSettingsParser.GetString(strFilePathInServerSettings, "", ServerSettingsInterface.CurrentPlatform);
				m_lstRequiredFileUpdates.Add(new RequiredFileUpdate(strLocalFileId, strFilePath));
				
			}
			
		}
		// We had a valid cached version..
		else
		{
			PTVersionNumber cBadVersionNum = ServerSettingsInterface.P_cInvalidVersionNumber;
			// When the settings versions match, no file is checked or queued.
			if(false == ServerSettingsInterface.GetInstance().LocalSettingsAreInSyncWithServer())
			{
				Debug.Log("<color=#FF0000>" +this.GetType().Name+"."+strMethodName+"</color>: server settings cached:" + ServerSettingsInterface.GetInstance().GetServerSettingsVersionLocal() + "  on server:" + ServerSettingsInterface.GetInstance().GetServerSettingsVersionServer());

				// Get the Ids of all the files we think are part of the local cache.
				string[] strLocalFileIds = ServerFileLocalCacheManager.P_cInstance.GetServerFileIdsOfFilesPotentiallyInLocalCache();
			
				// Get the required URI for them, and then get them!
				foreach(string strLocalFileId in strLocalFileIds)
				{
					string strFileServerSettingsVersionId	= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Version(strLocalFileId);
					string strFileServerSettingsPathId		= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Path(strLocalFileId);
					// A file missing from either settings copy uses the invalid version number,
					// and the comparison below decides whether it is queued.
					PTVersionNumber cLocalFileVersion		= m_cCachedSettings.GetVersionNumber(strFileServerSettingsVersionId, cBadVersionNum, ServerSettingsInterface.CurrentPlatform);
					PTVersionNumber cServerFileVersion		= cServerSettingsParser.GetVersionNumber(strFileServerSettingsVersionId, cBadVersionNum, ServerSettingsInterface.CurrentPlatform);
									
					string strFileServerPath				= cServerSettingsParser.GetString(strFileServerSettingsPathId, "", ServerSettingsInterface.CurrentPlatform);
					
					// Now that we have the version numbers and the URI, then we can check the
					// version numbers and get the files.
					
					if(cLocalFileVersion < cServerFileVersion)
					{
						m_lstRequiredFileUpdates.Add(new RequiredFileUpdate(strLocalFileId, strFileServerPath));	
					}
					else
					{
						// No need to update the local file.
					}
				}
			}
			else
			{
				// No need to update - The server settings are in sync!
			}

		}
		// Settings-fetched state only; file downloads wait until
		// AsyncBeginUpdatingRequiredLocalFilesFromServer is called.
		SetState(EState.ServerSettingsFetched);

	}
	
	private void cbOnServerFileDownloaded(WWW cServerData)
	{
		string strMethodName = MethodBase.GetCurrentMethod().Name;
		RequiredFileUpdate cFileBeingFetched = m_lstRequiredFileUpdates[0];
		
		// An empty or null response counts as failure; the file stays queued and the fetch state
		// stays Fetching, so nothing else downloads.
		if(null != cServerData && cServerData.bytes.Length > 0)
		{
			System.IO.MemoryStream cMemoryStream = new System.IO.MemoryStream(cServerData.bytes);
			ServerFileLocalCacheManager.P_cInstance.SaveFileToLocalCache(cFileBeingFetched.m_strServerFileId, cMemoryStream);
			// Removal comes after saving, so a file is only dequeued once it has been written
			// locally.
			m_lstRequiredFileUpdates.Remove(cFileBeingFetched);
		
			m_eFileFetchState = EFileFetchState.Idle;
		}
		else
		{
			SetState(EState.Failed);
		}
	}
	
}
