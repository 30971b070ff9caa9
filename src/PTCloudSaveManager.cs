/*
 * Keeps one persistent instance that reads the Google Play Games saved game "savedata.dat", hands
 * the bytes to PTCloudFile, and runs a dialog flow for choosing between a conflicting cloud save
 * and the local save. When the save store reports a conflict, CheckCloudSave fills the static
 * SaveInfo snapshots for each side. CheckConflicts then starts the flow once, guarded by
 * s_conflictFlowInProgress, which stays set until a confirm handler clears it. Button handlers
 * close the active dialog and queue the next one, and the static entry points do nothing until
 * Awake has set s_instance.
 */
using System;

using System.Text;  // Encoding

using System.IO;	// Memory Stream

using GooglePlayGames.BasicApi;

using GooglePlayGames.BasicApi.SavedGame;

using GooglePlayGames;

using UnityEngine;

public class PTCloudSaveManager : MonoBehaviour
{
	/// <summary>
	/// Queued by OnTakeCloudSave, OnTakeLocalSave and OnChooseCloudConflict respectively, as the
	/// second step after the player's first choice.
	/// </summary>
	[SerializeField] private PTUIDialogDefinition	m_confirmCloudDialog;
	[SerializeField] private PTUIDialogDefinition	m_confirmLocalDialog;
	[SerializeField] private PTUIDialogDefinition	m_confirmCloudConflictDialog;

	/// <summary>
	/// Stored by OnChooseCloudConflict, run at most once by OnConfirmCloudConflict and then
	/// cleared; a later ChooseCloudConflict replaces it.
	/// </summary>
	private	Action	m_onConfirmCloudConflict = null;
	
	private PTUIDialogBase m_saveConflictedDialog;

	private static PTCloudSaveManager s_instance = null;

	/// <summary>
	/// Set when CheckConflicts starts the flow and cleared only by the three confirm handlers, so
	/// the conflict dialog is not queued twice and NeedsResolve reports false while a choice is
	/// pending.
	/// </summary>
	private static bool	s_conflictFlowInProgress = false;

	/// <summary>
	/// IDriveHelperDialogTrigger only sets this to true; it is public so other code can read and
	/// reset it.
	/// </summary>
	public static bool s_needToShowIDriveDialog = false;

	/// <summary>
	/// Both snapshots are refilled only by CheckCloudSave on a conflict with matching save
	/// versions; until then they hold the defaults (level 1, DateTime.MinValue timestamp).
	/// </summary>
	private static PTCloudSaveManager.SaveInfo	s_saveInfoLocal		= new PTCloudSaveManager.SaveInfo();
	private static PTCloudSaveManager.SaveInfo	s_saveInfoCloud		= new PTCloudSaveManager.SaveInfo();

	/// <summary>
	/// UTC time of the last read request; DateTime.MinValue means no request since launch or since
	/// the last resume.
	/// </summary>
	private static DateTime s_lastCloudRetrievedDateTime = DateTime.MinValue;

	public class SaveInfo
	{
		public enum SaveLocation
		{
			Local,
			Cloud
		};

		public int				hardCurr			= 0;
		public int				softCurr			= 0;
		public int				xpWithinLevel		= 0;

		public DateTime			timeStamp			= DateTime.MinValue;

		public string			device				= string.Empty;
		public int				level				= 1;
		public string			knightName			= string.Empty;

		public bool				prologueDone		= true;

		/// <summary>
		/// DeviceName always comes from kvs; for Cloud the other fields come from kvs with
		/// defaults, while for Local they come from live player data and the stamp is local
		/// DateTime.Now, and prologueDone keeps its default on the Cloud path.
		/// </summary>
		public void Populate( RenleRen kvs, SaveLocation location )
		{
			device		= kvs.GetString("DeviceName", string.Empty);

			if( location == SaveLocation.Cloud )
			{
				timeStamp  	= kvs.GetDateTime("DateTimeStamp", DateTime.MinValue);

				level		= kvs.GetInt("Player.Level", 1);
				xpWithinLevel = kvs.GetInt("Player.XP", 0);

				hardCurr 	= kvs.GetInt("Player.m_HardCurrency", 0);
				softCurr 	= kvs.GetInt("Player.m_SoftCurrency", 0);

				knightName	= kvs.GetString("Player.KnightName", string.Empty);
			}
			else
			{
	  			GameDataPlayer gdp = GameData.GetInstance().GetPlayerData();
	  			
				timeStamp   = DateTime.Now;

				level		= gdp.GetCurrentLevel();
				xpWithinLevel = gdp.GetCurrentXP();

				hardCurr	= gdp.GetCurrency( ECurrencyType.Hard );
				softCurr	= gdp.GetCurrency( ECurrencyType.Soft );

				knightName	= gdp.GetKnightName();

                prologueDone = GameData.GetInstance().IsPrologueDone();
			}
		}
	};

	// -------

	public static PTCloudSaveManager.SaveInfo GetCloudSaveInfo()
	{
		return s_saveInfoCloud;
	}

	// ------

	public static PTCloudSaveManager.SaveInfo GetLocalSaveInfo()
	{
		return s_saveInfoLocal;
	}

