using System.Collections.Generic;

/// <summary>
/// Finds the key event listeners of the loaded level by their IDs. Listeners register themselves.
/// </summary>
public class KeyEventManager
{
	private static KeyEventManager s_Instance = null;

	private Dictionary<string, KeyEventListener> m_Listeners = new Dictionary<string, KeyEventListener>();

	public static KeyEventManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new KeyEventManager();
		}
		return s_Instance;
	}

	/// <summary>
	/// A later listener with the same ID replaces the earlier one.
	/// </summary>
	public void RegisterListener(KeyEventListener listener)
	{
		m_Listeners[listener.m_ListenerID] = listener;
	}

	public void UnregisterListener(KeyEventListener listener)
	{
		KeyEventListener registered;
		if (m_Listeners.TryGetValue(listener.m_ListenerID, out registered) && registered == listener)
		{
			m_Listeners.Remove(listener.m_ListenerID);
		}
	}

	/// <summary>
	/// Null when no listener has the ID.
	/// </summary>
	public KeyEventListener GetListenerByID(string listenerID)
	{
		KeyEventListener listener = null;
		if (listenerID != null)
		{
			m_Listeners.TryGetValue(listenerID, out listener);
		}
		return listener;
	}
}
