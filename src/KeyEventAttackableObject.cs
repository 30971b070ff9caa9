using UnityEngine;
using System.Collections.Generic;

public class KeyEventAttackableObject : KeyEventObject {

    // responders to damage events and destroy command events from LevelPoint or trigger
    protected AttackableObject m_attackableObj;

	public KeyEventAttackableObject()
	{
	}
	
	/// <summary>
	/// Subscribes to the listener only when a listener ID is set. The callback stays null unless an
	/// AttackableObject is attached to the same object.
	/// </summary>
	protected override void Start()
	{
		m_attackableObj = GetComponent<AttackableObject>();

		if(m_KeyEventResponder == null)
		{
			m_KeyEventResponder = new KeyEventResponder();
		}
		
		List<KeyEventSub> keyEventSubs = m_KeyEventResponder.GetKeyEventSubs();
		
		string listenerID = m_KeyEventResponder.GetListenerID();

		if(listenerID != string.Empty)
		{
			foreach(KeyEventSub keyEvent in keyEventSubs)
			{
				// The listener is looked up once for each subscription, by the same ID every time.
				KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID(listenerID);
				if(listener != null)
				{
                    KeyEventListener.OnCommandNotify OnCommandNotifyFunction = null;
                    
                    // attackableObject check should be replaced with a wider GetComponents call for a generic implementation
                    if (m_attackableObj != null)
                    {
                        OnCommandNotifyFunction = new KeyEventListener.OnCommandNotify(m_attackableObj.OnProcessCommand);
                    }

                    listener.Subscribe(keyEvent, OnCommandNotifyFunction, OnCommandNotifyFunction, ref m_sRefID);
				}
			}
		}
	}
}