	// ------

	public static PTCloudSaveManager.SaveInfo GetConflictedCloudSaveInfo()
	{
		// Builds a fresh snapshot each call by decrypting and loading the conflict copy of
		// savedata.dat, so the static cloud snapshot is left untouched.
		PTCloudSaveManager.SaveInfo saveInfo = new PTCloudSaveManager.SaveInfo();

		RenleRen conflictCloudData = new RenleRen( "ConflictData" );
		conflictCloudData.Load( PTDataEncryption.Decrypt( (Stream)PTCloudFileMigration.GetConflictFile( "savedata.dat" ) ) as MemoryStream );

		saveInfo.Populate(	conflictCloudData, PTCloudSaveManager.SaveInfo.SaveLocation.Cloud );

		return saveInfo;
	}

	// --------------------------------------------------------------

	public static PTCloudSaveManager GetInstance()
	{
		return s_instance;
	}
	
	// ----------------------------------------------------------
	
	public static void TakeCloudSave( bool takeCloud )
	{
		// Button entry point: true leads to the confirm-cloud dialog, false to the confirm-local
		// dialog.
		if (s_instance != null)
		{
			if( takeCloud )
			{
				s_instance.OnTakeCloudSave();
			}
			else
			{
				s_instance.OnTakeLocalSave();
			}
		}
	}

	// --------------------------------------------------------
	
	public static void ChooseCloudConflict(Action onConfirm)
	{
		if (s_instance != null)
		{
			s_instance.OnChooseCloudConflict(onConfirm);
		}
	}

// --------
	   
	void Awake()
	{
	    // Survives scene loads, and the latest Awake becomes the static instance. The store starts
	    // as needing a check with unknown status until CloudSaveLoaded succeeds.
	    DontDestroyOnLoad(gameObject);
	    s_instance = this;

		SetCloudSaveNeedsChecking();
		SetCloudSaveStatusUnknown();
	}	

	// ------------------------------
	
	private void SetCloudSaveStatusKnown()
	{
		PTCloudSaveKeyValueStore	cloudSaveData = GameData.GetInstance().GetSaveData();

		cloudSaveData.SetCloudSaveStatusKnown();
	}

	// ------

	private void SetCloudSaveStatusUnknown()
	{
		PTCloudSaveKeyValueStore	cloudSaveData = GameData.GetInstance().GetSaveData();

		cloudSaveData.SetCloudSaveStatusUnknown();
	}

	// ------

	private void SetCloudSaveNeedsChecking()
	{
		PTCloudSaveKeyValueStore	cloudSaveData = GameData.GetInstance().GetSaveData();


		if( cloudSaveData != null )
		{
			cloudSaveData.SetCloudSaveNeedsChecking();
		}
	}

	// -------------

	void OnApplicationPause( bool paused )
	{
		// On resume the retrieval time resets, so GetLastCloudRetrieval reports no read since
		// coming back.
		if( paused == false )
		{
			s_lastCloudRetrievedDateTime = DateTime.MinValue;
		}
	}

// -----

	public void RequestCloudSaveRead()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated() == true)
		{
			// Open, then read through CloudSaveOpenedForLoad, then CloudSaveLoaded; the request
			// time below is recorded even when not authenticated and no read starts.
			PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("savedata.dat", DataSource.ReadCacheOrNetwork,	ConflictResolutionStrategy.UseUnmerged, CloudSaveOpenedForLoad);
		}

		s_lastCloudRetrievedDateTime = DateTime.UtcNow;
	}

// -----
	
	void CloudSaveOpenedForLoad(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		// On failure only a warning is logged, and the cloud status stays as it was.
		if (status == SavedGameRequestStatus.Success)
		{
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, CloudSaveLoaded);
		}
		else
		{
			Debug.LogWarning("Error opening game: " + status);
		}
	}

