using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class PTDebug : MonoBehaviour
{

	/// <summary>
	/// With PT_DEBUG undefined the call and its argument evaluation are removed at the call site.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Assert(bool bCondition)
	{
		if (!bCondition)
		{
			// A plain Exception with no message, so only the stack shows where it failed.
			throw new Exception();
		}
	}

	// -----------------------------------------------------------------------
	// Summary:
	//   Display error messages.
	//
	// Parameters:
	//   message: String message detailing the reason for an 'Error'.
	//
	// Returns:
	//   No return value.
	[Conditional("PT_DEBUG")]
	public static void Error(string message)
	{

	}


	// -----------------------------------------------------------------------
	// Summary:
	//   Display warning messages.
	//
	// Parameters:
	//   message: String message detailing the reason for a 'Warning'.
	//
	// Returns:
	//   No return value.
	[Conditional("PT_DEBUG")]
	public static void Warning(string message)
	{

	}


	// -----------------------------------------------------------------------
	// Summary:
	//   Display informational messages.
	//
	// Parameters:
	//   message: String message about what has been executed.
	//
	// Returns:
	//   No return value.
	[Conditional("PT_DEBUG")]
	public static void Info(string message)
	{

	}



	/// <summary>
	/// Unlike the one-argument overload this one logs and shows an on-screen message instead of
	/// throwing.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Assert(bool bCondition, string strInfo, PTOnScreenAsserts.MsgType type = PTOnScreenAsserts.MsgType.Assert)
	{
		if (!bCondition)
		{
			//This serves as a single point where you can set a break point to debug Asserts
            string methodDeclType;
            string methodName;
            string file;
            // Depth 1 reports the caller of Assert rather than Assert itself.
            GetStackStrings(1, out methodDeclType, out methodName, out file);
			
			if (PTSettings.GetInstance().OnScreenDebugEnabled)
            {
                PTOnScreenAsserts asserts = PTOnScreenAsserts.GetInstance();
                if (asserts != null)
                {
                    asserts.DisplayAssert(strInfo, methodDeclType + "." + methodName + "\n" + file, type);
                }
            }

            // Info messages only go on screen; everything else is logged to the console as well.
            if (type != PTOnScreenAsserts.MsgType.Info)
            {
                UnityEngine.Debug.Log("***************************************************************************************************************");
                UnityEngine.Debug.Log("ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT");
                UnityEngine.Debug.Log(file + " " + methodDeclType + "." + methodName + "() ASSERT: " + strInfo);
                UnityEngine.Debug.Log("***************************************************************************************************************");
            }
		}
	}

    //-----------------------------------------------------------------------
    //  Summary:
    //  Find out and hold onto info on the stack frames.
    //
    //Notes:
    //  Debug only
    //
    //  Returns: Strings passed by reference containing values for these things
    //       declaring type, method calling, and name of calling file.
    //
    //Params:
    //callingMethodDepth: How high up stack trace to go; the original
    //                    calling function is index 1 so a parameter
    //                    of 2 would return the caller of that method.
    //methodDeclType:     String for the declaring type
    //methodName:         String for the method name
    //file:               String for the file name
    private static void GetStackStrings(int callingMethodDepth, out string methodDeclType, out string methodName, out string file)
    {
        // up the stack trace by the stated amount by time:
        StackFrame stackFrame = new StackFrame(callingMethodDepth + 1, true);

        // get meta-data from that method:
        System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
        file = stackFrame.GetFileName();
        int iLineNumber = stackFrame.GetFileLineNumber();

        if (file != null)
        {
            file = Path.GetFileName(file) + "(" + iLineNumber + ")";
        }
        else
        {
            file = String.Empty;
        }

        methodDeclType = methodBase.DeclaringType.ToString();
        methodName = methodBase.Name;
    }

	public static void DrawCircle(Vector3 vPos, Color col, float fRadius)
	{
		Vector3 vPrev = Vector3.zero;
		Vector3 vCirclePoint = Vector3.zero;
		
		for( int i = 0; i < 32; ++i)
		{
			// 32 steps of pi/16 give angles from 0 to 31pi/16, so the last segment back to the
			// start is not drawn.
			float fAngle = (float)i / 16.0f * Mathf.PI;
			vPrev = vCirclePoint;
			vCirclePoint.x = vPos.x + Mathf.Sin(fAngle) * fRadius;
			vCirclePoint.z = vPos.z + Mathf.Cos(fAngle) * fRadius;
			// The circle is drawn flat on the y = 0 plane whatever the height of vPos.
			vCirclePoint.y = 0.0f;

			if (i > 0)
			{
				UnityEngine.Debug.DrawLine(vPrev, vCirclePoint, col);
			}
		}
	}
}
