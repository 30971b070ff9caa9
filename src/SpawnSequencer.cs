/*
 * Runs a list of child spawners as one spawner. In the standard mode the children run one after
 * another on cumulative delays until all have finished. In the looping modes the children restart
 * in order, or in reshuffled order, until a key event arrives. BeginSpawning resets the timers and
 * per-event states and, for looping modes, subscribes to the key event. ProcessSpawning is then
 * called each frame and returns true when the sequence is done. OnKeyEvent sets the flag that ends
 * a loop and drops the subscription, so the next BeginSpawning can subscribe again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpawnSequencer : SpawnerBase
{
    public const float k_fHandleSize = 0.75f;
    public const float k_fHandleSpacing = 0.35f;

    public static Color k_GizmoCol = new Color(0.8f, 1, 0.8f);

    /// <summary>
    /// Per-event progress: Waiting until started, Processing while its spawner's ProcessSpawning
    /// returns false, and Finished once it returns true or the spawner reference is null.
    /// </summary>
    private enum EState
    {
        Waiting,
        Processing,
        Finished,
    }

    public ESpawnSequencerMode Mode;

    public List<SpawnSequenceEvent> Events = new List<SpawnSequenceEvent>();

    public string Notes = String.Empty;

    /// <summary>
    /// Parallel to Events and sized in BeginSpawning, so the Events count must not change between
    /// BeginSpawning and the ProcessSpawning calls that follow it.
    /// </summary>
    EState[] m_aeStates = null;

    /// <summary>
    /// Allocated only in ShuffleUntilKeyEvent mode; when non-null, the looping path reads event
    /// indexes through it.
    /// </summary>
    int[] m_aShuffledSequence = null;

    float m_fElapsedTime = 0.0f;
    /// <summary>
    /// Elapsed time after which the looping path may start its next event; set to that event's
    /// start time plus its Delay.
    /// </summary>
    float m_fStartNextSeqTime = 0.0f;
    /// <summary>
    /// Position in the play order of the next event the loop will try to start; wraps to 0 after
    /// the last one.
    /// </summary>
    int m_iNextSequence = 0;

    //
    // Key Event Sequencer setup:
    //

    // Event Listener for KES to run on.
    public string KeyEventListenerID = String.Empty;
    // Event ID that starts the looping spawn sequence.
    public string KeyEventID = String.Empty;

    /// <summary>
    /// Empty means no live subscription. BeginSpawning subscribes only when it is empty and
    /// OnKeyEvent clears it, which avoids a second subscription across restarts.
    /// </summary>
    string m_KeyEventSubscriptionRef = String.Empty;
    /// <summary>
    /// Set by OnKeyEvent and makes ProcessLoopingSpawning return true; cleared by BeginSpawning and
    /// by ProcessStandardSpawning.
    /// </summary>
    bool m_bKeyEventFired = false;

    // This is used to avoid the situation where one spawner has the same eventID. 
    // BE use the m_KeyEventSubscriptionRef for every KES.
    static int s_iKeyEventSubID = 0;

    public override void BeginSpawning()
    {
        m_fElapsedTime = 0.0f;
        m_fStartNextSeqTime = 0.0f;
        m_iNextSequence = 0;

        m_aeStates = new EState[Events.Count];
        m_bKeyEventFired = false;
        for (int i = 0; i < Events.Count; ++i)
        {
            m_aeStates[i] = EState.Waiting;
        }

        if (Mode == ESpawnSequencerMode.ShuffleUntilKeyEvent)
        {
            m_aShuffledSequence = new int[Events.Count];
            CreateShuffledSequence();
        }

        // Subscribe to the KeyEventID with the selected listenerID if in a looping KES mode.
        if (Mode != ESpawnSequencerMode.StandardSequence && m_KeyEventSubscriptionRef == String.Empty)
        {
            KeyEventSub_Cue sub = new KeyEventSub_Cue();

            sub.SetEventID(KeyEventID);
            // The static counter keeps each reference unique even when sequencers share an object
            // name, e.g. the first two give "Name[KE0]" and "Name[KE1]".
            m_KeyEventSubscriptionRef = string.Format("{0}[KE{1}]", base.name, s_iKeyEventSubID++);
            KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID).Subscribe(sub, OnKeyEvent, OnKeyEvent, ref m_KeyEventSubscriptionRef);
        }

    }

    public void OnKeyEvent(System.Object target, string param = "")
    {
        m_bKeyEventFired = true;
        // Marks this subscription for removal with the listener, then clears the reference so a
        // later BeginSpawning subscribes afresh.
        KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID).MarkUnsubscribe(KeyEventID, m_KeyEventSubscriptionRef, KeyEventListenerID);
        m_KeyEventSubscriptionRef = String.Empty;
    }

    public override bool ProcessSpawning()
    {
        if (Mode == ESpawnSequencerMode.StandardSequence)
        {
            return ProcessStandardSpawning();
        }
        else
        {
            return ProcessLoopingSpawning();
        }
    }

    private bool ProcessLoopingSpawning()
    {
        bool bFinished = false;

        m_fElapsedTime += Time.deltaTime;

        // Process startNextSeq countdown timer (NOTE: If the Delay time is 0 BE still blends the spawns nicely.)
        if (m_fElapsedTime > m_fStartNextSeqTime)
        {
            // Once the countdown has passed, try the event at the current play position, mapped
            // through the shuffle table when it exists.
            int seqNumber = m_iNextSequence;
            if (m_aShuffledSequence != null)
            {
                seqNumber = m_aShuffledSequence[seqNumber];
            }

            SpawnSequenceEvent seq = Events[seqNumber];

            // An event still running from a previous lap is neither restarted nor skipped. The
            // play position stays where it is, so the loop waits here until that event finishes.
            if (m_aeStates[seqNumber] != EState.Processing)
            {
                if (seq.Spawner != null)
                {
                    seq.Spawner.BeginSpawning();
                    m_aeStates[seqNumber] = EState.Processing;
                    // The next start is timed from when this event began, so events overlap when
                    // Delay is shorter than a child's run; e.g. Delay 2 at elapsed 5 lets the next
                    // event start once elapsed exceeds 7.
                    m_fStartNextSeqTime = m_fElapsedTime + seq.Delay;
                }

                // The position advances even when the spawner is null, so destroyed entries are
                // skipped without adding any delay.
                m_iNextSequence++;
                // If this was the last sequenceEvent re-sort the shuffled list.
                if (m_iNextSequence >= Events.Count)
                {
                    if (m_aShuffledSequence != null) 
                    {
                        CreateShuffledSequence();
                    }
                    m_iNextSequence = 0;
                }
            }
        }

        // process each SpawnSequenceEvent in the Sequencer (procces as many as there are in the list while they are NOT finished).
        for (int i = 0; i < Events.Count; i++)
        {
            // Remove any sequences where the spawners have been destroyed.
            SpawnSequenceEvent seq = Events[i];
            if (seq.Spawner == null)
            {
                m_aeStates[i] = EState.Finished;
            }

            // Children run side by side; each Processing child gets one ProcessSpawning call per
            // frame.
            if (m_aeStates[i] == EState.Processing)
            {
                // If the attached spawner has finished its sequence finish the SpawnSequenceEvent.

                if (seq.Spawner.ProcessSpawning()){
                    m_aeStates[i] = EState.Finished;
                }
            }
        }

        // A loop ends only through the key event. The flag is not cleared here, so every later
        // call also returns true until BeginSpawning runs.
        if (m_bKeyEventFired)
        {
            bFinished = true;
        }

        return bFinished;
    }

    private bool ProcessStandardSpawning()
    {
        m_fElapsedTime += Time.deltaTime;

        // Starts true and is cleared by any event still waiting or processing, so the sequence
        // finishes only when every event is Finished.
        bool bFinished = true;

        // Limits starts to one per frame, so events whose start times have already passed begin on
        // successive frames.
        bool bOnlySpawnOne = true;
        float fSpawnTime = 0.0f;

        for (int i = 0; i < Events.Count; i++)
        {
            // The start time is the running sum of delays up to and including this event. Delays
            // 1, 2, 0 give start times 1, 3, 3, so the third event starts the frame after the
            // second.
            fSpawnTime += Events[i].Delay;

            SpawnSequenceEvent seq = Events[i];
            if (seq.Spawner == null)
            {
                m_aeStates[i] = EState.Finished;
            }

            if (m_aeStates[i] == EState.Waiting)
            {
                if (m_fElapsedTime >= fSpawnTime &&
                    bOnlySpawnOne)
                {
                    bOnlySpawnOne = false;
                    // An event started here is also processed in the same call by the check below.
                    seq.Spawner.BeginSpawning();
                    m_aeStates[i] = EState.Processing;
                }
                else
                {
                    bFinished = false;
                }
            }

            if (m_aeStates[i] == EState.Processing)
            {
                if (seq.Spawner.ProcessSpawning())
                {
                    m_aeStates[i] = EState.Finished;
                }
                else
                {
                    bFinished = false;
                }
            }
        }

        // The key event has no effect in standard mode; the flag is simply discarded.
        if (m_bKeyEventFired)
        {
            m_bKeyEventFired = false;
        }

        return bFinished;
    }

    /// <summary>
    /// Rebuilds the play order as the identity, then swaps each slot with a random slot anywhere in
    /// the range (Random.Range with int arguments excludes the maximum). Each event index appears
    /// exactly once.
    /// </summary>
    private void CreateShuffledSequence()
    {
        int numItems = m_aShuffledSequence.Length;
        for (int i = 0; i < numItems; ++i)
        {
            m_aShuffledSequence[i] = i;
        }

        for (int i = 0; i < numItems; ++i)
        {
            int swap = UnityEngine.Random.Range(0, numItems);
            int temp = m_aShuffledSequence[i];
            m_aShuffledSequence[i] = m_aShuffledSequence[swap];
            m_aShuffledSequence[swap] = temp;
        }
    }
}
