/*
 * Runs a pooled drop pod through a per-frame state machine. It falls onto its landing spot, then
 * lands with a camera shake, sound, decal and impact particles. It waits OpeningDelay, opens its
 * door and releases units, then may lift off and despawn. Units come from the
 * BehaviourHandlerSpawnUnits component when the spawner's first waypoint holds SpawnUnits
 * commands, and otherwise from the pod's own Spawners. After every state tick,
 * CheckIfUnitsCanJumpOut waits for the door animation to end, frees the units and arms the
 * take-off countdown taken from a Pause command. OnKilled turns the pod into an explosion, and the
 * Dead state later returns it to the pool.
 */
using UnityEngine;
using Math = System.Math;
using System;

public class AttackableOldDropPod : AttackableObject
{
    public GameObject             RenderableRoot;
    
    public GameObject             ExplosionPrefab;
    public ParticleSystem[]       ImpactParticles;
    public float                  FallTime                   = 2.0f;
    public float                  FallHeight                 = 250.0f;
    public Spawner[]              Spawners;
    public float                  OpeningDelay               = 1.5f;
    
    public Collider               m_Collider;

    public string m_LandAudioID;
    public string m_LiftOffAudioID;

    
    /// <summary>
    /// Each child of this transform is read as a ParticleSystem by the exhaust methods; an Animator
    /// on this transform, if present, receives the Increase and Decrease triggers.
    /// </summary>
    public Transform              m_ExaustsParent;
    /// <summary>
    /// Sampled with the seconds elapsed since the door finished rewinding during take-off; the
    /// result scales a climb of 30 units per second, and a sevenfold upward push on the explosion
    /// debris if the pod is killed mid-climb.
    /// </summary>
    public AnimationCurve         LiftOffSpeed;
    /// <summary>
    /// Name of the door clip; PlayDoorAnim and PlayDoorAnimReverse index RenderableRoot's Animation
    /// with it, so it must match a clip there.
    /// </summary>
    public string                 OpenAnimationName          = string.Empty;

    private EState                m_eState;
    /// <summary>
    /// Normalised fall progress, 1 at the top and 0 at landing; it scales FallHeight to give the
    /// root's height above the landing spot.
    /// </summary>
    private float                 m_fFallTimer;
    private float                 m_fFallRate;
    private Vector3               m_vLandingPos;
    private bool                  m_bLandingPosStored;
    private float                 m_fSpawnDelay;
    /// <summary>
    /// Seconds from Init after which a dead pod may go back to the pool; the countdown runs in
    /// every state, not only after death.
    /// </summary>
    private const float           k_fTimeBeforeFullDespawn   = 10.0f;
    private Animation             m_Animation;
    private float                 m_fAllowedToDespawnTimer;
    /// <summary>
    /// Set only by the forward door play, so CheckIfUnitsCanJumpOut reacts to the door opening and
    /// not to the reverse play at take-off.
    /// </summary>
    private bool                  m_bDoorAnimIsPlaying;
    private bool                  m_bIsPlayingExaustParticles;
    /// <summary>
    /// Gates the Idle take-off countdown; it becomes true once the opened door has released the
    /// units.
    /// </summary>
    private bool                  m_bUnitsHaveBeenSpawnedAndMovedOut;
    /// <summary>
    /// Seconds to wait in Idle before take-off, taken from a Pause waypoint command; -1 means no
    /// take-off is scheduled.
    /// </summary>
    private float                 m_fDelayBeforeTakeOff;
    private const float           c_fTimeToRewindDoorAnim         = 2.0f;
    /// <summary>
    /// Counts down the door rewind before the pod moves; once negative, its absolute value is the
    /// time spent climbing.
    /// </summary>
    private float                 m_fDoorRewindAnimBeforeTakeOffDelay;
    private const int             c_fExaustWeakParticleCount      = 12;
    private const float           c_fExaustWeakParticleRate       = 8.0f;
    private const float           c_fExaustWeakParticleStartSpeed = 1.146f;
    private const int             c_fExaustStrongParticleCount    = 300;
    private const float           c_fExaustStrongParticleRate     = 300.0f;
    private const float           c_fExaustStrongParticleStartSpeed = 3.0f;
    private const int             c_ExaustParticleChangeSpeed     = 5;

    private enum EParticleMaxCountState
    {
        Unchanged,
        Increase,
        Decrease,
    };

    private Animator              m_exaustParticleAnimator;

    private enum EState
    {
        Falling,
        SpawnDelay,
        Spawning,
        Idle,
        Dead,
        TakeOff,
    }

