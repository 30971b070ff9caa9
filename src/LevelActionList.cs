/*
 * Unity stores only the public typed lists and m_Types, so the two callbacks convert the private
 * mixed list to them and back. Each name in m_Types takes the next unused item of its typed list,
 * which rebuilds the mixed order; e.g. Wait, Camera, Wait reads Wait[0], Camera[0], Wait[1].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level actions of a control point or sequencer, in order. Serialized like KeyEventList:
/// per-type lists plus the type names, which keep the original order.
/// </summary>
[System.Serializable]
public class LevelActionList : ISerializationCallbackReceiver
{
	private List<LevelAction> m_LevelActions = new List<LevelAction>();

	public List<LevelAction_Wait> m_LevelActions_Wait = new List<LevelAction_Wait>();
	public List<LevelAction_Camera> m_LevelActions_Camera = new List<LevelAction_Camera>();
	public List<LevelAction_Checkpoint> m_LevelActions_Checkpoint = new List<LevelAction_Checkpoint>();
	public List<string> m_Types = new List<string>();

	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		// Emptied first, or a second serialization would append duplicates.
		ClearSerialisedLists();

		foreach (LevelAction action in m_LevelActions)
		{
			if (action is LevelAction_Wait)
			{
				m_LevelActions_Wait.Add((LevelAction_Wait)action);
			}
			else if (action is LevelAction_Camera)
			{
				m_LevelActions_Camera.Add((LevelAction_Camera)action);
			}
			else if (action is LevelAction_Checkpoint)
			{
				m_LevelActions_Checkpoint.Add((LevelAction_Checkpoint)action);
			}
			// An action of any other class is named here but kept in no list, so it is dropped on
			// load.
			m_Types.Add(action.GetType().ToString());
		}
	}

	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		int iWait = 0;
		int iCamera = 0;
		int iCheckpoint = 0;

		m_LevelActions.Clear();
		foreach (string typeString in m_Types)
		{
			if (typeString == "LevelAction_Wait")
			{
				m_LevelActions.Add(m_LevelActions_Wait[iWait++]);
			}
			else if (typeString == "LevelAction_Camera")
			{
				m_LevelActions.Add(m_LevelActions_Camera[iCamera++]);
			}
			else if (typeString == "LevelAction_Checkpoint")
			{
				m_LevelActions.Add(m_LevelActions_Checkpoint[iCheckpoint++]);
			}
		}

		// Between callbacks the typed lists stay empty; only m_LevelActions holds the actions.
		ClearSerialisedLists();
	}

	private void ClearSerialisedLists()
	{
		m_Types.Clear();
		m_LevelActions_Wait.Clear();
		m_LevelActions_Camera.Clear();
		m_LevelActions_Checkpoint.Clear();
	}

	/// <summary>
	/// The live list: changes made through it are what gets serialized.
	/// </summary>
	public List<LevelAction> GetLevelActions()
	{
		return m_LevelActions;
	}
}
