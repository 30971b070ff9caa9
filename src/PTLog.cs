/*
 * Static Unity logging helper. Write takes the file name and line of its direct caller from the
 * stack frame one level up, puts them in front of the message, and sends the result to LogWarning,
 * LogError or Log by level. Module logs are kept in a registry keyed by name.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;


public class PTLog 
{
	public PTLog()
	{
	}


	/// <summary>
	/// The Conditional attribute removes calls to Write entirely unless PT_DEBUG is defined where
	/// they are called.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Write(string strMessage, PTLogLevel eLevel = PTLogLevel.Info)
	{
		string fileName = null; 
		int lineNumber = 0; 
		StackFrame stackFrame = new StackFrame(1, true); 

		if (stackFrame != null)
		{
			fileName = stackFrame.GetFileName();
			lineNumber = stackFrame.GetFileLineNumber();
			if (fileName != null)
			{
				fileName = Path.GetFileName(fileName);
			}
		}

		string strMsg = string.Empty;
		if (fileName != null)
			strMsg = fileName + " (" + lineNumber + "):";
		strMsg += strMessage;

		if (eLevel == PTLogLevel.Warning)
			UnityEngine.Debug.LogWarning(strMsg);
		else if (eLevel == PTLogLevel.Error)
			UnityEngine.Debug.LogError(strMsg);
		else
			UnityEngine.Debug.Log(strMsg);
	}


	// --------------------------------------------------------------------------------------------

	public static void RegisterModuleLog(string strName, PTModuleLog log)
	{
		// The first log registered under a name is kept, and later ones with the same name are
		// ignored rather than letting Dictionary.Add throw.
		if (!s_ModuleLogs.ContainsKey(strName))
		{
			s_ModuleLogs.Add(strName, log);
		}
	}

	private static Dictionary<string, PTModuleLog> s_ModuleLogs = new Dictionary<string, PTModuleLog>();

	public static string[] s_aLogLevelColours = new string[]
	{
		"white",
		"cyan",
		"white",
		"cyan",
		"green",
		"cyan",
		"yellow",
		"orange",
		"yellow",
		"red",
		"orange",
		"red"
	};
}
