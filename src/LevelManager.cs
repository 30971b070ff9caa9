/*
 * Tracks how far the player has got along their current spline and, whenever the furthest control
 * point passed increases, starts that point's level actions as an ActiveLevelActionList and
 * processes every started list each frame until it finishes. If the player starts after the first
 * control point, the constructor resumes from a checkpoint: it runs only the actions after that
 * point's checkpoint and replays the latest non-cinematic camera action. Ending has two stages:
 * m_bLevelEnding is set by death, by reaching the spline end with no lists left, or by EndLevel,
 * ObjectiveFailed or LevelSucceeded, and m_bLevelEnded follows once the end delay has run out.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------
//  Class for managing the levels progression  
//-----------------------------------------------------------------------
public class LevelManager
{
    //-------------------------------------------------------------------
    /// <summary>
    /// The amount of time in seconds after the level has been ended,
    /// both as a failure or success, that travel and menu handling is fully applied.
    /// This allows, for example, for an explosion on defeat to play out properly.
    /// </summary>
    private const float k_fEndOfLevelDelay = 3.0f;

    //-------------------------------------------------------------------
    private Player                              m_Player = null;                  // The local player
    /// <summary>
    /// Compared each frame with the player's spline, and a change resets the count of reached
    /// points.
    /// </summary>
    private GameSpline                          m_CurrentSpline = null;           // The spline we're currently following
    private ActiveLevelActionList               m_CurrentActionList = null;       // The action list currently being processed
    /// <summary>
    /// Lists that have started and not finished; the level can only end at the spline end once this
    /// is empty.
    /// </summary>
    private List<ActiveLevelActionList>         m_ActiveActionLists = new List<ActiveLevelActionList>();  // List of active level actions
    /// <summary>
    /// Finished lists are gathered here during the indexed loop in Process and removed only after
    /// it, so the loop's cached count stays valid.
    /// </summary>
    private List<ActiveLevelActionList>         m_FinishedActionLists = new List<ActiveLevelActionList>(); // Used when temporarily storing expired actions lists
    /// <summary>
    /// Set first when the level starts to end; m_bLevelEnded follows only after m_fEndOfLevelDelay
    /// seconds have passed.
    /// </summary>
    private bool                                m_bLevelEnding = false;           // Has the level ended?
    private bool                                m_bLevelEnded = false;
    private float                               m_fEndOfLevelTimer = 0.0f;
    private float                               m_fEndOfLevelDelay = 0.0f;
    private LevelOutcome                        m_eLevelOutcome = LevelOutcome.Success;  // The outcome of the level
    private string                              m_strFailureMsgID;                // The message id of the objective that failed
    /// <summary>
    /// Index of the last control point whose actions were started; -1 means none, so control point
    /// 0 can still start.
    /// </summary>
    private int                                 m_iSplinePointReached = -1;       // The number of the last spline point we reached
    /// <summary>
    /// One-shot flag set by a checkpoint restart and used up by the next Process call.
    /// </summary>
    private bool                                m_bSkipCameraBlend = false;

    /// <summary>
    /// Filled in by Process when spline debugging is on and emptied after each send to the HUD.
    /// </summary>
    public string m_strDebugText = string.Empty;

    //-------------------------------------------------------------------
    public LevelManager(Player p)
    {
        m_Player = p;
        m_CurrentSpline = p.GetSpline();
        // A start point of 0 gives -1 and no restart; a start point of 3 gives 2, which
        // HandleRestartCheckpoint raises back to 3 so that point is not started again by Process.
        m_iSplinePointReached = p.GetSplineStartPoint() - 1;

        if (m_iSplinePointReached >= 0)
        {
            // Runs only when the player starts at control point 1 or later.
            HandleRestartCheckpoint();
        }
    }

    //-------------------------------------------------------------------
    private void HandleRestartCheckpoint()
    {
        // Increase our spline point reached by one, so
        // that we skip the control point that is the
        // starting point.
        m_iSplinePointReached++;

        // Handle the control point as a spline we just
        // travelled through, but we're only interested
        // in activating the checkpoint event, so we skip
        // everything up until the checkpoint event.

        GameSplineControlPoint cp = m_CurrentSpline.GetControlPoint(m_iSplinePointReached);
        // A missing control point or an empty action list leaves no list to resume, but the camera
        // search below still runs.
        if (cp != null)
        {
            List<LevelAction> actions = cp.GetLevelActions();
            if (actions != null && (actions.Count > 0))
            {
                ActiveLevelActionList actionList = new ActiveLevelActionList(
                    actions, m_CurrentSpline, m_iSplinePointReached);
                // SkipToCheckpoint leaves the list on the action after the checkpoint, so only
                // later actions run; if no checkpoint exists or nothing follows it, the list is
                // dropped.
                if (actionList.SkipToCheckpoint())
                {
                    m_ActiveActionLists.Add(actionList);
                }
            }
        }

        // We now need to find the last camera event before this checkpoint,
        // and force the CameraCutscene (to ensure we don't trigger a weird
        // camera transition that is not desired (anymore)).
        // We need to find it because of the callback functions involved.

        bool bSearching = false;
        // The backward search starts at the restart control point and walks back through earlier
        // points.
        int controlPoint = m_iSplinePointReached;
        cp = m_CurrentSpline.GetControlPoint(controlPoint);

        // At construction the only list possible is the one just added, and its current index
        // minus one is the checkpoint itself; with no list, the search starts from the point's
        // last action.
        int actionIndex = m_ActiveActionLists.Count == 0 ? cp.GetLevelActions().Count - 1 : m_ActiveActionLists[0].GetCurrentAction() - 1;
        LevelAction_Camera action = null;
        // bSearching is named as it stands: it turns true when the search is over, whether a
        // camera action was found or control point 0 was used up.
        while (!bSearching)
        {
            if (actionIndex >= 0)
            {
                LevelAction act = cp.GetLevelActions()[actionIndex];
                // A non-camera action casts to null here, so action only stays non-null for a
                // non-cinematic camera action.
                action = act as LevelAction_Camera;

                if (action != null)
                {
                    // Cinematic cameras are passed over; for example, with a cinematic at index 1
                    // and an ordinary camera at index 0, the search keeps going and settles on
                    // index 0.
                    bool bIsCameraCutscene = action.CamType == LevelAction_Camera.CameraType.Cinematic;
                    if (bIsCameraCutscene)
                    {
                        action = null; // Just skip it...
                    }

                    if (action != null)
                    {
                        bSearching = true;
                    }
                }
                // The index drops even after a match, which is harmless because the loop has
                // already been told to stop.
                actionIndex--;
            }

            // An empty action list gives an index of -1 straight away, so that control point is
            // skipped and the search moves to the one before it.
            if (actionIndex < 0)
            {
                // Previous spline point
                controlPoint--;
                if (controlPoint < 0)
                {
                    bSearching = true;
                }
                else
                {
                    cp = m_CurrentSpline.GetControlPoint(controlPoint);
                    actionIndex = cp.GetLevelActions().Count - 1;
                }
            }
        }

        if (action != null)
        {
            // A zero time step replays the camera action so the camera matches the state it had at
            // the checkpoint.
            action.InternalProcess(0.0f);
        }

        // Don't blend the camera, just skip to the right system
        m_bSkipCameraBlend = true;
    }

    //-------------------------------------------------------------------
    public void Process(float fTimeStep)
    {
        GameSpline chosenSpline = m_Player.GetSpline();

        bool bJustPassedControlPoint = false;

        // In melee mode spline tracking, action processing, debug text and key events all pause,
        // while the level-end checks below still run.
        if (m_Player.IsInMeleeMode() == false)
        {
            // Reset if our current spline has changed
            if (chosenSpline != m_CurrentSpline)
            {
                m_CurrentSpline = chosenSpline;
                // Going back to -1 lets control point 0 of the new spline start its actions.
                m_iSplinePointReached = -1;
            }

            // Have we passed a new spline point
            int splinePointReached = m_Player.GetFurthestSplinePointPassed();
            // Only the furthest point passed starts its list; if the player jumps from point 2 to
            // 4 in one frame, point 3's actions never start.
            if (splinePointReached > m_iSplinePointReached)
            {
                m_iSplinePointReached = splinePointReached;
                GameSplineControlPoint cp =
                    m_CurrentSpline.GetControlPoint(m_iSplinePointReached);
                if (cp != null)
                {
                    List<LevelAction> actions = cp.GetLevelActions();
                    if (actions != null && actions.Count > 0)
                    {
                        m_ActiveActionLists.Add(new ActiveLevelActionList(
                            actions, m_CurrentSpline, splinePointReached));
                    }

                    // Set even when the point has no actions, so its key events are still handled.
                    bJustPassedControlPoint = true;
                }
            }

            if (PTSettings.GetInstance().GameSplineDebug)
            {
                int iNumControlPoints = m_CurrentSpline.GetControlPoints().Count;
                // For example, reached index 3 on a spline of 10 points shows "Spline 'Name',
                // 4/10".
                m_strDebugText = "Spline '" + m_CurrentSpline.gameObject.name + "', " +
                    (m_iSplinePointReached + 1) + "/" + iNumControlPoints + "";
            }

            // Process the events
            for (int i = 0, j = m_ActiveActionLists.Count; i < j; i++)
            {
                // Actions that call CheckpointReached while they run read this field, so it must
                // be set before Process is called on the list.
                m_CurrentActionList = m_ActiveActionLists[i];
                bool bFinished = m_CurrentActionList.Process(fTimeStep);
                if (bFinished)
                {
                    m_FinishedActionLists.Add(m_CurrentActionList);
                }
            }

            // Remove all expired lists
            if (m_FinishedActionLists.Count > 0)
            {
                for (int i = 0; i < m_FinishedActionLists.Count; ++i)
                {
                    // Lists are removed by reference.
                    m_ActiveActionLists.Remove(m_FinishedActionLists[i]);
                }
                m_FinishedActionLists.Clear();
            }

            if (PTSettings.GetInstance().GameSplineDebug)
            {
                Game.GetInstance().GetHUD().SetDebugText(m_strDebugText);
                m_strDebugText = string.Empty;
            }

            // The blend skip comes after the replayed camera action and after the first pass over
            // the action lists.
            if (m_bSkipCameraBlend)
            {
                m_bSkipCameraBlend = false;
                Game.GetInstance().GetCameraManager().SkipCameraBlend();
            }

            // Key events for the new point are subscribed after its action list has had its first
            // pass.
            if (bJustPassedControlPoint)
            {
                GameSplineControlPoint cp = m_CurrentSpline.GetControlPoint(m_iSplinePointReached);
                ProcessKeyEvents(cp);

                bJustPassedControlPoint = false;
            }
        }

        if (m_bLevelEnding == true)
        {
            if (m_bLevelEnded == false)
            {
                // The end timer counts Time.deltaTime, not fTimeStep.
                m_fEndOfLevelTimer += Time.deltaTime;
                if (m_fEndOfLevelTimer > m_fEndOfLevelDelay)
                {
                    m_bLevelEnded = true;
                    // Runs only once, because m_bLevelEnded stops the timer branch from being
                    // entered again.
                    ScoreData.GetInstance().OnLevelEnded(m_eLevelOutcome == LevelOutcome.Success);
                }
            }
        }
        else
        {
            //-------------------------------------------------------------------
            // We're not ending yet, check if either the player has died or that
            // the player has entered the evaluation zone.
            //

            if (m_Player.IsDead() && !m_Player.IsInMeleeMode())
            {
                // Death fails the level with no message id and a 3 second delay, or 5 seconds in
                // multiplayer.
                m_bLevelEnding = true;
                m_eLevelOutcome = LevelOutcome.Failure;
                m_strFailureMsgID = null;
                m_fEndOfLevelDelay = k_fEndOfLevelDelay;
                if (GameData.GetInstance().IsMultiplayerActive())
                {
                    m_fEndOfLevelDelay += 2.0f;
                }

                ObjectiveManager.GetInstance().OnPlayerDead();
                GameData.GetInstance().GetQuestSystem().OnDeath();
            }

            // If death and the spline end happen in the same frame, death has already set
            // m_bLevelEnding, so EndLevel does nothing and the outcome stays Failure.
            if ((m_Player.GetSplineTracker().EndReached() == true) &&
                (m_ActiveActionLists.Count == 0) &&
                !m_Player.IsInMeleeMode())
            {
                EndLevel();
            }
        }
    }

    //-------------------------------------------------------------------
    public void EndLevel(float fEndOfLevelDelay = k_fEndOfLevelDelay)
    {
        //-------------------------------------------------------------------
        // Level has ended (and is deemed a success)
        //
        if (m_bLevelEnding == false)
        {
            // These managers are notified only on the first call; later calls see m_bLevelEnding
            // set and do nothing.
            AttackableObjectManager.OnLevelFinished();
            ObjectiveManager.GetInstance().OnLevelFinished();

            if (m_bLevelEnding == false)
            {
                m_bLevelEnding = true;
                m_eLevelOutcome = LevelOutcome.Success;
                m_strFailureMsgID = null;
            }

            // The default delay is 3 seconds, with 2 more added in multiplayer.
            m_fEndOfLevelDelay = fEndOfLevelDelay;
            if (GameData.GetInstance().IsMultiplayerActive())
            {
                m_fEndOfLevelDelay += 2.0f;
            }
        }
    }

    //-------------------------------------------------------------------
    public void ObjectiveFailed(string strFailureMessageID)
    {
        //-------------------------------------------------------------------
        // Level has ended (and is deemed a failure)
        //
        if (m_bLevelEnding == false)
        {
            // Only the first ending counts, so a failure after a success, or the reverse, changes
            // nothing.
            m_bLevelEnding = true;
            m_eLevelOutcome = LevelOutcome.Failure;
            m_strFailureMsgID = strFailureMessageID;
            // No multiplayer extension is added on this path.
            m_fEndOfLevelDelay = k_fEndOfLevelDelay;

            ObjectiveManager.GetInstance().ApplyReviveBodgeToAll();

            // The player is stopped and disarmed straight away, while the level only counts as
            // ended once the delay has passed.
            Game.GetInstance().GetPlayer().EnableShooting = false;
            Game.GetInstance().GetPlayer().GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
        }
    }

    //-------------------------------------------------------------------
    public void LevelSucceeded()
    {
        //-------------------------------------------------------------------
        // Level has ended (and is deemed a success)
        //
        if (m_bLevelEnding == false)
        {
            // Leaves the end delay and the failure message id as they were.
            m_bLevelEnding = true;
            m_eLevelOutcome = LevelOutcome.Success;
            Game.GetInstance().GetPlayer().EnableShooting = false;
            Game.GetInstance().GetPlayer().GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
        }
    }

    //-------------------------------------------------------------------
    private void ProcessKeyEvents(GameSplineControlPoint cp)
    {
        Player player = Game.GetInstance().GetPlayer();
        KeyEventResponder responder = cp.GetKeyEventResponder();

        // A responder with an empty listener id subscribes nothing.
        if (responder.GetListenerID() != string.Empty)
        {
            List<KeyEventSub> subs = responder.GetKeyEventSubs();
            if (subs != null && subs.Count > 0)
            {
                foreach(KeyEventSub sub in subs)
                {
                    // Reset for each subscription and passed by reference so Subscribe can change
                    // it; the player ends up holding the key from the last subscription.
                    string key = "Main_Player";
                    var functionName = sub.GetFunctionName();
                    if (functionName != string.Empty)
                    {
                        // Looks up a public method by name on the player's runtime type; both it
                        // and StartDefaultBehaviour must match KeyEventListener.OnNotify, or
                        // CreateDelegate throws.
                        var methodInfo = player.GetType().GetMethod(sub.GetFunctionName());
                        var methodInfoResume = player.GetType().GetMethod("StartDefaultBehaviour");
                        var method = System.Delegate.CreateDelegate(typeof(KeyEventListener.OnNotify), player, methodInfo)
                            as KeyEventListener.OnNotify;
                        var methodResume = System.Delegate.CreateDelegate(typeof(KeyEventListener.OnNotify), player, methodInfoResume)
                            as KeyEventListener.OnNotify;

                        KeyEventManager.GetInstance().GetListenerByID(responder.GetListenerID()).Subscribe(sub, method, methodResume, ref key);
                    }
                    else
                    {
                        // With no function name, OnProcessCommand handles both the notify and
                        // resume callbacks.
                        KeyEventManager.GetInstance().GetListenerByID(responder.GetListenerID()).Subscribe(sub, OnProcessCommand, OnProcessCommand, ref key);
                    }
                    player.KeyEventRef = key;
                }
            }
        }
    }

    //-------------------------------------------------------------------
    public void CheckpointReached()
    {
        // Relies on m_CurrentActionList, so this is only meaningful while Process is running a
        // list's actions.
        int controlPoint = m_CurrentActionList.GetSplineControlPoint();
        GameSpline spline = m_CurrentActionList.GetSpline();
        ScoreData.GetInstance().OnCheckpointReached(spline.name, controlPoint);
        ObjectiveManager.GetInstance().OnCheckpointReached();

        Analytics analytics = Analytics.GetCastedInstance();
        analytics.GetStatsTracker().OnCheckpointReached();

        analytics.RecordEvent_MissionCheckpoint();

        // Disable for periodic challenge
        if (!GameData.GetInstance().IsPeriodicChallengeActive())
        {
            // Only the HUD message is suppressed during a periodic challenge; score, objectives
            // and analytics are still notified.
            Game.GetInstance().GetHUD().ShowCheckpointReached();
        }
    }

    //-------------------------------------------------------------------
    public LevelOutcome GetLevelOutcome()
    {
        return m_eLevelOutcome;
    }

    //-------------------------------------------------------------------
    public bool HasLevelEnded()
    {
        // Becomes true only after the end delay, whereas IsLevelEnding is true from the moment
        // ending begins.
        return m_bLevelEnded;
    }

    //-------------------------------------------------------------------
    public bool IsLevelEnding()
    {
        return m_bLevelEnding;
    }

    //-------------------------------------------------------------------
    public string GetFailureMessageID()
    {
        // Non-null only when ObjectiveFailed started the ending, because every other path sets
        // null or leaves it null.
        return m_strFailureMsgID;
    }

    //-------------------------------------------------------------------
    public void OnProcessCommand(object target, WaypointCommand command)
    {
        PlayerCommand pCommand = command as PlayerCommand;
        PlayerMovement pm = Game.GetInstance().GetPlayer().GetMovement();

        // A null or non-player command makes the player walk forward in direction 1.
        if (pCommand != null)
        {
            // Command kinds not listed here are ignored.
            switch(pCommand.eWaypointCommand)
            {
                case EWPCommand.SetMovementSpeed:
                    pm.RequestSpeed(pCommand.MovementSpeed);
                    break;

                case EWPCommand.SetDirection:
                    pm.SetDirection(pCommand.fCommandParam);
                    break;

                case EWPCommand.AnimTrigger:
                    Player p = Game.GetInstance().GetPlayer();
                    p.GetAnimator().SetTrigger(pCommand.AnimTrigger);
                    // The power fist animator gets the same trigger so its animation stays in step
                    // with the player's.
                    if(p.HasPowerFist())
                    {
                        p.m_MeleeWeapon.GetPowerFistAnimatorComponent().SetTrigger(pCommand.AnimTrigger);
                    }
                    break;
            }
        }
        else
        {
            pm.RequestSpeed(EPlayerMovementSpeed.Walk);
            pm.SetDirection(1.0f);
        }
    }

    //-------------------------------------------------------------------
    public static PTModuleLog                   s_Log = PTModuleLog.Create("LevelManager");
}
