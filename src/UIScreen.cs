/*
 * Screen base that shows the currency bar on entry when the screen uses it and hides it on exit
 * unless the next screen also uses it. It also holds flags for banners and camera rotation.
 */
using UnityEngine;

public class UIScreen : PTUIScreen
{
	[SerializeField]
	private bool UsesCurrencyBar;

	[SerializeField]
	private bool UsesInGameUIBanners;

	[SerializeField]
	private bool AllowCameraRotation = true;

	public void GoToScreen(string strScreenID)
	{
		PTUIScreenManager.ActivateScreen(strScreenID, PTUIScreenActivate.Normal, false, false);
	}

	public bool UsesBanners()
	{
		return UsesInGameUIBanners;
	}

	protected void EnableCurrencyBar(bool enable)
	{
		UsesCurrencyBar = enable;
	}

	public override void InternalInit()
	{
		base.InternalInit();
	}

	public override void InternalEnter(PTUIScreenActivate eScreenActivate)
	{
		base.InternalEnter(eScreenActivate);
		if (UsesCurrencyBar)
		{
			UICurrencyBar.GetInstance().Show();
		}
	}

	public override void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
	{
		UIScreen uIScreen = nextScreen as UIScreen;
		// A next screen that is not a UIScreen counts as not using the bar, so the bar is hidden,
		// and this happens before the base exit runs.
		if (uIScreen == null || !uIScreen.UsesCurrencyBar)
		{
			UICurrencyBar.GetInstance().Hide(false);
		}
		base.InternalBeginExit(eScreenActivate, nextScreen);
	}

	public virtual bool IdleOnCurrentScreen
	{
		get
		{
			// The screen counts as idle only when no dialog is active or queued, it is in the
			// Active state and it is also the manager's next screen.
			if (PTUIDialogManager.IsDialogActiveOrQueued() || m_eScreenState != PTUIScreenState.Active)
			{
				return false;
			}
			if (PTUIScreenManager.GetInstance().GetNextScreen() != this)
			{
				return false;
			}
			return true;
		}
	}

	public bool IsCameraRotationAllowed()
	{
		return AllowCameraRotation;
	}

	public void SetCameraRotationAllowed(bool allowed)
	{
		AllowCameraRotation = allowed;
	}
}
