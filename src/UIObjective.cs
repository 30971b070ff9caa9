/*
 * Shows the objective widget only when the selected mission has a challenge whose ID matches the
 * serialized m_objective, and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour
{
    [SerializeField]
    private string m_objective;
    [SerializeField]
    private Image[] m_medalIcons;

    public void Refresh()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        // The lookup is by the ID string set in the inspector, so a value that matches no
        // challenge keeps the widget hidden.
        GameDataChallenge challenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(m_objective);
        if (challenge == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Select()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);
    }
}
