using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------
//	Container class used to maintain a list of level actions covering a
//	given spline control point.
//-----------------------------------------------------------------------
public class ActiveLevelActionList
{
    //-------------------------------------------------------------------
    public ActiveLevelActionList(List<LevelAction> actions, GameSpline spline, int iControlPoint)
    {
        // Stores a reference to the control point's action list, not a copy; the indices below
        // track progress through it.
        m_Spline = spline;
        m_iSplineControlPoint = iControlPoint;
        m_Actions = actions;
        m_iFirstAction = 0;
        m_iCurrentAction = 0;
    }

    // Skips this event engine until the Checkpoint event has been found.
    public bool SkipToCheckpoint()
    {
        bool bCheckpointLocated = false;
        while (!bCheckpointLocated)
        {
            // An exact type match is used, so subclasses of LevelAction_Checkpoint do not count as
            // the checkpoint.
            if (m_Actions[m_iCurrentAction].GetType() == typeof(LevelAction_Checkpoint))
            {
                bCheckpointLocated = true;
            }

            m_iCurrentAction++;
            if (m_iCurrentAction >= m_Actions.Count)
            {
                bCheckpointLocated = true;
            }
        }

       // Actions before this index are skipped, and they also get no OnEndOfEventList call at the
       // end.
       m_iFirstAction = m_iCurrentAction;

        // Example: for the list [A, Checkpoint, B], the index ends at 2 and true is returned, so
        // only B runs; with no checkpoint, or with it last, false is returned.
        return m_iCurrentAction < m_Actions.Count; // If this is false, it means we wanted to skip past the whole checkpoint (which wasn't found, so we can skip the whole thing to save time
    }

    //-------------------------------------------------------------------
    public bool Process(float fTimeStep)
    {
        bool bFinished = false;
        do
        {
            // Finished actions are chained within one frame, so several instant actions can
            // complete in one call, until one needs more time.
            bFinished = m_Actions[m_iCurrentAction].InternalProcess(fTimeStep);
            if (bFinished)
            {
                m_iCurrentAction++;
            }
        }
        while (bFinished && (m_iCurrentAction < m_Actions.Count));

        if (m_iCurrentAction >= m_Actions.Count)
        {
            // OnEndOfEventList is sent to every non-skipped action only once the whole list has
            // finished, not as each action finishes.
            for (int i = m_iFirstAction; i < m_Actions.Count; i++)
            {
                m_Actions[i].OnEndOfEventList();
            }
            return true;
        }

        return false;
    }

    //-------------------------------------------------------------------
    public int GetSplineControlPoint()
    {
        return m_iSplineControlPoint;
    }

    //-------------------------------------------------------------------
    public GameSpline GetSpline()
    {
        return m_Spline;
    }

    //-------------------------------------------------------------------
    public int GetCurrentAction()
    {
        return m_iCurrentAction;
    }

    //-------------------------------------------------------------------
    private GameSpline				            m_Spline;
    private int						            m_iSplineControlPoint;
    private List<LevelAction>                   m_Actions;
    private int                                 m_iCurrentAction;
    private int                                 m_iFirstAction;
}
