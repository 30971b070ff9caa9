using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Watches its list of key events and, when one fires, calls the subscribers to that event's ID.
/// Registered with KeyEventManager under m_ListenerID.
/// </summary>
public class KeyEventListener : MonoBehaviour
{
	public delegate void OnNotify(object target, string param);
	public delegate void OnCommandNotify(object target, WaypointCommand command);

	private class Subscription
	{
		public KeyEventSub m_Sub;
		public string m_RefID;
		public OnNotify m_OnNotify;
		public OnCommandNotify m_OnCommandNotify;
		public bool m_bRemoved;
	}

	public string m_ListenerID = string.Empty;

	public KeyEventList m_KeyEventList = new KeyEventList();

	private List<Subscription> m_Subscriptions = new List<Subscription>();

	private static int s_iRefID = 0;

	void Awake()
	{
		KeyEventManager.GetInstance().RegisterListener(this);
	}

	void OnDestroy()
	{
		KeyEventManager.GetInstance().UnregisterListener(this);
	}

	/// <summary>
	/// Each key event fires once, on the frame it first reports done.
	/// </summary>
	void Update()
	{
		foreach (KeyEvent keyEvent in m_KeyEventList.GetKeyEvents())
		{
			if (!keyEvent.IsDone() && keyEvent.Process())
			{
				Fire(keyEvent);
			}
		}

		m_Subscriptions.RemoveAll(s => s.m_bRemoved);
	}

	public void Subscribe(KeyEventSub sub, OnNotify onNotify, OnNotify onDefault, ref string refID)
	{
		Subscription subscription = new Subscription();
		subscription.m_OnNotify = onNotify;
		Add(sub, subscription, ref refID, delegate { if (onDefault != null) onDefault(this, sub.GetFunctionParam()); });
	}

	public void Subscribe(KeyEventSub sub, OnCommandNotify onNotify, OnCommandNotify onDefault, ref string refID)
	{
		Subscription subscription = new Subscription();
		subscription.m_OnCommandNotify = onNotify;
		Add(sub, subscription, ref refID, delegate { if (onDefault != null) onDefault(this, sub.GetCommand()); });
	}

	/// <summary>
	/// An empty reference is given a new unique one. A subscription to an event this listener does
	/// not hold goes straight to the default callback; one to an event that has already fired is
	/// notified at once.
	/// </summary>
	private void Add(KeyEventSub sub, Subscription subscription, ref string refID, System.Action callDefault)
	{
		if (string.IsNullOrEmpty(refID))
		{
			refID = string.Format("{0}[KE{1}]", m_ListenerID, s_iRefID++);
		}
		subscription.m_Sub = sub;
		subscription.m_RefID = refID;

		KeyEvent keyEvent = m_KeyEventList.GetKeyEvents().Find(k => k.GetID() == sub.GetEventID());
		if (keyEvent == null)
		{
			callDefault();
		}
		else if (keyEvent.IsDone())
		{
			Notify(subscription, keyEvent);
		}
		else
		{
			m_Subscriptions.Add(subscription);
		}
	}

	/// <summary>
	/// Removal is deferred to the end of this listener's update, so it is safe from inside a
	/// callback.
	/// </summary>
	public void MarkUnsubscribe(string eventID, string refID, string listenerID)
	{
		foreach (Subscription subscription in m_Subscriptions)
		{
			if (subscription.m_RefID == refID && subscription.m_Sub.GetEventID() == eventID)
			{
				subscription.m_bRemoved = true;
			}
		}
	}

	public void MarkUnsubscribe(KeyEventResponder responder, string refID)
	{
		foreach (KeyEventSub sub in responder.GetKeyEventSubs())
		{
			MarkUnsubscribe(sub.GetEventID(), refID, m_ListenerID);
		}
	}

	public void Unsubscribe(string eventID, string refID)
	{
		MarkUnsubscribe(eventID, refID, m_ListenerID);
		m_Subscriptions.RemoveAll(s => s.m_bRemoved);
	}

	public void UnsubscribeAll(string refID)
	{
		foreach (Subscription subscription in m_Subscriptions)
		{
			if (subscription.m_RefID == refID)
			{
				subscription.m_bRemoved = true;
			}
		}
		m_Subscriptions.RemoveAll(s => s.m_bRemoved);
	}

	/// <summary>
	/// Works on a copy, so callbacks may subscribe or unsubscribe. Each subscription is dropped
	/// once notified, as the event cannot fire again.
	/// </summary>
	private void Fire(KeyEvent keyEvent)
	{
		foreach (Subscription subscription in m_Subscriptions.ToArray())
		{
			if (!subscription.m_bRemoved && subscription.m_Sub.GetEventID() == keyEvent.GetID())
			{
				subscription.m_bRemoved = true;
				Notify(subscription, keyEvent);
			}
		}
	}

	private void Notify(Subscription subscription, KeyEvent keyEvent)
	{
		if (subscription.m_OnNotify != null)
		{
			subscription.m_OnNotify(keyEvent, subscription.m_Sub.GetFunctionParam());
		}
		if (subscription.m_OnCommandNotify != null)
		{
			subscription.m_OnCommandNotify(keyEvent, subscription.m_Sub.GetCommand());
		}
	}
}
