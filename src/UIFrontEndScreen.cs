/*
 * Front-end screen that, on entry, switches the front end to a configured scene camera and reports
 * prologue completion to the achievement manager. Each frame it watches an optional tooltip
 * object. Once the object's tweener is fully in, a press of mouse button 0 calls Play(false). Once
 * the tween has stopped at zero, the object is hidden and the overridable ProcessEndToolTips hook
 * runs. TriggerInterventionToolTips activates the object to start this cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFrontEndScreen : UIScreen
{
    [SerializeField]
    private GameObject m_interventionToolTips;

    [SerializeField]
    private string m_SceneCamera = "Default";

    // ********************************************
    // STANDARD METHODS
    // ********************************************
    public UIFrontEndScreen()
    {

    }
    public override void BeginEnter()
    {
        if (FrontEnd.GetInstance() != null && m_SceneCamera != string.Empty)
        {
            FrontEnd.GetInstance().ChangeCamera(m_SceneCamera, false);
        }

        GameData gamedata = GameData.GetInstance();
        // Checked on every entry, so the achievement call repeats each time the screen is entered
        // after the prologue.
        if (gamedata.IsPrologueDone())
            AchievementManager.GetInstance().OnPrologueCompleted();
    }

    public override void InternalEnter(PTUIScreenActivate eScreenActivate)
    {
        base.InternalEnter(eScreenActivate);
    }

    public override void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
    {
        base.InternalBeginExit(eScreenActivate, nextScreen);
    }

    public string GetSceneCamera()
    {
        return m_SceneCamera;
    }
    public void OverrideSceneCamera( string sceneCamera )
    {
        m_SceneCamera = sceneCamera;
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);
        if ( m_interventionToolTips != null && m_interventionToolTips.activeSelf == true)
        {
            PTUITweener tween = m_interventionToolTips.GetComponent<PTUITweener>();
            float val = tween.GetTweenValue();

            // A value of 1 means fully tweened in; clicks are ignored until then.
            if (val >= 1f)
            {
                if (PTMouse.GetButtonDown(0) == true)
                {
                    tween.Play(false);
                }
            }
            else if (tween.GetRate() == 0f)
            {
                if (val <= 0f)
                {
                    m_interventionToolTips.SetActive(false);

                    ProcessEndToolTips();
                }
            }
        }
    }

    public void TriggerInterventionToolTips()
    {
        if (m_interventionToolTips != null)
            m_interventionToolTips.SetActive(true);
    }
    public virtual void ProcessEndToolTips()
    {
    }
}
