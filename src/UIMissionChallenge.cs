/*
 * Shows one challenge entry in a level's mission details: its name, its icon, up to three star
 * medals and a line drawn from the entry to the focused mission on the 3D map. SetUp reads the
 * challenge data and stores the best and newly unlocked star counts. OnEnable lays out the medals
 * from those stored counts, and each new star glows after a delay with a rising-pitch sound.
 * Refresh sets the selection, and LateUpdate fades a visibility value every frame and rebuilds the
 * line's path and reveal from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIMissionChallenge : MonoBehaviour
{
	[SerializeField] private DrateLinMeshPro m_challengeName;
	[SerializeField] private Image m_challengeIcon ;
	[SerializeField] private Image[] m_medalIcons;
	[SerializeField] private Sprite m_medalSpriteLit;
	[SerializeField] private Sprite m_medalSpriteUnlit;
	[SerializeField] private float m_dotSpinSpeed = 25.0f;
	[SerializeField] private Image m_patrolIcon;
	[SerializeField] private UIMissionDetails m_parentMissionDetails;
	[SerializeField] private MissionIcons m_missionIcons;
	[SerializeField] private UINavButton m_button;
	[SerializeField] private GameObject m_newIndicator;
	[SerializeField] private PTUITweener m_selectedTweener;
	[SerializeField] private UIMapLineRenderer m_mapLineRenderer;
	[SerializeField] private GameObject m_mapLineEnd;
	/// <summary>
	/// Sent back to the parent details panel by Select.
	/// </summary>
	private int m_challengeIndex;
	/// <summary>
	/// Kept in the range 0 to 1 and drives how much of the map line is revealed.
	/// </summary>
	private float m_fLineVisibility;
	private bool m_isSelected;
	private List<Vector2> m_linePoints = new List<Vector2>();

	/// <summary>
	/// These two counts are stored so that OnEnable can lay out the medals later.
	/// </summary>
	private int m_bestStars = 0;
	private int m_amountOfNewStars = 0;

	private const string kMedalGlowAudioID = "FrontEnd_Medal_Glow";
	private AudioSource m_audioSrc = null;
	/// <summary>
	/// The pitch rises by medal index: medal 0 plays at 0.9 and medal 2 at 1.0.
	/// </summary>
	private const float kStartPitch = 0.9f;
	private const float kPitchStep = 0.05f;
	
	public void Init()
	{
		m_fLineVisibility = 0.0f;
		m_isSelected = false;			
		m_selectedTweener.Reset();
	}
	
	public void SetUp(GameDataLevel level, int challengeIndex)
	{
		m_challengeIndex = challengeIndex;

		m_mapLineRenderer.gameObject.SetActive(false);
		
		GameDataChallenge currentChallenge = level.GetChallenge(challengeIndex);
		if(currentChallenge.IsPatrol())
		{
			m_challengeName.text = GameText.Get("STR_PATROL_MISSION_LOWER", false);
			m_challengeIcon.gameObject.SetActive(false);
			m_patrolIcon.gameObject.SetActive(true);

			// A patrol mission has no stars, so all three medals are hidden.
			for(int i = 0; i < 3; i++)
			{
				m_medalIcons[i].gameObject.SetActive(false);
			}
		}
		else
		{					
			m_challengeIcon.gameObject.SetActive(true);
			m_challengeIcon.sprite = m_missionIcons.GetSprite( currentChallenge.GetID() );
			m_patrolIcon.gameObject.SetActive(false);
			m_challengeName.text = GameText.Get("STRL_OBJECTIVE_" + currentChallenge.GetID().ToUpper(), false );

			for(int i = 0; i < 3; i++)
			{
				m_medalIcons[i].gameObject.SetActive(true);
			}

			m_bestStars = currentChallenge.GetBestStars();

			m_amountOfNewStars = currentChallenge.GetNewlyUnlockedStarCount();

			// The count is cleared on the data after it is read, so the new-star animation depends
			// on the stored copy alone.
			currentChallenge.ClearNewlyUnlockedStarCount();
		}
		
		m_newIndicator.SetActive( currentChallenge.GetNewlyUnlocked() );			
	}

	private void OnEnable()
	{
		SetupStars(m_bestStars,m_amountOfNewStars);
	}

	private void OnDisable()
	{
		// When the entry is enabled again, every star shows as already lit instead of animating.
		m_amountOfNewStars = 0;
	}

	private void SetupStars(int bestStars,int newlyUnlockedStars)
	{
		// A full set of three uses the FilledStar_All sprite instead of FilledStar.
		bool allStars = (bestStars == 3);

		if(allStars)
		{
			// lit all non-new stars
			int i = 0;

			// Example: with 3 best stars and 1 new, icons 0 and 1 are lit at once, and icon 2
			// starts unfilled and glows after 0.7 s.
			for(;i < 3 - newlyUnlockedStars;i++)
			{
				m_medalIcons[i].sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.FilledStar_All );
				m_medalIcons[i].transform.GetChild(0).gameObject.SetActive(false);
			}

			// unlight all new stars
			int index = 0;

			for(;i < 3;i++)
			{
				m_medalIcons[i].sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.UnfilledStar );

				(m_medalIcons[i].transform.GetChild(0).GetChild(0)).GetComponent<Image>().sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.FilledStar_All );

				Transform t = m_medalIcons[i].transform.GetChild(0);

				// New stars are staggered at 0.7, 1.4 and 2.1 seconds.
				float delayTime = (index + 1) * 0.7f;
				StartCoroutine(DelayedMedalSetActive(t.gameObject,delayTime,i));

				++index;
			}
		}
		else
		{
			// lit all non-new stars
			int i = 0;

			// Example: with 2 best stars and 2 new, nothing is lit at once, icons 0 and 1 animate,
			// and icon 2 stays unfilled with its child hidden.
			for(;i < bestStars - newlyUnlockedStars;i++)
			{

				m_medalIcons[i].sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.FilledStar );
				m_medalIcons[i].transform.GetChild(0).gameObject.SetActive(false);
			}

			// unlight all new stars
			int index = 0;

			for(;i < bestStars;i++)
			{
				m_medalIcons[i].sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.UnfilledStar );

				(m_medalIcons[i].transform.GetChild(0).GetChild(0)).GetComponent<Image>().sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.FilledStar );

				Transform t = m_medalIcons[i].transform.GetChild(0);

				float delayTime = (index + 1) * 0.7f;
				StartCoroutine(DelayedMedalSetActive(t.gameObject,delayTime,i));

				++index;
			}

			// unlight all remaining stars
			for(;i < 3;i++)
			{
				m_medalIcons[i].sprite = m_missionIcons.GetSprite( MissionIcons.SpriteID.UnfilledStar );
				m_medalIcons[i].transform.GetChild(0).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the child overlay, which already holds the filled sprite, then waits, plays the glow
	/// sound and shows the overlay so the star appears to light up.
	/// </summary>
	IEnumerator DelayedMedalSetActive(GameObject go,float delayTime,int i) 
	{ 
		if(null != go)
		{
			go.SetActive(false);

			yield return new WaitForSeconds(delayTime); 

			// play medal glow audio
			m_audioSrc = PTAudio.GetInstance().Play(kMedalGlowAudioID,Vector3.zero,1.0f,false,transform,false);
			if(null != m_audioSrc)
			{
				m_audioSrc.pitch = kStartPitch + (kPitchStep * i);
			}

			go.SetActive(true);
		}
	}
	
	public void Refresh(bool selected)
	{
		m_isSelected = selected;
		m_selectedTweener.Play( selected );
		m_button.SetSelected(selected);
		
		if( selected )
		{
			// Runs the line update now so the change shows in the same frame.
			LateUpdate();
		}
	}
	
	public void Select()
	{
		m_parentMissionDetails.SelectChallenge( m_challengeIndex );
	}
	
	public void LateUpdate()
	{

		if(m_isSelected)
		{
			if( !m_selectedTweener.IsTweening() )
			{
				// The line grows only after the selection tween has finished, at 2 per second (0.5
				// s to full), and shrinks at 4 per second (0.25 s).
				m_fLineVisibility = Mathf.Clamp01( m_fLineVisibility += Time.deltaTime * 2f );
			}
		}
		else
		{
			m_fLineVisibility = Mathf.Clamp01( m_fLineVisibility -= Time.deltaTime * 4f );
		}
		
		bool visible = (m_fLineVisibility > 0.0f);
		m_mapLineRenderer.gameObject.SetActive( visible );
		
		if( m_mapLineRenderer.gameObject.activeSelf )
		{
			MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
			Camera camera3d = FrontEnd.GetInstance().Get3DCamera();
			Camera cameraUI = PTUIScreenManager.GetMainCamera();
			if( mapElements != null && camera3d != null && cameraUI != null )
			{
				MissionModel focusMission = mapElements.GetFocusMission();
				if( focusMission != null )
				{
					// Maps the connector from world space to the 3D camera's screen, drops the
					// depth, maps it back through the UI camera and then into the line renderer's
					// local space.
					Vector3 endPosOnMap = focusMission.GetMissionDetailsUIConnector().transform.position;
					Vector3 endPosInCam3d = camera3d.WorldToScreenPoint( endPosOnMap );
					endPosInCam3d.z = 0;
					Vector3 endPosOnScreen = cameraUI.ScreenToWorldPoint( endPosInCam3d );
					Vector3 endPosLocal = m_mapLineRenderer.transform.InverseTransformPoint( endPosOnScreen );
					
					endPosLocal.z = 0;
					// The last diagonal segment is as long as the smaller of |x| and |y|, capped
					// at 64. Example: an end point of (300,-100) gives the points (0,0), (236,0),
					// (300,-64) and (300,-100).
					float distToForwardProgress = Mathf.Min(Mathf.Abs(endPosLocal.x), Mathf.Abs(endPosLocal.y));
					distToForwardProgress = Mathf.Max(0, distToForwardProgress);
					float finalSegmentLength = Mathf.Min( distToForwardProgress, 64.0f );
					float xOffset = endPosLocal.x > 0.0f ? finalSegmentLength : -finalSegmentLength;
					float yOffset = endPosLocal.y > 0.0f ? finalSegmentLength : -finalSegmentLength;
					
					m_linePoints.Clear();
					m_linePoints.Add( new Vector2( 0.0f, 0.0f ) );
					// The length is zero when the end point lies on an axis, and then the path
					// runs straight across and then straight along.
					if(finalSegmentLength > 0.0f)
					{
						m_linePoints.Add( new Vector2( endPosLocal.x - xOffset, 0.0f ) );
						m_linePoints.Add( new Vector2( endPosLocal.x, yOffset ) );
					}
					else
					{
						m_linePoints.Add( new Vector2( endPosLocal.x, 0.0f ) );
					}
					m_linePoints.Add( new Vector2( endPosLocal.x, endPosLocal.y ) );
					m_mapLineRenderer.points  = m_linePoints;
					
					// SmoothStep eases the reveal at both ends.
					float revealPercentage = Mathf.SmoothStep(0.0f, 1.0f, m_fLineVisibility);
					Vector2 lineEnd = m_mapLineRenderer.GetPositionOnLine( revealPercentage );
					m_mapLineRenderer.SetRevealPercentage( revealPercentage );
					m_mapLineEnd.transform.localPosition = lineEnd;
					// The end marker spins about z at m_dotSpinSpeed degrees per second.
					m_mapLineEnd.transform.Rotate(Vector3.forward, Time.deltaTime * m_dotSpinSpeed);
				}
			}
		}
		return;
	}
}
