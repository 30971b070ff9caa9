/*
 * Each frame, keeps the dome on the main camera's position, raised by YShift, and scaled by
 * XZScale horizontally and YScale vertically.
 */
using UnityEngine;

public class Skydome : MonoBehaviour {
  public float YShift;
  public float XZScale = 1f;
  public float YScale = 1f;
  
  void Start () {
	}
	
	void LateUpdate () {
	  // Skipped while no camera manager exists.
	  if (Game.GetInstance().GetCameraManager()) {
  	  // Position this at the camera's position
  	  Vector3 pos = Game.GetInstance().GetCameraManager().GetMainCamera().transform.position;
      pos.y += YShift;
      transform.position = pos;
      transform.localScale = new Vector3(XZScale, YScale, XZScale);
	 }  
	}

}
