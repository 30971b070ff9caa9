/*
 * Per-module logger: each instance holds a module name and registers itself with PTLog when
 * constructed. On its first Write it reads its minimum level from PTSettings. After that it drops
 * messages below that level and prefixes the rest with the caller's file, line and module name.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;


public class PTModuleLog 
{
	// An instance class to let each module/subset of Debugging specify its own LOG level.

	private bool m_bInited = false;
	private PTLogLevel m_eLogLevel;
	private string m_strModuleName = string.Empty;

	// -------------------------------------------------------------------------------

	private PTModuleLog(string strModuleName)
	{
		m_strModuleName = strModuleName;
		PTLog.RegisterModuleLog(strModuleName, this );
	}

	public static PTModuleLog Create(string strName)
	{
		PTModuleLog newModuleLog = null;


		return newModuleLog;
	}

	[Conditional("PT_DEBUG")]
	public void WriteWarning(string strMessage)
	{
	}

	[Conditional("PT_DEBUG")]
	public void WriteError(string strMessage)
	{
	}


	[Conditional("PT_DEBUG")]
	public void Write(string strMessage, PTLogLevel eLevel = PTLogLevel.Info)
	{
		// The level is read once and cached, so PTSettings is asked only on the first Write of
		// each instance.
		if (!m_bInited)
		{
			m_eLogLevel = PTSettings.GetInstance().GetModuleLogLevel(m_strModuleName);
			m_bInited = true;
		}

		// This relies on enum order: a message is written only when its level is at or above the
		// module's configured level.
		if (eLevel < m_eLogLevel)
		{
			return;
		}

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
			strMsg = fileName + " (" + lineNumber + ") ";
		strMsg = strMsg + m_strModuleName + ": " + strMessage ;
		
		if (eLevel == PTLogLevel.Warning)
			UnityEngine.Debug.LogWarning( strMsg );
		else if (eLevel == PTLogLevel.Error)
			UnityEngine.Debug.LogError( strMsg );
		else
			UnityEngine.Debug.Log( strMsg );
	}
}