    /// <summary>
    /// Puts the pod back into its falling start state for a new life: full fall height, closed
    /// door, visible root, enabled collider, reset spawners, a fresh despawn countdown and exhausts
    /// off.
    /// </summary>
    protected override void Init(bool forceReinitMaterials = false)
    {
        base.Init(false);

        m_Animation     = RenderableRoot.GetComponent<Animation>();
        m_eState        = EState.Falling;
        m_fFallTimer    = 1.0f;
        // Example: FallTime 2 gives a rate of 0.5 per second, so after 0.5 s the timer is 0.75
        // and, with FallHeight 250, the root sits 187.5 above the landing spot; it lands after 2
        // s.
        m_fFallRate     = 1.0f / FallTime;
        // The authored local position of RenderableRoot is taken once as the landing spot, and the
        // root is put back there for each life. The fall only offsets its y.
        if( !m_bLandingPosStored )
        {
            m_vLandingPos        = RenderableRoot.transform.localPosition;
            m_bLandingPosStored  = true;
        }
        RenderableRoot.transform.localPosition = m_vLandingPos;
		  
        // The door clip is rewound and the root reactivated because an earlier life may have
        // played the door and had the root hidden by OnKilled.
        this.ResetDoorAnim();
        this.RenderableRoot.SetActive( true );        
        this.m_Collider.enabled = true;
        if( this.Spawners != null )
        {
            for( int iSpawnerCount = 0; iSpawnerCount < this.Spawners.Length; ++iSpawnerCount )
            {
                this.Spawners[ iSpawnerCount ].ResetSpawning();
            }
        }        

        this.m_fAllowedToDespawnTimer = k_fTimeBeforeFullDespawn;

        if( this.m_ExaustsParent != null )
        {
            // The animator is fetched only when an exhaust parent exists.
            this.m_exaustParticleAnimator = this.m_ExaustsParent.GetComponent<Animator>();
        }
        this.SwitchExausts( false );
    }

