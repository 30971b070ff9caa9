/*
 * A debug dialog that starts a patrol with a chosen seed. It runs either as a normal patrol in a
 * chosen environment and progression level, or as a periodic challenge fetched from the back end.
 * The seed and the challenge ID are typed on the on-screen keyboard, which Update polls and copies
 * into the display texts. Those texts are the only place the values are kept, and they are parsed
 * when start is pressed. The mode and environment buttons cycle through their enums and refresh
 * which items and labels are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api;
using GameSparks.Core;


public class UIDialog_DEVSeededPatrolTest : PTUIDefaultDialog
{
    /// <summary>
    /// The order matters: SwitchPatrolEnv steps through these values and wraps from FD back to RS.
    /// The names are shown on screen and also passed to SetDebugPatrolValues.
    /// </summary>
    private enum EPatrolEnv
    {
        RS,
        HB,
        HH,
        DM,
        FD
    }

    private enum EPatrolMode
    {
        Normal,
        PeriodicChallenge,

        /// <summary>
        /// Max is a count used to wrap the mode cycle and is not a mode itself.
        /// </summary>
        Max
    }


    [SerializeField]
    EPatrolEnv                              m_selectedPatrolEnv;
    [SerializeField]
    private DrateLinMeshPro                   m_patrolEnvText;

    [SerializeField]
    private DrateLinMeshPro                   m_SeedDisplayText;
    [SerializeField]
    private DrateLinMeshPro                   m_PeriodicChallengeIDDisplayText;
    [SerializeField]
    private DrateLinMeshPro                   m_ProgressionLevelText;
    
    [SerializeField]
    private DrateLinMeshPro                   m_patrolModeBtnText;
    /// <summary>
    /// 0 is Normal.
    /// </summary>
    private EPatrolMode                     m_ePatrolMode = 0;
	[SerializeField]
	private Transform[]						m_normalPatrolVisibleItems;
    [SerializeField]
    private Transform[]                     m_PeriodicChallengeVisibleItems;

    private TouchScreenKeyboard             m_kb = null;
    /// <summary>
    /// This picks which display text gets the keyboard's result.
    /// </summary>
    private bool                            m_editingSeed = false;

    private int m_selectedProgressionLevel = 1;

    private void Awake()
    {
        // These placeholders fail int parsing, so start does nothing until a seed has been
        // entered.
        m_SeedDisplayText.text = "Select Seed";
        m_PeriodicChallengeIDDisplayText.text = "Select PC ID";

        UpdateVisibleItems();
    }

    public void OpenTextEntry(string field)
    {
        string currentValue = "";

        // Only the exact string "seed" edits the seed. Any other value edits the challenge ID.
        m_editingSeed = field.Equals("seed");
        string prompt = m_editingSeed ? "Enter Seed..." : "Enter PC ID";

        m_kb = TouchScreenKeyboard.Open(currentValue, TouchScreenKeyboardType.ASCIICapable, false, false, false, false, prompt);
    }

    protected override void Update()
    {
        // The typed text is applied once the keyboard reports it is done. The done flag decides
        // whether that text goes to the seed or the challenge ID.
        if(m_kb != null && m_kb.done)
        {
            if(m_editingSeed)
            {
                SetSeed(m_kb.text);
            }
            else
            {
                SetPCID(m_kb.text);
            }
        }
    }

    void SetSeed(string seed)
    {
        // Null becomes empty. No check is made here, because parsing happens at start.
        if (seed == null || seed == "")
        {
            seed = string.Empty;
        }
        m_SeedDisplayText.text = seed;
    }

    void SetPCID(string pcid)
    {
        if(string.IsNullOrEmpty(pcid))
        {
            pcid = string.Empty;
        }
        m_PeriodicChallengeIDDisplayText.text = pcid;
    }


    public void SwitchPatrolEnv()
    {
        // FD is the last value, so stepping past it wraps back to RS.
        if (m_selectedPatrolEnv == EPatrolEnv.FD)
        {
            m_selectedPatrolEnv = EPatrolEnv.RS;
        }
        else
        {
            m_selectedPatrolEnv += 1;
        }

        UpdateSwtichPatrolEnvBtnText();
    }

    void UpdateSwtichPatrolEnvBtnText()
    {
        m_patrolEnvText.text = "Env: " + m_selectedPatrolEnv.ToString();
    }

    public void DecreaseProgressionLevel()
    {
        m_selectedProgressionLevel--;
        // The lower bound is 0.
        m_selectedProgressionLevel = Mathf.Max(m_selectedProgressionLevel, 0);
        UpdateProgressionLevelText();
    }
    public void IncreaseProgressionLevel()
    {
        m_selectedProgressionLevel++;
        // The upper bound is the game's level count.
        m_selectedProgressionLevel = Mathf.Min(m_selectedProgressionLevel, GameData.GetInstance().GetNumLevels());
        UpdateProgressionLevelText();
    }

    /// <summary>
    /// Maps the zero-based global level index to a chapter's level ID by keeping a running total of
    /// levels in earlier chapters. With chapters of 5 and 8 levels, index 7 skips chapter 0 because
    /// 7 &gt; 4, leaving a total of 5. It then matches levelIndex 2 in chapter 1, because 5 + 2 =
    /// 7. If no chapter matches, the text is left unchanged and the index is set to the total that
    /// was reached.
    /// </summary>
    void UpdateProgressionLevelText()
    {
        GameData gd = GameData.GetInstance();

        int selectedLevelsSoFar = 0;
        for (int chapterIndex = 0; chapterIndex < gd.GetNumChapters(); chapterIndex++)
        {
            GameDataChapter chapter = gd.GetChapter(chapterIndex);

            if (m_selectedProgressionLevel > selectedLevelsSoFar + chapter.GetNumLevels() - 1)
            {
                selectedLevelsSoFar += chapter.GetNumLevels();
                continue;
            }
            else
            {
                // After each increment, levelIndex equals the loop counter.
                int levelIndex = -1;
                for (int i = 0; i < chapter.GetNumLevels(); i++)
                {
                    levelIndex++;
                    if (m_selectedProgressionLevel == selectedLevelsSoFar + levelIndex)
                    {
                        m_ProgressionLevelText.text = chapter.GetLevelID(levelIndex);
                        return;
                    }
                }
                selectedLevelsSoFar += levelIndex;
            }
        }

        // should never reach here but just in case
        // clamp to max
        m_selectedProgressionLevel = selectedLevelsSoFar;
    }


    public void StartSeededPatrolBtnPressed()
    {
        int seed = 0;
        string periodicChallengeID = m_PeriodicChallengeIDDisplayText.text;

        // A seed that is not a valid int stops the start with no other effect.
        if (!int.TryParse(m_SeedDisplayText.text, out seed))
        {
            return;
        }
        if (m_ePatrolMode == 0)
        {
            string patrolLevelName = GetPatrolLevelName(m_selectedPatrolEnv);

            // Normal mode always uses level "PL01" with challenge 0. The selected level and
            // challenge are then overridden after EnterMission.
            int levelIndex = GameData.GetInstance().GetLevelIndexByID("PL01");

            UIActions_Missions.GetInstance().SetCurrentMission(levelIndex);
            UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
            UIActions_Missions.GetInstance().EnterMission();

            GameData.GetInstance().GetSelectedLevel().OverrideEnvironment(patrolLevelName);
            ((GameData.GetInstance().GetSelectedChallenge()) as GameDataPatrol).SetDebugPatrolValues(seed, m_selectedPatrolEnv.ToString(), m_ProgressionLevelText.text);
        }
        else if (m_ePatrolMode == EPatrolMode.PeriodicChallenge)
        {
            // This request is asynchronous; the front end is exited and the dialog closed
            // once the reply arrives and the challenge has begun.
            GetPCStateForSpecificDateAndThenStart(periodicChallengeID, seed);
            return;
        }

        // Only Normal mode gets here. Periodic-challenge mode leaves through the back-end
        // callback.
        FrontEnd.GetInstance().ExitFE();
        Close();
    }
    /// <summary>
    /// Unlisted values return an empty name.
    /// </summary>
    string GetPatrolLevelName(EPatrolEnv env)
    {
        string levelName = string.Empty;

        switch (env)
        {
            case EPatrolEnv.RS:
                levelName = "[RSPatrol]";
                break;
            case EPatrolEnv.HB:
                levelName = "[HBPatrol]";
                break;
            case EPatrolEnv.HH:
                levelName = "[HHPatrol]";
                break;
            case EPatrolEnv.DM:
                levelName = "[DMPatrol]";
                break;
            case EPatrolEnv.FD:
                levelName = "[FDPatrol]";
                break;
        }

        return levelName;
    }

    public void SwitchBetweenPatrolModes()
    {
        int nextVal = (int)m_ePatrolMode + 1;

        // Reaching Max wraps back to Normal.
        if(nextVal >= (int)EPatrolMode.Max)
        {
            nextVal = (int)EPatrolMode.Normal;
        }

        m_ePatrolMode = (EPatrolMode)nextVal;

        UpdateVisibleItems();
        UpdatePatrolModeBtn();
    }

    /// <summary>
    /// Only the item group that matches the current mode is shown.
    /// </summary>
    void UpdateVisibleItems()
    {
       foreach(Transform item in m_PeriodicChallengeVisibleItems)
        {
            item.gameObject.SetActive(m_ePatrolMode == EPatrolMode.PeriodicChallenge);
        }

		foreach (Transform item in m_normalPatrolVisibleItems)
		{
			item.gameObject.SetActive(m_ePatrolMode == EPatrolMode.Normal);
		}
	}

    public void UpdatePatrolModeBtn()
    {
        m_patrolModeBtnText.text = m_ePatrolMode.ToString();
    }

    void GetPCStateForSpecificDateAndThenStart(string periodicChallengeID, int debugSeed)
    {
        // The reply comes later, in OnGetPCStateForSpecificDateAndStart.
        BackEnd.GetInstance().GetPCStateForSpecificDate(periodicChallengeID, debugSeed, OnGetPCStateForSpecificDateAndStart);
    }

    void OnGetPCStateForSpecificDateAndStart(GSData pcDataOfSpecificDate)
    {
        GameDataPeriodicChallengeBase pc = ParsePCObj(pcDataOfSpecificDate);

        GameData.GetInstance().BeginPeriodicChallenge(pc);
        // The test seed is taken from the parsed challenge, not from the seed that was sent.
        GameData.GetInstance().SetPeriodicChallengeTestSeed(pc.Seed);

        // If the challenge is not active after beginning, the dialog and front end stay open.
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            FrontEnd.GetInstance().ExitFE();
            Close();
        }
    }


    /// <summary>
    /// GSData is first parsed into PeriodicChallengeData, and that is then used to initialise a new
    /// challenge object.
    /// </summary>
    GameDataPeriodicChallengeBase ParsePCObj(GSData availablePCDict)
    {
        GameDataPeriodicChallengeBase periodicChallengeToReturn = new GameDataPeriodicChallengeBase();

        PeriodicChallengeData pcData = new PeriodicChallengeData();

        pcData.Init(availablePCDict);

        periodicChallengeToReturn.Init(pcData);

        return periodicChallengeToReturn;
    }
}
