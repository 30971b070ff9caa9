// Stand-in for the TouchKit gesture plug-in: no touch ever arrives, so no recognizer is kept and none fires.
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	private static TouchKit s_instance;

	/// <summary>
	/// Screen pixels per design-time pixel.
	/// </summary>
	public float runtimeDistanceModifier = 1f;
	public Vector2 designTimeResolution;

	/// <summary>
	/// Created on first use, and kept across scene loads.
	/// </summary>
	public static TouchKit instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("TouchKit");
				s_instance = go.AddComponent<TouchKit>();
				DontDestroyOnLoad(go);
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Gesture distances would be scaled from designTimeResolution here; no touch arrives to be
	/// measured.
	/// </summary>
	public void initScalers()
	{
	}

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
	}

	public static void removeAllGestureRecognizers()
	{
	}
}
