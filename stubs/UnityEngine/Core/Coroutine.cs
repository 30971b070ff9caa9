// Stands in for the Unity engine: UnityEngine.Coroutine, a running coroutine and what it waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A running coroutine. It steps its enumerator and reads what each yield asks for: null (the next frame),
	/// WaitForSeconds (scaled time), WaitForEndOfFrame, a nested IEnumerator or Coroutine (until it ends; a
	/// CustomYieldInstruction is such an enumerator), an AsyncOperation (until isDone).
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		enum Wait
		{
			None,
			Frame,
			Seconds,
			EndOfFrame,
			Nested,
			Async
		}

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_finished;
		Wait m_wait;
		int m_targetFrame;
		double m_targetTime;
		AsyncOperation m_async;
		readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			owner.m_coroutines.Add(this);
			EngineLoop.s_coroutines.Add(this);
		}

		internal void Stop()
		{
			if (m_finished)
			{
				return;
			}
			m_finished = true;
			m_owner.m_coroutines.Remove(this);
			EngineLoop.s_coroutines.Remove(this);
		}

		/// <summary>True when its wait has ended, in this phase of the frame.</summary>
		internal bool IsReady(bool endOfFrame)
		{
			if (m_finished)
			{
				return false;
			}
			switch (m_wait)
			{
				case Wait.Frame:
					return !endOfFrame && Time.frameCount >= m_targetFrame;
				case Wait.Seconds:
					return !endOfFrame && Time.s_time >= m_targetTime - 1e-6;
				case Wait.EndOfFrame:
					return endOfFrame && Time.frameCount >= m_targetFrame;
				case Wait.Async:
					return !endOfFrame && m_async.isDone;
				default:
					return false;
			}
		}

		/// <summary>Runs the enumerator to its next wait (or its end).</summary>
		internal void Advance()
		{
			while (!m_finished)
			{
				object current;
				try
				{
					if (!m_routine.MoveNext())
					{
						Finish();
						return;
					}
					current = m_routine.Current;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (!Begin(current))
				{
					return;
				}
			}
		}

		/// <summary>Sets up the wait for a yielded value; false when the coroutine must wait, true to go on at once.</summary>
		bool Begin(object current)
		{
			int nextFrame = EngineLoop.s_inFrame ? Time.frameCount + 1 : Time.frameCount;
			m_wait = Wait.Frame;
			m_targetFrame = nextFrame;
			if (current == null)
			{
				return false;
			}
			WaitForSeconds seconds = current as WaitForSeconds;
			if (seconds != null)
			{
				m_wait = Wait.Seconds;
				m_targetTime = Time.s_time + seconds.m_Seconds;
				return false;
			}
			if (current is WaitForEndOfFrame)
			{
				m_wait = Wait.EndOfFrame;
				m_targetFrame = EngineLoop.s_inFrame && EngineLoop.s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				return false;
			}
			AsyncOperation async = current as AsyncOperation;
			if (async != null)
			{
				if (async.isDone)
				{
					return true;
				}
				m_wait = Wait.Async;
				m_async = async;
				return false;
			}
			Coroutine nested = current as Coroutine;
			if (nested == null && current is IEnumerator)
			{
				nested = new Coroutine(m_owner, (IEnumerator)current);
				nested.Advance();
			}
			if (nested != null)
			{
				if (nested.m_finished)
				{
					return true;
				}
				m_wait = Wait.Nested;
				nested.m_waiters.Add(this);
				return false;
			}
			return false;
		}

		void Finish()
		{
			Stop();
			foreach (Coroutine waiter in m_waiters.ToArray())
			{
				if (!waiter.m_finished && waiter.m_wait == Wait.Nested)
				{
					waiter.m_wait = Wait.None;
					waiter.Advance();
				}
			}
			m_waiters.Clear();
		}
	}
}
