// Stands in for the Unity engine: ParticleSystem, a holder of the play state and settings; no particles are made.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool m_IsPlaying;
		private bool m_PlayOnAwake = true;
		private bool m_EmissionEnabled = true;
		private int m_MaxParticles = 1000;
		private ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
		private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

		public bool isPlaying { get { return m_IsPlaying; } }

		/// <summary>No particles are ever alive here.</summary>
		public int particleCount { get { return 0; } }

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play() { m_IsPlaying = true; }
		public void Stop() { m_IsPlaying = false; }
		public void Clear() { }
		public void Simulate(float t, bool withChildren, bool restart) { }

		/// <summary>Alive while playing (there are no particles left over after a stop).</summary>
		public bool IsAlive() { return m_IsPlaying; }

		/// <summary>The system's main settings; a view on the system, as in Unity.</summary>
		public struct MainModule
		{
			private readonly ParticleSystem m_ParticleSystem;

			internal MainModule(ParticleSystem particleSystem)
			{
				m_ParticleSystem = particleSystem;
			}

			public bool playOnAwake
			{
				get { return m_ParticleSystem.m_PlayOnAwake; }
				set { m_ParticleSystem.m_PlayOnAwake = value; }
			}

			public int maxParticles
			{
				get { return m_ParticleSystem.m_MaxParticles; }
				set { m_ParticleSystem.m_MaxParticles = value; }
			}

			public ParticleSystemSimulationSpace simulationSpace
			{
				get { return m_ParticleSystem.m_SimulationSpace; }
				set { m_ParticleSystem.m_SimulationSpace = value; }
			}

			public MinMaxGradient startColor
			{
				get { return m_ParticleSystem.m_StartColor; }
				set { m_ParticleSystem.m_StartColor = value; }
			}
		}

		/// <summary>The system's emission settings; a view on the system, as in Unity.</summary>
		public struct EmissionModule
		{
			private readonly ParticleSystem m_ParticleSystem;

			internal EmissionModule(ParticleSystem particleSystem)
			{
				m_ParticleSystem = particleSystem;
			}

			public bool enabled
			{
				get { return m_ParticleSystem.m_EmissionEnabled; }
				set { m_ParticleSystem.m_EmissionEnabled = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return m_ParticleSystem.m_RateOverTime; }
				set { m_ParticleSystem.m_RateOverTime = value; }
			}
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = constant;
				constantMax = constant;
			}

			public ParticleSystemCurveMode mode { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public Color color { get; set; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
	}
}
