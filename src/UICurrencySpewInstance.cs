/*
 * Runs one pooled currency icon that flies from a source point to a destination after a start
 * delay. Init stores the endpoints, picks a random detour point near the source, a random speed
 * factor and a random rotation, and resets the icon to hidden. Update then feeds unscaled frame
 * time into Process each frame. Process first counts down the delay, then reveals the icon and
 * plays an optional sound. After that it moves the icon along a blended curve and fades it in and
 * out, and it returns the object to the pool once its scaled life runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICurrencySpewInstance : PTPoolable
{

	public enum SpawnSound
	{
		None,
		Regular2D,
		Heavy3D,
	}

	private const string AUDIO_BANK_PREFIX = "UI_";

	public UnityEngine.UI.Image m_Image;

	/// <summary>
	/// The path endpoints are stored exactly as passed in and written to localPosition, so the
	/// caller must give them in the parent's local space.
	/// </summary>
	private Vector3 m_localSrc;
	private Vector3 m_localDst;
	private Vector3 m_localMid;

	private float m_lifeOriginal;
	private float m_lifeRemaining;
	/// <summary>
	/// Multiplier on how fast life drains, drawn from [1, 2) in Init, so the real flight time is
	/// life / rate seconds; for example, life 1 with rate 2 lasts 0.5 s.
	/// </summary>
	private float m_rate;

	/// <summary>
	/// While this is zero or more, the icon is still waiting; the first step that takes it below
	/// zero starts the flight, which then never waits again.
	/// </summary>
	private float m_delay;

	private ECurrencyType m_currecyType;

	private SpawnSound m_spawnSoundMode = SpawnSound.None;

	private AudioSource m_audioSrc;
	
	private float m_audioPitch = 1f;

	public void Init(Vector3 worldSrc, Vector3 worldDst, ECurrencyType type, float delay, float life, SpawnSound spawnSound, float audioPitch)
	{

		m_localSrc = worldSrc;
		m_localDst = worldDst;

		// The detour point sits on a random circle of radius 37.5 to 150 units around the source,
		// in the XY plane only.
		float randomRadius = UnityEngine.Random.Range(.25f, 1f) * 150f;
		float randomRadians = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
		Vector3 midOffset = Vector3.zero;
		midOffset.x = (Mathf.Sin(randomRadians) * randomRadius);
		midOffset.y = (Mathf.Cos(randomRadians) * randomRadius);

		m_localMid = worldSrc + midOffset;

		m_delay = delay;
		// The floor of 0.01 keeps the later m_lifeRemaining / m_lifeOriginal division from
		// dividing by zero when life is zero or negative.
		m_lifeOriginal = Mathf.Max(0.01f, life);
		m_lifeRemaining = m_lifeOriginal;
		m_rate = UnityEngine.Random.Range(1f, 2f);

		m_Image.sprite = UIIcons.GetInstance().GetCurrencyIcon(type);
		m_Image.enabled = false;

		m_spawnSoundMode = spawnSound;
		m_currecyType = type;
		
		m_audioPitch = audioPitch;

		// Placeholder position, held while the image is disabled during the delay; the first
		// flight step overwrites it with a point on the path.
		transform.localPosition = new Vector3(-100f, -100f, 0f);

		transform.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));

		// A zero step changes no timer, so a delay of exactly 0 only reveals the icon on the first
		// Update with a positive frame time.
		Process(0f);

	}

	void Update()
	{

		// Unscaled frame time, so the spew keeps moving while game time is paused or slowed.
		float dT = RealTime.deltaTime;

		Process(dT);


	}

	private void Process(float timeStep)
	{

		if (m_delay >= 0f)
		{

			m_delay -= timeStep;
			// This check is true on exactly one step, so the reveal and the sound happen once per
			// Init.
			if (m_delay < 0f)
			{
				m_Image.enabled = true;

				string bank = string.Empty;
				switch (m_spawnSoundMode)
				{
					// Plays a currency-specific bank attached to this transform and applies the
					// requested pitch, if a source came back. Heavy3D instead plays one shared
					// finish bank through Play2D, and None plays nothing.
					case SpawnSound.Regular2D:								
						bank = AUDIO_BANK_PREFIX + "Spew_" + m_currecyType.ToString();
						
						m_audioSrc = PTAudio.GetInstance().Play(bank, Vector3.zero, 1f, false, transform, true);
						if (null != m_audioSrc)
						{
							m_audioSrc.pitch = m_audioPitch;
						}
						
						break;
						
					case SpawnSound.Heavy3D:
						
						bank = AUDIO_BANK_PREFIX + "Spew_Finish";
						
						PTAudio.GetInstance().Play2D(bank, 1f);
						
						break;
				}
			}

		}
		else
		{

			// Life drains at timeStep * m_rate, so thresholdOut below falls from 1 to 0 over the
			// flight.
			m_lifeRemaining -= timeStep * m_rate;
			if (m_lifeRemaining <= 0f)
			{
				PTPoolManager.ReturnToPool(gameObject);
			}
			else
			{

				float thresholdOut = ((m_lifeRemaining / m_lifeOriginal));
				float thresholdIn = Mathf.Clamp01((1f - thresholdOut));

				// First part of the path is noise
				float tNoise = PTMath.EaseIn(Mathf.Clamp01((thresholdIn * 2f)));

				// Second part is smoothly target
				float tTarg = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((thresholdIn - 0.35f) * 1.55f));

				// Nested lerp: first source toward detour, then that point toward the destination.
				// The second weight dominates late, so the icon lands exactly on m_localDst.
				Vector3 pos = Vector3.Lerp(m_localSrc, m_localMid, tNoise);
				pos = Vector3.Lerp(pos, m_localDst, tTarg);

				transform.localPosition = pos;

				float fadeAmount = 1f;

				// The fade ramps over the last 10% and the first 10% of life. At thresholdOut 0.05
				// the alpha is 0.5, and at 0.95 it is also (1 − 0.95) / 0.1 = 0.5.
				if (thresholdOut < 0.1f)
				{
					fadeAmount = (thresholdOut / 0.1f);
				}

				if (thresholdOut > 0.9f)
				{
					fadeAmount = (1f - thresholdOut) / 0.1f;
				}

				if (null != m_Image)
				{
					Color c = m_Image.color;
					c.a = fadeAmount;
					m_Image.color = c;
				}
			}

		}

	}


}
