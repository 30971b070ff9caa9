/*
 * Drives the campaign map's chapter models and the map camera. SetUpAvailableChapters builds
 * m_availableChapterList from the inspector chapters, and UpdateMapDisplay builds it lazily if it
 * is still missing. Each frame, UpdateMapDisplay reads the fractional scroll position set by
 * SetChapterPosition, shows only the unlocked current and incoming chapters, and moves the camera
 * between their roots. Once AssignFocusMission and SelectFocusMission have run, the per-frame work
 * instead spins the focused mission model and hides the others, until DeselectFocusMission brings
 * them back. The mission lookup methods index chapters in the available list, not in m_chapters.
 */
using UnityEngine;

public class MapElements : MonoBehaviour 
{
	[SerializeField] GameObject m_grid = null;
	/// <summary>
	/// Every chapter root in order. The last entry is treated as always available and always
	/// unlocked.
	/// </summary>
	[SerializeField] public GameObject[] m_chapters = null;
	[SerializeField] private float m_separation = 0.0f;
	[SerializeField] private Vector3 m_cameraOffsetFromMissionModel = Vector3.zero;
    [SerializeField] private GameObject m_mapCameraPositionObj = null;

	[SerializeField] private Vector3 m_cameraOffsetFromChapterRoot = Vector3.zero;
	[SerializeField] private float m_cameraTargetHeightOnChapterRoot = 0.0f;
	[SerializeField] private float m_verticalOffsetOnEntry = 0.13f;
    [SerializeField] private float m_verticalSpeed = 0.9f;

    [SerializeField] private float m_mapZoomFor43Aspect = 1.15f;
    [SerializeField] private float m_missionZoomFor43Aspect = 1.35f;

    /// <summary>
    /// Fractional index into m_availableChapterList. For example, 1.3 means chapter 1 is active and
    /// the view is 30% of the way toward chapter 2.
    /// </summary>
    private float m_chapterScrollPos;
	private int m_activeChapter;
	private float m_gridSpacing;
	private PTValueTweener m_inOutOffset;
    /// <summary>
    /// Stays null until SetUpAvailableChapters runs; the lookup methods index it without a null
    /// check.
    /// </summary>
    private GameObject[] m_availableChapterList = null;
    private MissionModel m_focusMission = null;
    private bool m_focusMissionSelected = false;

	/// <summary>
	/// Hides every chapter and the whole map object, so Enter must be called to show the map.
	/// </summary>
	void Awake()
	{	
		m_chapterScrollPos = 0.0f;
		m_activeChapter = 0;
		m_inOutOffset = new PTValueTweener(m_verticalSpeed, false, false);
        m_focusMission = null;
        m_focusMissionSelected = false;

        for(int i = 0, count = m_chapters.Length; i < count; ++i)
		{
			m_chapters[i].SetActive(false);
		}

		gameObject.SetActive(false);
	}

    public void SetUpAvailableChapters()
    {
        int numAvailableChapters = GameData.GetInstance().GetNumAvailableCampaignMapChapters();

        // The array is sized from GameData's count, so that count has to equal the number of
        // available chapters found in the loop plus one, for the last chapter appended after it.
        m_availableChapterList = new GameObject[numAvailableChapters];
        int availableIndex = 0;

        // The last chapter may be free so don't check it, 
        for (int i = 0; i < m_chapters.Length - 1; ++i)
        {   
            // all the chapters may have been setup as active in inspector just deactivate them
            m_chapters[i].SetActive(false);

            GameDataChapter chapterData = GameData.GetInstance().GetChapter(i + 1);// campaign chapters are 1 based

            if (chapterData.IsAvailable())
            {
                m_availableChapterList[availableIndex] = m_chapters[i];
                ++availableIndex;
            }
        }

        // last chapters is expected to be free if it is available.
        m_availableChapterList[availableIndex] = m_chapters[m_chapters.Length - 1];

        // Puts every mission model in the new chapter list back to its default state.
        ResetAllMissionModels();
    }

