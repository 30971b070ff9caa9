/*
 * Spawned demo effect that lives for m_lifeTime seconds and moves along m_velocity in its own
 * local axes. It can fire m_tracerCount tracer prefabs at m_tracerDelay intervals. After
 * travelling m_fixedDistance it stops, turns off particle emission and mesh renderers in its
 * children, and spawns an impact prefab at that point. It still waits for its lifetime to run out.
 * Tracers and impacts go under the demo sequence's spawnables root, so ResetDemoSequence removes
 * them.
 */
using UnityEngine;

public class PhotoModeAR_DemoSequenceVFX : MonoBehaviour
{
	public float m_lifeTime;
	public Vector3 m_velocity;
    public float m_fixedDistance;
    public GameObject m_fixedDistanceImpactPrefab;
    public string m_spawnAudioID;

    public GameObject m_tracerPrefab;
    public int m_tracerCount;
    public float m_tracerDelay;
    public string m_tracerAudioID;

    private float m_timer;
    private float m_distanceTravelled;
    private float m_tracerTimer;
    private int m_tracersLeft;
    private bool m_fixedDistancePassed;

    /// <summary>
    /// Timers are reset here rather than in field initialisers, so the serialized counts and times
    /// are read at spawn.
    /// </summary>
    private void Start()
    {
        m_timer = m_lifeTime;
        m_tracerTimer = 0;
        m_tracersLeft = m_tracerCount;
        m_distanceTravelled = 0;
        m_fixedDistancePassed = false;

        PTAudio.GetInstance().Play(m_spawnAudioID, transform.position, false);
    }

    void Update()
    {
        m_timer -= Time.deltaTime;
		if (m_timer <= 0)
		{
		    // Destroy takes effect at the end of the frame, so the rest of this Update still runs.
		    Destroy(gameObject);
		}

        m_tracerTimer -= Time.deltaTime;
        // The tracer timer starts at 0, so the first tracer fires on the first frame. Adding the
        // delay keeps the rhythm when a frame overshoots; with a delay of 0.1 and a count of 3,
        // tracers fire at about 0, 0.1 and 0.2 s.
        if (m_tracerTimer < 0 && m_tracersLeft > 0)
        {
            m_tracersLeft--;
            m_tracerTimer += m_tracerDelay;
            var tracerInstance = GameObject.Instantiate(m_tracerPrefab);

            if (tracerInstance != null)
            {
                var root = PhotoModeAR_DemoSequence.Instance.GetSpawnablesRoot();
                if (root != null)
                {
                    // Parented first, then given this effect's world position and rotation.
                    tracerInstance.transform.SetParent(root, false);
                    tracerInstance.transform.position = transform.position;
                    tracerInstance.transform.rotation = transform.rotation;
                }
                // The sound follows the tracer's transform.
                PTAudio.GetInstance().Play(m_tracerAudioID, Vector3.zero, 1f, false, tracerInstance.transform, false);
            }
        }

		// A zero velocity never moves. Once the fixed distance is passed, movement stops for good.
		if (m_velocity.magnitude > 0 && !m_fixedDistancePassed)
        {
			// TransformVector applies this object's rotation and scale to the local velocity.
			var velocity = transform.TransformVector(m_velocity) * Time.deltaTime;

			var newPos = transform.position + velocity;
            // Distance uses the unscaled local speed, so object scale changes the visible travel
            // but not the stopping point. With velocity (0,0,5) and m_fixedDistance 2, it stops
            // after about 0.4 s.
            m_distanceTravelled += (m_velocity * Time.deltaTime).magnitude;
			transform.position = newPos;

            // A m_fixedDistance of 0 or less never stops the effect early.
            if (m_fixedDistance > 0 && m_distanceTravelled >= m_fixedDistance)
            {
                // Passed distance
                m_fixedDistancePassed = true;

                // Disable particles emission
                var particleSystems = GetComponentsInChildren<ParticleSystem>();

                foreach (var system in particleSystems)
                {
                    var emission = system.emission;
                    emission.enabled = false;
                }

                // Disable Mesh renderers
                var meshRenders = GetComponentsInChildren<MeshRenderer>();

                foreach (var render in meshRenders)
                {
                    render.enabled = false;
                }

                // Add impact at this location
                if (m_fixedDistanceImpactPrefab != null)
                {
                    var instance = GameObject.Instantiate(m_fixedDistanceImpactPrefab);
                    {
                        if (instance != null)
                        {
                            instance.transform.SetParent(PhotoModeAR_DemoSequence.Instance.GetSpawnablesRoot(), false);
                            instance.transform.position = transform.position;
                        }
                    }
                }
            }
        }
    }
}
