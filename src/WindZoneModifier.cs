using UnityEngine;

public class WindZoneModifier : MonoBehaviour 
{
    [SerializeField] float m_windMain = 1.0F;

	// Use this for initialization
	void Start ()
	{
        Vector4 d = new Vector4( this.transform.forward.x, this.transform.forward.y, this.transform.forward.z, 0 ); 

        //  Tweaked the implementation so that we don't use unity windzone, and instead send these parameters
        //  directly to the shaders through vector and parameters to global variables. 
        float windValue = Mathf.Min( m_windMain * 0.2f, 0.35f );

        // These globals are set once in Start, so later rotation of this object has no effect on
        // them.
        Shader.SetGlobalVector( "_WindDirection", d );
        Shader.SetGlobalFloat( "_WindStrength", windValue );        
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
