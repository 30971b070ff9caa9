/*
 * Routes mission dialog requests to a left, right or bottom popup through a static instance,
 * converting a duration enum into seconds. Requests are dropped while the player is dead, and
 * Reset and ClearDialogs forward to all three popups.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HUDMissionDialog : MonoBehaviour 
{
	private static HUDMissionDialog s_Instance = null;
	
	private const float k_fShortTTL = 2.0f;
	private const float k_fMediumTTL = 4.0f;
	private const float k_fLongTTL = 6.0f;

	[SerializeField]
	private HUDMissionDialogPopup m_LeftMissionDialog = null;

	[SerializeField]
	private HUDMissionDialogPopup m_RightMissionDialog = null;

    [SerializeField]
    private HUDMissionDialogPopup m_BottomMissionDialog = null;

	void Awake()
	{
		// Only the first instance to wake is kept; later ones leave s_Instance unchanged.
		if ( s_Instance == null )
		{
			s_Instance = this;
		}
	}

	public static HUDMissionDialog GetInstance()
	{
		return s_Instance;
	}
	
	public void Reset()
	{
		m_LeftMissionDialog.Reset();
		m_RightMissionDialog.Reset();
        m_BottomMissionDialog.Reset();
	}
	
	public void ClearDialogs()
	{
		// Clear(true) shortens each popup's timer so it animates out, and marks it as the final
		// dialog so music volume is restored.
		m_LeftMissionDialog.Clear(true);	
		m_RightMissionDialog.Clear(true);
        m_BottomMissionDialog.Clear(true);
	}
	
	public void ShowDialog( EMissionDialogPosition eDialogPos, Sprite sDialogSprite, string sDialogTextID, EMissionDialogPositionTimeToLive eDuration)
	{
		if(Game.GetInstance().GetPlayer().IsDead() == true)
		{
			//no dialogs if the player is dead
			return;
		}
		
		HUDMissionDialogPopup popup = null;
		if ( eDialogPos == EMissionDialogPosition.Left )
		{
			popup = m_LeftMissionDialog;
		}
		if ( eDialogPos == EMissionDialogPosition.Right )
		{
			popup = m_RightMissionDialog;
		}
        if (eDialogPos == EMissionDialogPosition.Bottom)
        {
            popup = m_BottomMissionDialog;
        }
		// Positions that match none of the three popups are ignored.
		if ( popup != null )
		{
			float fTime = GetTimeFromEnumDuration( eDuration );
			
			popup.Show( sDialogSprite, sDialogTextID, fTime, false, null, false );
		}
	}

    private float GetTimeFromEnumDuration( EMissionDialogPositionTimeToLive eDuration)
	{
		// Any unlisted enum value gives 0; None gives -1, which the popup treats as no timeout, so
		// it stays open until cleared.
		float fTime=0.0f;
		switch(eDuration)
		{
		case EMissionDialogPositionTimeToLive.Short:
			fTime = k_fShortTTL;
			break;
		case EMissionDialogPositionTimeToLive.Medium:
			fTime = k_fMediumTTL;
			break;
		case EMissionDialogPositionTimeToLive.Long:
			fTime = k_fLongTTL;
			break;
		case EMissionDialogPositionTimeToLive.None:
			fTime = -1;
			break;
		}
		
		return fTime;
	}
}