	public void UpdateMapDisplay()
	{
        if (m_availableChapterList == null)
        {
            SetUpAvailableChapters();
        }
        
        if (m_focusMissionSelected && null != m_focusMission)
        {
            // While a focus mission is selected, the model spins at 25 degrees per second and
            // chapter visibility and camera movement are skipped.
            m_focusMission.transform.Rotate(Vector3.up, 25.0f * Time.deltaTime);
        }
        else if (m_availableChapterList != null)
        {
            // For example, a scroll position of 1.3 rounds to 1, and 1.7 rounds to 2. Both have
            // the incoming chapter on the far side of the active one: 2 for the first case and 1
            // for the second.
            m_activeChapter = Mathf.Clamp(Mathf.RoundToInt(m_chapterScrollPos), 0, m_availableChapterList.Length - 1);

            int inboundChapter = -1;
            if (m_chapterScrollPos > m_activeChapter)
            {
                inboundChapter = m_activeChapter + 1;
            }
            if (m_chapterScrollPos < m_activeChapter)
            {
                inboundChapter = m_activeChapter - 1;
            }

            for (int i = 0; i < m_availableChapterList.Length; ++i)
            {
                bool unlocked = IsChapterUnlocked(i);
                bool chapterVisableByDefault = unlocked && (i == m_activeChapter || i == inboundChapter);
                // SetActive is called only when the state changes, so chapters are not toggled
                // every frame.
                if (m_availableChapterList[i].activeSelf != chapterVisableByDefault)
                {
                    m_availableChapterList[i].SetActive(chapterVisableByDefault);
                }
            }

            if (m_inOutOffset != null)
            {
                m_inOutOffset.Update();
            }

            for (int i = 0; i < m_availableChapterList.Length; ++i)
            {
                // Pins every chapter root's local height to 0.
                Vector3 localVert = m_availableChapterList[i].transform.localPosition;
                localVert.y = 0.0f;
                m_availableChapterList[i].transform.localPosition = localVert;
            }

            int chapterIndex = Mathf.RoundToInt(m_chapterScrollPos);
            // Trace for 1.7: chapterIndex is 2 and the remainder is -0.3, so otherChapterIndex
            // becomes 1 and chapterDelta becomes 0.3. The camera is then 30% of the way from
            // chapter 2's pose toward chapter 1's pose.
            float remainder = m_chapterScrollPos - chapterIndex;

            int otherChapterIndex = chapterIndex;
            float chapterDelta = 0.0f;

            if (remainder > 0.0f)
            {
                otherChapterIndex = chapterIndex + 1;
                chapterDelta = remainder;
            }

            if (remainder < 0.0f)
            {
                otherChapterIndex = chapterIndex - 1;
                chapterDelta = -remainder;
            }

            // Clamping keeps positions past either end on the first or last chapter, so both lerp
            // endpoints are the same and the camera stays put.
            chapterIndex = Mathf.Clamp(chapterIndex, 0, m_availableChapterList.Length - 1);
            otherChapterIndex = Mathf.Clamp(otherChapterIndex, 0, m_availableChapterList.Length - 1);
            GameObject chapter = m_availableChapterList[chapterIndex];
            GameObject otherChapter = m_availableChapterList[otherChapterIndex];

            if (null != chapter && null != otherChapter)
            {
                Vector3 chapterCameraPos = chapter.transform.position + m_cameraOffsetFromChapterRoot;
                Vector3 chapterLookAtPos = chapter.transform.position;
                chapterLookAtPos.y += m_cameraTargetHeightOnChapterRoot;

                Vector3 otherChapterCameraPos = otherChapter.transform.position + m_cameraOffsetFromChapterRoot;
                Vector3 otherChapterLookAtPos = otherChapter.transform.position;
                otherChapterLookAtPos.y += m_cameraTargetHeightOnChapterRoot;

                Vector3 cameraPos = Vector3.Lerp(chapterCameraPos, otherChapterCameraPos, chapterDelta);
                Vector3 lookAtPos = Vector3.Lerp(chapterLookAtPos, otherChapterLookAtPos, chapterDelta);
                Vector3 lookAtDir = lookAtPos - cameraPos;
                float zoom = 1.0f;
                // With zoom at 1.0 this gives back the lerped camera position; a different factor
                // would slide the camera along the same line of sight.
                cameraPos = lookAtPos - (lookAtDir * zoom);

                m_mapCameraPositionObj.transform.position = cameraPos;
                m_mapCameraPositionObj.transform.LookAt(lookAtPos);
            }
        }
    }

