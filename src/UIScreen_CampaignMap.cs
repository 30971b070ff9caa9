/*
 * Runs the campaign map screen, which scrolls sideways through story chapters, with the last
 * chapter holding patrols. Static setters called before Enter pick the starting chapter, pinning
 * and mission restriction, and Enter resolves them into a scroll position. Each frame, Process
 * reads input through MapInputState for dragging, inertia, snapping and taps, runs the scroll
 * animation and clamps the position. It then drives the 3D map elements and the patrol indicators.
 * UpdateDisplay runs from LateUpdate and places pooled mission buttons over the mission models of
 * at most two visible chapters. It also decides when unlock animations may start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreen_CampaignMap : UIScreenBase_Map
{
	/// <summary>
	/// How far a pinned map can be dragged sideways, in screen heights, before further drag is
	/// damped; the damped offset approaches twice this value.
	/// </summary>
	[SerializeField] private float m_pinnedDragLimit = 0.03f;
	[SerializeField] GameObject m_campaignPanel = null;
	[SerializeField] GameObject m_campaignButtonBar = null;

	[SerializeField] PTUIScreenGroup m_screenGroup = null;

	[SerializeField] PTUIScreenButton m_prevChapterButton = null;
	[SerializeField] PTUIScreenButton m_nextChapterButton = null;
	[SerializeField] PTUIScreenButton m_togglePatrolsButton = null;

	[SerializeField] UICampaignMissionButton m_missionButtonTemplate = null;
	[SerializeField] GameObject m_chapterPanelTemplate = null;
	[SerializeField] GameObject m_navigationDotTemplate = null;

	[SerializeField] Sprite m_patrolSpriteOn = null;
	[SerializeField] Sprite m_patrolSpriteOff = null;
	/// <summary>
	/// UpdateDisplay never touches these; Process refreshes each one every frame with the rounded
	/// displayed chapter.
	/// </summary>
	[SerializeField] PTUIIndexBasedSpriteToggler[] m_chapterSpriteTogglers = null;

	[SerializeField] DrateLinMeshPro m_togglePatrolsText = null;

	[SerializeField] UINavButtonNotifier m_patrolsNotifier = null;
	[SerializeField] UINavButtonTimer    m_patrolsTimer    = null;

	[SerializeField] PTAutocroppedImage m_titleBanner = null;

	/// <summary>
	/// Consumed by the first mission button that starts its unlock animation, so at most one button
	/// starts per release.
	/// </summary>
	private bool                 m_allowedToPlayUnlockingAnimations = false;
	private float                m_triggerUnlockAnimTimer           = 0.0f;
	private const float          kTimeBeforeTriggeringLevelUnlockAnim = 1.0f;

	/// <summary>
	/// Size of the mission button pool. UpdateDisplay indexes it by a count running over both
	/// visible chapters, so their combined mission count must fit.
	/// </summary>
	private const int MaxRequiredMissionButtons = 11;

	/// <summary>
	/// Starts at -1 so the first MapSettled always counts as a chapter change.
	/// </summary>
	private int m_chapterPreviouslySettledOn = -1;

	private UICampaignChapterPanel[] m_chapterPanels    = null;
	private UICampaignMissionButton[] m_missionButtons  = null;
	private GameObject[] m_navigationDots = null;

	private RectTransform  m_missionButtonsParent = null;

	/// <summary>
	/// Fractional chapter index. 0 is the first story chapter and m_numChapters-1 is patrols; 1.4
	/// shows chapter index 1 with index 2 sliding in.
	/// </summary>
	private float m_chapterScrollPos = 0.0f;

	public bool  ScreenIsSettled { get; private set; }

	private int   m_numChapters      = 0;
	/// <summary>
	/// Set in Awake to the last panel.
	/// </summary>
	private int   m_patrolChapterIdx = 0;

	/// <summary>
	/// The scroll animation moves from Src to Dst while the timer falls from 1 to 0. While the
	/// timer is above zero, inertia and snapping are suspended.
	/// </summary>
	private float m_chapterScrollLerpSrc   = 0.0f;
	private float m_chapterScrollLerpDst   = 0.0f;
	private float m_chapterScrollLerpTimer = 0.0f;

	/// <summary>
	/// Only updated while viewing an unlocked story chapter; TogglePatrols returns here.
	/// </summary>
	private int   m_lastNonPatrolChapterLookedAt = 0;

	private bool  m_viewingPatrols = false;

	private MapInputState m_inputState = new MapInputState();

	/// <summary>
	/// Set on Enter and on chapter change. It clears only once no active mission button is waiting
	/// for or playing an unlock animation.
	/// </summary>
	private bool  m_needToRefreshInterventions = false;

	// ------------------------------------------------------------
	// static

	private static UIScreen_CampaignMap s_instance = null;

	// need to use these two variables to prevent Awake and Enter from creating issues
	private static bool  s_goToPatrolsChapter      = false;
	/// <summary>
	/// Read by Process, which animates one chapter forward once the screen is active.
	/// </summary>
	private static bool  s_scrollFromPrevChapter   = false;
	/// <summary>
	/// Defaults to true, so the first entry opens on the furthest reached chapter.
	/// </summary>
	private static bool  s_goToFurthestChapter     = true;
	/// <summary>
	/// Also written by Exit, so the next entry returns to the chapter last viewed.
	/// </summary>
	private static int   s_chapterToSelectOnEntry  = -1;
	/// <summary>
	/// Consumed by Enter, which calls PinMap and clears it.
	/// </summary>
	private static bool  s_pinMapOnSelectedScreen  = false;
	
	// restrict the user to viewing/selecting one mission
	private static int   s_restrictToMission       = -1;

	/// <summary>
	/// Set when a mission-details jump is requested while this screen is not showing; Enter
	/// performs the jump and clears it.
	/// </summary>
	private static bool	s_pendingJumpToMissionDetails      = false;
	private static int	s_missionIndex                     = 0;
	/// <summary>
	/// Refreshed on every Process call.
	/// </summary>
	private static int	s_unlockedChapters				   = 0;

	// ------------------------------------------------------------
	// public methods

	public bool JustPassingThrough { get { return s_pendingJumpToMissionDetails;} }

	public static UIScreen_CampaignMap GetInstance()
	{
		return s_instance;
	}

	public static void ForceUpdateDisplay()
	{
		if(s_instance != null)
		{
			s_instance.UpdateDisplay();
		}
	}

	/// <summary>
	/// Mathf.RoundToInt rounds halves to even, so 2.5 reports 2 and 3.5 reports 4.
	/// </summary>
	public int DisplayedChapter { get { return Mathf.RoundToInt(m_chapterScrollPos); } }
	public bool DisplayedChapterIsPatrols { get { return DisplayedChapter == m_patrolChapterIdx; } }
	public int NumberOfUnlockedChapters { get { return s_unlockedChapters; } }

	// used when a screen pre-selects the mission
	public static void SelectMissionBeforeEnter(string missionID, bool pinMapOnThisChapter, bool disableOtherMissions = false)
	{
		// The mission becomes current before entry. The pin flag is set through
		// SelectChapterBeforeEnter even if the chapter falls out of range.
		int missionIndex = GameData.GetInstance().GetLevelIndexByID(missionID);
		UIActions_Missions.GetInstance().SetCurrentMission(missionIndex);
		
		int chapter = GameData.GetInstance().GetChapterFromLevel(missionIndex);
		SelectChapterBeforeEnter(chapter, pinMapOnThisChapter);
		
		if (disableOtherMissions)
		{
			// UpdateInput and UpdateDisplay read this, and Exit clears it.
			s_restrictToMission = missionIndex;
		}
	}

	public static void SelectChapterBeforeEnter(int chapterIndex, bool pinMapOnThisChapter)
	{
		int numChapters = GameData.GetInstance().GetNumAvailableCampaignMapChapters();
		// An out-of-range index keeps the entry behaviour already requested, but the pin request
		// below still applies.
		if(chapterIndex >= 0 && chapterIndex < numChapters)
		{
			s_goToFurthestChapter     = false;
			s_chapterToSelectOnEntry  = chapterIndex;
		}
		else
		{
			// - leave at default behaviour
		}

		s_pinMapOnSelectedScreen = pinMapOnThisChapter;
	}
	
	public static void SelectPatrolsChapterBeforeEnter()
	{
		// Enter checks the patrols flag before every other entry flag.
		s_goToFurthestChapter = false;
		s_goToPatrolsChapter  = true;
	}

	public static void GoToFurthestChapter(bool scrollFromPrevChapter = true)
	{
		s_goToFurthestChapter    = true;
		s_scrollFromPrevChapter  = scrollFromPrevChapter;
	}


	/// <summary>
	/// Builds the mission button pool, one panel and one navigation dot per available chapter, and
	/// registers the instance the static helpers use.
	/// </summary>
	private void Awake()
	{
		s_instance = this;

		// The template itself becomes pool entry 0.
		var missionButtonObjs = CreateObjectsFromTemplate(MaxRequiredMissionButtons, m_missionButtonTemplate.gameObject, "Mission-Locator-", false);
		m_missionButtonsParent = m_missionButtonTemplate.transform.parent.GetComponent<RectTransform>();

		m_missionButtons = new UICampaignMissionButton[MaxRequiredMissionButtons];
		for(int i = 0; i < MaxRequiredMissionButtons; i++)
		{
			m_missionButtons[i] = missionButtonObjs[i].GetComponent<UICampaignMissionButton>();
		}

		// Panels are cloned from the hidden template; the template is never used as a panel.
		m_chapterPanelTemplate.SetActive(false);
		m_numChapters      = GameData.GetInstance().GetNumAvailableCampaignMapChapters();
		m_patrolChapterIdx = m_numChapters - 1;
		
		m_chapterPanels = new UICampaignChapterPanel[m_numChapters];
		for(int i = 0; i < m_numChapters; i++)
		{
			m_chapterPanels[i] = GameObject.Instantiate(m_chapterPanelTemplate).GetComponent<UICampaignChapterPanel>();
			m_chapterPanels[i].transform.SetParent(m_chapterPanelTemplate.transform.parent, false);
		}
		
		m_navigationDots = CreateObjectsFromTemplate(m_numChapters, m_navigationDotTemplate, "Nav-Dot-", true);

		// The patrols dot gets its own on and off sprites.
		m_navigationDots[m_patrolChapterIdx].GetComponent<PTSpriteToggle>().SetSprites(m_patrolSpriteOn, m_patrolSpriteOff);
		gameObject.GetComponent<PTUIIndexBasedSpriteToggler>().SetTogglesManually(m_navigationDots);

		// Story panels get one-based chapter numbers; the patrols panel is set up with 0 and the
		// patrols flag.
		for(int i = 0; i < m_numChapters-1; i++)
		{
			int chapterNum = i + 1;
			m_chapterPanels[i].SetUp(chapterNum, false);
		}
		
		// patrols is a bit different
		m_chapterPanels[m_patrolChapterIdx].SetUp(0, true);
	}


	/// <summary>
	/// Returns numObjects objects sharing the template's parent, with the template at index 0, so
	/// numObjects must be at least 1. When newItemsAtEnd is false, each clone is inserted just
	/// after the template. The sibling order then ends up reversed: template, clone n-1, …, clone
	/// 1.
	/// </summary>
	private GameObject[] CreateObjectsFromTemplate(int numObjects, GameObject template, string rootName, bool newItemsAtEnd)
	{
		GameObject[] response = new GameObject[numObjects];
		response[0] = template; 

		var parent = template.transform.parent;
		for(int i = 1; i < numObjects; i++)
		{
			var newObj = GameObject.Instantiate(template);
			newObj.transform.SetParent(parent, false);
			newObj.transform.localScale = template.transform.localScale;
			
			var pos = newObj.transform.localPosition;
			// Zeroing local z keeps clones on the parent's plane.
			pos.z = 0;
			newObj.transform.localPosition = pos;
			
			newObj.name = rootName+i;
			
			if(!newItemsAtEnd)
			{
				newObj.transform.SetSiblingIndex(template.transform.GetSiblingIndex()+1);
			}
			
			response[i] = newObj;
		}
		return response;
	}

	/// <summary>
	/// Remembers the nearest chapter for the next entry. Pinning and mission restriction last for
	/// one visit only.
	/// </summary>
	public override void Exit()
	{
		s_chapterToSelectOnEntry = Mathf.RoundToInt(m_chapterScrollPos);

		UnPinMap();
		
		s_restrictToMission = -1;

		base.Exit();
	}

	// -------------------------------------------------------
	// activate / deactivate

	public override void Enter()
	{
		// Stats and patrol unlocking are refreshed before base Enter and before anything reads
		// unlock state.
		GameData.GetInstance().GetPlayerData().RecalcStats();
		GameDataUnlocking.UpdatePatrolUnlocking();

		base.Enter();

		SetUpCampaignView();

		PTAudio.GetInstance().Play("FrontEnd_Campaign", Vector3.zero, false);

		// setup camera stuff
		{
			UICampaignMapComponent[] comps = GetComponentsInChildren<UICampaignMapComponent>();
			foreach(UICampaignMapComponent comp in comps)
			{
				comp.SetUp(true);
			}
		}

		int chapterToLookAt = 0;

		PTUIScreen outgoingScreen = PTUIScreenManager.GetInstance().GetOutgoingScreen();
		// Coming from Home, a remembered patrols chapter falls back to the furthest-chapter
		// behaviour. So does a remembered chapter for which GetChapterUnlocked returns false.
		if(outgoingScreen != null && outgoingScreen.GetName() == "Home")
		{
			if(s_chapterToSelectOnEntry == m_patrolChapterIdx)
			{
				s_goToFurthestChapter = true;
			}
			else if(s_chapterToSelectOnEntry >= 0)
			{
				var chapterUnlocked = false;
				// Converts the zero-based panel index to the one-based chapter number.
				int chapter = s_chapterToSelectOnEntry+1;
				if(!GameDataUnlocking.GetChapterUnlocked(chapter, ref chapterUnlocked))
				{
					s_goToFurthestChapter = true;
				}
			}
		}

		// work out where to go in the screen
		if(s_goToPatrolsChapter)
		{
			// Patrols wins over every other entry flag and is consumed here.
			chapterToLookAt = m_numChapters - 1;
			s_goToPatrolsChapter = false;
		}
		else if(s_chapterToSelectOnEntry == -1 || s_goToFurthestChapter)
		{
			// The loop keeps the last chapter reported unlocked. For i above 0, a fully cleared
			// previous chapter also selects index i. Example: chapters 1 and 2 unlocked, chapter 2
			// cleared, chapter 3 locked gives index 2.
			s_goToFurthestChapter = false;
			
			for(int i = 0; i < m_numChapters - 1; i++)
			{
				int chapterNum = i + 1;
				m_chapterPanels[i].GetComponent<UICampaignChapterPanel>().SetUp(chapterNum, false);

				bool chapterUnlocked = false;
				if(GameDataUnlocking.GetChapterUnlocked(chapterNum, ref chapterUnlocked))
				{
					chapterToLookAt = i;
				}

				// need this to point toward the next chapter if all missions for that chapter are cleared
				if(i > 0 && GameDataUnlocking.AreAllStoryMissionsCleared(chapterNum - 1))
				{
					chapterToLookAt = i;
				}
			}

			// Starting one chapter back lets Process animate forward into the furthest chapter
			// once the screen is active.
			if(s_scrollFromPrevChapter)
			{
				if(chapterToLookAt > 0) // if it stays at zero, it's probably because the hq mission chapter wasn't unlocked (or cleared). Or this is just the first chapter in the list.
				{
					chapterToLookAt--; // scroll from the prev chapter
				}
				else
				{
					s_scrollFromPrevChapter = false; // don't scroll, because there's only one unlocked chapter
				}
			}
		}
		else
		{
			// Either the chapter remembered by Exit or one set by SelectChapterBeforeEnter.
			chapterToLookAt = s_chapterToSelectOnEntry;
			s_scrollFromPrevChapter = false;
		}

		if(s_pinMapOnSelectedScreen)
		{
			PinMap();
			s_pinMapOnSelectedScreen = false;
		}

		// manual chapter setup for patrols

		int patrolChapterIdx = m_chapterPanels.Length - 1;
		m_chapterPanels[patrolChapterIdx].GetComponent<UICampaignChapterPanel>().SetUp(0, true);
		
		// overall look-at-chapter things

		PTUIScreen prevScreen = PTUIScreenManager.GetInstance().GetOutgoingScreen();
		// Coming back from MissionDetails skips re-running the available-chapter setup on the map
		// elements.
		if (prevScreen == null || prevScreen.GetName() != "MissionDetails")
		{
			FrontEnd.GetInstance().GetMapElements().SetUpAvailableChapters();
		}

		// An instant jump that calls MapSettled, which may flag a chapter change.
		ForceScrollPosition(chapterToLookAt, true);
		
		UpdateButtonStates();
		
		// clear flags read by Enter

		m_inputState.Reset();

		// Completes a jump requested while the screen was not active. JustPassingThrough stays
		// true through the scroll calls, so MapSettled leaves chapter unlock animations untouched.
		if(s_pendingJumpToMissionDetails)
		{
			GoToMissionDetails();
			s_pendingJumpToMissionDetails = false;
			s_missionIndex = -1;
		}

		UpdateDisplay();

		// Every entry waits a fresh delay before unlock animations may play.
		m_triggerUnlockAnimTimer          = 0.0f;
		m_allowedToPlayUnlockingAnimations = false;

		m_needToRefreshInterventions = true;
	}

	public void SetUpCampaignView()
	{
		// setup current screen group state
		m_campaignPanel.SetActive(true);
		m_campaignButtonBar.SetActive(true);

		// Clears any mission focus left from a previous visit.
		FrontEnd.GetInstance().GetMapElements().DeselectFocusMission();

		UIActions_Missions.GetInstance().SetSelectedChallengeIndex(-1);
	}

	public void UnlockAll()
	{
		GameDataUnlocking.UnlockAllMissions();
		// The screen re-enters so every panel and button rebuilds from the new unlock state.
		UIActions.GetInstance().ReEnterScreen();
	}

	// -------------------------------------------------------
	// UpdateInput

	private void UpdateInput()
	{
		// A press starts a drag unless it hits blocking UI. A release with little movement is a
		// tap on a mission model. Dragging sets the scroll directly, and after release the
		// velocity decays and then snaps to a whole chapter.
		Vector3 mousePos = PTMouse.Position;
		Vector2 mouse2D = new Vector2(mousePos.x, mousePos.y);

		if(PTMouse.GetButtonDown(0))
		{
			EventSystem eventSystem = EventSystem.current;
			PointerEventData pointer = new PointerEventData(eventSystem);
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			pointer.position = mouse2D;
			EventSystem.current.RaycastAll(pointer, raycastResults);

			// A hit tagged neither CanDragCameraThrough nor MapButton blocks dragging. A MapButton
			// hit still allows a drag, but like a blocking hit it skips the 3D mission model tap
			// test.
			int numRaycastHitsOnNonDraggableObjects = 0;
			bool mapCasterHit = false;
			for(int i=0; i<raycastResults.Count; i++)
			{
				if(raycastResults[i].gameObject.tag != "CanDragCameraThrough")
					if(raycastResults[i].gameObject.tag != "MapButton")
					{
						numRaycastHitsOnNonDraggableObjects++;
						mapCasterHit = true;
					}

				if(raycastResults[i].gameObject.tag == "MapButton")
				{
					mapCasterHit = true;
				}
			}

			if(numRaycastHitsOnNonDraggableObjects == 0)
			{
				m_inputState.isDragging = true;
				m_inputState.prevPos = mouse2D;
				m_inputState.startPos = mouse2D;
				m_inputState.startChapterScroll = m_chapterScrollPos;
				m_inputState.scrollVel = Vector2.zero;

				// Starting a drag cancels any running scroll animation.
				m_chapterScrollLerpTimer = 0.0f;
			}
			if(!mapCasterHit)
			{
				m_inputState.CheckForTapOnMapCollider();
			}
			else
			{
				m_inputState.missionModelTapped = null;
			}
		}

		// update dragging of map
		if(m_inputState.isDragging)
		{
			ScreenIsSettled = false;

			if(!Input.GetMouseButton(0))
			{
				// stop dragging
				m_inputState.isDragging = false;

				// if the input wasn't a drag, tap on the mission
				if(m_inputState.missionModelTapped != null)
				{
					// A release counts as a tap when the pointer ends less than 7.5% of the screen
					// height from the press, for example under 81 pixels on a 1080-pixel-high
					// screen.
					Vector2 dragDelta = m_inputState.startPos - mouse2D; 
					float length = dragDelta.magnitude;
					if( (length/Screen.height) < (float)(0.075) )
					{
						// if not locked out, tap on the mission button below to drill to mission details screen
						if (m_eScreenState == PTUIScreenState.Active)
						{
							int missionIndex = m_inputState.missionModelTapped.GetMissionIndex();
							// Under a restriction, only the restricted mission responds to taps.
							if (s_restrictToMission == -1 || s_restrictToMission == missionIndex)
							{			
								// Selects the mission through the pooled button whose ID matches
								// the tapped model.
								for(int i = 0; i < MaxRequiredMissionButtons; i++)
								{									
									// I know this isn't the most efficient way to do it
									if(m_missionButtons[i] != null && m_missionButtons[i].GetID() == m_inputState.missionModelTapped.GetMissionID())
									{						
										m_missionButtons[i].SelectThisMission();
										break;
									}
								}
							}
						}
						
						m_inputState.missionModelTapped = null;
					}
				}
			}
			else
			{
				// scroll camera by drag
				Vector2 dragDelta = mouse2D - m_inputState.startPos; 
				// The drag is measured from the press point in screen heights, so a drag one
				// screen height wide scrolls exactly one chapter.
				dragDelta /= Screen.height;
			
				if(m_inputState.isPinned && dragDelta.x != 0)
				{
					// Pinned damping: with a limit of 0.03, a drag of 0.02 passes unchanged, 0.06
					// becomes 0.045 and 0.3 becomes 0.057.
					float minDelta = m_pinnedDragLimit * Mathf.Sign(dragDelta.x);
					float dampT = Mathf.Clamp01(minDelta/dragDelta.x);
					float damped = Mathf.Lerp(minDelta, dragDelta.x, dampT);
					dragDelta = new Vector2(damped, dragDelta.y);
				}

				// Dragging right lowers the position, revealing earlier chapters.
				m_chapterScrollPos = m_inputState.startChapterScroll - (dragDelta.x * 1.0f);

				if(!m_inputState.isPinned)
				{
					// work out velocity for inertia when released (not pinned)
					Vector2 vel = -((mouse2D - m_inputState.prevPos)/Screen.height) / Time.deltaTime;
					// Velocity is in chapters per second, smoothed toward each frame's value.
					// Pinned maps keep the zero set at press, so they never coast.
					m_inputState.scrollVel = Vector2.Lerp(m_inputState.scrollVel, vel,Time.deltaTime*8.0f);
				}
			
				m_inputState.prevPos = mouse2D;
			}
		}

		// slow down scroll lerp
		if(m_chapterScrollLerpTimer <= 0.0f && !m_inputState.isDragging)
		{
			// Inertia runs only after release and with no animation. Velocity loses 6×deltaTime of
			// itself per frame, about 10% per frame at 60 fps.
			m_chapterScrollPos += m_inputState.scrollVel.x * 1.0f * Time.deltaTime;
			m_inputState.scrollVel.x *= (1.0f - Time.deltaTime*6.0f);
			
			float scrollspeed = Mathf.Abs(m_inputState.scrollVel.x);
			// Below 0.15 chapters per second the map either snaps, when within 0.01 of a whole
			// chapter, or animates to the nearest one. For example, 2.3 animates back to 2.
			if(scrollspeed < 0.15f)
			{
				float dist2target = Mathf.Abs(Mathf.Round(m_chapterScrollPos) - m_chapterScrollPos);
				if(dist2target <= 0.01f)
				{
					m_chapterScrollPos = Mathf.Round(m_chapterScrollPos);
				}
				else
				{
					// lerp to an integer value
					m_chapterScrollLerpSrc     = m_chapterScrollPos;
					m_chapterScrollLerpDst     = Mathf.Round(m_chapterScrollPos);
					// Process lowers the timer by 2.5 per second, so this animation lasts 0.4
					// seconds.
					m_chapterScrollLerpTimer = 1.0f;
					MapSettled();
				}
			}
		}
	}//UpdateInput

	/// <summary>
	/// Order matters here. Input and the animation move the position, and the clamp keeps it within
	/// the chapters before the buttons, map elements and togglers read it.
	/// </summary>
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		s_unlockedChapters = GameDataUnlocking.GetNumChaptersUnlocked();

		// do this here, because Enter fires when the dialog box to warp is opened, so you'd have to open
		// the campaign map, then press campaign map again for it to work
		if(s_scrollFromPrevChapter && m_eScreenState == PTUIScreenState.Active)
		{
			// Deferred until the screen is Active, so the scroll-in that Enter prepared plays in
			// view.
			s_scrollFromPrevChapter = false;
			GoToNextChapter();
		}

		UpdateInput();

		if(PTCloudSaveManager.NeedsResolve())
		{
			PTCloudSaveManager.CheckConflicts();
		}

		// update scroll lerp
		if(m_chapterScrollLerpTimer > 0.0f)
		{
			m_chapterScrollLerpTimer = Mathf.Max(0.0f, m_chapterScrollLerpTimer - Time.deltaTime*2.5f);
			
			// SmoothStep eases the motion, and because s falls from 1 to 0 the position moves from
			// Src to Dst. With Src 1 and Dst 2, a timer of 0.5 gives 1.5.
			float s = Mathf.SmoothStep(0.0f, 1.0f, m_chapterScrollLerpTimer);
			m_chapterScrollPos = Mathf.Lerp(m_chapterScrollLerpDst, m_chapterScrollLerpSrc, s);
		}
		else if (!ScreenIsSettled)
		{
			// Once no animation runs, the map is settled; this also settles snaps made in
			// UpdateInput.
			MapSettled();
		}

		// clamp
		m_chapterScrollPos = Mathf.Clamp(m_chapterScrollPos, 0, m_numChapters-1);

		// UpdateState comes from the base screen and runs before the buttons read pin and chapter
		// state.
		UpdateState();
		UpdateButtonStates();

		// update map elements
		MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
		mapElements.SetChapterPosition(m_chapterScrollPos);
		mapElements.UpdateMapDisplay();

		int displayedChapter = DisplayedChapter;
		for(int i = 0; i < m_chapterSpriteTogglers.Length; i++)
		{
			m_chapterSpriteTogglers[i].TriggerRefresh(displayedChapter);
		}

		// do this halfway through, nothing to do with refreshing the display
		UpdatePatrolsTimer();

		// check for unlock anim interventions
		if(m_needToRefreshInterventions)
		{
			// Interventions wait until no active mission button is waiting for or playing its
			// unlock animation; the scan stops at the first such button.
			bool f = false;
			{
				for(int i = 0; i < m_missionButtons.Length; i++)
				{
					f = m_missionButtons[i].gameObject.activeInHierarchy && (m_missionButtons[i].IsWaitingToPlayUnlockAnim() || m_missionButtons[i].IsPlayingUnlockAnim());
					if(f)
					{
						break;
					}
				}
			}
			if(!f)
			{
				m_needToRefreshInterventions = false;
				// Runs once per request, after the unlock animations finish.
				PTInterventionSystem.Refresh();
			}
		}
	}

	/// <summary>
	/// Runs after every Update of the frame, so buttons are placed from the frame's final scroll
	/// position.
	/// </summary>
	private void LateUpdate()
	{
		UpdateDisplay();
	}

	/// <summary>
	/// Counts unlocked patrols off cooldown and finds the shortest recharge among the rest, with
	/// TimeSpan.Zero meaning none found. Neither indicator shows while patrols are displayed.
	/// Example: patrols with 0, 5 and 2 minutes left show the notifier with 1. If only the 5 and 2
	/// remained, the timer would show 2 minutes.
	/// </summary>
	private void UpdatePatrolsTimer()
	{
		GameDataChapter patrols = GameData.GetInstance().GetPatrols();
		int numPatrols = patrols.GetNumLevels();
		
		int patrolsOffCooldownCount = 0;
		TimeSpan timeTillPatrolsRecharged = TimeSpan.Zero;
		
		for(int i = 0; i < numPatrols; i++)
		{
			int patrolIndex = patrols.GetLevelIndex(i);
			
			GameDataLevel currentPatrol = GameData.GetInstance().GetLevel(patrolIndex);
			// Only challenge 0 is checked; a level whose challenge 0 is not a GameDataPatrol is
			// skipped.
			GameDataPatrol challenge = currentPatrol.GetChallenge(0) as GameDataPatrol;
			if(challenge != null && challenge.GetUnlocked())
			{
				var patrolRechargeRemaining = challenge.GetRechargeTimeRemaining();
				if(patrolRechargeRemaining > TimeSpan.Zero)
				{
					if(timeTillPatrolsRecharged == TimeSpan.Zero || patrolRechargeRemaining < timeTillPatrolsRecharged)
					{
						timeTillPatrolsRecharged = patrolRechargeRemaining;
					}
				}
				else
				{
					patrolsOffCooldownCount++;
				}
			}
		}

		var displayedChapter = Mathf.RoundToInt(m_chapterScrollPos);
		if(patrolsOffCooldownCount > 0 && displayedChapter != m_patrolChapterIdx)
		{
			m_patrolsNotifier.SetState(true, patrolsOffCooldownCount);
			m_patrolsTimer.SetState(false);
		}
		else if(timeTillPatrolsRecharged != TimeSpan.Zero && displayedChapter != m_patrolChapterIdx) 
		{
			m_patrolsTimer.SetState(true, timeTillPatrolsRecharged);
			m_patrolsNotifier.SetState(false);
		}
		else 
		{
			m_patrolsNotifier.SetState(false);
			m_patrolsTimer.SetState(false);
		}
	}

	// UpdateDisplay
	protected override void UpdateDisplay()
	{	
		// update chapter panels

		for(int i = 0; i < m_chapterPanels.Length; i++)
		{
			// Every panel refreshes on each call, shown or not.
			m_chapterPanels[i].Refresh();
		}

		// update displayed chapters
		
		MapElements mapElements = FrontEnd.GetInstance().GetMapElements();

		// grab mission buttons
		int numMissionButtons = 0;

		// work out which chapters to display
		int chapter_A           = Mathf.RoundToInt(m_chapterScrollPos);
		// Shows the nearest chapter and, when the position is fractional, the neighbour it leans
		// toward. So 2.3 gives A 2 and B 3, 1.8 gives A 2 and B 1, and 2.0 leaves B at -1.
		int chapter_B           = -1;
		if(m_chapterScrollPos > chapter_A)
		{
			chapter_B = chapter_A + 1;
		}
		if(m_chapterScrollPos < chapter_A)
		{
			chapter_B = chapter_A - 1;
		}

		bool f = false;

		if(chapter_A != -1)
		{
			for(int i = 0; i < m_numChapters; i++)
			{
				bool isPatrolChapter = i == (m_numChapters-1);

				if(i == chapter_A || i == chapter_B)
				{
					int numMissions = mapElements.GetNumMissions(i);

					// chapter activation
					if(!m_chapterPanels[i].gameObject.activeSelf)
					{
						m_chapterPanels[i].gameObject.SetActive(true);
					}

					// Patrols art is requested with 0, story chapters with their one-based number.
					ChapterArtResource tex = UIChapterArt.GetInstance().GetChapterArtResource_ForCampaign(isPatrolChapter ? 0 : i+1);
					m_chapterPanels[i].SetupImagery(tex);

					// unlocked things (missions + patrols)
					bool unlocked = m_chapterPanels[i].IsUnlocked();
					// Locked chapters get no mission buttons, but their panel still scrolls.
					if(unlocked)
					{
						for(int mi = 0; mi < numMissions; mi++)
						{
							// determine visibility of mission button (mission button showing less importance than its mission model)
							bool missionButtonVisible = true;
							// GetMissionID may clear missionButtonVisible. The mission then still
							// takes a pool slot, but its button is hidden.
							string missionID  = mapElements.GetMissionID(i, mi, ref missionButtonVisible);
							Vector3 missionPos  = mapElements.GetMissionPosition(i, mi);
							Vector2 labelOffset = mapElements.GetLabelOffset(i, mi);

							// set up things we don't need to check cull status for
							m_missionButtons[numMissionButtons].SetLabelOffset(labelOffset);

							// handle x-missions (mission restriction)
							bool interactable = true;
							// Under a restriction, only the restricted mission's button stays
							// interactable; hidden buttons keep interactable true.
							if(missionButtonVisible && s_restrictToMission != -1)
							{
								int missionIndex = GameData.GetInstance().GetLevelIndexByID(missionID);
								interactable = s_restrictToMission == missionIndex;
							}

							m_missionButtons[numMissionButtons].PTUIButton.SetInteractable(interactable);

							// move to new position
							Vector3 missionPositionOnScreen = FrontEnd.GetInstance().m_FE3DCamera.WorldToScreenPoint(missionPos);

							Vector2 missionPositionInMap;
							// The mission's 3D position is projected to the screen with the
							// front-end 3D camera. It is then mapped into the button parent's
							// local space with the UI camera, so each button tracks its model.
							RectTransformUtility.ScreenPointToLocalPointInRectangle(m_missionButtonsParent, missionPositionOnScreen, PTUIScreenManager.GetMainCamera(), out missionPositionInMap);

							m_missionButtons[numMissionButtons].CachedRect.localPosition = missionPositionInMap;

							// update ID
							m_missionButtons[numMissionButtons].SetID(missionID);

							SpecialMissionType specialMissionType = m_missionButtons[numMissionButtons].GetSpecialMissionType();
							// Overkill missions are hidden unless the performance manager allows
							// high-spec special missions.
							if(specialMissionType == SpecialMissionType.Overkill && !PerformanceManager.AllowHighSpecSpecialMissions())
							{
								missionButtonVisible = false;
							}

							// core display switch
							if(m_missionButtons[numMissionButtons].gameObject.activeSelf != missionButtonVisible)
							{
								m_missionButtons[numMissionButtons].gameObject.SetActive(missionButtonVisible);
							}

							// Starts the button and its mission model together; clearing the flag
							// limits this to one button until another full delay passes.
							if(m_missionButtons[numMissionButtons].IsWaitingToPlayUnlockAnim() && m_allowedToPlayUnlockingAnimations) 
							{
								m_allowedToPlayUnlockingAnimations = false;
								m_missionButtons[numMissionButtons].AllowUnlockAnimToBePlayed();
								FrontEnd.GetInstance().GetMapElements().GetMissionModel(i,mi).TriggerUnlockingAnim();
							}

							// The count runs across both visible chapters, so chapter B's buttons
							// follow chapter A's in the pool.
							numMissionButtons++;
						}

						// this means we don't play level unlock anim until chapter unlock anim is done
						f = m_chapterPanels[i].IsWaitingToPlayOrPlayingChapterUnlockAnim();
					}

					// chapter position must scroll with the mission buttons
					float p = m_chapterScrollPos - i;
					Vector3 chapterPanelPosition = m_chapterPanels[i].transform.localPosition;
					// Panels sit 1850 local units apart. At position 2.3, panel 2 is at x -555 and
					// panel 3 at 1295.
					chapterPanelPosition.x = -p * 1850.0f;
					m_chapterPanels[i].transform.localPosition = chapterPanelPosition;
				}
				else
				{
					if(m_chapterPanels[i].gameObject.activeSelf)
					{
						m_chapterPanels[i].gameObject.SetActive(false);
					}

					// Chapters out of view release their art.
					m_chapterPanels[i].UnloadImagery();
				}
			}
		}

		// unused mission buttons: remove these from the game
		for(int i = numMissionButtons; i < m_missionButtons.Length; i++)
		{
			// Pool entries past this frame's count are hidden.
			m_missionButtons[i].gameObject.SetActive(false);
		}

		// The unlock delay only grows while f is false and no dialog is shown or queued. Any
		// dialog resets the delay and revokes permission.
		if(!f)
		{
			if(!PTUIDialogManager.IsDialogActive() && !PTUIDialogManager.IsDialogQueued())
			{
				m_triggerUnlockAnimTimer += Time.deltaTime;
				if(m_triggerUnlockAnimTimer >= kTimeBeforeTriggeringLevelUnlockAnim)
				{
					m_triggerUnlockAnimTimer = 0.0f;
					m_allowedToPlayUnlockingAnimations = true;
				}
			}
			else
			{
				m_triggerUnlockAnimTimer = 0.0f;
				m_allowedToPlayUnlockingAnimations = false;
			}
		}
	}

	/// <summary>
	/// Jumps instantly between patrols and the last unlocked story chapter viewed; m_viewingPatrols
	/// comes from UpdateButtonStates.
	/// </summary>
	public void TogglePatrols()
	{
		if(m_viewingPatrols)
		{
			ForceScrollPosition(m_lastNonPatrolChapterLookedAt, true);
		}
		else
		{
			ForceScrollPosition(m_numChapters - 1, true);
			CheckForPatrolsInterventionRefresh();
		}
	}

	/// <summary>
	/// Derives the patrols-view state from the rounded position. While pinned, the patrols toggle
	/// and both chapter buttons are disabled. Otherwise the patrols button works when patrols are
	/// shown or the Patrols feature is unlocked, so a player on patrols can always switch back.
	/// </summary>
	public void UpdateButtonStates()
	{
		int chapterIndex = Mathf.Clamp( Mathf.RoundToInt(m_chapterScrollPos), 0, m_numChapters - 1);
		if(chapterIndex != m_patrolChapterIdx)
		{
			if(m_chapterPanels[chapterIndex].IsUnlocked())
			{
				m_lastNonPatrolChapterLookedAt = chapterIndex;
			}
			m_viewingPatrols = false;
		}
		else
		{
			m_viewingPatrols = true;
		}

		bool patrolsBtnEnabled = !m_inputState.isPinned && (m_viewingPatrols || GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Patrols));
		m_togglePatrolsButton.SetInteractable(patrolsBtnEnabled);
		m_togglePatrolsText.text = m_viewingPatrols ? GameText.Get("STR_CAMPAIGN") : GameText.Get("STR_PATROLS");

		bool prevChapter = chapterIndex > 0 && !m_inputState.isPinned;
		bool nextChapter = chapterIndex < m_numChapters - 1 && !m_inputState.isPinned;

		// SetInteractable is called only on change, since this runs every frame.
		if(m_prevChapterButton.interactable != prevChapter)
		{
			m_prevChapterButton.SetInteractable(prevChapter);
		}
		if(m_nextChapterButton.interactable != nextChapter)
		{
			m_nextChapterButton.SetInteractable(nextChapter);
		}
	}

	public void GoToPrevChapter()
	{
		// During an animation, steps from its target, so quick repeated presses each move one more
		// chapter.
		float currentScrollPos = (m_chapterScrollLerpTimer > 0.0f) ? m_chapterScrollLerpDst : m_chapterScrollPos;
		int currentIndex = Mathf.RoundToInt(currentScrollPos);
		if(currentIndex > 0)
		{
			ForceScrollPosition(currentIndex - 1, false);
		}
	}
	
	public void GoToNextChapter()
	{
		float chapterScrollPos = (m_chapterScrollLerpTimer > 0.0f) ? m_chapterScrollLerpDst : m_chapterScrollPos;
		int currentIndex = Mathf.RoundToInt(chapterScrollPos);
		if(currentIndex < m_numChapters - 1)
		{
			ForceScrollPosition(currentIndex + 1, false);

			// Entering the patrols chapter, the last one, may re-trigger patrol interventions.
			if(currentIndex == m_numChapters - 2)
			{
				CheckForPatrolsInterventionRefresh();
			}
		}
	}

	/// <summary>
	/// Instant moves settle at once. Animated moves start the 0.4-second lerp from the current
	/// position and leave settling to Process.
	/// </summary>
	private void ForceScrollPosition(int currentIndex, bool instantly)
	{
		float scollPos = (float)currentIndex;

		if(instantly)
		{
			m_chapterScrollPos = scollPos;
			MapSettled();
		}
		else
		{
			m_chapterScrollLerpSrc     = m_chapterScrollPos;
			m_chapterScrollLerpDst     = scollPos;
			m_chapterScrollLerpTimer = 1.0f;
			ScreenIsSettled = false;
		}
	}

	private void CheckForPatrolsInterventionRefresh()
	{
		Intervention ivPatrolsIntro = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ06Patrols_01");
		// Refreshes only when the first patrols intervention was shown this session and the second
		// is not yet done.
		if(ivPatrolsIntro.PreviouslyShownThisSession)
		{
			Intervention ivPatrolsConCode = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ06Patrols_02");
			if(!ivPatrolsConCode.Done)
			{
				PTInterventionSystem.Refresh();
			}
		}
	}
		

	/// <summary>
	/// When this screen is Active or FadingIn, it navigates straight away. Otherwise it stores the
	/// mission, activates CampaignMap and lets Enter finish the jump. The level's pending unlock
	/// animation is cleared first either way.
	/// </summary>
	public static void GoToMissionDetails(int missionIndex)
	{
		bool alreadyOnCampaignMapScreen = false;
		if (s_instance == null)
		{
			alreadyOnCampaignMapScreen = false;
		}
		else
		{
			PTUIScreenState state = s_instance.GetState();
			if (state == PTUIScreenState.Active || state == PTUIScreenState.FadingIn)
			{
				alreadyOnCampaignMapScreen = true;
			}
		}

	    // Clear the new unlock status if given before navigating anywhere.
		GameDataLevel currentLevel = GameData.GetInstance().GetLevel(missionIndex);
	    if (currentLevel.GetNeedToPlayUnlockAnimOnMap())
	    {
	        currentLevel.ClearNeedToPlayUnlockAnim();
	    }
		
		if (alreadyOnCampaignMapScreen)
		{
			s_missionIndex = missionIndex;
			s_instance.GoToMissionDetails();
		}
		else
		{
			s_pendingJumpToMissionDetails = true;
			s_missionIndex = missionIndex;
			PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal);
		}
	}
	
	/// <summary>
	/// Aims the next camera position at the mission model and settles instantly on the mission's
	/// chapter before switching screens.
	/// </summary>
	private void GoToMissionDetails()
	{
		UIActions_Missions.GetInstance().SetCurrentMission(s_missionIndex);
		FrontEnd frontEnd = FrontEnd.GetInstance();

		// set up difficulty selection
		frontEnd.GetMapElements().AssignFocusMission(s_missionIndex);
		frontEnd.GetMapElements().ModifyNextCameraPositionToPointAtMissionModel("FEScreen_MissionDetails");
		ForceScrollPosition(GameData.GetInstance().GetChapterFromLevel(s_missionIndex), true);
		UIActions.GetInstance().GoToScreen("MissionDetails");
	}
	
	/// <summary>
	/// Pinning damps dragging, stops inertia and disables the chapter and patrols buttons.
	/// </summary>
	private void PinMap()
	{
		m_inputState.isPinned = true;
	}
	
	private void UnPinMap()
	{
		m_inputState.isPinned = false;
	}

	/// <summary>
	/// Flags a chapter change, then moves permission to play the chapter unlock animation from the
	/// previously settled panel to the displayed one. That handover is skipped while a
	/// mission-details jump is pending. The bound checks cover the initial -1.
	/// </summary>
	private void MapSettled()
	{
		ScreenIsSettled = true;

		if(DisplayedChapter != m_chapterPreviouslySettledOn)
		{
			// we've just moved to a new settled chapter
			OnChapterChanged();
		}

		if(!JustPassingThrough)
		{
			// each chapter is controlling its level unlocks
			if(m_chapterPreviouslySettledOn >= 0 && m_chapterPreviouslySettledOn < m_chapterPanels.Length)
			{
				m_chapterPanels[m_chapterPreviouslySettledOn].SetAllowChapterUnlockAnim(false);
			}
			if(DisplayedChapter >= 0 && DisplayedChapter < m_chapterPanels.Length)
			{
				m_chapterPanels[DisplayedChapter].SetAllowChapterUnlockAnim(true);
			}
		}

		m_chapterPreviouslySettledOn = DisplayedChapter;
	}

	private void OnChapterChanged()
	{
		// Process performs the refresh once unlock animations have finished.
		m_needToRefreshInterventions = true;
	}
}//class

// ----------

internal class MapInputState
{
	public bool   isDragging    = false;
	public Vector2  startPos      = Vector2.zero;
	public Vector2  prevPos       = Vector2.zero;
	/// <summary>
	/// Chapters per second; only the x component is used.
	/// </summary>
	public Vector2  scrollVel     = Vector2.zero;
	public float    startChapterScroll = 0.0f;

	/// <summary>
	/// Reset leaves this untouched, so a pin set in Enter before Reset survives it.
	/// </summary>
	public bool isPinned      = false;

	public MissionModel missionModelTapped = null;

	/// <summary>
	/// Clears drag, inertia and tap state; prevPos and isPinned are kept.
	/// </summary>
	public void Reset()
	{
		isDragging    = false;
		startPos      = Vector2.zero;
		scrollVel     = Vector2.zero;
		startChapterScroll = 0.0f;
		missionModelTapped = null;
	}

	/// <summary>
	/// Raycasts from the 3D front-end camera up to 500 units against layer mask 1, the Default
	/// layer. It keeps the last hit carrying a MissionModel, and RaycastAll results are not sorted
	/// by distance.
	/// </summary>
	public void CheckForTapOnMapCollider()
	{
		missionModelTapped = null;

		Camera cam = FrontEnd.GetInstance().Get3DCamera();
		Ray ray  = cam.ScreenPointToRay(PTMouse.Position);
		RaycastHit[] hits = Physics.RaycastAll(ray, 500.0f, 1);
		for(int i = 0; i < hits.Length; i++)
		{
			MissionModel missionModel = hits[i].transform.GetComponent<MissionModel>();
			if(missionModel != null)
			{
				missionModelTapped = missionModel;
			}
		}
	}
}//class
