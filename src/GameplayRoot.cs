/*
 * Holds a starting game spline plus environment and gameplay identifier strings.
 */
using UnityEngine;

public class GameplayRoot : MonoBehaviour
{
	public GameSpline StartGameSpline;
	public string EnvID;
	public string GameplayID;
}