    bool IsChapterUnlocked(int mapChapterIndex)
    {
        int chapterID = mapChapterIndex + 1;
        bool unhandledCase = false;
        // Indices at or past GameData's available chapter count are locked. The last entry in the
        // list counts as unlocked, and the others ask GameDataUnlocking using the 1-based chapter
        // ID.
        if (mapChapterIndex < GameData.GetInstance().GetNumAvailableCampaignMapChapters()) // We have opened this chapter, so it must be unlocked
        {
            if (mapChapterIndex == m_availableChapterList.Length - 1)
            {
                return true;
            }
            return GameDataUnlocking.GetChapterUnlocked(chapterID, ref unhandledCase);
        }

        return false;
    }

	public void Enter()
	{
		m_inOutOffset.Reset();
		m_inOutOffset.Start();
		// Leaves the active chapter invalid until the next UpdateMapDisplay clamps it from the
		// scroll position.
		m_activeChapter = -1;

		gameObject.SetActive(true);
		m_grid.SetActive(true);
	}
	
	public void  Exit()
	{
		m_inOutOffset.Backward();
		gameObject.SetActive(false);
		m_grid.SetActive(false);
	}

	public bool IsEnabled()
	{
		return gameObject.activeSelf;
	}
	
	public void SetChapterPosition(float chapterScrollPos)
	{
		m_chapterScrollPos = chapterScrollPos;
	}

	public int GetNumAvailableChapters()
	{
		return m_availableChapterList.Length;
	}

	public Vector3 GetMissionPosition(int mission)
	{
		// Uses the chapter chosen by the last UpdateMapDisplay; after Enter and before an update,
		// that index is -1.
		return GetMissionPosition(m_activeChapter, mission);
	}

    private Vector3 GetFocusMissionLookAtPosition()
    {
        return m_focusMission.transform.position;
    }

    public MissionModel                        GetFocusMission()
    {
        return m_focusMission;
    }

	public Vector3 GetMissionPosition(int chapter, int mission)
	{
		// Each direct child of a chapter root is expected to carry a MissionModel. The UI
		// connector's position is preferred, and the model's own position is the fallback.
		GameObject missionModelChild = m_availableChapterList[chapter].transform.GetChild(mission).gameObject;
		GameObject uiConnector = missionModelChild.GetComponent<MissionModel>().GetUIConnector();
		if (uiConnector == null)
		{
			return missionModelChild.transform.position;
		}
		return uiConnector.transform.position;
	}

	public MissionModel GetMissionModel(int chapter, int mission)
	{
		GameObject missionModelChild = m_availableChapterList[chapter].transform.GetChild(mission).gameObject;
		return missionModelChild.GetComponent<MissionModel>();
	}

    public Vector2 GetLabelOffset(int chapter, int mission)
    {
        GameObject missionModelChild = m_availableChapterList[chapter].transform.GetChild(mission).gameObject;
        Vector2 labelOffset = missionModelChild.GetComponent<MissionModel>().GetLabelOffset();
        return labelOffset;
    }

	public int GetNumMissions(int chapter)
	{
		return m_availableChapterList[chapter].transform.childCount;
	}

	public string GetMissionID(int chapter, int mission, ref bool active)
	{
		MissionModel missionModel = m_availableChapterList[chapter].transform.GetChild(mission).GetComponent<MissionModel>();
		active = missionModel.gameObject.activeSelf;
		return missionModel.GetMissionID();
	}

