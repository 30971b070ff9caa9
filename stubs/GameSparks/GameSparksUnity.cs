// Stand-in for the GameSparks SDK's Unity component, which runs the SDK: here it hands the queued answers to their requests, once a frame.
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	void Awake()
	{
		GS.Instance = this;
	}

	void Update()
	{
		GS.DeliverReplies();
	}

	void OnDestroy()
	{
		if (GS.Instance == this)
		{
			GS.Instance = null;
		}
	}
}
