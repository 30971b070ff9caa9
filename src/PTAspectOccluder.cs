using UnityEngine;

[ExecuteInEditMode]
public class PTAspectOccluder : MonoBehaviour
{
	[SerializeField] private bool m_enableInEditor = false;
	[SerializeField] private GameObject m_occluderObject;
	[SerializeField] private RectTransform m_arrow_top;
	[SerializeField] private RectTransform m_arrow_bottom;
	[SerializeField] private RectTransform m_arrow_left;
	[SerializeField] private RectTransform m_arrow_right;
	[SerializeField] private Vector2 m_tallestAspect = new Vector2(4f,3f);
	[SerializeField] private Vector2 m_widestAspect = new Vector2(16f,9f);

	private float m_tallestAspect_f = 1f;
	private float m_widestAspect_f = 3f;
	
	private bool m_arrowsShowTooTall = true;

	// Use this for initialization
	void Awake () 
	{
		// In edit mode the object stays so the guide remains visible in the scene; only play mode
		// removes it.
		if(Application.isPlaying)
		{
			//get rid of the occluder in the real game, but leave it in Unity for level design
			Object.Destroy(m_occluderObject);
			// Disabled first so no further callbacks run before the deferred Destroy takes effect.
			enabled = false;
			Object.Destroy(gameObject);
		}
	}

}
