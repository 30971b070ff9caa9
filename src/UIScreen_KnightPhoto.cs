using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using Facebook.Unity;

[System.Serializable]
public class ArSearchModeToHelperString
{
	public string m_headerStringId;    
	public string m_descStringId;
	public PhotoModeAR_PlacementReticle.ArSearchMode m_arSearchMode = PhotoModeAR_PlacementReticle.ArSearchMode.SearchingForPlane;
}

public class UIScreen_KnightPhoto : UIFrontEndScreen
{
	public Material m_photoFlash;
	public GameObject m_photoFlashObject;
	public GameObject[] m_takePhotoRoots;
	public GameObject[] m_sharingPanelRoots;
    public GameObject[] m_interactionHelpPanelRoots;
	public RawImage m_captureDisplay;
	public Slider m_zoomSlider;
	public Slider m_rollSlider;
	public KnightPhotoCameraPanWidget m_cameraPanWidget;
	public DrateLinMeshPro m_poseLabel;
	public DrateLinMeshPro m_poseLabelAR;

    public GameObject m_sharingPanelNormal;
    public GameObject m_sharingPanelPleaseWait;

    public PTUIDialogDefinition m_saveSuccessDialog;
    public PTUIDialogDefinition m_postToFBConfirmDialog;
    public PTUIDialogDefinition m_postToFB_PhotoCompDialog;
    public PTUIDialogDefinition m_postToFBSuccessDialog;
    public PTUIDialogDefinition m_postFailDialog;
    public PTUIDialogDefinition m_networkErrorDialog;
    public PTUIDialogDefinition m_postToSocialSuccessDialog;

    public GameObject m_photoCompetitionBranding;
    public GameObject m_arPhotoCompetitionBranding;

    public AspectRatioFitter m_aspectRatioFitter;

    public DrateLinMeshPro m_arInfoHeader;
    public DrateLinMeshPro m_arInfoDescription;

    public List<ArSearchModeToHelperString> m_arSearchModeToHelperStringList;

    private float m_flash = 0.0f;
    private float m_zoomValue;
    private float m_rollValue;

    private Vector2 m_pan = Vector2.zero;

    private float k_cameraPanAmountFar = 5.0f;
    private float k_cameraPanAmountNear = 10.0f;

    private PTPhotoCapture m_capture;

	public static bool s_sharingPanelActive;
    public static bool s_interactionHelpPanelActive;

    public Image m_arInfoHeaderBackground;
    public Image m_arInfoDescriptionBackground;

    private static UIScreen_KnightPhoto s_instance;

    private float m_postingFailedTimeoutTimer;
    private const float k_postingFailedTimeout = 15.0f;

    private int m_currentPose;
    private static int k_numPoses = 6;

    private PhotoModeAR_PlacementReticle.ArSearchMode m_prevSearchMode;

    private static string s_socialPlatform = string.Empty;

	public override void Enter()
	{
        s_instance = this;

        if (PhotoModeAR.GetArAvailable())
        {
            if (AVPermissionBridge.GetAVCapturePermission(AVCaptureType.Video) == AVCapturePermission.Denied)
            {
                PhotoModeAR.SetArEnabled(false);

                string[] okOnlyButtonText = { DrateLin.Get("TextBlock_Main", "STR_OK") };
                UIAlert.ShowAlert(DrateLin.Get("TextBlock_Main", "STR_PERMISSION_DENIED_AR_HEADER"), DrateLin.Get("TextBlock_Main", "STR_PERMISSION_DENIED_AR"), okOnlyButtonText);
            }
            else
            {
                PhotoModeAR.SetArEnabled(true);
            }
        }
        else
        {
            PhotoModeAR.SetArEnabled(false);
        }

		if(m_capture == null)
		{
            m_capture = FrontEnd.GetInstance().GetPhotoCapture();
		}
        m_prevSearchMode = PhotoModeAR_PlacementReticle.ArSearchMode.None;
		m_zoomSlider.value = 0.0f;
		
		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.OtherKnightProfile,null,true);

		if(!PhotoModeAR.GetArEnabled())
		{
			NonArInit();
		}

