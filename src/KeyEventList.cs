using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serialization goes through per-type lists plus a list of type names, and m_Types keeps the
/// original order of the events.
/// </summary>
[System.Serializable]
public class KeyEventList : ISerializationCallbackReceiver
{
	// As Unity cannot yet serialize polymorphic we use a list of pointers to the key events list and a list of strings for their types
	// This is slow and temporary -- once Unity adds polymorphic serialization all this can be removed

	private List<KeyEvent> m_KeyEvents = new List<KeyEvent>();
    [SerializeField]
    public List<KeyEvent_UnitDestroyed> m_KeyEvents_UnitDestroyed = new List<KeyEvent_UnitDestroyed>();
    public List<KeyEvent_ObjectiveCompleted> m_KeyEvents_ObjectiveCompleted = new List<KeyEvent_ObjectiveCompleted>();
    public List<KeyEvent_PlayerReachedPoint> m_KeyEvents_PlayerReachedPoint = new List<KeyEvent_PlayerReachedPoint>();
    public List<KeyEvent_UnitHealthUnder> m_KeyEvents_UnitHealthUnder = new List<KeyEvent_UnitHealthUnder>();
	public List<string> m_Types = new List<string>();
	private const int k_iNumTypes = 4;

	/// <summary>
	/// An event whose exact type matches none of the four lists gets no entry in them, yet its name
	/// is still added to m_Types.
	/// </summary>
	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		// Serialize the list to something Unity can deal with
		ClearSerialisedLists();

		foreach(KeyEvent keyEvent in m_KeyEvents)
		{
			System.Type keyEventType = keyEvent.GetType();
			
			// ... all key event types need to be in here
            if (keyEventType == typeof(KeyEvent_UnitDestroyed))
			{
                m_KeyEvents_UnitDestroyed.Add((KeyEvent_UnitDestroyed)keyEvent);
			}
            if (keyEventType == typeof(KeyEvent_ObjectiveCompleted))
			{
                m_KeyEvents_ObjectiveCompleted.Add((KeyEvent_ObjectiveCompleted)keyEvent);
			}
            if (keyEventType == typeof(KeyEvent_PlayerReachedPoint))
			{
                m_KeyEvents_PlayerReachedPoint.Add((KeyEvent_PlayerReachedPoint)keyEvent);
			}
            if (keyEventType == typeof(KeyEvent_UnitHealthUnder))
			{
                m_KeyEvents_UnitHealthUnder.Add((KeyEvent_UnitHealthUnder)keyEvent);
			}

			// Save the type the key event was created with
			m_Types.Add(keyEventType.ToString());
		}
	}

	/// <summary>
	/// The per-type indices must follow the same order as m_Types. The name comparison uses
	/// ToString of the type, so renaming a type or adding a namespace breaks the match.
	/// </summary>
	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		// De-Serialize the list into something we can deal with
		int[] iaIndices = new int[k_iNumTypes];
		for(int i = 0; i < k_iNumTypes; ++i)
		{
			iaIndices[i] = 0;
		}

		m_KeyEvents.Clear();
		// An unknown name is skipped. A name with no matching list entry left would throw.
		foreach(string typeString in m_Types)
		{
			// Re-add the keyevents by type in the right order
            if (typeString == "KeyEvent_UnitDestroyed")
			{
                m_KeyEvents.Add(m_KeyEvents_UnitDestroyed[iaIndices[0]++]);
			}
            if (typeString == "KeyEvent_ObjectiveCompleted")
			{
                m_KeyEvents.Add(m_KeyEvents_ObjectiveCompleted[iaIndices[1]++]);
			}
            if (typeString == "KeyEvent_PlayerReachedPoint")
			{
                m_KeyEvents.Add(m_KeyEvents_PlayerReachedPoint[iaIndices[2]++]);
			}
            if (typeString == "KeyEvent_UnitHealthUnder")
			{
                m_KeyEvents.Add(m_KeyEvents_UnitHealthUnder[iaIndices[3]++]);
			}
		}

		// Clean up lists
		ClearSerialisedLists();
	}

	private void ClearSerialisedLists()
	{
		m_Types.Clear();
        m_KeyEvents_UnitDestroyed.Clear();
        m_KeyEvents_ObjectiveCompleted.Clear();
        m_KeyEvents_PlayerReachedPoint.Clear();
        m_KeyEvents_UnitHealthUnder.Clear();
	}

	public List<KeyEvent> GetKeyEvents()
	{
		return m_KeyEvents;
	}
}
