/*
 * Detects whether the previous session ended without closing cleanly, using a lock file that reads
 * "NotReady" while the app runs and "Ready" after a pause or quit. Init reports such a crash to
 * analytics, noting whether the reason file held text. It then marks the session not ready,
 * deletes the reason file and spawns a persistent object whose pause and quit callbacks update the
 * lock file.
 */
using UnityEngine;
using System.IO;

public class PTCrashLogger : MonoBehaviour
{
    public const string LOCK_FILE = "PTLockFile";
    public const string REASON_FILE = "PTReasonFile";

	public static void Init()
	{
	    // A missing lock file counts as ready, so a first launch reports no crash.
	    bool gotLastSessionCrashWithoutReason = !GetIsReadyForClose();

	    if (gotLastSessionCrashWithoutReason)
	    {
	        string reason = (GetCrashedWithReason()) ? "StackTrace" : "Other";
	        string screen = "Unset";
	        Analytics.GetCastedInstance().RecordEvent_CrashLastSession(reason, screen);
	    }

	    // This must run after the check above, or it would overwrite the previous session's state
	    // before it is read.
	    MarkNotReadyForClose(); // to allow crash detect on last session

	    // handle log file
	    string logFilePath = Application.persistentDataPath + "/" + REASON_FILE;

	    if (File.Exists(logFilePath))
	    {
	        File. Delete(logFilePath);
	    }    

	    GameObject o=new GameObject("[PTCrashLogger]",typeof(PTCrashLogger));
	    DontDestroyOnLoad(o);
	}

    public void OnApplicationPaused()
    {
        MarkReadyForClose();
    }

    public void OnApplicationResume()
    {
        MarkNotReadyForClose();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnApplicationPaused();
        }
        else
        {
            OnApplicationResume();
        }
    }

    public void OnApplicationQuit ()	{MarkReadyForClose();}

    // STATIC

    static bool GetIsReadyForClose()
	{
		if (PTFile.FileExists(LOCK_FILE))
		{
			var line = PTFile.LoadString(LOCK_FILE);

			if (line == "NotReady")
			{
			    return false;
			}
		}

		return true;
	}


	static bool GetCrashedWithReason()
	{

        string logFilePath = Application.persistentDataPath + "/" + REASON_FILE;
        if (File.Exists(logFilePath))
	    {
	        string logMsg = File.ReadAllText(logFilePath);

	        if (!string.IsNullOrEmpty(logMsg))
	        {
	            return true;
	        }
	    }

	    return false;
	}

    static void MarkReadyForClose()
    {
        PTFile.Save(LOCK_FILE, "Ready");
    }

    static void MarkNotReadyForClose()
    {
        PTFile.Save(LOCK_FILE, "NotReady");
    }
}