// ----

	void CloudSaveLoaded(SavedGameRequestStatus status, byte[] data)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			if (data != null)
			{
				Debug.Log("SaveGameLoaded, success=" + status + ", data: " + data.Length);
			}
			else
			{
				Debug.Log("SaveGameLoaded, success=" + status + ", data: null");
			}

			// Null data is passed on as well; the store is then marked known and due for checking,
			// so the next CheckCloudSave compares the two sides.
			PTCloudFile.SetRetrievedCloudSave(data);

			SetCloudSaveStatusKnown();
			SetCloudSaveNeedsChecking();

		}
		else
		{
			Debug.LogWarning("Error reading game: " + status);
		}
	}
	
	// ------

	public static DateTime GetLastCloudRetrieval()
	{
		return s_lastCloudRetrievedDateTime;
	}

	// -------------------------------------------------

	private static void CheckCloudSave()
	{
		PTCloudSaveKeyValueStore cloudSaveData = GameData.GetInstance().GetSaveData();

		if( cloudSaveData == null )
		{
			return;
		}

		// A missing SaveVersion reads as -1 and so always counts as stale. Example: the game is on
		// version 5 and the cloud data says 4, so the cloud data is removed and the snapshots are
		// not refreshed.
		cloudSaveData.CheckCloudSaveIfNeedsChecking();

		if( cloudSaveData.IsConflicted() == true )
		{
			RenleRen cloudData = cloudSaveData.GetCloudData();

			int iSaveVersion = cloudData.GetInt("SaveVersion", -1);

			// Remove stale cloud data
			if( iSaveVersion != GameData.GetInstance().GetSaveVersion() )
			{
				cloudSaveData.RemoveCloudData();
			}
			else
			{
				s_saveInfoCloud.Populate(	cloudData, 	SaveInfo.SaveLocation.Cloud );
				// For Local, only DeviceName is read from the store; the rest is taken from live
				// player data.
				s_saveInfoLocal.Populate(	cloudSaveData,					SaveInfo.SaveLocation.Local );
			}
		}
	}

	// --------

	public static void CheckConflicts()
	{
		if (s_instance == null)
		{
			return;
		}

		PTCloudSaveKeyValueStore cloudSaveData = GameData.GetInstance().GetSaveData();

		// The flag is set before the dialog is queued, so repeated calls during the flow do
		// nothing, and nothing starts until the dialog manager is ready.
		if( (cloudSaveData != null ) && cloudSaveData.IsConflicted() && !s_conflictFlowInProgress && PTUIDialogManager.IsReady() )
		{
			s_conflictFlowInProgress = true;

			s_instance.StartConflictFlow();
		}
	}
	
	// ------

	public static bool NeedsResolve()
	{
        // Has side effects: it may remove stale cloud data and refresh both snapshots before
        // answering.
        CheckCloudSave();

		PTCloudSaveKeyValueStore	cloudSaveData = GameData.GetInstance().GetSaveData();

		if( cloudSaveData == null )
		{
			return false;
		}
		else
		{
			return ( cloudSaveData.IsConflicted() == true && s_conflictFlowInProgress == false );
		}
	}

	// ------

	public static bool NeedsResolveOrResolveInProgress()
	{
        // Still true after a choice has started, until a confirm handler clears the flag.
        return (NeedsResolve() || s_conflictFlowInProgress);
	}
//-----------------------------------------------------------

	public void IDriveHelperDialogTrigger()
	{
		s_needToShowIDriveDialog = true;
	}

	// ----

	public void StartConflictFlow()
	{
        m_saveConflictedDialog = PTUIDialogManager.GetListedDialog( "UIDialog_SaveConflict");

        PTUIDialogManager.QueueDialog(m_saveConflictedDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("UIDialog_SaveConflict Displayed");
	}

	// ----

	public void StartCloudConflictFlow()
	{
        // Shares the cached field with StartConflictFlow; each flow sets it to its own dialog, so
        // OnCancelChoice returns to the one queued last.
        m_saveConflictedDialog = PTUIDialogManager.GetListedDialog( "UIDialog_CloudSaveConflict");

        PTUIDialogManager.QueueDialog(m_saveConflictedDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("UIDialog_CloudSaveConflict Displayed");
	}

	// ----

	public void OnTakeCloudSave()
	{
		// Closes whatever dialog is active, normally the conflict dialog, before queuing the
		// confirmation; OnCancelChoice reverses this step.
		PTUIDialogManager.GetActiveDialog().Close();
		PTUIDialogManager.QueueDialog(m_confirmCloudDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("OnTakeCloudSave()");
	}

	// ----

	public void OnTakeLocalSave()
	{
		PTUIDialogManager.GetActiveDialog().Close();
		PTUIDialogManager.QueueDialog(m_confirmLocalDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("OnTakeLocalSave()");
	}

	// ----

	public void OnConfirmCloud()
	{
		// Clearing the flag lets CheckConflicts start a new flow if the store is still conflicted
		// afterwards.
		s_conflictFlowInProgress = false;
		
		GameData.GetInstance().OnSetUseCloudData( true );

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("OnConfirmCloud()");
	}

	// ---------

	public void OnConfirmLocal()
	{
		s_conflictFlowInProgress = false;
		
		GameData.GetInstance().OnSetUseCloudData( false );

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("OnConfirmLocal()");
	}

	// ------

	public void OnCancelChoice()
	{
		// Goes back to the dialog cached by whichever conflict flow ran last; the in-progress flag
		// stays set.
		PTUIDialogManager.GetActiveDialog().Close();
		PTUIDialogManager.QueueDialog(m_saveConflictedDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		Analytics.GetCastedInstance().RecordEvent_CloudConflictDialogShown("OnCancelChoice()");
	}

	// ---------

	public void OnChooseCloudConflict(Action onConfirm)
	{
		PTUIDialogManager.GetActiveDialog().Close();
		PTUIDialogManager.QueueDialog(m_confirmCloudConflictDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);

		// Stored after the dialog is queued and run only by OnConfirmCloudConflict.
		m_onConfirmCloudConflict = onConfirm;
	}

	// -------------

	public void OnConfirmCloudConflict()
	{
		// The flag is cleared even when no callback is stored.
		s_conflictFlowInProgress = false;

		if (m_onConfirmCloudConflict != null)
		{
			m_onConfirmCloudConflict();
			m_onConfirmCloudConflict = null;
		}
	}
};
