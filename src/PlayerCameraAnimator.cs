/*
 * Holds player camera animation references and field of view, with helpers that reset them.
 */
using UnityEngine;

public class PlayerCameraAnimator : MonoBehaviour
{
	public GameObject	m_CameraPosObj;
	public Animation	m_Animation;

	public float		m_FoV = 45f;

	public void ResetAnimations()
	{
		GameObject obj = m_Animation.gameObject;
		
		// Destroying and re-adding replaces it with a fresh Animation component, without clips, on
		// the same object.
		DestroyImmediate (m_Animation);
		
		m_Animation = obj.AddComponent<Animation>();
	}
	
	public void SetFoV(float fov)
	{
		m_FoV = fov;
	}

	public void ResetNodeThatShouldntReallyHaveBeenAnimated ()
	{
		m_CameraPosObj.transform.parent.localRotation = Quaternion.identity;
		m_CameraPosObj.transform.parent.localPosition = Vector3.zero;
	}
}