    public void SelectFocusMission()
    {
        // Hides every mission model except m_focusMission, so AssignFocusMission should run before
        // this.
        m_focusMissionSelected = true;

        //turn off all other missions and show just the focus mission one, because there are overlapping models
        if (m_availableChapterList != null)
        {
            for (int i = 0; i < m_availableChapterList.Length; ++i)
            {
                if (m_availableChapterList[i] != null)
                {
                    Transform chapterModelTransform = m_availableChapterList[i].transform;
                    for (int j = 0; j < chapterModelTransform.childCount; ++j)
                    {
                        GameObject child = chapterModelTransform.GetChild(j).gameObject;
                        MissionModel missionModel = child.GetComponent<MissionModel>();
                        if (missionModel != null)
                        {
                            if (m_focusMission != missionModel)
                            {
                                missionModel.Hide();
                            }
                        }
                    }
                }
            }
        }
    }

    public void ResetAllMissionModels()
    {
        if (m_availableChapterList != null)
        {
            for (int i = 0; i < m_availableChapterList.Length; ++i)
            {
                Transform chapterModelTransform = m_availableChapterList[i].transform;
                for (int j = 0; j < chapterModelTransform.childCount; ++j)
                {
                    GameObject child = chapterModelTransform.GetChild(j).gameObject;
                    MissionModel missionModel = child.GetComponent<MissionModel>();
                    if (missionModel != null)
                    {
                        missionModel.Reset();
                    }
                }
            }
        }
    }

    public void DeselectFocusMission()
    {
        if (m_focusMissionSelected)
        {
            if (m_focusMission != null)
            {
                // The spin from UpdateMapDisplay is undone before the focus is cleared.
                m_focusMission.ResetRotation();
            }
            m_focusMissionSelected = false;
            m_focusMission = null;
        }

        //turn on all other missions and show them (setup again on the UImanager)
        if (m_availableChapterList != null)
        {
            for (int i = 0; i < m_availableChapterList.Length; ++i)
            {
                Transform chapterModelTransform = m_availableChapterList[i].transform;
                for (int j = 0; j < chapterModelTransform.childCount; ++j)
                {
                    GameObject child = chapterModelTransform.GetChild(j).gameObject;
                    MissionModel missionModel = child.GetComponent<MissionModel>();
                    // Shows every child of every chapter, the focus model included.
                    missionModel.Show();
                }
            }
        }
    }

    public void AssignFocusMission(int missionIndex)
    {
        bool found = false;
        for (int i = 0; i < m_availableChapterList.Length; ++i )
        {
            Transform chapterModelTransform = m_availableChapterList[i].transform;

            for (int j = 0; j < chapterModelTransform.childCount; ++j)
            {
                GameObject child = chapterModelTransform.GetChild(j).gameObject;
                MissionModel missionModel = child.GetComponent<MissionModel>();

                // The break leaves only the inner loop, so scanning goes on through later
                // chapters. A later chapter with a matching index replaces an earlier match.
                if (missionIndex == missionModel.GetMissionIndex())
                {
                    m_focusMission = missionModel;
                    found = true;
                    break;
                }
            }
        }

        if (!found)
        {
            // With no match, the first mission of the first available chapter becomes the focus.
            GameObject child = m_availableChapterList[0].transform.GetChild(0).gameObject;
            m_focusMission = child.GetComponent<MissionModel>();
        }
    }


    /// <summary>
    /// Modifies a camera position so it can be used to focus on the current focus mission model.  It is intended
    /// that it point to clearly see the missionModel, so the current missionModel object must have been set to focus
    /// </summary>
    public void ModifyNextCameraPositionToPointAtMissionModel(string cameraPositionName)
    {
        GameObject cameraObject = FrontEnd.GetInstance().GetCameraPositionObject(cameraPositionName);
        Vector3 lookAtPos = GetFocusMissionLookAtPosition();
        // The zoom grows with the aspect modifier: 0 gives 1.0, 1 gives m_missionZoomFor43Aspect,
        // and 0.5 with the default 1.35 gives 1.175, which scales the mission offset.
        float zoomFactor = Mathf.Lerp(1.0f, m_missionZoomFor43Aspect, FrontEnd.GetAspectModifier());
		cameraObject.transform.localPosition = lookAtPos + (m_cameraOffsetFromMissionModel * zoomFactor);
    }
}
