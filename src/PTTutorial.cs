/*
 * Runs a tutorial as a chain of stages. Show makes it the game's active tutorial and enters the
 * first stage, then Update calls Process each frame while it is active. Process follows the
 * finished stage's success or failure link, and a missing link completes the tutorial. Aborting
 * hides the current stage and moves to the optional abort stage. A restart request sets a flag so
 * that completion calls Show again instead of clearing the active tutorial.
 */
using UnityEngine;

public abstract class PTTutorial : MonoBehaviour
{
    [SerializeField] 
    private PTTutorialStage m_firstTutorialStage;
    

    [SerializeField] 
    private PTTutorialStage m_abortTutorialStage;

    /// <summary>
    /// Only Show sets this true, so Update never calls Process before a current stage exists.
    /// </summary>
    protected bool m_tutorialActive;
    protected bool m_abortFlowActive = false;
    protected bool m_restartAfterFinish = false;


    protected PTTutorialStage m_currentTutorialStage;

    public virtual void Show()
    {

		Game.GetInstance().SetActiveTutorial(this);

        m_tutorialActive = true;

        // Cleared so each run can enter the abort stage once.
        m_abortFlowActive = false;
        m_firstTutorialStage.SetTutorial(this);
        
        EnterStage(m_firstTutorialStage);
    }

    public virtual void OnCompleted()
    {
        if (m_restartAfterFinish)
        {
            m_restartAfterFinish = false;
            Show();
        }
        else
        {
			Game.GetInstance().SetActiveTutorial(null);
            m_tutorialActive = false;
        }
    }

    public virtual void OnRestart()
    {
        // Hide the current stage and abort after it
        HideCurrentStage();

        AbortAndRestart();
    }

    public virtual void OnAbort()
    {
        HideCurrentStage();

        if (m_abortTutorialStage != null)
        {
            // if we have an abort stage, go to it


            // Protect us from repeatedly entering this Abort flow
            if (m_abortFlowActive)
                return;

            // Set before entering, so a second abort while the abort stage runs hides that stage
            // and returns without entering it again.
            m_abortFlowActive = true;

            EnterStage(m_abortTutorialStage);


        }
        else
        {
            // if we don't have an abort stage, tutorial completed - cleanup

            OnCompleted();
        }
    }

    public virtual void Process(float fTimestep)
    {
        // A stage reports finished once OnSucceeded or OnFailed has set its flags. OnExit runs
        // before moving on, but Hide is only called on the abort path.
        bool bCurrentStageFinished = m_currentTutorialStage.Process(fTimestep);

        if(bCurrentStageFinished)
        {
            if (true == m_currentTutorialStage.GetResult() )
            { 
                m_currentTutorialStage.OnExit(); 

                if (null == m_currentTutorialStage.GetOnSuccessTutorialStage() )
                {
                    OnCompleted();
                }
                else
                {
                   EnterStage( m_currentTutorialStage.GetOnSuccessTutorialStage() );
                }
            }
            else
            {
                m_currentTutorialStage.OnExit(); 

                if (null == m_currentTutorialStage.GetOnFailureTutorialStage() )
                {

                    
                    OnCompleted();
                }
                else
                {
                    EnterStage( m_currentTutorialStage.GetOnFailureTutorialStage() );
                }
            }
        }
    }

    private void AbortAndRestart()
    {
        // Mark the fact that we have to finish with a restart
        m_restartAfterFinish = true;

        // With the flag set, OnCompleted calls Show and starts over from the first stage. This
        // happens at the end of the abort flow, or at once when there is no abort stage.
        OnAbort();

        // Once it has been aborted the tutorial will be automatically restarted

    }

    private void EnterStage( PTTutorialStage stageToEnter )
    {
        // Set the current stage
        m_currentTutorialStage = stageToEnter; 

        AssignTutorialToTutorialStage( stageToEnter ); 

        stageToEnter.OnEnter(); 
    }

    void Update()
    {
        if (m_tutorialActive)
        {
            Process(Time.deltaTime);
        }
    }

    protected virtual void HideCurrentStage()
    {
        if ( null != m_currentTutorialStage )
        {
            m_currentTutorialStage.OnExit();
            m_currentTutorialStage.Hide();
        }
    }
    void AssignTutorialToTutorialStage( PTTutorialStage tutorialStage )
    {
        tutorialStage.SetTutorial(this); 
    }
}
