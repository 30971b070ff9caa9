/*
 * Drives one chapter card on the campaign map, either a numbered campaign chapter or the patrol
 * entry. SetUp stores the chapter index and patrol flag, fills the localized texts and calls
 * Refresh. Refresh derives a three-way state from unlock data, then sets lock overlays, fade,
 * requirement counts and progress meters to match. SetupImagery loads or drops the key art and
 * banner textures for that state, and it flags a newly unlocked chapter for its unlock animation.
 * Refresh starts that animation only after SetAllowChapterUnlockAnim has allowed it, then times it
 * across repeated calls. Buttons either buy the chapter with hard currency, leading to
 * PurchaseSuccessful, or hand off to the campaign map screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine_RectTransform = UnityEngine.RectTransform;
using UnityEngine_UI_Image = UnityEngine.UI.Image;
using UnityEngine_UI_Text = UnityEngine.UI.Text;

public class UICampaignChapterPanel : MonoBehaviour
{
	/// <summary>
	/// Each format takes the chapter index from GetChapterIDString, or "PATROL" for the patrol
	/// panel; for chapter 3 the name key becomes STR_CHAPTER_3 and the description key
	/// STR_CHAPTER3_SUMMARY.
	/// </summary>
	public const string CHAPTER_NAME_FORMAT = "STR_CHAPTER_{0}";
	public const string CHAPTER_TITLE_FORMAT = "STR_CHAPTER_TITLE_{0}";
	public const string CHAPTER_DESC_FORMAT = "STR_CHAPTER{0}_SUMMARY";

	private const string YELLOW_COLOURED_NUMBER = "<#ffd820>{0}<#ffffff>";
	private const string UNLOCK_NOW_STRID = "STR_UNLOCK_NOW_FOR_X";

	private const float MAX_CHAPTER_FADE = 0.77f;
	private const int CHAPTERS_TO_FULL_FADE = 4;

	// Editor fields
	[SerializeField] private GameObject m_lockedDisplay;
	[SerializeField] private DrateLinMeshPro m_stars;
	[SerializeField] private DrateLinMeshPro m_patrols;
	[SerializeField] private RectTransform m_titlesContainer;
	[SerializeField] private DrateLinMeshPro m_chapterNameText;
	[SerializeField] private DrateLinMeshPro m_chapterTitleText;
	[SerializeField] private DrateLinMeshPro m_unlockInstructionsText;
	[SerializeField] private DrateLinMeshPro m_chapterDescriptionText;
	[SerializeField] private DrateLinMeshPro m_unlockNowButtonText;
	[SerializeField] private PTAutocroppedImage m_chapterLockedKeyArt;
	[SerializeField] private PTAutocroppedImage m_chapterUnlockedBanner;
	[SerializeField] private GameObject m_lockedStuff;
	[SerializeField] private GameObject m_almostUnlockedStuff;
	[SerializeField] private GameObject m_campaignStarsElements;
	[SerializeField] private GameObject m_patrolMedalElements;
	[SerializeField] private GameObject m_andObject;
	[SerializeField] private Material m_scanlineShader;
	[SerializeField] private Image m_campaignStarMeter;
	[SerializeField] private Image m_patrolStarMeter;
	[SerializeField] private Transform[] m_campaignMedalMeterObjects;
	[SerializeField] private Transform[] m_patrolMedalMeterObjects;
	[SerializeField] private DrateLinMeshPro m_campaignMedalCounterText;
	[SerializeField] private DrateLinMeshPro m_patrolMedalCounterText;
	[SerializeField] private PTTweenRotation m_campaignMedalCogRotTweener;
	[SerializeField] private PTTweenRotation m_patrolMedalCogRotTweener;
	[SerializeField] private GameObject m_campaignMedalCompletedSheen;
	[SerializeField] private GameObject m_patrolMedalCompletedSheen;

	// members
	private int m_chapterIndex;
	private bool m_patrol;
	private bool m_unlocked = false;

	/// <summary>
	/// Unavailable means a campaign chapter whose previous chapter is not fully completed, or
	/// patrols not yet unlocked. Locked means the previous chapter is completed but this one is not
	/// unlocked, so requirements and the buy option show. Unlocked means open. Patrol panels never
	/// reach Locked.
	/// </summary>
	enum State
	{
		Unavailable,
		Locked,
		Unlocked,
	}
	private State m_state;

	private CanvasGroup m_lockedCanvasGroup;

	/// <summary>
	/// SetupImagery sets the need flag and a caller grants permission through
	/// SetAllowChapterUnlockAnim. Refresh consumes both to start playback, then advances the timer
	/// until the animation time has elapsed.
	/// </summary>
	private bool m_UnlockAnimAllowed = false;
	private bool m_needToPlayUnlockAnim = false;
	private bool m_playingUnlockAnim = false;
	private float m_unlockAnimTimer = 0.0f;
	private const float m_unlockAnimTime = 3.5f;
	private const string kUnlockAnimName = "ChapterUnlock";
	private const string kGateUnlockAudioID = "FrontEnd_ChapterGate_Unlock";
	private const float kGateUnlockAudioTime = 0.1f;
	private bool m_gateUnlockAudioPlayed = false;

	public bool IsUnlocked()
	{
		return m_state == State.Unlocked;
	}

	private string GetChapterNameStringID()
	{
		return string.Format(CHAPTER_NAME_FORMAT, GetChapterIDString(m_chapterIndex));
	}

	private string GetChapterTitleStringID()
	{
		return string.Format(CHAPTER_TITLE_FORMAT, GetChapterIDString(m_chapterIndex));
	}

	private string GetChapteDescStringID()
	{
		return string.Format(CHAPTER_DESC_FORMAT, GetChapterIDString(m_chapterIndex));
	}

	private string GetChapterIDString(int id)
	{
		return m_patrol ? "PATROL" : id.ToString();
	}

	private int PatrolMedalsOwned
	{
		get { return GameData.GetInstance().GetPlayerData().GetNumPatrolMedals(); }
	}
	private int TotalMedalsNeeded
	{
		get { return GameDataUnlocking.GetPatrolMedalsRequiredForChapter(m_chapterIndex); }
	}
	/// <summary>
	/// Negative when the player holds more medals than required; Refresh shows the medal
	/// requirement only while this is above zero.
	/// </summary>
	private int PatrolMedalDeficit
	{
		get { return TotalMedalsNeeded - PatrolMedalsOwned; }
	}
	private int CampaignStarsOwned
	{
		get { return GameDataUnlocking.GetCurrentTotalStars();; }
	}
	private int TotalStarsNeeded
	{
		get { return GameDataUnlocking.GetStarsRequiredForChapter(m_chapterIndex); }
	}
	/// <summary>
	/// Negative when the player has a surplus of stars; the star requirement is shown only while
	/// this is above zero.
	/// </summary>
	private int CampaignStarDeficit
	{
		get { return TotalStarsNeeded - CampaignStarsOwned; }
	}
	private int GoldToUnlockChapter
	{
		get { return GameDataUnlocking.GetCurrencyRequiredForChapter(m_chapterIndex); }
	}

	// --- BUTTON NOTIFICATIONS ---

	public void OnPressedSkipButton()
	{
		// Passing the literal "{0}" as the second argument leaves a {0} placeholder in the
		// resulting message passed to SpendCurrency.
		string formattedMsg = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_CHAPTER_" + m_chapterIndex), "{0}");
		// The price is GoldToUnlockChapter in hard currency, and PurchaseSuccessful is handed over
		// as the success callback.
		UIActions.GetInstance()
			.SpendCurrency(
				formattedMsg,
				true,
				ECurrencyType.Hard,
				GoldToUnlockChapter,
				PurchaseSuccessful,
				null,
				false,
				false,
				false,
				false,
				true
			);
	}

	public void OnPressedPatrols()
	{
		UIScreen_CampaignMap.GetInstance().TogglePatrols();
	}

	public void OnPressedCampaign()
	{
		GameData gameData = GameData.GetInstance();

		int nextMission = -1;

		// -1 is the no-suggestion value for both suggestion calls; with no mission at all, the map
		// steps back a chapter instead.
		nextMission = gameData.SuggestMissionWithUnplayedObjective();
		if (nextMission == -1) // If there are no objective based missions, recommend any mission
			nextMission = gameData.SuggestMission(false, true);

		if (nextMission != -1)
			UIScreen_CampaignMap.GoToMissionDetails(nextMission);
		else
			UIScreen_CampaignMap.GetInstance().GoToPrevChapter();
	}

	// Ugh, because everything runs in Edit mode, we cache off the chapter title's y position before we mess it up during runtime, so
	// it can be restored when needed.
	private static UnityEngine.Vector2 s_titlesOrigAnchoredPos = new UnityEngine.Vector2(0f, -64f);

	private void Awake()
	{
		// The static is shared by every panel and is overwritten only while it equals zero, so
		// later panels never replace it.
		if ( s_titlesOrigAnchoredPos == Vector2.zero )
			s_titlesOrigAnchoredPos = m_titlesContainer.anchoredPosition;
	}

	public void SetUp(int chapterIndex, bool patrol)
	{
		m_chapterIndex = chapterIndex;
		m_patrol = patrol;

		int numLevels = GameData.GetInstance().GetChapter(m_chapterIndex).GetNumLevels();
		bool isComingSoon = (numLevels == 0);

		m_chapterNameText.text = GameText.Get(GetChapterNameStringID());
		m_chapterTitleText.text = isComingSoon ? GameText.Get("STR_COMING_SOON") : GameText.Get(GetChapterTitleStringID());
		// Patrol panels show no description.
		m_chapterDescriptionText.text = m_patrol ? string.Empty : GameText.Get(GetChapteDescStringID());
		
		// Cached before Refresh, because the Unavailable and Locked branches of Refresh write its
		// alpha.
		m_lockedCanvasGroup = m_lockedDisplay.GetComponent<CanvasGroup>();

		Refresh();
	}

	public void UnloadImagery()
	{
		// Frees both textures; SetupImagery loads them again because it loads only when a texture
		// is null.
		m_chapterUnlockedBanner.RemoveTexture(true);
		m_chapterLockedKeyArt.RemoveTexture(true);
	}

	public void SetupImagery(ChapterArtResource chapterArtSettings)
	{
        GameDataChapter chapter = GameData.GetInstance().GetChapter(m_chapterIndex);

		// Locked or newly unlocked
		if ( !IsUnlocked() || (IsUnlocked() && chapter.GetNeedToPlayUnlockAnim() ) || m_playingUnlockAnim )
		{
			if (IsUnlocked())
			{
				if (m_almostUnlockedStuff.gameObject.activeSelf)
				{
					m_almostUnlockedStuff.SetActive(false);
				}
				if ( m_chapterLockedKeyArt.texture == null)
				{
					m_chapterLockedKeyArt.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapFull);
				}

				// If we just unlocked it mark it as needing to play seen anim
				if ( !m_playingUnlockAnim && IsUnlocked() && chapter.GetNeedToPlayUnlockAnim() )
				{
					m_needToPlayUnlockAnim = true;
				}

				SetupChapterUnlockedBanner(true,chapterArtSettings);
			}
			else
			{
				if (m_chapterLockedKeyArt.texture == null)
				{
					m_chapterLockedKeyArt.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapFull);
				}
				SetupChapterUnlockedBanner(false,chapterArtSettings);
			}
		}
		// Unlocked
		else
		{
			SetupChapterUnlockedBanner(true,chapterArtSettings);

			if (m_lockedDisplay.gameObject.activeSelf)
			{
				m_lockedDisplay.SetActive(false);
			}
		}
	}

	private void SetupChapterUnlockedBanner(bool enabled, ChapterArtResource chapterArtSettings)
	{
		if (enabled)
		{
			// Textures load only when missing, so repeated calls reuse them; the fade-in tween
			// plays only when the banner goes from inactive to active.
			if (m_chapterUnlockedBanner.texture == null)
			{
				m_chapterUnlockedBanner.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapBanner);
			}

			if (!m_chapterUnlockedBanner.gameObject.activeSelf)
			{
				m_chapterUnlockedBanner.gameObject.SetActive(true);
				m_chapterUnlockedBanner.GetComponent<PTTweenAlpha>().Play(true);
			}
		}
		else
		{
			// Disabling also frees the banner texture, so enabling it again loads the texture
			// afresh.
			m_chapterUnlockedBanner.RemoveTexture(true);

			if (m_chapterUnlockedBanner.gameObject.activeSelf)
			{
				m_chapterUnlockedBanner.gameObject.SetActive(false);
			}
		}
	}

	public void Refresh()
	{
		RefreshState();

		// Both non-unlocked states push the titles 64 units below the cached origin; the Unlocked
		// branch puts them back at the origin.
		if ( m_state == State.Locked || m_state == State.Unavailable )
		{
			m_titlesContainer.anchoredPosition = s_titlesOrigAnchoredPos + new UnityEngine.Vector2(0f, -64f);
			int numLevels = GameData.GetInstance().GetChapter(m_chapterIndex).GetNumLevels();
			bool isComingSoon = (numLevels == 0);

			if (m_state == State.Unavailable)
			{
				m_lockedDisplay.SetActive(true);
				m_lockedStuff.SetActive(true);
				m_almostUnlockedStuff.SetActive(false);
				if (isComingSoon)
				{
					// A chapter with no levels keeps the locked display but hides its lock
					// elements.
					m_lockedStuff.SetActive(false);
				}

				// Fade locked chapters
				float fade = Mathf.Clamp01((m_chapterIndex - UIScreen_CampaignMap.GetInstance().NumberOfUnlockedChapters) / (float)CHAPTERS_TO_FULL_FADE);
				m_lockedCanvasGroup.alpha = 1f - (fade * MAX_CHAPTER_FADE);
				m_chapterLockedKeyArt.material = (fade > 0f) ? m_scanlineShader : null;

				m_stars.gameObject.SetActive(false);

				if (m_patrol)
				{
					// The result of GetFeatureUnlockAt is used as a level index, naming the
					// mission that opens patrols.
					int targetChapter = GameData.GetInstance().GetFeatureUnlockAt(GameData.FeatureAccess.Patrols);
					string missonName = GameData.GetInstance().GetLevel(targetChapter).GetMissionTitle();
					m_unlockInstructionsText.text = string.Format(GameText.Get("STR_UNLOCK_MISSION_X"), missonName);
				}
				else
					m_unlockInstructionsText.text = string.Format(GameText.Get("STR_COMPLETE_CHAPTER_X"), m_chapterIndex - 1);
			}
			else if (m_state == State.Locked)
			{
            	// Hide the locks
            	if (isComingSoon)
				{
					m_lockedDisplay.SetActive(true);
					m_lockedStuff.SetActive(false);
					m_almostUnlockedStuff.SetActive(false);
				}
            	else
				{
					m_lockedDisplay.SetActive(true);
					m_lockedStuff.SetActive(false);
					m_almostUnlockedStuff.SetActive(true);

					// Each requirement shows only while a deficit remains, and the joining object
					// only when both do. SetActive is called only when the visibility changes.
					bool showStarThing = CampaignStarDeficit > 0;
					if (m_campaignStarsElements.activeSelf != showStarThing)
					{
						m_campaignStarsElements.SetActive(showStarThing);
					}

					bool showPatrolMedalThing = PatrolMedalDeficit > 0;
					if (m_patrolMedalElements.activeSelf != showPatrolMedalThing)
					{
						m_patrolMedalElements.SetActive(showPatrolMedalThing);
					}

					bool showAndObject = showStarThing && showPatrolMedalThing;
					if (m_andObject.activeSelf != showAndObject)
					{
						m_andObject.SetActive(showAndObject);
					}

					m_unlockNowButtonText.text = string.Format(GameText.Get(UNLOCK_NOW_STRID), GoldToUnlockChapter);

					// Return to normal alpha
					m_lockedCanvasGroup.alpha = 1f;

					// Locked
					string originalString = GameText.Get("STR_X_MORE_MEDALS");
					// Wraps the placeholder in colour tags before formatting, so a deficit of 5
					// renders as <#ffd820>5<#ffffff> inside the localized sentence.
					string stringWithColours = originalString.Replace("{0}", YELLOW_COLOURED_NUMBER);

					m_stars.text = string.Format(stringWithColours, CampaignStarDeficit);
					m_patrols.text = string.Format(stringWithColours, PatrolMedalDeficit);
				}
        	}
		}
		else
		{
			m_titlesContainer.anchoredPosition = s_titlesOrigAnchoredPos;
		}

		// Meters show for every chapter up to one past the furthest unlocked, clamped to the last
		// chapter. With chapter 2 furthest and 10 chapters, chapters 0 to 3 show them. Patrol
		// panels never show them.
		int chapterIndexFurthestUnlocked = Mathf.Clamp(GameDataUnlocking.GetChapterIndexFurthestUnlocked() + 1, 0, GameData.GetInstance().GetNumChapters() - 1);
		bool displayStarMeter = (m_chapterIndex <= chapterIndexFurthestUnlocked);

		if (m_patrol)
			displayStarMeter = false;

		SetCampaignStarMeterProgression(displayStarMeter);
		SetPatrolStarMeterProgression(displayStarMeter);

		// Playback needs both the pending flag from SetupImagery and permission from
		// SetAllowChapterUnlockAnim. Permission is consumed here, so each grant starts at most one
		// playback. The chapter's stored flag is cleared at once, so SetupImagery does not queue
		// it again.
		if ( m_needToPlayUnlockAnim && m_UnlockAnimAllowed )
		{
			m_UnlockAnimAllowed = false;
			m_playingUnlockAnim = true;
			m_needToPlayUnlockAnim = false;

			Animation anim = GetComponent<Animation>();
			anim[kUnlockAnimName].wrapMode = WrapMode.Once;
			anim.Play(kUnlockAnimName );

			GameData.GetInstance().GetChapter( m_chapterIndex ).SetNeedToPlayUnlockAnim( false );
		}

		if ( m_playingUnlockAnim )
		{
			// The timer adds one frame's delta per Refresh call, so it tracks real time only if
			// Refresh runs every frame. The gate sound fires once after 0.35 s, and the animation
			// counts as finished at 3.5 s.
			m_unlockAnimTimer += Time.deltaTime;
			if ( m_unlockAnimTimer >= 0.35f && !m_gateUnlockAudioPlayed )
			{
				PTAudio.GetInstance().Play2D(kGateUnlockAudioID, 1f);
				m_gateUnlockAudioPlayed = true;
			}
			if ( m_unlockAnimTimer >= m_unlockAnimTime )
			{
				m_playingUnlockAnim = false;
				m_gateUnlockAudioPlayed = false;

				// Reset the seen flag now the anim has finished
				GameDataChapter chapter = GameData.GetInstance().GetChapter( m_chapterIndex );
				chapter.SetNeedToPlayUnlockAnim( false ); 
				// With the playing flag and the chapter's flag both cleared, this call takes
				// SetupImagery's unlocked branch if the chapter is still unlocked, hiding the
				// locked display. The art resource is looked up with index + 1.
				SetupImagery(UIChapterArt.GetInstance().GetChapterArtResource_ForCampaign(m_chapterIndex + 1));
			}
		}
	}

	private void RefreshState()
	{
		// Patrol panels are either Unlocked or Unavailable, depending only on the patrols feature.
		if (m_patrol)
		{
			if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Patrols))
				m_state = State.Unlocked;
			else
				m_state = State.Unavailable;
		}
		else
		{
			bool outbIsSpecial = false;
			// The special-chapter out value is not read afterwards.
			bool unlocked = GameDataUnlocking.GetChapterUnlocked(m_chapterIndex, ref outbIsSpecial);
			if (unlocked)
			{
				m_state = State.Unlocked;
			}
			else 
			{
				// The chapter is not unlocked, yet every level of the previous chapter is
				// complete, so the gate is reached and can be met or bought.
				if (GameDataUnlocking.GetAllChapterLevelsCompleted(m_chapterIndex - 1, 0))
				{
					m_state = State.Locked;
				}
				else
				{
					m_state = State.Unavailable;
				}
			}
		}
	}

	public void PurchaseSuccessful()
	{
		// Unlocking and redrawing come first; the medal top-up that follows uses the requirement
		// of this same chapter.
		GameDataUnlocking.UnlockChapter(m_chapterIndex);
		Refresh();
		UIScreen_CampaignMap.ForceUpdateDisplay();

		// Grants exactly the missing medals: needing 10 with 7 owned gives three IncPatrolMedals
		// calls. With no deficit or a surplus, the loop does not run.
		int numPatrols = PatrolMedalDeficit;

		GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();
		for (int i = 0; i < numPatrols; ++i)
		{
			gameDataPlayer.IncPatrolMedals();
		}
		UICurrencyBar.GetInstance().RefreshMedals();

		// Analytics
		string chapterIndex = "Chapter " + m_chapterIndex;
		int currencyAmount = GameDataUnlocking.GetCurrencyRequiredForChapter(m_chapterIndex);
		PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Unlock Chapter Gate", chapterIndex, ECurrencyType.Hard, currencyAmount, null);
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction, false);
	}
	
	private void SetCampaignStarMeterProgression(bool visible)
	{
		ToggleVisibilityOfCampaignMeterObjects(visible);

		if (visible)
		{
			// Image clamps fillAmount to 0..1, so 45 of 40 stars gives a full bar, while the
			// counter clamps the owned count to read 40 / 40. Meeting the target shows the sheen
			// and stops the cog rotation.
			m_campaignStarMeter.fillAmount = (float)CampaignStarsOwned / (float)TotalStarsNeeded;
			m_campaignMedalCounterText.text = Mathf.Clamp(CampaignStarsOwned, 0, TotalStarsNeeded) + " / " + TotalStarsNeeded;

			if (CampaignStarsOwned >= TotalStarsNeeded)
			{
				m_campaignMedalCompletedSheen.SetActive(true);
				m_campaignMedalCogRotTweener.enabled = false;
			}
			else
			{
				m_campaignMedalCompletedSheen.SetActive(false);
				m_campaignMedalCogRotTweener.enabled = true;
			}
		}
	}

	private void SetPatrolStarMeterProgression(bool visible)
	{
		if (visible)
		{
			// Patrol meter objects stay hidden for a chapter that needs no medals, though the
			// values below are still written.
			ToggleVisibilityOfPatrolMeterObjects(TotalMedalsNeeded > 0);

			m_patrolStarMeter.fillAmount = (float)PatrolMedalsOwned / (float)TotalMedalsNeeded;
			m_patrolMedalCounterText.text = Mathf.Clamp(PatrolMedalsOwned, 0, TotalMedalsNeeded) + " / " + TotalMedalsNeeded;

			if (PatrolMedalsOwned >= TotalMedalsNeeded)
			{
				m_patrolMedalCompletedSheen.SetActive(true);
				m_patrolMedalCogRotTweener.enabled = false;
			}
			else
			{
				m_patrolMedalCompletedSheen.SetActive(false);
				m_patrolMedalCogRotTweener.enabled = true;
			}
		}
		else
		{
			ToggleVisibilityOfPatrolMeterObjects(false);
		}
	}
	
	private void ToggleVisibilityOfCampaignMeterObjects(bool val)
	{
		foreach (var item in m_campaignMedalMeterObjects)
		{
			item.gameObject.SetActive(val);
		}
	}

	private void ToggleVisibilityOfPatrolMeterObjects(bool val)
	{
		foreach (var item in m_patrolMedalMeterObjects)
		{
			item.gameObject.SetActive(val);
		}
	}

	/// <summary>
	/// True from the moment SetupImagery queues the animation until Refresh finishes timing it.
	/// </summary>
	public bool IsWaitingToPlayOrPlayingChapterUnlockAnim()
	{
		return ( m_needToPlayUnlockAnim || m_playingUnlockAnim );
	}

	public void SetAllowChapterUnlockAnim( bool val )
	{
		m_UnlockAnimAllowed = val;
	}
}
