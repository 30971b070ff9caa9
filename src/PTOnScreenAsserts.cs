/*
 * Shows one debug message at a time on an on-screen panel and queues the rest. DisplayAssert shows
 * a message directly when the panel is inactive and otherwise queues it. DismissAssert hides the
 * panel and shows the next queued message. UpdateTitle derives the heading, its color and a
 * pending count from the shown message's type and the queue length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PTOnScreenAsserts : MonoBehaviour 
{
	public enum MsgType
	{
		Assert,
		Error,
		Warning,
		Exception,
		Info
	}

	public GameObject	m_AssertRoot	    = null;
	public DrateLinMeshPro m_AssertInfo	    = null;
	public DrateLinMeshPro m_AssertCallStack  = null;
	public DrateLinMeshPro m_AssertTitle	    = null;
    public Color         m_assertColor;
    public Color         m_exceptionColor;
    public Color         m_infoColor;
    public Image[]       m_colourables;

    MsgType              m_msgType;

	private	static PTOnScreenAsserts	s_instance	= null;

	private struct QueuedAssert
	{
		public string m_info;
		public string m_callStack;
        public MsgType m_msgType;

        public QueuedAssert(string info, string callStack, MsgType msgType)
		{
			m_info = info;
			m_callStack = callStack;
            m_msgType = msgType;
		}
	}
	/// <summary>
	/// Holds messages waiting behind the one on screen, capped at 20.
	/// </summary>
	private Queue<QueuedAssert> m_AssertQueue	= new Queue<QueuedAssert>();

	void Awake()
	{
		s_instance = this;
	}

	public static PTOnScreenAsserts GetInstance()
	{
		return s_instance;
	}

	void Update()
	{
	}

    public void DisplayAssert(string info, string callStack, MsgType messageType)
	{
		// activeInHierarchy is also false when a parent is inactive; in that case the new message
		// replaces the current text instead of being queued.
		if(!m_AssertRoot.activeInHierarchy)
		{
            ShowAssert(info, callStack, messageType);
        }
        else
		{
            QueueAssert(info, callStack, messageType);
        }
    }

    private void ShowAssert(string info, string callstack, MsgType messageType)
    {
        m_AssertRoot.SetActive(true);
        m_AssertInfo.text = info;
        m_AssertCallStack.text = callstack;

        m_msgType = messageType;

        UpdateTitle();
    }

    private void QueueAssert(string info, string callstack, MsgType messageType)
    {
        // Messages beyond 20 queued are dropped, but the title count still refreshes.
        if (m_AssertQueue.Count < 20)
        {
            m_AssertQueue.Enqueue(new QueuedAssert(info, callstack, messageType));
        }

        UpdateTitle();
    }

    void UpdateTitle()
    {
        // Counts the shown message plus the queued ones, so three queued gives "(4)".
        int queueCount = 1 + m_AssertQueue.Count;

        string title = string.Empty;
        Color titleColor = Color.white;

        // Uses the type of the message on screen, not of anything queued.
        switch(m_msgType)
        {
            case MsgType.Assert:
                title = "ASSERT!";
                titleColor = m_assertColor;
                break;
            case MsgType.Error:
                title = "ERROR!";
                titleColor = m_assertColor;
                break;
            case MsgType.Warning:
                title = "WARNING!";
                titleColor = m_exceptionColor;
                break;
            case MsgType.Exception:
                title = "UNITY EXCEPTION!";
                titleColor = m_exceptionColor;
                break;
            case MsgType.Info:
                title = "NOTE!";
                titleColor = m_infoColor;
                break;
            default:
                break;
        }

        if(queueCount > 1)
        {
            title += " (" + queueCount + ")";
        }

        m_AssertTitle.text = title;
        m_AssertTitle.color = titleColor;

        foreach(Image coloured in m_colourables)
        {
            coloured.color = titleColor;
        }
    }

    public void DismissAssert()
	{
		m_AssertRoot.SetActive(false);
		// ShowAssert reactivates the panel, so dismissing leaves it hidden only when the queue is
		// empty.
		if(m_AssertQueue.Count > 0)
		{
			QueuedAssert queued = m_AssertQueue.Dequeue();
            ShowAssert(queued.m_info, queued.m_callStack, queued.m_msgType);
        }
    }
}