    /// <summary>
    /// Stops the exhausts and reactivates the root that OnKilled hid, so a reused instance is
    /// visible again.
    /// </summary>
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        SwitchExausts( false );
        RenderableRoot.SetActive( true );
    }

    public override void OnSpawn(Spawner sp)
    {
        base.OnSpawn(sp);

        // The landing spot is re-read from the root's current local position, replacing the value
        // kept by Init.
        this.m_vLandingPos   = RenderableRoot.transform.localPosition;
		
		// One state tick runs straight away, so while Falling the root is placed at its raised
		// height within the spawn call itself.
		Update();
        
        // Only Pause commands on the spawner's first waypoint set the take-off delay. With
        // several, the last one wins; with none, the -1 sentinel keeps the pod from leaving.
        m_fDelayBeforeTakeOff = -1.0f;
        foreach( WaypointCommand wayPointCommand in sp.GetWayPoint(0).lWaypointCommand )        
        {
            if( wayPointCommand.eWaypointCommand == EWPCommand.Pause )
            {
                m_fDelayBeforeTakeOff = wayPointCommand.fCommandParam;
            }
        }            
        
        BehaviourHandlerSpawnUnits spawnUnitsScript = GetComponent<BehaviourHandlerSpawnUnits>();
        if (spawnUnitsScript.GetType().IsSubclassOf(typeof( BehaviourHandlerSpawnUnits ) ) || spawnUnitsScript.GetType() == typeof( BehaviourHandlerSpawnUnits ) )
        {
            spawnUnitsScript.OnSpawned( this.m_Spawner );
        }
        // Exhausts start strong in local simulation space, so the plume moves with the pod as it
        // falls.
        this.SetExaustsForceStrong( ParticleSystemSimulationSpace.Local );
        m_bUnitsHaveBeenSpawnedAndMovedOut = false;
    }

    private void Update()
    {
        float fDelta = Time.deltaTime;
        this.m_fAllowedToDespawnTimer -= fDelta;
        switch( this.m_eState )
        {
            case EState.Falling:
            {
                // Max keeps the timer from going below zero, so the landing branch fires with the
                // root exactly on the landing spot.
                this.m_fFallTimer = Mathf.Max( 0.0f, this.m_fFallTimer - fDelta * this.m_fFallRate );
                Vector3 v3NewPos = this.m_vLandingPos;
                v3NewPos.y += this.m_fFallTimer * this.FallHeight;
                this.RenderableRoot.transform.localPosition = v3NewPos;
                // The flag makes this a single start of the exhausts during the fall rather than a
                // restart every frame.
                if( !m_bIsPlayingExaustParticles )
                {
                    SwitchExausts( true );
                }

                if( this.m_fFallTimer <= 0.0f )
                {
                    this.m_eState = EState.SpawnDelay;
                    this.m_fSpawnDelay = this.OpeningDelay;

					Game.GetInstance().GetCameraManager().TriggerSmallShake();
                    PTAudio.GetInstance().Play(m_LandAudioID, this.transform.position);

                    Vector3 vDecalPos = this.transform.position;
                    vDecalPos.y += 1;
                    DecalManager.SpawnDecal( "DropPodScorchMark", vDecalPos, Vector3.up, 3.0f );
                    for( int imparticle = 0; imparticle < ImpactParticles.Length; ++imparticle )
                    {
                        ImpactParticles[ imparticle ].Play();
                    }
                    // After touchdown, the exhausts drop to a 12-particle cap and simulate in
                    // world space, so emitted smoke stays where it is instead of following the
                    // pod.
                    SetExaustsForceWeak( ParticleSystemSimulationSpace.World );
                }
            }
            break;

            case EState.SpawnDelay:
            {
                // The guard stops the countdown at its first non-positive value; the door opens on
                // that frame, so an OpeningDelay of 0 opens on the tick after landing.
                if (this.m_fSpawnDelay > 0.0f)
                  this.m_fSpawnDelay -= fDelta;

                if( this.m_fSpawnDelay <= 0.0f )
                {
                    SwitchExausts( false );
                    

                    // When the first waypoint carries SpawnUnits commands, each one is handed to
                    // the handler and the pod goes straight to Idle, skipping its own Spawners.
                    BehaviourHandlerSpawnUnits spawnUnitsScript = GetComponent<BehaviourHandlerSpawnUnits>();
                    if (spawnUnitsScript != null && m_Spawner != null)
                    {
                        SpawnerWaypoint waypoint = m_Spawner.GetWayPoint(0);
                        if (waypoint.lWaypointCommand != null && waypoint.lWaypointCommand.Count > 0)
                        {
                            foreach (var command in waypoint.lWaypointCommand)
                            {
                                if (command.eWaypointCommand == EWPCommand.SpawnUnits)
                                {
                                    spawnUnitsScript.ProcessCommand(command);
                                    this.m_eState = EState.Idle;
                                }
                            }
                        }
                    }
                
                    // The door opens whichever path supplies the units; CheckIfUnitsCanJumpOut
                    // watches for the end of this clip.
                    this.PlayDoorAnim();
                
                    if( this.m_eState != EState.Idle )
                    {
                        this.m_eState = EState.Spawning;
                    }
                }
            } 
            break;
        
            case EState.Spawning:
            {
                // A spawner in Start is begun and, if that puts it in Spawning, processed in the
                // same frame. The pod stays here while any spawner reports Spawning and goes Idle
                // once none do.
                bool bIsAnySpawning = false;
                for( int iSpawnerCount = 0; iSpawnerCount < this.Spawners.Length; ++iSpawnerCount )
                {
                    if( this.Spawners[ iSpawnerCount ].GetState() == ESpawnerState.Start )
                    {
                        this.Spawners[ iSpawnerCount ].BeginSpawning();
                    }

                    if( this.Spawners[ iSpawnerCount ].GetState() == ESpawnerState.Spawning )
                    {
                        this.Spawners[ iSpawnerCount ].ProcessSpawning();
                        bIsAnySpawning = true;
                    }
                }
            
                if( !bIsAnySpawning )
                {
                    this.m_eState = EState.Idle;
                }
            }
            break;

            case EState.Idle:
            {
                // Take-off needs both a scheduled delay and the units having left. Example: a
                // Pause of 3 counts down only after the door finishes opening; on the frame it
                // drops below zero, the door plays in reverse and the rewind and booster timers
                // start.
                if( m_fDelayBeforeTakeOff > -1.0f && m_bUnitsHaveBeenSpawnedAndMovedOut)
                {
                    m_fDelayBeforeTakeOff -= fDelta;
                    if( m_fDelayBeforeTakeOff < 0.0f )
                    {
                        m_eState = EState.TakeOff;
                        m_fDoorRewindAnimBeforeTakeOffDelay = c_fTimeToRewindDoorAnim;
                        PlayDoorAnimReverse();
                        m_fDelayBeforeTakeOff = -1.0f;
                        m_fDelayBeforeActivatingBoosters = c_fDelayBeforeActivatingBoosters;
                    }
                }
            }
            break;

            case EState.Dead:
            {
                // The timer has counted down since Init, so a pod killed more than 10 s into its
                // life returns to the pool on its first Dead tick, while one killed earlier waits
                // out the remainder.
                if (this.m_fAllowedToDespawnTimer < 0.0f)
                {
                    PTPoolManager.ReturnToPool(this.gameObject);
                }
            }
            break;
            
            case EState.TakeOff:
            {
                Update_TakeOff();
            }
            break;
        }

        // Runs after every state, Dead included, but acts only once the forward door clip has
        // stopped.
        CheckIfUnitsCanJumpOut();
    }

    private float   m_fDelayBeforeActivatingBoosters;
    /// <summary>
    /// Time from take-off start until the exhausts fire; at 1.5 s it ends before the 2 s door
    /// rewind, so the boosters light before the pod starts to climb.
    /// </summary>
    private const float   c_fDelayBeforeActivatingBoosters = 1.5f;
    /// <summary>
    /// Both timers start when take-off begins. Example: 2.5 s in, the rewind timer is -0.5,
    /// LiftOffSpeed is sampled at 0.5, and the pod rises 30 times that value per second; it
    /// despawns once its world height passes FallHeight.
    /// </summary>
    private void Update_TakeOff()
    {
        m_fDoorRewindAnimBeforeTakeOffDelay -= Time.deltaTime;
        m_fDelayBeforeActivatingBoosters -= Time.deltaTime;

        if( m_fDoorRewindAnimBeforeTakeOffDelay < 0.0f)
        {
            float fBoostSpeed = LiftOffSpeed.Evaluate( Mathf.Abs( m_fDoorRewindAnimBeforeTakeOffDelay ) );
            this.transform.Translate( Vector3.up * 30.0f * fBoostSpeed * Time.deltaTime );
            if (this.transform.position.y > FallHeight)
            {
                DespawnNow();
            }	     
        }

        // m_bIsPlayingExaustParticles limits this to one ignition: the exhausts restart strong in
        // world space and the lift-off sound plays once.
        if( this.m_fDelayBeforeActivatingBoosters < 0.0f && !m_bIsPlayingExaustParticles )
        {
            SwitchExausts( true );
            SetExaustsForceStrong( ParticleSystemSimulationSpace.World );
            PTAudio.GetInstance().Play( m_LiftOffAudioID, this.transform.position );
        }        
    
    }
    
    /// <summary>
    /// Fires once per door opening. It needs the forward clip flagged, the Animation stopped and
    /// the pod not taking off. It then lets spawned units move, clears the door flag and enables
    /// the Idle take-off countdown.
    /// </summary>
    private void CheckIfUnitsCanJumpOut()
    {
        if( m_Animation.isPlaying == false && m_bDoorAnimIsPlaying && m_eState != EState.TakeOff )
        {
            BehaviourHandlerSpawnUnits spawnUnitsScript = GetComponent<BehaviourHandlerSpawnUnits>();
            spawnUnitsScript.AllowSpawnedUnitsToMove();

            m_bDoorAnimIsPlaying = false;
            m_bUnitsHaveBeenSpawnedAndMovedOut = true;
        }        
    }

    private void ResetDoorAnim()
    {
        this.m_Animation.Rewind();
        m_bDoorAnimIsPlaying = false;
    }

    /// <summary>
    /// Forces the clip to start from its first frame at normal speed, then flags the door so
    /// CheckIfUnitsCanJumpOut can detect its end.
    /// </summary>
    private void PlayDoorAnim()
    {        
        m_Animation[ OpenAnimationName ].speed = 1.0f;
        m_Animation[ OpenAnimationName ].time = 0.0f;
        this.m_Animation.Play();
        m_bDoorAnimIsPlaying = true;
    }

    /// <summary>
    /// Plays the same clip backwards from its end to close the door; the door flag is left
    /// untouched, so closing does not release units again.
    /// </summary>
    private void PlayDoorAnimReverse()
    {
        m_Animation[ OpenAnimationName ].speed = -1.0f;
        m_Animation[ OpenAnimationName ].time = m_Animation[ OpenAnimationName ].length;
        this.m_Animation.Play();
    }
    
    /// <summary>
    /// Kills every unit the handler spawned. If spawning has not started yet, it also reports five
    /// kills of a newly built AttackableObject to score, quests, analytics and objectives, with the
    /// score ID chosen by the pod's faction and the unit ID from the handler's first spawner.
    /// </summary>
    public override void OnKilled( AttackInfo atk )
    {
        base.OnKilled( atk );
        BehaviourHandlerSpawnUnits spawnUnitsScript = this.GetComponent<BehaviourHandlerSpawnUnits>();        
        if( null != spawnUnitsScript )        
        {
            AttackType killType = AttackType.VehicleExplosion;
            AttackSource killSource = AttackSource.Environment;

            spawnUnitsScript.KillAllSpawnedUnits( killType, killSource);

            if (spawnUnitsScript.GetSpawningState() == ESpawnerState.Start)
            {
                for (int i = 0; i < 5; i++)
                {
                    string scoreDefID = Faction == FactionType.Chaos ? "ChaosMarine" : Faction == FactionType.DarkAngel ? "DarkAngelsMarine" : Faction == FactionType.Ork ? "OrkBoy" : string.Empty;

                    AttackableObject attackable = new AttackableObject();
                    attackable.ScoreDefID = scoreDefID;
                    attackable.UnitID = spawnUnitsScript.GetFirstSpawnerUnitID();

                    ScoreData.GetInstance().OnAttackableKilled( attackable, scoreDefID, k_fTimeBeforeFullDespawn );

                    GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, attackable, atk);
                    Analytics.GetCastedInstance().GetStatsTracker().OnAttackableKilled( atk, null );
                    ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableKilled, attackable, 0.0f);
                }
            }
        }

        Vector3 vAdditionalVelocity = Vector3.zero;

        // A pod killed while climbing gives its debris an upward velocity of seven times the
        // current lift-off curve value.
        if( m_eState == EState.TakeOff )
        {
            float fBoostSpeed = LiftOffSpeed.Evaluate( Mathf.Abs( m_fDoorRewindAnimBeforeTakeOffDelay ) );
            vAdditionalVelocity = new Vector3( 0.0f, fBoostSpeed * 7.0f, 0.0f );
        }

        // Dead stops spawning and movement; the pool return waits for the despawn timer in Update.
        this.m_eState = EState.Dead;

        this.m_Collider.enabled = false;

        // The explosion appears one unit above the pod and applies area damage centred on the pod
        // using m_iLevel.
        GameObject objEx = PTPoolManager.AllocExplosionDebisWithCustomAdditionalVelocityFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX, vAdditionalVelocity );
        objEx.transform.position = transform.position + new Vector3(0.0f, 1.0f, 0.0f);
		Game.GetInstance().GetCameraManager().TriggerSmallShake();
        ExplosionPooled exScript = objEx.GetComponent<ExplosionPooled>();
        if (null != exScript)
        {
            exScript.ApplyBlastAOE(base.transform.position, base.transform.position, m_iLevel );
        }

        this.RenderableRoot.SetActive( false );
        
		MarkForDespawn();
    }

    /// <summary>
    /// The flag is set before touching particles, so it records the requested state even without an
    /// exhaust parent. Switching on plays only children that are themselves active; switching off
    /// stops every child.
    /// </summary>
    private void SwitchExausts( bool value )
    {
        m_bIsPlayingExaustParticles = value;
        if( null != m_ExaustsParent )
        {
            foreach (Transform t in m_ExaustsParent)
            {
                if (value && t.gameObject.activeSelf )
                {
                    t.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    t.GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }

    /// <summary>
    /// Fires the Increase trigger, then stops each exhaust, raises its particle cap to 300, sets
    /// the given simulation space and plays it again.
    /// </summary>
    private void SetExaustsForceStrong( ParticleSystemSimulationSpace space )
    {
        if( m_exaustParticleAnimator != null )
        {
            m_exaustParticleAnimator.SetTrigger( "Increase" );
        }
        

        if ( null != m_ExaustsParent )
        {

            foreach ( Transform t in m_ExaustsParent )
            {
                ParticleSystem ps = t.GetComponent<ParticleSystem>();
                ps.Stop();

                ParticleSystem.MainModule psMain = ps.main;

                psMain.maxParticles = c_fExaustStrongParticleCount;
                psMain.simulationSpace = space;
                ps.Play();
            }
        }
    }

    /// <summary>
    /// Counterpart of the strong setup: fires Decrease, lowers each cap to 12 and sets the space
    /// without stopping or replaying, so running exhausts keep emitting.
    /// </summary>
    private void SetExaustsForceWeak( ParticleSystemSimulationSpace space )
    {
        if (m_exaustParticleAnimator != null)
        {
            m_exaustParticleAnimator.SetTrigger("Decrease");
        }
        
        if (null != m_ExaustsParent)
        {
            foreach (Transform t in m_ExaustsParent)
            {
                ParticleSystem ps = t.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule psMain = ps.main;
                psMain.maxParticles = c_fExaustWeakParticleCount;
                psMain.simulationSpace = space;
            }
        }
    }
}
