/*
 * On-device debug log window whose UI parts are set in the inspector. The static Log method sends
 * messages to the live instance or, when there is none, queues them. Awake destroys the object as
 * soon as it is created.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


public class PTOnDeviceLogging : MonoBehaviour
{
	private const string WARNING_COL = "<#ff7777>";

	[SerializeField]
	[Tooltip("True to start the window open, false to have it closed and have to drag it out.")]
	private bool ShowOnAwake = false;

	[SerializeField]
	private GameObject TopLevelContent = null; // this gets disabled once not marked for use

	[SerializeField]
	private Button MinMaxButton = null;

	[SerializeField]
	private GameObject MinimizableContent = null;//this gets disabled when minimized

	[SerializeField]
	private CanvasGroup ContentCanvasGroup = null;//tween this

	[SerializeField]
	private CanvasGroup TitleBarCanvasGroup = null;//tween this

	[SerializeField]
	private PTTweenerExtended AlphaTweener = null;

	[SerializeField]
	private Button ClearButton = null;

	[SerializeField]
	private PTTweenerExtended[] ArrowTweeners = null;

	[SerializeField]
	private DrateLinMeshPro LogOutput = null;

	[SerializeField]
	private int MaxLogMessages = 200;


	private static PTOnDeviceLogging s_instance = null;

	private static Queue<string> s_cachedBootStrings = new Queue<string>();


	/// <summary>
	/// Calls are compiled out unless PT_DEBUG is defined at the call site, so builds without it pay
	/// nothing for them.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Log(string msg)
	{
		if (s_instance != null)
		{
			s_instance.LogMessage(msg);
		}
		else
		{
			// Messages logged while no instance is set are kept here in the order they arrived.
			s_cachedBootStrings.Enqueue(msg);
		}
	}

	
	public void ToggleVisible()
	{
	}


	public void ShowOnBoot()
	{
	}


	private void Awake()
	{
		Destroy(gameObject); // debug HUD is always removed
	}


	private void LogMessage(string formattedMessage)
	{
	}
}
