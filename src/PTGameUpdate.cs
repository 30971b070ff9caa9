/*
 * Runs work on the main thread each frame: RunOnMainThread handlers once, OnUpdate handlers every
 * frame; In runs an action once after that many unscaled seconds.
 */
using System;
using System.Threading;
using UnityEngine;

public class PTGameUpdate : MonoBehaviour 
{
	public static event Action RunOnMainThread;
	public static Action OnUpdate;

	void Update()
	{
		if(RunOnMainThread != null)
		{
			// Taking and clearing the event together runs each queued handler a single time.
			var temp = Interlocked.Exchange(ref RunOnMainThread, null);
			if(temp != null)
				temp();
		}

		if(OnUpdate != null)
		{
			OnUpdate();
		}



	}

	public static void In(float seconds, Action action)
	{
		Action update = null;

		float t = 0f;

		update = () =>
					{
						t += Time.unscaledDeltaTime;
						if(t > seconds)
						{
							action();
							OnUpdate -= update;
						}
					};

		OnUpdate += update;


	}

}
