/*
 * Steps through a serialized list of waypoint command actions for one AttackableObject, one action
 * at a time. Init starts at the first action, and Process, called repeatedly, moves on once the
 * current action's finished flag is set. Pause is timed here and WaypCommSeqGOTO jumps within the
 * list. Every other command goes to AttackableObject.ProcessCommand, and its completion is
 * reported back through OnCurrentWaypointCommandFinished. Moving past the last action returns the
 * index to -1, the inactive state.
 */
using UnityEngine;

[System.Serializable]
public class WaypointCommandSequencerAction
{
    public WaypointCommand m_waypointCommand;
    public bool m_finished;  //Is this waypoint command finished? are we ready to go to the next waypoint command?
}

public class WaypointCommandSequencer : MonoBehaviour
{
    #region members and properties
    AttackableObject m_attackableObject;

    [SerializeField] System.Collections.Generic.List<WaypointCommandSequencerAction> m_waypointCommandActionList = new System.Collections.Generic.List<WaypointCommandSequencerAction>(); //List of process that this object will process

    private const int k_unInitializedProcessingIndex = -1; //If the index is -1 means that this instance of the sequencer is inactive
    private int m_WCProcessingIndex = k_unInitializedProcessingIndex; //Which waypoint command step are we processing

    /// <summary>
    /// Counts down in scaled seconds while a Pause action is current.
    /// </summary>
    private float m_waitTimer = -1f;
    #endregion

    #region public functions
    /// <summary>
    /// Restarts from the first action even when a sequence is already running, and triggers that
    /// action immediately.
    /// </summary>
    public void Init(AttackableObject controlledAO)
    {
        m_WCProcessingIndex = 0;
        m_attackableObject = controlledAO;

        TriggerWaypointCommand(); //Start processing the first command!
    }

    public bool IsInitialised()
    {
        return (m_WCProcessingIndex != k_unInitializedProcessingIndex);
    }

    /// <summary>
    /// Only valid while IsInitialised is true. The pause timer is updated first, so a pause that
    /// expires during this call advances in the same call. At most one step is taken per call,
    /// except that a satisfied GOTO triggers its target at once.
    /// </summary>
    public bool Process() //Returns true if there are no more commands to execute
    {
        DecrementPauseTimer();

        bool tCurrentWaypointCommandFinished = CheckCurrentWaypointCommandFinished();
        if (tCurrentWaypointCommandFinished)
        {
            m_WCProcessingIndex++;
            
            if (m_WCProcessingIndex >= m_waypointCommandActionList.Count)
            {
                OnSequenceCompleted();
                return true;
            }

            TriggerWaypointCommand();//Start processing next command!
        }
        return false;
    }

    /// <summary>
    /// The argument is ignored. Whichever action is current is marked finished.
    /// </summary>
    public void OnCurrentWaypointCommandFinished(EWPCommand commandTypeThatFinished) //We recieved a message, comming from outside, telling that the processing of a waypoint command is finished
    {
        m_waypointCommandActionList[m_WCProcessingIndex].m_finished = true;
    }

    public System.Collections.Generic.List<WaypointCommandSequencerAction> GetWaypCommSeqActionList()
    {
        return m_waypointCommandActionList;
    }
    #endregion

    #region utility functions
    private bool CheckCurrentWaypointCommandFinished()
    {
        return m_waypointCommandActionList[m_WCProcessingIndex].m_finished;
    }

    private void TriggerWaypointCommand()
    {
        // Cleared before dispatch so a revisited action is not counted as already done. A GOTO
        // whose condition fails sets the flag straight back to true.
        m_waypointCommandActionList[m_WCProcessingIndex].m_finished = false;
        WaypointCommand tWaypointCommand = m_waypointCommandActionList[m_WCProcessingIndex].m_waypointCommand;

        switch (tWaypointCommand.eWaypointCommand)
        {
            case EWPCommand.Pause:
                StartWaitFor(tWaypointCommand.fCommandParam);
                break;
            case EWPCommand.WaypCommSeqGOTO:
                SequencerGoToStep(tWaypointCommand);
                break;
            default:
                m_attackableObject.ProcessCommand(tWaypointCommand);
                break;
        }
    }

    private void SequencerGoToStep(WaypointCommand wc)
    {
        bool lWaypCommCondSatisfied = IsGoToConditionSatisfied(wc);
        if (lWaypCommCondSatisfied)
        {
            // fCommandParam is a 1-based step number, so 3.0 gives index 2. Flags from the target
            // through the current action are cleared so the replayed actions run again. On a
            // forward jump the loop does nothing.
            int lIndexToGo = Mathf.FloorToInt((wc.fCommandParam) - 1);

            for (int index = lIndexToGo; index <= m_WCProcessingIndex; index++)
            {
                m_waypointCommandActionList[index].m_finished = false;
            }

            m_WCProcessingIndex = lIndexToGo;
            TriggerWaypointCommand();
        }
        else
        {
            // A failed condition just ends the GOTO, so the next Process moves on to the following
            // action.
            OnCurrentWaypointCommandFinished(EWPCommand.WaypCommSeqGOTO);
        }
    }

    private bool IsGoToConditionSatisfied(WaypointCommand wc)
    {
        bool tWaypCommCondSatisfied = false;
        // Health conditions compare GetHP divided by GetInitialHP against fCommandParam2. Any
        // other condition counts as satisfied.
        switch (wc.eWaypointCommParam)
        {
            case EWPCondition.HealthOver:
                tWaypCommCondSatisfied = m_attackableObject.GetHP() / m_attackableObject.GetInitialHP() > wc.fCommandParam2;
                break;
            case EWPCondition.HealthUnder:
                tWaypCommCondSatisfied = m_attackableObject.GetHP() / m_attackableObject.GetInitialHP() < wc.fCommandParam2;
                break;
            default:
                tWaypCommCondSatisfied = true;
                break;
        }
        return tWaypCommCondSatisfied;
    }

    #region WaitFor command
    private void DecrementPauseTimer()
    {
        if (m_waypointCommandActionList[m_WCProcessingIndex].m_waypointCommand.eWaypointCommand == EWPCommand.Pause)
        {
            // Uses scaled time, so the countdown stops while timeScale is 0. A 1.5 pause at 60 fps
            // ends after about 90 frames, and a zero or negative pause ends on the first Process.
            m_waitTimer -= Time.deltaTime;

            if (m_waitTimer <= 0f)
                OnCurrentWaypointCommandFinished(EWPCommand.Pause);
        }
    }

    private void StartWaitFor(float fCommandParam)
    {
        m_waitTimer = fCommandParam;
    }
    #endregion

    private void OnSequenceCompleted()
    {
        m_WCProcessingIndex = k_unInitializedProcessingIndex;
    }
    #endregion
}
