/*
 * Base stage whose Process reports completion once a subclass calls OnSucceeded or OnFailed. The
 * owning tutorial then reads GetResult and follows StageOnSuccess or StageOnFailure.
 */
using UnityEngine;

public class PTTutorialStage : MonoBehaviour
{
    /// <summary>
    /// Null here makes the tutorial complete when this stage succeeds. StageOnFailure works the
    /// same way for failure.
    /// </summary>
    [HideInInspector]
    public PTTutorialStage StageOnSuccess;

    [HideInInspector]
    public PTTutorialStage StageOnFailure;

    protected PTTutorial m_parentTutorial;

    bool m_stageCompleted;
    bool m_stageSuccessful;

    public bool ShowOnStageSuccessField = true;
    public bool ShowOnStageFailedField = true;
    

    /// <summary>
    /// Clears both flags so a stage entered again, as after a restart, must finish anew.
    /// </summary>
    public virtual void OnEnter()
    {
        m_stageCompleted = false;
        m_stageSuccessful = false;
    }

    public virtual bool Process(float fTimeStep)
    {
        return GetStageIsCompleted();
    }

    public virtual void OnExit()
    {

    }
    
    protected virtual void OnSucceeded()
    {
        m_stageCompleted = true;
        m_stageSuccessful = true;
    }

    protected virtual void OnFailed()
    {
        m_stageCompleted = true;
        m_stageSuccessful = false;
    }
	
    public virtual bool GetResult()
    {
        return m_stageSuccessful;
    }

    public virtual void Hide()
    {}

    protected bool GetStageIsCompleted()
    {
        return m_stageCompleted;
    }

    public void SetTutorial(PTTutorial tutorial)
    {
        m_parentTutorial = tutorial;
    }

    public PTTutorialStage GetOnSuccessTutorialStage()
    {
        return StageOnSuccess;
    }

    public PTTutorialStage GetOnFailureTutorialStage()
    {
        return StageOnFailure;
    }
}
