/*
 * Static editor helpers. LabelObject, BeginContents and EndContents have empty bodies, and
 * DrawHeader returns true for any input.
 */
using UnityEngine;
using System.Diagnostics;

public class PTEditorUtil
{
	public static void Log(string strMessage)
	{
		string strLog = "<color=cyan>[Editor] </color>";
		
	  	// Frame 1 is the caller of Log, so the colored prefix names that caller's type and method.
	  	StackFrame frame = new StackFrame(1, true);
	  	System.Reflection.MethodBase method = frame.GetMethod();
	  	strLog += "<color=green>" + method.DeclaringType + "." + method.Name + "() </color>";
	}
	
	public static void LabelObject(Vector3 vWorldPos, string strText, Color col)
	{
	}
	
	public static bool DrawHeader (string text, string key, bool forceOn = false)
	{
		return true;
	}
	
	public static void BeginContents()
	{
	}
	
	public static void EndContents()
	{
	}
}