		PhotoModeAR.SetPhotoSceneLoaded(true);

        m_photoCompetitionBranding.SetActive(DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoComp));

		base.Enter();
		m_currentPose = 0;
		SetPose(m_currentPose);

	}

	private void NonArInit()
	{
		m_rollValue = 0.5f;
		m_zoomValue = 0.25f;
		m_pan = Vector2.zero;

		FrontEnd.GetInstance().EnablePhotoModeCamera(true, "FEScreen_KnightPhoto_Zoomed", "FEScreen_KnightPhoto_ZoomedPivot");
		Vector2 pan = UpdateCameraPanValue(0);
		FrontEnd.GetInstance().SetPhotoModeCameraParams(m_zoomValue, (m_rollValue - 0.5f) * 2.0f, pan);
		ShowSharingPanel(false);
		m_photoFlash.color = new Color(1, 1, 1, 0);
		m_rollSlider.value = m_rollValue;
		m_zoomSlider.value = m_zoomValue;
	}

	public Vector2 UpdateCameraPanValue( float timeStep )
	{
		Vector2 value = m_cameraPanWidget.GetValue();
		
		m_pan = Vector2.Lerp( m_pan, value, timeStep * 4.0f );

		return m_pan * Mathf.Lerp(k_cameraPanAmountFar, k_cameraPanAmountNear, m_zoomValue);
	}

    private void UpdateSearchModeInfo(ArSearchModeToHelperString searchModeHelper)
    {
        if (!string.IsNullOrEmpty(searchModeHelper.m_headerStringId))
        {
            m_arInfoHeader.text = GameText.Get(searchModeHelper.m_headerStringId);
            m_arInfoHeaderBackground.enabled = true;
        }
        else
        {
            m_arInfoHeader.text = string.Empty;
            m_arInfoHeaderBackground.enabled = false;
        }

        if (!string.IsNullOrEmpty(searchModeHelper.m_descStringId))
        {
            m_arInfoDescription.text = GameText.Get(searchModeHelper.m_descStringId);
            m_arInfoDescriptionBackground.enabled = true;
        }
        else
        {
            m_arInfoDescription.text = string.Empty;
            m_arInfoDescriptionBackground.enabled = false;
        }
    }

	void Update()
	{
		if ( PhotoModeAR.GetArEnabled() )
        {
            if (m_capture != null)
            {
                PhotoModeAR_PlacementReticle.ArSearchMode searchMode = m_capture.GetPhotoModeAR().GetPlaneDetectorReticle().GetSearchModeInfo();
                if (searchMode != m_prevSearchMode)
                {
                    for (int i = 0; i < m_arSearchModeToHelperStringList.Count; ++i)
                    {
                        if (searchMode == m_arSearchModeToHelperStringList[i].m_arSearchMode)
                        {
                            UpdateSearchModeInfo(m_arSearchModeToHelperStringList[i]);
                        }
                    }
                }

                m_prevSearchMode = searchMode;
            }
		}
		else
		{
			m_zoomValue = Mathf.Lerp(m_zoomValue, m_zoomSlider.value, 8.0f * Time.deltaTime);
			m_rollValue = Mathf.Lerp(m_rollValue, m_rollSlider.value, 8.0f * Time.deltaTime);
			Vector2 pan = UpdateCameraPanValue(Time.deltaTime);

			FrontEnd.GetInstance().SetPhotoModeCameraParams(m_zoomValue, (m_rollValue - 0.5f) * 2.0f, pan);

			if(!Input.GetMouseButton(0))
			{
				float tolerance = 0.05f;
				if(Mathf.Abs(m_rollSlider.value - 0.5f) < tolerance)
				{
					m_rollSlider.value = 0.5f;
				}
			}
		}
		if(m_flash > 0.0f)
		{
			m_flash -= 2.0f * Time.deltaTime;
			if(m_flash <= 0.0f)
			{
				m_flash = 0.0f;
				m_photoFlashObject.SetActive(false);
				if(m_capture.GetCapturedTexture() != null)
				{
					ShowSharingPanel(true, m_capture.GetCapturedTexture());
				}
				else
				{
					m_flash = 0.01f;
				}
			}
			m_photoFlash.color = new Color(1, 1, 1, m_flash);
		}

        if (m_postingFailedTimeoutTimer > 0.0f)
        {
            m_postingFailedTimeoutTimer -= RealTime.deltaTime;
            if (m_postingFailedTimeoutTimer <= 0.0f)
            {
                EnablePleaseWaitState(false);
            }
        }
	}

	
	void LateUpdate()
	{
		if( ! PhotoModeAR.GetArEnabled() )
		{
			float pinchAmount = 0;
			float turnAmount = 0;
			
			DetectTouchMovement.Calculate();
			
			if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0f)
			{							
				pinchAmount = DetectTouchMovement.pinchDistanceDelta;
			}
			
			if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0f)
			{							
				turnAmount = DetectTouchMovement.turnAngleDelta;
			}
			
			m_rollSlider.value += -(turnAmount / 100.0f);
			m_zoomSlider.value += pinchAmount / 400.0f;
		}
	}
	
	public override void Exit()
	{
		if( PhotoModeAR_DemoSequence.Instance != null )
			PhotoModeAR_DemoSequence.Instance.ResetDemoSequence();
		PhotoModeAR.SetPhotoSceneLoaded(false);

		DeactivateArMode();

		m_currentPose = 0;
		SetPose(m_currentPose, true);
		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
		FrontEnd.GetInstance().EnablePhotoModeCamera(false,"","");

		if(m_capture != null)
		{
			m_capture.Discard();	
		}

		base.Exit();
		s_instance = null;
	}

	public void ActivateArMode()
	{
        if (m_capture == null)
        {
            m_capture = FrontEnd.GetInstance().GetPhotoCapture();
        }
        m_capture.GetPhotoModeAR().ActivateArMode();
	}
	
	public void DeactivateArMode()
	{
		m_currentPose = 0;
		SetPose(m_currentPose, true);

        if (PhotoModeAR.GetPhotoSceneLoaded())
        {
            NonArInit();
        }

        if (m_capture == null)
        {
            m_capture = FrontEnd.GetInstance().GetPhotoCapture();
        }
		m_capture.GetPhotoModeAR().DeactivateArMode();
	}
	
	public void IncPose()
	{
		m_currentPose++;
		if(m_currentPose > k_numPoses-1)
		{
			m_currentPose = 0;
		}
		SetPose(m_currentPose);
	}

	public void DecPose()
	{
		m_currentPose--;
		if(m_currentPose < 0)
		{
			m_currentPose = k_numPoses-1;
		}
		SetPose(m_currentPose);
	}

	void SetPose(int idx, bool instant = false)
	{
		string str = string.Format(GameText.Get("STR_STANCE_X_OF_Y"), (idx+1).ToString(), k_numPoses.ToString());
		m_poseLabel.text = str;
		m_poseLabelAR.text = str;

		// Ignore starting stance
		if( idx == 0 && instant )
		{
			WargearManagers.Get(KnightInstance.Player).ClearStanceAnim();
		}
		else
		{
			// Swap other stances
			if(idx == 2)
			{
				idx = 5;
			}
			else if( idx == 5 )
			{
				idx = 2;
			}
			WargearManagers.Get(KnightInstance.Player).SetStanceAnim(idx);
		}
		KnightPhotoStanceCameraManager.GetInstance().SetStance( idx, instant );
	}

	public void TakePhoto()
	{
		if(m_flash <= 0.0f)
		{
            if (m_capture != null)
            {
                m_capture.GetOverlay().Setup(m_capture.GetCaptureWidth(), m_capture.GetCaptureHeight());
                m_capture.DoCapture(m_aspectRatioFitter);
            }

            m_photoFlashObject.SetActive(true);
			m_flash = 1.0f;
			m_photoFlash.color = new Color(1, 1, 1, m_flash);
		}
	}

	private void ShowSharingPanel(bool enable, Texture2D captureTexture = null)
	{
		s_sharingPanelActive = enable;
		Time.timeScale = enable ? 0.0f : 1.0f;
		m_captureDisplay.texture = captureTexture;
		
		EnablePleaseWaitState(false);

		foreach(GameObject go in m_takePhotoRoots)
		{
			go.SetActive(!enable);
		}
		foreach(GameObject go in m_sharingPanelRoots)
		{
			go.SetActive(enable);
		}
	}	

    private void ShowInteractionHelpPanel(bool enable)
    {
        s_interactionHelpPanelActive = enable;
        Time.timeScale = enable ? 0.0f : 1.0f;
        foreach (GameObject go in m_takePhotoRoots)
        {
            go.SetActive(!enable);
        }
        foreach (GameObject go in m_interactionHelpPanelRoots)
        {
            go.SetActive(enable);
        }
    }

    public void ShowInteractionHelpTrigger()
    {
        ShowInteractionHelpPanel(true);
    }

    public void HideInteractionHelpTrigger()
    {
        ShowInteractionHelpPanel(false);
    }

    private void EnablePleaseWaitState(bool enable)
    {
        m_sharingPanelNormal.SetActive(!enable);
        m_sharingPanelPleaseWait.SetActive(enable);

        if (enable)
        {
            m_postingFailedTimeoutTimer = k_postingFailedTimeout;
        }
        else
        {
            m_postingFailedTimeoutTimer = 0.0f;
        }
    }

    public void PostPhoto_Facebook()
    {
        if (!PTInternet.IsConnected())
        {
            PTUIDialogDefinition def = PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionToFacebook");
            PTUIDialogManager.QueueDialog(def, PTUIDialogManager.BackgroundMode.Blur);
            return;
        }

        bool gwPhotoCompetitionIsActive = DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoComp) ||
                                    DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoCompAR);
        PTUIDialogDefinition dialogDef = gwPhotoCompetitionIsActive ? m_postToFB_PhotoCompDialog : m_postToFBConfirmDialog;
        
        PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur);
    }
	
	public void PostPhoto_Facebook_Confirm()
	{
        Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareInit("Facebook");
        PTFacebookInterface.GetInstance().RequestPublishPermissions(PostPhoto_Facebook_OnGetPermissions);
        EnablePleaseWaitState(true);
    }

    static public void PostPhoto_Facebook_OnGetPermissions(bool success)
    {
        if (s_instance != null)
        {
			if(success)
			{
				Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareSuccess("Facebook");
				
				string message = CommentEntry.m_comment;
		
				WWWForm photoUpload = new WWWForm();
				photoUpload.AddField("caption", message);
				photoUpload.AddBinaryData("image", s_instance.GetCapture().GetCaptureAsJPG(), "Freeblade.jpg");
				FB.API("me/photos", Facebook.Unity.HttpMethod.POST, PostPhoto_Facebook_PostCallback, photoUpload);
			}
			else
			{
				Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareFailure("Facebook","No publish permission.");
                PTUIDialogManager.QueueDialog(s_instance.m_postFailDialog, PTUIDialogManager.BackgroundMode.Blur);
                s_instance.EnablePleaseWaitState(false);
			}
		}
    }

    public static void PostPhoto_Facebook_PostCallback(IGraphResult result)
    {
        if (s_instance != null)
        {
            if (result.Error != null)
            {
                Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareFailure("Facebook", result.Error);
                PTUIDialogManager.QueueDialog(s_instance.m_postFailDialog, PTUIDialogManager.BackgroundMode.Blur);
                s_instance.EnablePleaseWaitState(false);
            }
            else
            {
                Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareSuccess("Facebook");
                PTUIDialogManager.QueueDialog(s_instance.m_postToFBSuccessDialog, PTUIDialogManager.BackgroundMode.Blur);
                GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture);
                s_instance.EnablePleaseWaitState(false);
            }
        }
    }

    public void PostPhoto_Facebook_ResultDialogDone()
    {
        s_instance.ShowSharingPanel(false);
    }

    public void PostPhoto_Twitter_Social()
    {
        PostPhoto_Social(PTSocialBinding.PTSocialService.Twitter);
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture);
    }

    public void PostPhoto_Facebook_Social()
    {
        PostPhoto_Social(PTSocialBinding.PTSocialService.Facebook);
    }

    public void PostPhoto_TencentWeibo_Social()
    {
        PostPhoto_Social(PTSocialBinding.PTSocialService.TencentWeibo);
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture);
    }

    public void PostPhoto_SinaWeibo_Social()
    {
        PostPhoto_Social(PTSocialBinding.PTSocialService.SinaWeibo);
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture);
    }

    public void PostPhoto_Generic()
    {
        PostPhoto_Social(PTSocialBinding.PTSocialService.None);
    }

    private void PostPhoto_Social(PTSocialBinding.PTSocialService serviceType)
    {
        if (!PTInternet.IsConnected())
        {
            PTUIDialogDefinition def = PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionGeneric");
            PTUIDialogManager.QueueDialog(def, PTUIDialogManager.BackgroundMode.Blur);
        }
        else if (m_capture != null)
        {
            m_capture.SaveImage();

            SocialObject obj = new SocialObject();
            obj.filename = m_capture.GetFilename();
            obj.serviceType = serviceType;
            StartCoroutine("SendToSocial", obj);
        }
    }

	public void NotNowButton()
	{
		ShowSharingPanel(false);
	}

	public void SavePhoto()
	{
        if (m_capture != null)
        {
            m_capture.SaveImage();
            StartCoroutine("CopyToPhotoAlbum", m_capture.GetFilename());
        }
    }

	IEnumerator CopyToPhotoAlbum(string filename)
	{
		bool fileSaved = false;
		while(!fileSaved)
		{
			if(System.IO.File.Exists(filename))
			{
				fileSaved = true;
			} 
			yield return null;
		}	
		#if UNITY_ANDROID
		if(Prime31.EtceteraAndroid.saveImageToGallery(filename, filename))
		{
			SaveToPhotoAlbumSuccess();
		}
		else
		{
			SaveToPhotoAlbumFail(filename);
		}
		#endif
	}
	
	static void SaveToPhotoAlbumSuccess()
	{
        if (s_sharingPanelActive && s_instance != null)
        {
            PTUIDialogManager.QueueDialog(s_instance.m_saveSuccessDialog, PTUIDialogManager.BackgroundMode.Blur);
        }
	}

    public void SaveToPhotoAlbumSuccessOK()
    {
        s_instance.ShowSharingPanel(false);
    }
	
	static void SaveToPhotoAlbumFail(string filename)
	{
		if(s_sharingPanelActive && s_instance != null)
        {
            s_instance.ShowSharingPanel(false);
        }
	}


    public PTPhotoCapture GetCapture()
    {
        return m_capture;
    }
	

	private struct SocialObject
	{
		public string filename;
		public PTSocialBinding.PTSocialService serviceType;
	}

	IEnumerator SendToSocial(SocialObject obj)
	{
		s_socialPlatform = obj.serviceType.ToString();
		Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareInit(s_socialPlatform);
        
        bool fileSaved = false;
		while(!fileSaved)
		{
			if(System.IO.File.Exists(obj.filename))
			{
				fileSaved = true;
			} 
			yield return null;
		}
        #if UNITY_IPHONE
        PTSocialBinding.PostText("CHECK OUT MY KNIGHT!");
        PTSocialBinding.PostImage(obj.filename);
		SendToSocialSuccess();
		#elif UNITY_ANDROID
		Prime31.EtceteraAndroid.shareImageWithNativeShareIntent(obj.filename, string.Empty);
		SendToSocialSuccess();
		#endif
    }

    

	static void SendToSocialSuccess()
	{
		Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareSuccess(s_socialPlatform);
		s_socialPlatform = string.Empty;
	}

	static void SendToSocialFail(string error)
	{
		Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoShareFailure(s_socialPlatform, error);
		s_socialPlatform = string.Empty;
	}

	public void SetModelScale_Small()
	{
		m_capture.m_photoModeAR.SetModelScale_Small();
	}
	
	public void SetModelScale_Medium()
	{
		m_capture.m_photoModeAR.SetModelScale_Medium();
	}
	
	public void SetModelScale_Large()
	{
		m_capture.m_photoModeAR.SetModelScale_Large();
	}
}
