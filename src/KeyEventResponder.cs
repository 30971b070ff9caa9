using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key event subscriptions set up on a waypoint, spline point or object, all on one listener.
/// </summary>
[System.Serializable]
public class KeyEventResponder
{
	[SerializeField]
	private string m_ListenerID = string.Empty;
	[SerializeField]
	private List<KeyEventSub> m_KeyEventSubs = new List<KeyEventSub>();

	public string GetListenerID()
	{
		return m_ListenerID;
	}

	public List<KeyEventSub> GetKeyEventSubs()
	{
		return m_KeyEventSubs;
	}
}
