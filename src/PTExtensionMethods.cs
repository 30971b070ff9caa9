/*
 * Small helpers for Unity vectors, typed list filtering and stream copying. The vector setters
 * take the struct by value, change one component on that copy and return it, so callers must
 * assign the result back.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using System.IO;

// allows you to do SetX(7) on a Vector3 
public static class PTExtensionMethods
{
	public static Vector2 SetX(this Vector2 vector, float newX)
	{
		vector.x = newX;

		return vector;
	}

	public static Vector2 SetY(this Vector2 vector, float newY)
	{
		vector.y = newY;
		
		return vector;
	}

	public static Vector3 SetX(this Vector3 vector, float newX)
	{
		vector.x = newX;
		
		return vector;
	}
	
	public static Vector3 SetY(this Vector3 vector, float newY)
	{
		vector.y = newY;
		
		return vector;
	}
	
	public static Vector3 SetZ(this Vector3 vector, float newZ)
	{
		vector.z = newZ;
		
		return vector;
	}
	
	public static Vector2 XY(this Vector3 vector) 
	{
		return new Vector2(vector.x, vector.y);
	}

	public static retType FindFirstOfType<retType> (this List<UnityEngine.EventSystems.IEventSystemHandler> list)
	{
		// Casts the first element whose runtime type is retType.
		return (retType) list.Find (x => x is retType);
	}

	public static void ForEachOfType<type, baseType> (this List<baseType> list, System.Action<type> action) where type : baseType
	{
			// ToList takes a snapshot of the matches before any action runs, so an action can
			// change the list without breaking the enumeration.
			list
				.Where(x => x is type)
				.ToList()
				.ForEach(x => action((type)x));
	}

	public static void CopyTo(this Stream from, Stream to, CopyFlags flags = CopyFlags.All)
	{
		long originalPos = from.Position;

		// Only the zero flag value rewinds to the start; otherwise copying begins at the current
		// position. In both cases the position is restored afterwards.
		if(flags == 0)
			from.Position = 0;

		byte[ ] buffer = new byte[512];
		int count = 0;

		while( (count = from.Read(buffer,0 ,512)) > 0 )
		{
			to.Write(buffer, 0, count);
		}

		from.Position = originalPos;
	}

	public static void CopyTo(this Stream from, ref byte[] to)
	{
		long originalPos = from.Position;
		from.Position = 0;

		if(to.Length < from.Length)
			throw new System.Exception("destination buffer too small");

		from.Read(to, 0, (int) from.Length);


	}
}
