/*
 * Turns a piece of scenery into breakable chunks when it is first attacked. Start records each
 * child chunk's pose and shows the whole mesh. The first OnAttacked call swaps in the chunks, and
 * each hit then breaks off the chunks it reaches. Update counts down each loose chunk's lifetime,
 * dissolves and hides it, and stops once no loose or fixed chunk is on screen. DoAutomatedSetup
 * prepares colliders and bodies ahead of play.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

/// <summary>
/// Holds the pose, renderer and colliders of one chunk, plus its state flags. It plays an impact
/// sound on its first three collisions.
/// </summary>
class SceneryChunk : MonoBehaviour
{
	public Vector3 m_intialPos;
	public Vector3 m_intialScale;
	public Quaternion m_intialRot;
	public GameObject m_obj;
	public Renderer m_renderer;
	public MaterialPropertyBlock m_mtlPropertyBlock;
	public BoxCollider m_physicsCollider;
	public MeshCollider m_bulletCollider;
	public bool m_indestructible;
	public bool m_detached;
	public bool m_destroyed;
	public float m_timeToLive;

	public string m_collisionAudioID = null;
	/// <summary>
	/// Counts collisions, so that only the first three play a sound.
	/// </summary>
	int m_colCount = 0;
	/// <summary>
	/// Relative speed of the first collision, which later sounds are scaled against.
	/// </summary>
	float m_firstMagnitude = 0;

	void OnCollisionEnter(Collision col)
	{
		if(m_colCount == 0)
		{
			m_firstMagnitude = col.relativeVelocity.magnitude;
		}
		// Relative to the first hit: a first collision at 5 m/s and a second at 2.5 m/s give 1 and
		// then 0.5, which is passed as the sound's level.
		float magnitude = col.relativeVelocity.magnitude / m_firstMagnitude;
		if(m_colCount < 3 && m_collisionAudioID != null && m_physicsCollider != null)
		{
			// The sound follows the physics collider's transform.
			PTAudio.GetInstance().Play( m_collisionAudioID, Vector3.zero, magnitude, false, m_physicsCollider.transform, false );
		}
		m_colCount++;
	}
}

public class AttackableSemiDestructibleScenery : AttackableObject
{
	public GameObject m_fullMesh;
	public Transform m_chunksParent;
	public GameObject[] m_indestructibleChunks;
	public GameObject m_chunkExplosionPrefab;
	public string m_impactAudioID;

	public bool m_usePhysics = true;
	public bool m_dissolveChunks = true;
	public float m_chunkTimeToLive = 2.5f;


	private List<SceneryChunk> m_chunkList = new List<SceneryChunk>();

	private bool m_chunked = false;
	private bool m_finished = false;
	private int m_dissolveAmountPropertyId;


	protected override void Start()
	{
		base.Start();

		// The swap in SetChunked( false ) relies on FindChunks having filled the list.
		m_fullMesh.GetComponent<Renderer>().lightProbeUsage = LightProbeUsage.BlendProbes;

		m_dissolveAmountPropertyId = Shader.PropertyToID("_DissolveAmount");

		FindChunks();
		SetChunked( false );
		
		if(m_chunkExplosionPrefab != null)
		{
			// Keeps two explosion effects in the pool so that breaking chunks can draw on them.
			PTPoolManager.InitPool( m_chunkExplosionPrefab, 2 );
		}
	}

	/// <summary>
	/// Takes each direct child of the chunk parent as a chunk and adds a SceneryChunk where one is
	/// missing. It stores the child's local pose so InitChunks can restore it. Any child listed in
	/// m_indestructibleChunks is flagged so it is never broken off.
	/// </summary>
	private void FindChunks()
	{
		m_chunkList.Clear();
		for(int i = 0; i < m_chunksParent.childCount; ++i)
		{
			Transform childObj = m_chunksParent.GetChild(i);
			
			SceneryChunk chunk = childObj.gameObject.GetComponent<SceneryChunk>();
			if(chunk == null)
			{
				chunk = childObj.gameObject.AddComponent<SceneryChunk>();
			}
			
			chunk.m_obj 				= childObj.gameObject;
			chunk.m_intialPos 	= childObj.transform.localPosition;
			chunk.m_intialScale 	= childObj.transform.localScale;
			chunk.m_intialRot 	= childObj.transform.localRotation;
			chunk.m_indestructible	 = false;
			chunk.m_physicsCollider = childObj.GetComponent<BoxCollider>();				// sometimes box colliders will sink into the floor
			chunk.m_bulletCollider = childObj.GetComponent<MeshCollider>();				// bullets need more chance to hit
			chunk.m_renderer 		= childObj.GetComponent<Renderer>();
			chunk.m_collisionAudioID = m_impactAudioID;

			if(childObj.GetComponent<Rigidbody>() != null)
			{
				childObj.GetComponent<Rigidbody>().interpolation = PerformanceManager.GetPhysicsInterpolationMode();
			}

			if(chunk.m_renderer != null)
			{
				// Each chunk gets its own property block, so dissolving one chunk leaves the
				// others unchanged.
				chunk.m_mtlPropertyBlock = new MaterialPropertyBlock();
				chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
			}

			// check to see if the chunk is set to be indestructible
			for(int j = 0; j < m_indestructibleChunks.Length; ++j)
			{
				if(m_indestructibleChunks[j] == chunk.m_obj)
				{
					chunk.m_indestructible = true;
				}
			}

			m_chunkList.Add( chunk );
		}
	}

	/// <summary>
	/// True shows the chunks in place of the whole mesh; false first resets every chunk, then shows
	/// the whole mesh again.
	/// </summary>
	public void SetChunked( bool chunked )
	{
		if( chunked )
		{
			m_chunksParent.gameObject.SetActive( true );
			m_fullMesh.SetActive( false );
			m_chunked = true;
		}
		else
		{
			InitChunks();
			m_fullMesh.SetActive( true );
			m_chunksParent.gameObject.SetActive( false );
			
			m_chunked = false;
		}
	}

	/// <summary>
	/// Puts each chunk back under the chunk parent, restores its pose, and clears its flags and
	/// dissolve value. It also picks a new lifetime. It relies on each chunk's renderer and
	/// property block, which FindChunks sets.
	/// </summary>
	private void InitChunks()
	{
		m_chunked = false;
		m_finished = false;

		for(int i = 0; i < m_chunkList.Count; ++i)
		{
			SceneryChunk mesh = m_chunkList[i];
			mesh.m_obj.GetComponent<Renderer>().lightProbeUsage = LightProbeUsage.BlendProbes;
			mesh.m_obj.GetComponent<Renderer>().probeAnchor = m_fullMesh.transform;
			mesh.m_obj.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
			mesh.m_obj.GetComponent<Renderer>().receiveShadows = false;
			mesh.m_obj.SetActive(true);
			mesh.m_obj.transform.SetParent( m_chunksParent, false );
			mesh.m_obj.transform.localPosition = m_chunkList[i].m_intialPos;
			mesh.m_obj.transform.localScale= m_chunkList[i].m_intialScale;
			mesh.m_obj.transform.localRotation = m_chunkList[i].m_intialRot;
			mesh.m_obj.layer = LayerHelper.GetSceneryLayer();
			
			mesh.m_destroyed = false;
			mesh.m_detached = false;
			// With the default 2.5 this gives 1.875 to 3.125 seconds.
			mesh.m_timeToLive = m_chunkTimeToLive * Random.Range( 0.75f, 1.25f );

			mesh.m_mtlPropertyBlock.SetFloat( m_dissolveAmountPropertyId, 0.0f );
			mesh.m_renderer.SetPropertyBlock( mesh.m_mtlPropertyBlock );

			// Intact chunks respond only to bullets through the mesh collider. The box collider is
			// turned on once a chunk breaks off.
			if(mesh.m_physicsCollider != null)
			{
				mesh.m_physicsCollider.enabled = false;
			}
			if(mesh.m_bulletCollider != null)
			{
				mesh.m_bulletCollider.enabled = true;
			}
		}
	}

	/// <summary>
	/// Indestructible chunks stay visible, because they fill in for the whole mesh once the chunks
	/// are shown.
	/// </summary>
	private void HideAllChunks()
	{
		for(int i = 0; i < m_chunkList.Count; ++i)
		{
			SceneryChunk mesh = m_chunkList[i];
			if(mesh.m_indestructible == false)
			{
				mesh.m_obj.SetActive(false);
			}
		}
	}

	// Sets up the full mesh and the chunks: layers, renderer settings,
	// a box collider for physics and a mesh collider for bullets on every chunk,
	// and a kinematic rigid body on every chunk when physics is used.
	public bool DoAutomatedSetup()
	{
		if(m_fullMesh == null || m_chunksParent == null)
		{
			return false;
		}

		AllowHealthBar = false;
		Faction		= FactionType.DestructibleObject;
		gameObject.layer = LayerHelper.GetSceneryLayer();
		m_fullMesh.layer = LayerHelper.GetSceneryLayer();
		m_chunksParent.gameObject.layer = LayerHelper.GetSceneryLayer();
		Renderer mainMeshRenderer = m_fullMesh.GetComponent<Renderer>();
		mainMeshRenderer.lightProbeUsage = LightProbeUsage.BlendProbes;
		mainMeshRenderer.probeAnchor = m_fullMesh.transform;
		mainMeshRenderer.shadowCastingMode = ShadowCastingMode.On;
		mainMeshRenderer.receiveShadows = false;

		FindChunks();
		for(int i = 0; i < m_chunkList.Count; ++i)
		{
			SceneryChunk mesh = m_chunkList[i];
			mesh.m_renderer.lightProbeUsage = LightProbeUsage.BlendProbes;
			mesh.m_renderer.probeAnchor = m_fullMesh.transform;
			mesh.m_renderer.shadowCastingMode = ShadowCastingMode.Off;
			mesh.m_renderer.receiveShadows = false;
			
			BoxCollider bc = mesh.m_obj.GetComponent<BoxCollider>();
			if(bc == null)
			{
				mesh.m_obj.AddComponent<BoxCollider>();
				bc = mesh.m_obj.GetComponent<BoxCollider>();
				// A newly added box shrinks to 65% of its fitted size.
				bc.size = bc.size*0.65f;
			}
			MeshCollider mc = mesh.m_obj.GetComponent<MeshCollider>();
			if(mc == null)
			{
				mesh.m_obj.AddComponent<MeshCollider>();
				mc = mesh.m_obj.GetComponent<MeshCollider>();
				MeshFilter mf = mesh.m_obj.GetComponent<MeshFilter>();
				// The bullet collider uses the chunk's own render mesh.
				mc.sharedMesh = mf.sharedMesh;
			}

			mesh.m_obj.layer = LayerHelper.GetSceneryLayer();

			if(m_usePhysics)
			{
				Rigidbody rb = mesh.m_obj.GetComponent<Rigidbody>();
				if(rb == null)
				{
					rb = mesh.m_obj.AddComponent<Rigidbody>();
				}
				// Chunks stay kinematic until DestroyChunk lets them fall.
				rb.isKinematic = true;
				rb.mass = 4;
				rb.drag = 0.025f;
				rb.angularDrag = 0.25f;
			}

			// Removes the SceneryChunk component from the chunk's object. Start's FindChunks adds
			// a fresh one at run time.
			GameObject.DestroyImmediate( mesh );
		}
		
		m_chunkList.Clear();
		
		m_fullMesh.gameObject.SetActive(true);
		m_chunksParent.gameObject.SetActive(false);

		return true;
	}

	public override void OnAttacked( AttackInfo atk )
	{
		if(m_chunked == false)
		{
			SetChunked( true );
		}

		// If a chunk's bullet collider was hit, only that chunk breaks off.
		if(atk.HitCollider != null && atk.HitCollider != m_fullMesh.GetComponent<Collider>())
		{
			for(int i = 0; i < m_chunkList.Count; ++i)
			{
				SceneryChunk chunk = m_chunkList[i];
				if(chunk.m_bulletCollider == atk.HitCollider && chunk.m_destroyed == false)
				{
					Vector3 impactDir = (atk.HitPos - atk.SourcePos).normalized;
					DestroyChunk( m_chunkList[i], impactDir, atk.HitPos ); 
				}
			}
		}
		else
		{
			RaycastHit hit = new RaycastHit();

			Vector3 impactDir = (atk.HitPos - atk.SourcePos).normalized;
			// Otherwise the ray starts one unit before the hit point and is cast 2 units along the
			// shot. Every chunk it crosses breaks off.
			Ray impactRay = new Ray( atk.HitPos-impactDir, impactDir );

			for(int i = 0; i < m_chunkList.Count; ++i)
			{
				SceneryChunk chunk = m_chunkList[i];
				if(chunk.m_destroyed == false && chunk.m_bulletCollider != null && chunk.m_bulletCollider.Raycast( impactRay, out hit, 2.0f ))
				{
					DestroyChunk( m_chunkList[i], impactDir, atk.HitPos );
				}
			}
		}
		// The attack is also passed on to the base handling, whether or not any chunk broke.
		OnAttacked_Internal( atk, atk.Blockable, false, false );
	}

	/// <summary>
	/// Breaks off a chunk unless it is already destroyed or is indestructible. A chunk without a
	/// Rigidbody is simply hidden. Otherwise it is thrown clear and marked detached, so Update can
	/// time it out. Both kinds spawn an explosion effect.
	/// </summary>
	private void DestroyChunk( SceneryChunk chunk, Vector3 impactDir, Vector3 hitPos )
	{
		if(chunk.m_destroyed == false && chunk.m_indestructible == false)
		{
			Rigidbody rb = chunk.m_obj.GetComponent<Rigidbody>();
			
			if(rb == null)
			{
				// chunk doesn't have a rigid body, so just hide it.
				chunk.m_destroyed = true;
				chunk.m_obj.SetActive(false);
			}
			else
			{
				// chunk should have a rigid body
				
				// setup colliders
				if(chunk.m_bulletCollider)
				{
					chunk.m_bulletCollider.enabled = false;
				}
				if(chunk.m_physicsCollider)
				{
					chunk.m_physicsCollider.enabled = true;
				}
				rb.isKinematic = false;
				
				// On the corpse layer the loose chunk no longer counts as scenery.
				chunk.m_obj.layer = LayerHelper.GetCorpseLayer();
				
				chunk.m_renderer.shadowCastingMode = ShadowCastingMode.On;
				
				impactDir.y = 0.0f;
				// The push is horizontal, pointing back against the shot, with a fixed lift. An
				// impact direction of (1, 0.5, 0) becomes (1, 0, 0), which gives a force of (-20,
				// 10, 0).
				Vector3 forceDir = -impactDir*20.0f;
				forceDir.y += 10.0f;
				rb.AddForceAtPosition(forceDir, rb.transform.position, ForceMode.Impulse );
				
				Vector3 angular = Vector3.zero;
				
				angular.x = Random.Range( -180.0f, 180.0f );
				angular.y = Random.Range( -180.0f, 180.0f );
				angular.z = Random.Range( -180.0f, 180.0f );
				// Each axis spins at a random rate between -180 and 180 radians per second.
				rb.angularVelocity = angular;
				
				chunk.m_detached = true;
				
				PTAudio.GetInstance().Play( m_impactAudioID, Vector3.zero, 1.0f, false, transform, false );
			}

			if(m_chunkExplosionPrefab != null)
			{
				var explosion = PTPoolManager.AllocFromPool(m_chunkExplosionPrefab);				
				// The effect appears at the centre of the chunk mesh's bounds, moved into world
				// space.
				Vector3 hitOffset = chunk.m_bulletCollider.sharedMesh.bounds.center;
				hitOffset = chunk.m_obj.transform.TransformPoint( hitOffset );
				explosion.transform.position = hitOffset;
			}
		}
	}

	public void Update()
	{
		// Once m_finished is set, nothing more happens until InitChunks clears it.
		if(m_chunked && !m_finished)
		{
			bool foundVisibleChunk = false;
			int activeOrInvisibleChunks = 0;
			for(int i = 0; i < m_chunkList.Count; ++i)
			{
				SceneryChunk chunk = m_chunkList[i];
				if(chunk.m_detached)
				{
					// countdown the time to live
					chunk.m_timeToLive = Mathf.Max( chunk.m_timeToLive-Time.deltaTime, 0.0f );
					activeOrInvisibleChunks++;
					
					if(m_dissolveChunks)
					{
						// Over the last second the dissolve value rises from 0 to 1. At 0.25
						// seconds left it is 0.75.
						if( chunk.m_timeToLive <= 1.0f )
						{
							chunk.m_mtlPropertyBlock.SetFloat( m_dissolveAmountPropertyId, 1.0f - chunk.m_timeToLive );
							chunk.m_renderer.SetPropertyBlock( chunk.m_mtlPropertyBlock );
						}
						// With dissolving off, the lifetime still counts down, but the chunk is
						// never hidden by it.
						if( chunk.m_timeToLive <= 0.0f )
						{
							chunk.m_obj.SetActive( false );
							chunk.m_destroyed = true;
							chunk.m_detached = false;
						}
					}
				}
				if(chunk.m_destroyed)
				{
					activeOrInvisibleChunks++;
				}
				
				// Only loose and indestructible chunks count toward whether the scenery is still
				// being watched.
				if(chunk.m_detached || chunk.m_indestructible)
				{
					foundVisibleChunk |= chunk.m_obj.GetComponent<Renderer>().isVisible;
				}
			}

			// Requires at least one chunk broken or loose, so a scenery whose chunks are all
			// intact and off screen is not hidden.
			if(activeOrInvisibleChunks > 0 && foundVisibleChunk == false)
			{
				HideAllChunks();
				
				m_finished = true;
			}		
		}
	}
}
