/*
 * Fills the pause screen's objective panel from the selected level, the selected challenge and the
 * objective manager. Refresh writes the mission title and main objective, takes the main
 * objective's state from the level outcome, then builds two parallel text blocks with one goal
 * line and one progress line per shown custom objective, so the two fields line up row by row.
 * GetProgressText turns a state into a rich-text sprite icon or returns the objective's own
 * progress string.
 */
using System.Text;
using UnityEngine;
using TMPro;

public class PauseObjectives : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI m_missionTitle;
    [SerializeField] private TextMeshProUGUI m_mainObjective;
    [SerializeField] private TextMeshProUGUI m_mainObjectiveProgress;

    [SerializeField] private TextMeshProUGUI m_objectivesList;
    [SerializeField] private TextMeshProUGUI m_objectivesProgress;

    public void Refresh()
    {
        string missionTitle = GameData.GetInstance().GetSelectedLevel().GetMissionTitle();
        m_missionTitle.text = missionTitle;

        StringBuilder objectiveList = new StringBuilder();
        StringBuilder objectiveProgress = new StringBuilder();

        // Main (challenge) objective
        string mainObjective = GameData.GetInstance().GetSelectedChallenge().GetShortDesc();
        m_mainObjective.text = GameText.Get(mainObjective, false);

        LevelManager levelManager = Game.GetInstance().GetLevelManager();
        // Any outcome other than Success or Failure counts as still active, and because the
        // progress string passed below is null this shows the grey pending icon.
        EObjectiveState totalObjectiveState = EObjectiveState.Active;
        if (levelManager.GetLevelOutcome() == LevelOutcome.Success)
        {
            totalObjectiveState = EObjectiveState.Success;
        }
        else if (levelManager.GetLevelOutcome() == LevelOutcome.Failure)
        {
            totalObjectiveState = EObjectiveState.Failure;
        }
        m_mainObjectiveProgress.text = GetProgressText(totalObjectiveState, null);
         
        // Custom Objectives
        ObjectiveManager om = ObjectiveManager.GetInstance();
        int count = om.GetNumObjectives();
        for (int i = 0; i < count; i++)
        {
            Objective custObj = om.GetObjective(i);

            // Idle objectives and ones with no goal string are skipped entirely, so neither column
            // gets a line for them and the rows stay aligned.
            if (!custObj.IsIdle())
            {
                string goalString = custObj.GetGoalString();

                if (goalString != null)
                {
                    objectiveList.Append(goalString);
                    objectiveList.Append("\n");

                    string progressString = custObj.GetProgressString();
                    string state = GetProgressText(custObj.GetState(), progressString);
                    objectiveProgress.Append(state);
                    objectiveProgress.Append("\n");
                }
            }
        }

        m_objectivesList.text = objectiveList.ToString();
        m_objectivesProgress.text = objectiveProgress.ToString();
    }

    /// <summary>
    /// Success and Failure always win; otherwise a null progressString gives the grey pending icon
    /// and any other string is returned unchanged, without the leading space the icons carry.
    /// </summary>
    private string GetProgressText(EObjectiveState state, string progressString)
    {
        string text = null;

        if (state == EObjectiveState.Success)
        {
            text = " <#00ff00><sprite=3></color><sprite=2>";
        }
        else if (state == EObjectiveState.Failure)
        {
            text = " <#ff0000><sprite=7></color><sprite=6>";
        }
        else if (progressString == null)
        {
            text = " <#777777><sprite=5></color><sprite=4>";
        }
        else
        {
            text = progressString;
        }

        return text;
    }
}
