using UnityEngine;

/// <summary>
/// One gameplay variant of a patrol section: the spline the player starts it on, and the markers
/// where it joins the previous section and the next.
/// </summary>
public class PatrolGamePlay : MonoBehaviour
{
	public GameSpline StartSpline;
	public GameObject EntranceMarker;
	public GameObject ExitMarker;
}
