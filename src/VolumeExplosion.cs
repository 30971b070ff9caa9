using UnityEngine;

public class VolumeExplosion : MonoBehaviour
{
	[SerializeField] private float m_startScale = 0.3f;
	[SerializeField] private float m_endScale = 1.5f;
	[SerializeField] private float m_expandTime = 1.0f;
	
	[SerializeField] private AnimationCurve m_scale;
	[SerializeField] private AnimationCurve m_fade;
	[SerializeField] private AnimationCurve m_noiseBlend;
	
	[SerializeField] private bool m_cameraFacing = true;
	[SerializeField] private bool m_constrainX = true;
	[SerializeField] private bool m_constrainY;
	[SerializeField] private bool m_constrainZ = true;
	
	public bool isPlaying;
	private float timer;
	private Vector3 m_rotationOffset = Vector3.zero;
	
	void Start()
	{
		this.transform.localScale = new Vector3(m_startScale, m_startScale, m_startScale);
		
		// These are the same values Update writes when an effect finishes, so the object starts in
		// its finished state.
		this.GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(0,1,0,0));
		this.GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
		
		// store the initial rotation offsets for the rotation clamp
		m_rotationOffset = transform.rotation.eulerAngles;
	}
	
	public void Trigger()
	{
		isPlaying = true;
		timer = 0;

		this.transform.localScale = new Vector3(m_startScale, m_startScale, m_startScale);
	
		this.GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(1,1,0,0));
		this.GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
		
		// payload plane camera facing 
		if(m_cameraFacing)
		{
			// grab ref to the active camera

			Camera mainCamera = ((CameraManager.GetInstance() != null) ? CameraManager.GetInstance().GetMainCamera() : Camera.main);
			transform.LookAt(mainCamera.transform.position);
			
			// capture the euler angles post pivot and pre clamp
			Quaternion clampedYRotation = transform.rotation;
			// The rest rotation captured in Start is added to the look-at angles.
			Vector3 v = clampedYRotation.eulerAngles + m_rotationOffset;

			// clamp a single vector element to hold rotation to a given axis 
			if(m_constrainX)
			{
				v.x = m_rotationOffset.x;
			}
			else if(m_constrainY)
			{
				v.y = m_rotationOffset.y;
			}
			else if(m_constrainZ)
			{
				v.z = m_rotationOffset.z;
			}
			
			// set constrained euler values to the active rotation
			clampedYRotation.eulerAngles = v;
			transform.rotation = clampedYRotation;
		}
	}
	
	void Update()
	{
		if(isPlaying)
		{
			// If m_expandTime is 0 or less, the effect ends on the first Update and the division
			// below never runs.
			if(timer < m_expandTime)
			{
				float curT = timer/m_expandTime;
				
				// update scale 
				float curScale = m_scale.Evaluate(curT);
				// Mathf.Lerp clamps its t, so curve values outside 0..1 stop at m_startScale or
				// m_endScale.
				float finalScale = Mathf.Lerp(m_startScale, m_endScale, curScale);
				Vector3 newScale = new Vector3(finalScale, finalScale, finalScale);
				
				this.transform.localScale = newScale;
				
				// update fade & noise amounts 
				float lerpAlpha = m_fade.Evaluate(curT);
				float blendNoise = m_noiseBlend.Evaluate(curT);
				
				this.GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(lerpAlpha,blendNoise,0,0));
				
				// need to offset the centre position slightly on the first frame otherwise 
				// we wont see anything because the starting scale of the prefab was supposed to be 0.
				if(timer < Time.deltaTime)
				{
					this.GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
				}
				
				timer += Time.deltaTime;
			}
			else
			{
				this.GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(0,1,0,0));
				isPlaying = false;
				timer = 0;
			}
		}
	}
}
