/*
 * Lets other code subscribe to Unity log messages through one shared handler, which forwards each
 * message to every registered callback in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTOnScreenExceptions : MonoBehaviour {
	
	public static PTOnScreenExceptions s_instance = null;

	public static PTOnScreenExceptions GetInstance()
	{
		return s_instance;
	}
	
	void Awake()
	{
		s_instance = this;
	}
	
    public static List<Application.LogCallback> s_additionalLogCallbacks = new List<Application.LogCallback>();

    static void HandleLog ( string message, string stackTrace, LogType type )
    {
        for ( int i = 0; i < s_additionalLogCallbacks.Count; i++ )
        {
            s_additionalLogCallbacks[i]( message, stackTrace, type );
        }
    }

    public static void RegisterAdditionalLogCallback ( Application.LogCallback callback )
    {
        s_additionalLogCallbacks.Add( callback );
        // Removing before adding keeps HandleLog subscribed only once, however many callbacks
        // register.
        Application.logMessageReceived -= HandleLog;
        Application.logMessageReceived += HandleLog;
    }
}
