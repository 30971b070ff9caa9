// Stand-in for the TouchKit gesture plug-in: it holds the game's recognizers, but no touch ever arrives, so none of them fires.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	private static TouchKit s_instance;
	private List<TKAbstractGestureRecognizer> m_gestureRecognizers = new List<TKAbstractGestureRecognizer>();

	/// <summary>
	/// Screen pixels per design-time pixel, applied to gesture distances.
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
		instance.m_gestureRecognizers.Add(recognizer);
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (s_instance != null)
		{
			s_instance.m_gestureRecognizers.Remove(recognizer);
		}
	}

	public static void removeAllGestureRecognizers()
	{
		if (s_instance != null)
		{
			s_instance.m_gestureRecognizers.Clear();
		}
	}
}
