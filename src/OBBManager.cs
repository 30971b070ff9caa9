using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OBBManager : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		Prime31.EtceteraAndroid.enableImmersiveMode(true);
	}

	public GameObject m_LoadingOBBScreen; // assigned in editor
	
	/// <summary>
	/// Resuming re-runs Begin only once a download has been started, so a download cut off by
	/// pausing is checked again.
	/// </summary>
	void OnApplicationPause( bool bPaused)
	{
		if(!bPaused)
		{
			// Disable/Enable on focus doesn't keep this setting, so just turn it back on each time 
			Prime31.EtceteraAndroid.enableImmersiveMode(true);

			if ( m_hasAttemptedDownload == true)
			{
				Begin();
			}
		}		
	}

	private bool m_hasAttemptedDownload = false;

	public void Begin()
	{
		// Quits outright, and IsDone never becomes true on this path.
		if( PTDownloadOBB.ExpansionStorageAvailable() == false)
		{
			Application.Quit();
			return;
		}

		if ( PTDownloadOBB.ShouldTriggerDownload() == true)
		{
			m_hasAttemptedDownload = true;
			m_LoadingOBBScreen.SetActive(true);
			StartCoroutine( "DownloadOBB");
		}
		else
		{
			// No download is needed, so the expansion data is taken as already present.
			m_hasOBB = true;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// Once a download has started, the existence of PTSettings is taken as proof that the data
		// loaded.
		if ( m_hasAttemptedDownload == true)
		{
			if ( PTSettings.GetInstance() != null)
			{
				// It downloaded OK, again just need to be sure
				m_hasOBB = true;
			}
		}
	}

	private bool m_hasOBB = false;

	public bool IsDone()
	{
		return m_hasOBB;
	}

    /// <summary>
    /// Waits one second after the loading screen is shown. It is started by name, so renaming this
    /// method breaks StartCoroutine("DownloadOBB").
    /// </summary>
    IEnumerator DownloadOBB()
    {
		yield return new WaitForSeconds( 1.0f);
        PTDownloadOBB.DownloadOBB();

        yield return null;
    }
}
