/*
 * Holds the health, damage, targeting, despawn and command handling shared by every pooled
 * attackable unit. Init runs once per pool life, from Awake or OnAllocFromPool. It sets level and
 * HP, collects renderers and orders the behaviour handlers, and OnReturnToPool clears the flag so
 * the next allocation runs it again. Hits go from OnAttacked to OnAttacked_Internal, which scales
 * the damage, reports it to objectives, lowers m_fCurrentHP and calls OnKilled at zero. LateUpdate
 * runs the off-screen despawn timer, the armor-buff expiry and the velocity estimate. Key events
 * are bound by reflection to methods on this object, and waypoint commands are passed on to the
 * behaviour handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// AttackableObject class
public class AttackableObject : PTPoolable
{
	public bool IsFriendly() {
		return Friendly;
	}

	public void EnableDamage(bool enable) {
		m_bEnableDamage = enable;
	}

	/* target related getter/setters */
	public string TargetID {
		get{ return m_sTargetID  ; } 
		set{ m_sTargetID = value ; }
	}

	public string PrevTargetID {
		get{ return m_sPrevTargetID  ; } 
		set{ m_sPrevTargetID = value ; }
	}

	// Called when the game is loaded
	void Awake() 
	{
		// Init is guarded by m_bInitialised, so it runs once until OnReturnToPool clears the flag.
		if ( m_bInitialised == false ) {
			Init() ;
		}
	}




	// Called when allocated from pool
	public override void OnAllocFromPool() {
		// A pooled object coming back after OnReturnToPool has m_bInitialised false, so it is
		// fully reinitialised here.
		if ( m_bInitialised == false ) {
			Init() ;
		}
	}

	// ------------------------------ SPAWNING

	public int GetSpawnerFlags() { 
		return m_iSpawnerFlags ; 
	}

	public void SetSpawnerFlags( int iFlags ) {
		m_iSpawnerFlags = iFlags ;
	}

	public string KeyEventRef {
		get{return m_sKeyEventRefID;}
		set{ m_sKeyEventRefID = value ; }
	}

	public virtual AttackableLockType BaseType {
		get{return AttackableLockType.Default ;}
	}


	public bool TargetHasChanged() {
		// The change is consumed on read: with target "A" and previous "" the first call returns
		// true and sets previous to "A", and a second call returns false until TargetID changes
		// again.
		bool bHasChanged = (m_sTargetID != m_sPrevTargetID) ;
		if ( bHasChanged ) {
			m_sPrevTargetID = m_sTargetID ;
		}
		return bHasChanged ;
	}

	/////////////////////////////////////////////////////////////////////////

	// Use this for initialization of enemy
	protected virtual void Init(bool forceReinitMaterials = false) {
		m_bInitialised = true ;

		// Cache transform
		m_cachedTrans = transform ;
		
		// Default:
		m_cachedRB = GetComponent<Rigidbody>() ;
		
		// Override in child if needs a rigidbody component
		
		// By default give the object an example level.
		SetLevel( 0 ) ;

		// set knight name if multiplayer
		if( GameData.GetInstance().IsMultiplayerActive() && this is NPCKnight)
		{
			// In multiplayer an NPCKnight shows the current opponent's knight name instead of its
			// inspector DisplayName.
			DisplayName = GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightName;
		}
		
		
		// Per-life state is reset here because pooled instances keep field values from their last
		// use.
		m_bCancelCommands = false ;
		m_vVelocity = Vector3.zero ;
		
		m_fTimeAlive = 0.0f ;
		m_fActiveArmorBuffFactor = 1f;
		// The inspector buff factor is saved so that DisableArmorBuff can restore it after
		// SetArmorBuffFactorValue changes it.
		m_defaultArmorBuffFactor = m_armorBuffFactor;
		
		// FindRenderers must run first because it fills Renderers, which the materials helper
		// reads next.
		FindRenderers() ;

		m_Materials.Init( Renderers, forceReinitMaterials ) ;
		if( m_MaterialsAlwaysInstanced ) {
			m_Materials.UseInstancedMaterials() ;
		}
		
		// Setup DamageFX component if exists.
		m_DamageFX = gameObject.GetComponent<DamageFX>();
		// DamageFX is optional and receives the materials set up just above.
		if(m_DamageFX != null)
			m_DamageFX.Init(this,m_Materials);
	
		// Handlers are collected and reordered before their Init loop, so a waypoint-movement
		// handler is initialised last.
		RetrieveBehaviourHandlers();
		
		InitializeAudioBank();

		foreach( BehaviourHandlerBase bhItem in m_abBehaviourHandlerList ) {
			bhItem.Init() ;
		}
		
		// required we disable any buff enabled from previous use		
		DisableWeaponBuff();		
		
		// The patrol damage modifier is worked out once per life for DarkAngel units, then applied
		// to every hit in OnAttacked_Internal.
		if(Faction == FactionType.DarkAngel)
		{
			m_patrolDamageModifier = GetPatrolDamageModifier();
		}
	}
	
	/// <summary>
	/// Walks the whole hierarchy depth-first and applies the PerformanceManager shadow settings to
	/// every renderer it keeps.
	/// </summary>
	protected void FindRenderers() {
		List<Renderer> renderersList = new List<Renderer>() ;
		FindRenderersRecursive( transform, renderersList ) ;
		
		Renderers = renderersList.ToArray() ;
		
		// ==== set shadow casting and receiving
		for( int i = 0; i < Renderers.Length; ++i ) {
			Renderers[i].shadowCastingMode = PerformanceManager.ShadowCastingMode(false) ;
			Renderers[i].receiveShadows = PerformanceManager.SelfShadowingEnabled(false) ;
		}
	}
	
	
	/* HIGHLIGHT SHADER */
	private void FindRenderersRecursive( Transform t, List< Renderer > rl ) {
		Renderer r = t.GetComponent<Renderer>() ;
		
		if ( r != null ) {
			// Only mesh and skinned mesh renderers are kept, so other renderer types under the
			// object get neither shadow settings nor material handling.
			if ( (r as MeshRenderer != null) || (r as SkinnedMeshRenderer != null)  ) {
				rl.Add( r ) ;
			}
		}
		
		for ( int ci = 0; ci < t.childCount; ++ci ) {
			FindRenderersRecursive( t.GetChild(ci), rl ) ;
		}
	}
	
	
	/* HIGHLIGHT SHADER */
	//////////////////////////////////////////////////// LEVEL
	public void SetLevel(int iLevel)
	{
		// Only the player's current HP is scaled by the integrity multiplier; every other unit
		// keeps 1.
		float playerIntegrityMulti = 1.0f;
		
		int selectedLevel = iLevel;
		// A level below 1 means the level is picked automatically. The player uses its saved
		// level; if no level is selected 1 is used; otherwise the selected challenge's enemy level
		// is used.
		if(iLevel < 1)
		{
			if(this is Player)
				selectedLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			else if(GameData.GetInstance().GetSelectedLevel() == null)
				selectedLevel = 1;
			else
				selectedLevel = GameData.GetInstance().GetSelectedChallenge().GetEnemyLevel();
		}


		if(this is Player)
		{			
			m_iLevel = selectedLevel;
			playerIntegrityMulti = GameData.GetInstance().GetPlayerData().GetStructuralIntegrityMultiplier();
		}
		else if(this is NPCKnight)
		{
			// An NPCKnight takes the multiplayer opponent's level when one exists and ignores the
			// requested level.
			if(GameData.GetInstance().GetMultiplayerData() != null && GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent() != null)
			m_iLevel = GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightLevel;
			else
				m_iLevel = selectedLevel;
		}
		else
			m_iLevel = selectedLevel;
		
		// Initial HP is at least 1. For a player with 200 initial HP and a multiplier of 1.5,
		// current HP starts at 300 while initial HP stays 200.
		m_fInitialHP = Mathf.Max(1.0f, ArmorDef.CalcInitialHP(this)) ;
		m_fCurrentHP = m_fInitialHP * playerIntegrityMulti;
		
	}

	protected virtual void Start() {
		// Registration happens in both Start and OnEnable. Removal happens in OnDisable and in
		// OnKilled.
		AttackableObjectManager.AddObject(this) ;
	}


	protected virtual void OnEnable() {
		AttackableObjectManager.AddObject(this) ;
	}


	protected virtual void OnDisable() {
		AttackableObjectManager.RemoveObject(this) ;
	}

	//////////////////////////////////////////////////// SPAWN
	public virtual void OnSpawn(Spawner sp) {
		m_vSpawnOfs = sp.GetSpawnOffset() ;
		
		m_Spawner = sp ;
		// Friendliness comes from the spawner, except that DarkAngel units are always made
		// friendly.
		Friendly = sp.IsFriendly() ;
		if(Faction == FactionType.DarkAngel)
		{
			Friendly = true;
		}
		// Resetting the previous position stops the first velocity sample from measuring the jump
		// from wherever the pooled object was before.
		m_vPrevPos = transform.position;
		
		int iNumberToSpawn = sp.GetNumberToSpawn() ;
		ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableSpawned, this, 0.0f ) ;
		
		// Group - Play once.
		if(iNumberToSpawn > 1 && m_GroupSpawnAudioActive)
		{
			// With more than one unit spawned and group audio active, only group member 0 plays
			// the group sound. In every other case the single spawn sound plays if one is set.
			if(m_GroupNumber == 0)
				PTAudio.GetInstance().Play(m_GroupSpawnAudioID, transform.position, false) ;
		}
		// Single - Play always.
		else if(!string.IsNullOrEmpty(m_SpawnAudioID))
		{
				PTAudio.GetInstance().Play(m_SpawnAudioID, transform.position, false) ;
		}
		
		// Setup Fury Meters if we are in multiplayer
		if (GameData.GetInstance().IsMultiplayerActive()) 
		{
			// The meters are assigned only in multiplayer, and fury scaling in OnAttacked_Internal
			// needs both to be non-null.
			m_playerFuryMeter = Game.GetInstance().GetHUD().GetPlayerFuryMeter();
			m_npcKnightFuryMeter = Game.GetInstance().GetHUD().GetOpponentFuryMeter();
		}
	}

	// ------------------------------ DESPAWN
	public override void OnReturnToPool() {
		// Clearing m_bInitialised makes the next allocation run Init again.
		m_bInitialised = false ;
		m_bMarkedForDespawn = false ;
		m_fDespawnTimer = 0 ;

		foreach( BehaviourHandlerBase bhItem in m_abBehaviourHandlerList ) {
			bhItem.UnInit() ;
		}


	}


	/// <summary>
	/// This only sets a flag. LateUpdate does the despawn once the object has been off screen long
	/// enough.
	/// </summary>
	public virtual void MarkForDespawn() {
		m_bMarkedForDespawn = true ;
	}

	/// <summary>
	/// Waits for delay to elapse before despawning this AttackableObject
	/// </summary>
	/// <param name='delay'>
	/// Delay in seconds.
	/// </param>
	public virtual void DespawnAfterDelay(float delay)
	{
		// The coroutine runs on this component and calls DespawnNow once the delay has elapsed.
		StartCoroutine(this.DelayedDespawn(delay));
	}

	IEnumerator DelayedDespawn(float delay)
	{
		yield return new WaitForSeconds(delay);
		this.DespawnNow();
	}

	public virtual void DespawnNow() {
		
		
		// A waypoint handler is told whether the unit died, so it can shut down its audio.
		BehaviourHandlerWaypointMovement BHWayPointComponent = null;

		BHWayPointComponent = GetComponent<BehaviourHandlerWaypointMovement>();
	
		if(BHWayPointComponent != null)
			BHWayPointComponent.UnInitAudio(IsDead());

		// A unit despawned while still alive is reported to ScoreData as missed.
		if(!IsDead())
			ScoreData.GetInstance().OnAttackableMissed(ScoreDefID) ;

		ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableDespawned, this, 0.0f ) ;
		
		PTPoolManager.ReturnToPool(gameObject) ;
	}


	public bool IsOnScreen() {
		return CameraManager.GetInstance().FrustumCheck(transform.position, ApproxRadius) ;
	}

	// LateUpdate
	public virtual void LateUpdate() {

		if ( m_bMarkedForDespawn ) {
			// The timer counts only continuous off-screen time and resets when the object is seen.
			// At 0.016 s per frame it takes 32 frames (0.512 s) to pass the 0.5 s limit.
			if ( CameraManager.GetInstance().FrustumCheck(transform.position, ApproxRadius) == false ) {
				m_fDespawnTimer += Time.deltaTime ;
				if ( m_fDespawnTimer > k_fDespawnTime ) {
					DespawnNow() ;
					// Return at once, because the object has just gone back to the pool.
					return ;
				}
			}
			else {
				m_fDespawnTimer = 0 ;
			}
		}
		
		// Disable ArmorBuff if a delay has been set and update unelapsed delay
		if( m_armorBuffDisableDelay > 0f )
		{
			// The countdown only runs while the delay is positive, so DisableArmorBuff is called
			// once when it reaches zero or below.
			m_armorBuffDisableDelay -= Time.deltaTime;
			
			if(m_armorBuffDisableDelay <= 0f)
			{
				DisableArmorBuff();
			}
		}
		
		float deltaTime = Time.deltaTime ;

		// A zero deltaTime, as when time is paused, is skipped to avoid dividing by zero, and the
		// last velocity is kept.
		if( deltaTime != 0.0f) {
			Vector3 curPos = transform.position ;
	
			
			// Moving 0.5 units in a 0.02 s frame gives a speed of 25 units per second.
			m_vVelocity = (curPos - m_vPrevPos)/deltaTime ;
			m_vPrevPos = curPos ;
		}
		m_fTimeAlive += deltaTime ;
	}




	//////////////////////////////////////////////////// ATTACK
	
	public void Kill( AttackType atkType, AttackSource atkSrc ) {
		// The attack's amount is the current HP, and resistances and armor buff are bypassed.
		// Patrol, fury and item-effect multipliers are still applied in OnAttacked_Internal.
		float fOldHP = m_fCurrentHP;
		AttackInfo atk = new AttackInfo( atkType, atkSrc, fOldHP, string.Empty ) ;
		OnAttacked_Internal( atk, true, true, true ) ;
	}
	
	public virtual void OnAttacked( AttackInfo atk ) {

		// Hits are ignored while damage is disabled or when the attacker is of the same faction.
		if ( m_bEnableDamage && atk.SourceFaction != Faction ) {

			float fOldHP = m_fCurrentHP ;

			OnAttacked_Internal( atk ) ;
			
			// Add to HealthBar candidate list.
			if(AllowHealthBar)
			if(m_fCurrentHP > 0 && !IsFriendly())
			if(atk.Source == AttackSource.Player)
			{
				// Damage is measured as the HP difference, so it includes every modifier applied
				// inside OnAttacked_Internal.
				float damageDealt = fOldHP - m_fCurrentHP;
				AttackableObjectManager.AttackableHealthbarCandidate(damageDealt, this);
			}
		}
	}
	
	/// <summary>
	/// The steps run in this order: patrol and fury scaling, resistances, a dead check, item-effect
	/// modifier, armor buff, combat text, objective damage, HP loss, kill, FX and target switching.
	/// These methods change atk.Damage on the passed AttackInfo itself.
	/// </summary>
	protected virtual void OnAttacked_Internal( AttackInfo atk, bool bAllowHitFlash = true, bool ResistancesAlreadyApplied = false, bool ignoreArmorBuff = false ) {

		float itemEffectDamageMod = 1f;
		if(Faction == FactionType.DarkAngel)
		{
			atk.Damage *= m_patrolDamageModifier;
		}

		if(m_playerFuryMeter != null && m_npcKnightFuryMeter != null)
			ApplyFuryMeterDamageMultiplier(atk);

		if( ResistancesAlreadyApplied == false ) {
			ArmorDef.ApplyResistances( atk, this ) ;
		}
		
		// An object already at zero HP takes no further damage, so OnKilled cannot run twice.
		if ( m_fCurrentHP <= 0) {
			return ;
		}
		
		if( atk.Source == AttackSource.Player )
		{
			ItemEffects.GetInstance().OnTriggerEvent(EItemEffectTrigger.OnHit);
			itemEffectDamageMod = CalculateItemEffectDamageModifier();
			// The modifier is only used when lowering HP. A Chaos unit with a 0.2 bonus and an
			// integrity multiplier of 1.5 gets 1.2 × 1.5 = 1.8.
			itemEffectDamageMod *= GameData.GetInstance().GetPlayerData().GetStructuralIntegrityMultiplier();
		}
		
		if(ignoreArmorBuff == false)
			ApplyArmorBuff(atk);

		if(atk.Source == AttackSource.Player && GameFeatures.GetInstance().IsDamageTextEnabled())
		{
			HUDCombatText.Style style = HUDCombatText.Style.Default;
			// Instant or indirect hits use the rapid-fire style, and Graviton hits use the stream
			// style.
			if(atk.Type == AttackType.Instant || atk.DirectHit == false)
			{
				style = HUDCombatText.Style.RapidFire;
			}
			else if(atk.Type == AttackType.Graviton)
			{
				style = HUDCombatText.Style.ContinuousStream;
			}
			// The combat text shows atk.Damage without the item-effect modifier. A value that
			// rounds to 0 (below 0.5) shows no text.
			int dmg	= Mathf.RoundToInt(atk.Damage);
			if(dmg > 0)
				Game.GetInstance().GetHUD().SpawnCombatText(atk.HitPos, dmg, style, atk.Crit, this);
		}
		
		// Apply damage vs objective - Must be applied before current HP as it's the delta between the two that 
		// are converted into percentKilled
		ApplyObjectiveDamage( atk.Damage * itemEffectDamageMod );
		
		// Take Damage	
		m_fCurrentHP -= atk.Damage * itemEffectDamageMod ;

		
		// Very low resistance suppresses the hit flash and plays the resistant sound instead.
		if(ArmorDef.ReturnResistance( atk, this ) <= 0.05f)
		{
			bAllowHitFlash = false;
			PTAudio.GetInstance().Play(m_ResistantAudioID, transform.position, false) ;
		}

		// HP is clamped to zero, and the check at the top of this method then blocks later hits.
		if ( m_fCurrentHP <= 0) {
			m_fCurrentHP = 0 ;
			OnKilled( atk ) ;
		}

		// Damage FX


		if( null != m_DamageFX) {
			m_DamageFX.OnAttacked(atk) ;
		}


		// Target Switching:
		if( atk.SourceUnitID != m_sTargetID ) {
			// The target switches only between "no unit" and "a unit". With target "" and attacker
			// "U7", the target becomes "U7". With target "U7" and attacker "U9", nothing changes.
			if ( ((atk.SourceUnitID != string.Empty) && (m_sTargetID == string.Empty)) || ((atk.SourceUnitID == string.Empty) && (m_sTargetID != string.Empty))) {
				if(!m_keepAttackingTarget)
				{
					// Swap targets:
					m_sPrevTargetID = m_sTargetID ;
					m_sTargetID = atk.SourceUnitID ;
				}
			}
		}
	}

	/// <summary>
	/// The modifier is lerped between the two configured values by how far the furthest completed
	/// level lies between the two limit levels. With a range of [1, 2] and progress 0.5 it gives
	/// 1.5. Outside a patrol challenge it is 1.
	/// </summary>
	private float GetPatrolDamageModifier()
	{
		float dmgMod = 1.0f;

		GameDataChallenge game = GameData.GetInstance().GetSelectedChallenge();
		if(game != null)
		if(game.IsPatrol())
		{
			string[] levelLimits = CoreValues.Get().Patrols.EnemyPatrolDamageModifierLevelCompleted;
			if(levelLimits != null && levelLimits.Length > 0)
			{
				string levelId = GameDataUnlocking.GetLevelIDFurthestCompleted();
				float lerpPerc = GameDataUnlocking.GetDistanceOneLevelBetweenTwoOther(levelId, levelLimits[0], levelLimits[1]);
				float[] targetRange = CoreValues.Get().Patrols.EnemyPatrolDamageModifier;
				
				dmgMod = Mathf.Lerp(targetRange[0], targetRange[1], lerpPerc);
			}
		}
		return dmgMod;
	}

	/// <summary>
	/// Bonuses add up by substring match on ScoreDefID. An "OrkBoy" unit with a 0.25 Ork bonus gets
	/// 1.25, and an ID containing both words gets both bonuses.
	/// </summary>
	private float CalculateItemEffectDamageModifier() 
	{
		float dmgMod = 1f;
		
		float chaosMod = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.BonusDamageVsChaos);
		if(chaosMod > 0f)
		{
			if(ScoreDefID.Contains("Chaos"))
				dmgMod = dmgMod + chaosMod;
		}
		
		float orksMod = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.BonusDamageVsOrks);
		if(orksMod > 0f)
		{
			if(ScoreDefID.Contains("Ork"))
				dmgMod = dmgMod +  orksMod;
		}
		
		return dmgMod;
	}

	// virtual if want to implement...
	protected virtual void ApplyArmorBuff(AttackInfo attInfo)
	{
		// The active factor is 1 when no buff is on. With factor 2, a 40-damage hit becomes 20.
		attInfo.Damage /= m_fActiveArmorBuffFactor;
	}

	/// <summary>
	/// The reported damage is capped at the remaining HP. With 30 HP, a 50-damage hit reports 30.
	/// </summary>
	private void ApplyObjectiveDamage( float damage ) {
		float hp = (m_fCurrentHP - damage) ;
		float applied = damage ;

		if( hp < 0) {
			applied = m_fCurrentHP ;
		}

		ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableAttacked, this, applied ) ;
	}

	//////////////////////////////////////////////////// ATTACK
	public void DecrementHPForMelee(float fAmount, float fClampMin = 0f) {
		
		// The melee path skips resistances, modifiers and OnKilled, and clamps HP at fClampMin
		// instead of zero.
		ApplyObjectiveDamage( fAmount ) ;
		m_fCurrentHP = Mathf.Max(fClampMin, m_fCurrentHP - fAmount);

		Player playerAttackable = this as Player ;
		if(m_fCurrentHP <= 0 && null != playerAttackable) {
			// When a player's HP reaches zero through melee, its melee enemy indicator is
			// released.
			playerAttackable.GetMeleePlayer().ReleaseMeleeEnemyIndicator() ;
		}

		if( null != m_DamageFX ) {
			// DamageFX receives null here because there is no AttackInfo for a melee decrement.
			m_DamageFX.OnAttacked(null) ;
		}
	}

	public virtual void OnKilled( AttackInfo atk ) {
		
		// Loot and fury are handled first, then effects and sound, then score, quest, analytics
		// and achievement reports, and finally spawner, manager, objective and key-event cleanup.
		DropLoot() ;		
		UpdateFuryMeter(atk);
		
		/* Play Special Kill effect */
		bool bKillEffectPlayed = false ;
		// The kill item-effect fires for non-friendly, non-destructible units killed by the player
		// or by a null attack. Every other death plays the death sound, unless a small humanoid
		// has an explosion prefab.
		if ( !IsFriendly() && (atk == null || (atk != null && atk.Source == AttackSource.Player))) {
			if( Faction != FactionType.DestructibleObject ) {
				ItemEffects.GetInstance().OnTriggerEvent(EItemEffectTrigger.OnKill) ;
				bKillEffectPlayed = true ;
			}
		}

		/* HANDLE KILLED SOUND */
		if( !bKillEffectPlayed ) {
			GameObject expPrefab = null;
			AttackableSmallHumanoid ash = gameObject.GetComponent<AttackableSmallHumanoid>();
			if(ash != null)
				expPrefab = ash.ExplosionPrefab;
			if(expPrefab == null)
				PTAudio.GetInstance().Play(m_DeathAudioID, transform.position, false) ;
		}
		
		
		// ============= !! ANALYTICS !! ======== //
		ScoreData.GetInstance().OnAttackableKilled( this, ScoreDefID, m_fTimeAlive ) ;


		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, this, atk);
		Analytics.GetCastedInstance().GetStatsTracker().OnAttackableKilled(atk, this ) ;

		AchievementManager.GetInstance().OnAttackableKilled( atk, this ) ;

		HandleQuestEvent();
		/* HANDLE SPAWN POINT COUNT */

		if( null != m_Spawner ) {
			// The spawner is notified so it can update its count of live spawns.
			m_Spawner.OnDespawn( this ) ;
		}

		// The unit leaves the manager's list here, but it is not returned to the pool by this
		// method.
		AttackableObjectManager.RemoveObject( this ) ;

		// (Start)Respond to objective events:
		ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableKilled, this, 0.0f ) ;

		// Key-event subscriptions made in Prepare_KeyEvents are removed so a dead unit no longer
		// receives commands.
		if( m_sKeyEventListenerID != string.Empty) {
			KeyEventManager.GetInstance().GetListenerByID( m_sKeyEventListenerID ).UnsubscribeAll( m_sKeyEventRefID) ;
		}

		UnitHighlightManager.GetInstance().Remove(Ref,EUnitHighlightType.BuffEnemy);
	}
	
	void UpdateFuryMeter (AttackInfo attackInfo)
	{
		// Fury goes to whichever side made the kill. Kills by other sources add no fury.
		if ((m_playerFuryMeter != null) && (attackInfo != null) && (attackInfo.Source == AttackSource.Player))
			m_playerFuryMeter.IncreaseFury(GetFuryIncreaseForUnitKilled(Armor.UnitTypeUID));
		else if ((m_npcKnightFuryMeter != null) && (attackInfo != null) && (attackInfo.Source == AttackSource.NPCKnight))
			m_npcKnightFuryMeter.IncreaseFury(GetFuryIncreaseForUnitKilled(Armor.UnitTypeUID));
	}
	
	float GetFuryIncreaseForUnitKilled (string furyMeterKillID)
	{
		MultiplayerCV CoreValueAccess = CoreValues.Get().MultiplayerValues;
		float furyIncrease = 0;
		// Any unit type ID not listed here gets the default fury gain.
		switch (furyMeterKillID)
		{
		case "Assault": furyIncrease = CoreValueAccess.FuryGainForKill_Assault; break;
		case "Grenadiers": furyIncrease = CoreValueAccess.FuryGainForKill_Grenadiers; break;
		case "RocketLauncher": furyIncrease = CoreValueAccess.FuryGainForKill_RocketLauncher; break;
		case "Captain": furyIncrease = CoreValueAccess.FuryGainForKill_Captain; break;
		case "Choppers": furyIncrease = CoreValueAccess.FuryGainForKill_Choppers; break;
		case "Hellblade": furyIncrease = CoreValueAccess.FuryGainForKill_Hellblade; break;
		case "Plane": furyIncrease = CoreValueAccess.FuryGainForKill_Plane; break;
		case "DropPod": furyIncrease = CoreValueAccess.FuryGainForKill_DropPod; break;
		case "Biker": furyIncrease = CoreValueAccess.FuryGainForKill_Biker; break;
		case "Warbuggy": furyIncrease = CoreValueAccess.FuryGainForKill_Warbuggy; break;
		default: furyIncrease = CoreValueAccess.FuryGainForKill_Default; break;
		}
		
		return furyIncrease;
	}
	
	void ApplyFuryMeterDamageMultiplier (AttackInfo attackInfo)
	{
		// Only Player and NPCKnight attacks are scaled. Other sources keep their damage unchanged.
		if (attackInfo.Source == AttackSource.Player)
				attackInfo.Damage *= m_playerFuryMeter.GetFuryDamageMultiplier();
		else if (attackInfo.Source == AttackSource.NPCKnight)
				attackInfo.Damage *= m_npcKnightFuryMeter.GetFuryDamageMultiplier();
	}
	
	/// <summary>
	/// Each kill makes one loot roll at the unit's level, and a result spawns a crate prefab chosen
	/// by its quality, such as LootCrateQ2.
	/// </summary>
	public void DropLoot() {
		// Cannot drop loot during periodic challenge
		if(GameData.GetInstance().IsPeriodicChallengeActive())
			return;

		if( Loot != null) {
			InventoryItem lootDrop = LootDrops.GetInstance().DoLootRoll( Loot, GetLevel() ) ;

			if(null != lootDrop) {
				int iQuality = (int)lootDrop.GetQuality() ;

				string loc = string.Format("LootCrateQ{0}", iQuality) ;
				GameObject lc = GlobalPrefabs.Instantiate(loc, transform.position, transform.rotation) ;

				if( null != lc ) {
					LootCrate lcObj = lc.GetComponent<LootCrate>() ;

					if( null != lcObj) {
						lcObj.Spawn( lootDrop, this ) ;
					}
				}
			}
		}
	}

	//////////////////////////////////////////////////// GETTERS
	public float GetHP() {
		return m_fCurrentHP;
	}

	public float GetInitialHP() {
		return m_fInitialHP;
	}
	
	public void AddHP(float hp) {
		// Healing never goes above the initial HP. With 80 of 100 HP, adding 50 gives 100.
		m_fCurrentHP = Mathf.Clamp(m_fCurrentHP + hp, 0.0f, m_fInitialHP);
	}

	public int GetLevel() {
		return m_iLevel;
	}

	public virtual bool IsDead() {
		return (m_fCurrentHP <= 0) ;
	}

	public bool CanTakeDamage() {
		return m_bEnableDamage ;
	}

	public virtual bool IsLookedAt() {
		return ( (LookedAt == true) && (m_bMarkedForDespawn == false) ) ;
	}

	/// <summary>
	/// Searches this transform, then each parent in turn, and returns the first AttackableObject
	/// found, or null at the root.
	/// </summary>
	public static AttackableObject FindParentAttackable(Transform obj) {

			// try to find mech unit
			AttackableObject atk = obj.GetComponent<AttackableObject>() ;
			if ( atk != null ) {
				return atk ;
			}

		// parent
		if ( obj.transform.parent != null ) {
			return FindParentAttackable( obj.transform.parent ) ;
		}

		return null ;
	}
	
	public virtual Vector3 GetLocalTargetPoint()
	{
		// Builds a random point in the unit's upper body. x lies within ±radius/4, z within
		// ±radius/8, and y between 0.5 and 1.0 of the height; a height of 4 gives y from 2 to 4.
		Vector3 target = Random.insideUnitSphere;
		target.x *= (ApproxRadius * 0.25f);
		target.z *= (ApproxRadius * 0.125f);
		target.y = (target.y * (ApproxHeight * 0.25f)) + (ApproxHeight * 0.75f);

		// With an override, the point is treated as local to that transform and then turned back
		// into this transform's local space, as GetWorldTargetPosition expects.
		if( TargettingOriginOverride != null) {
			target = TargettingOriginOverride.TransformPoint(target) ;
			target = transform.InverseTransformPoint(target) ;
		}

		return target;
	}

	public virtual Vector3 GetWorldTargetPosition()
	{
		Vector3 target = this.GetLocalTargetPoint();
		Vector3 worldTargetPos = transform.TransformPoint(target);

		return worldTargetPos;
	}

	public virtual Vector3 GetWorldTargetingCenterPos(float normalisedHeightOnTarget = 0.5f)
	{
		Vector3 worldTargetPos;

		Vector3 localRefPoint = Vector3.zero;
		// A normalised height of 0.5 gives a point halfway up ApproxHeight, measured from the
		// override when one is set.
		localRefPoint.y = ApproxHeight * normalisedHeightOnTarget;
		if( TargettingOriginOverride != null) {
			worldTargetPos = TargettingOriginOverride.TransformPoint(localRefPoint) ;
		} else {
			worldTargetPos = transform.TransformPoint(localRefPoint);
		}

		return worldTargetPos;
	}

	public virtual Vector3 GetWorldHealthBarPos() 
	{
		Vector3 worldTargetPos = GetWorldTargetingCenterPos(1.0f);
		// The health bar sits 0.75 units above the top of the unit.
		worldTargetPos.y += 0.75f;
		return worldTargetPos;
	}

	public virtual Vector3 GetPosition() 
	{
		return transform.position;
	}

	public virtual Quaternion GetRotation()
	{
		return transform.rotation;
	}

	public virtual Vector3 GetVelocity() {
		return m_vVelocity;
	}

	public float GetTimeAlive() {
		return m_fTimeAlive ;
	}
	
	public void SetTimeAlive( float timeAlive ) {
		m_fTimeAlive = timeAlive;
	}


	/// <summary>
	/// A no-op used as the fallback delegate for reflected key-event subscriptions.
	/// </summary>
	public virtual void StartDefaultBehaviour( object target, string data = "" ) {
		
	}

	// ----------- COMMANDS
	public void MarkDespawn( object target, string data = "" ){
		// Has the same parameter shape as StartDefaultBehaviour, so it can be named as a key-event
		// function.
		MarkForDespawn() ;
	}
		
	// ----------- UTILITIES
	protected void SetLayerRecursively(GameObject obj, int newLayer)
	{
		  // Sets the layer on the object and all of its descendants.
		  if ( null == obj ) {
		      return;
		  }
		     
		  obj.layer = newLayer;
		     
		  foreach (Transform child in obj.transform) {
		      if (null == child) {
		          continue;
		      }
		      
		      SetLayerRecursively(child.gameObject, newLayer);
		  }
	}
	
	//////////////////////////////////////////////////// BEHAVIOUR HANDLERS
	// Finds which is the waypoint movement behaviour 
	// and makes sure it's at the last place of array
	// Waypoint movement player is the one above all others.
	private void RetrieveBehaviourHandlers()
	{
		// The first waypoint-movement handler, or a subclass of one, is swapped into the last
		// slot. [W, A, B] becomes [B, A, W], so the other handlers' order can change.
		m_abBehaviourHandlerList = GetComponents<BehaviourHandlerBase>();
		
		BehaviourHandlerBase waypointFinder = null;
		int waypointMovementIndex = 0;
		
		for(int index = 0; index < m_abBehaviourHandlerList.Length; ++index)
		{
			if(m_abBehaviourHandlerList[index].GetType() == typeof(BehaviourHandlerWaypointMovement) ||
				m_abBehaviourHandlerList[index].GetType().IsSubclassOf(typeof(BehaviourHandlerWaypointMovement)))
			{
				waypointFinder = m_abBehaviourHandlerList[index];
				waypointMovementIndex = index;
				break;
			}
		}
		
		if(waypointFinder != null && waypointMovementIndex != (m_abBehaviourHandlerList.Length - 1))
		{
			BehaviourHandlerBase currentAtLast = m_abBehaviourHandlerList[m_abBehaviourHandlerList.Length-1];
			
			m_abBehaviourHandlerList[m_abBehaviourHandlerList.Length-1] = waypointFinder;
			m_abBehaviourHandlerList[waypointMovementIndex] = currentAtLast;
		}
	}


	// ====================================== BEHAVIOUR
	public void Prepare_KeyEvents(string newListenerID, List<KeyEventSub> eventsToSub ) {

		// Any earlier subscription is removed first, so re-preparing does not leave duplicate
		// listeners.
		if( (m_sKeyEventRefID != string.Empty) && (m_sKeyEventListenerID != string.Empty) ) {
			KeyEventManager.GetInstance().GetListenerByID( m_sKeyEventListenerID ).UnsubscribeAll(m_sKeyEventRefID) ;
			m_sKeyEventListenerID = string.Empty ;
		}

		if( newListenerID != string.Empty ) {

			List<KeyEventSub> kesToSub = eventsToSub;

			// The listener ID is stored only when there is something to subscribe. An empty list
			// leaves it empty, and OnKilled then skips unsubscribing.
			if( kesToSub.Count > 0 ) {
				m_sKeyEventListenerID = newListenerID ;

				foreach( KeyEventSub kes in kesToSub ) {
					string funcName = kes.GetFunctionName() ;
					if( funcName != string.Empty ) {

						// The named function must be a public method on the runtime type whose
						// signature fits OnNotify; otherwise CreateDelegate throws.
						System.Reflection.MethodInfo mi = this.GetType().GetMethod(funcName) ;
						System.Reflection.MethodInfo miDefault = this.GetType().GetMethod( "StartDefaultBehaviour" ) ;
						KeyEventListener.OnNotify onNotify = ( KeyEventListener.OnNotify ) System.Delegate.CreateDelegate( typeof( KeyEventListener.OnNotify ), this, mi );
						KeyEventListener.OnNotify onNotifyDefault = ( KeyEventListener.OnNotify ) System.Delegate.CreateDelegate( typeof( KeyEventListener.OnNotify ), this, miDefault) ;
						KeyEventListener kel = KeyEventManager.GetInstance().GetListenerByID( newListenerID ) ;

						if( null != kel ) {
							// The listener may write m_sKeyEventRefID, and that ID is used later
							// to unsubscribe.
							kel.Subscribe( kes, onNotify, onNotifyDefault, ref m_sKeyEventRefID ) ;
						}

					} else {
						KeyEventListener kel = KeyEventManager.GetInstance().GetListenerByID( newListenerID ) ;
						if( null != kel ) {
							// A subscription with no function name sends commands to
							// OnProcessCommand and the fallback to OnDefaultCommand.
							kel.Subscribe( kes, this.OnProcessCommand, this.OnDefaultCommand, ref m_sKeyEventRefID ) ;
						}


					}
				}
			}
		}
	}

	public void UnsubscribeCurrentWaypointEvents( KeyEventResponder keyEventResponder ) {
		if( null != keyEventResponder ) {
			List<KeyEventSub> kes = keyEventResponder.GetKeyEventSubs() ;

			foreach( KeyEventSub ken in kes ) {
				// Each event ID of the responder is unsubscribed under this object's ref ID.
				KeyEventManager.GetInstance().GetListenerByID( keyEventResponder.GetListenerID() ).Unsubscribe( ken.GetEventID(), m_sKeyEventRefID ) ;
			}
		}
	}

	public void UnsubscribeAllWaypointEvents( Spawner spawner ) {
		List<SpawnerWaypoint> allSpWPs = spawner.GetWaypoints() ;
		foreach( SpawnerWaypoint spWp in allSpWPs ) {
			UnsubscribeCurrentWaypointEvents( spWp.GetKeyEventResponder() ) ;
		}
	}

	// virtual if need to override
	public virtual void ProcessCommand( WaypointCommand wpComm ) {
		foreach( BehaviourHandlerBase child in m_abBehaviourHandlerList ) {

			// Once OnDefaultCommand sets the cancel flag, every later command is dropped until
			// Init clears it.
			if( !m_bCancelCommands ) {
				child.ProcessCommand(wpComm ) ;
			}
		}
	}

	public virtual void OnProcessCommand( System.Object target, WaypointCommand wpComm ) {

		if(null == wpComm) {
			// A null command is treated as setting movement speed to 1.
			wpComm = new WaypointCommand(EWPCommand.SetMovementSpeed, 1f);
		}

		if(wpComm.eWaypointCommand == EWPCommand.ToggleDestructibleBodyPart )
		{
			// ToggleDestructibleBodyPart with parameter 0 switches damage on or off by the bool.
			// Any other parameter is forwarded even when the unit is dead. All other commands are
			// forwarded only while it is alive.
			if(wpComm.fCommandParam == 0.0f) {
				EnableDamage(wpComm.bCommandObjParam);
			}
			else
			{
				ProcessCommand(wpComm);
			}
		}
		else if (!IsDead())
		{
			ProcessCommand(wpComm) ;
		}
	}

	//-------------------- no gameobject in keyevent
	public virtual void OnDefaultCommand( System.Object target, WaypointCommand wpComm ) {
		m_bCancelCommands = true ;
	}

	//////////////////////////////////////////////////// MISC
	public void SetStayOnTargetAttack(bool val)
	{
		m_keepAttackingTarget = val;
	}
	
	public bool GetStayOnTargetAttack()
	{
		return m_keepAttackingTarget;
	}
	
	public void DisableWeaponBuff()
	{
		// Only child weapons that already have a bullet definition are switched back to the normal
		// one.
		if(NormalBulletDef == null)
			return;
						
		NPCWeapon[] npcWeapons = GetComponentsInChildren<NPCWeapon>();
		
		foreach(NPCWeapon weapon in npcWeapons)
        {
			if(weapon.BulletDefinition != null)
				weapon.BulletDefinition = NormalBulletDef;
		}
	}
	
	public void EnableWeaponBuff()
	{
		// With no buffed definition set, the weapons are left unchanged.
		if(BuffedBulletDef == null)
			return;
		
		NPCWeapon[] npcWeapons = GetComponentsInChildren<NPCWeapon>();
		
		foreach(NPCWeapon weapon in npcWeapons)
        {
			if(weapon.BulletDefinition != null)
				weapon.BulletDefinition = BuffedBulletDef;
		}
	}
	
	public void EnableArmorBuff()
	{
		// Sets the active factor that ApplyArmorBuff divides incoming damage by.
		m_fActiveArmorBuffFactor = m_armorBuffFactor;
	}
	
	public void SetArmorBuffFactorValue(float val)
	{
		m_armorBuffFactor = val;
	}
	
	public void DisableArmorBuffAfterDelay(float delay)
	{
		// Counted down in LateUpdate, which then calls DisableArmorBuff.
		m_armorBuffDisableDelay = delay;
	}
	
	public void DisableArmorBuff()
	{
		// Resets the active factor to 1 and restores the factor saved in Init.
		m_fActiveArmorBuffFactor = 1f;
		m_armorBuffFactor = m_defaultArmorBuffFactor;
	}
	
	void InitializeAudioBank()
	{
		AudioBankSetup initialized = GetComponent<AudioBankSetup>();
		if (initialized != null)
		{
			initialized.Initialize();
		}
	}

	protected virtual void HandleQuestEvent()
	{
	}

	protected UnityEngine.Vector3 m_vSpawnOfs = Vector3.zero ;

	[HideInInspector]
	public AttackableObjectReference Ref = new AttackableObjectReference() ;

	public string DisplayName = "DISPLAYNAME NOT SET!" ;

	public bool AllowHealthBar = true;
	
	public ArmorDef Armor;

	public LootDef Loot ;

	[System.NonSerialized]
	protected Spawner m_Spawner ;

	public BulletDef NormalBulletDef;
		
	public BulletDef BuffedBulletDef;
	
	public bool Friendly ;

	/// <summary>
	/// Matched by substring in the item-effect bonuses and passed to score reporting.
	/// </summary>
	public string ScoreDefID = string.Empty;
	
	public FactionType Faction = FactionType.Ork ;

	/// <summary>
	/// Used as the frustum radius for despawn checks and to size the target points.
	/// </summary>
	public float ApproxHeight = 1.0f ;
	public float ApproxRadius = 1.0f ;
	public string AttackableTag = string.Empty ;

	public bool LookedAt ;

	protected int m_iLevel = 1 ;
	protected float m_fInitialHP ;
	protected float m_fCurrentHP ;
	protected float m_fTimeAlive;
	public Transform TargettingOriginOverride = null ;
	public bool m_MaterialsAlwaysInstanced = false ;

	// Buff Factors	
	public float m_armorBuffFactor = 2.0f;
	/// <summary>
	/// Overwritten in Init with the inspector value of m_armorBuffFactor.
	/// </summary>
	protected float m_defaultArmorBuffFactor = 2.0f;
	protected float m_fActiveArmorBuffFactor = 1.0f;
	private float m_armorBuffDisableDelay = 0f;
	private float m_patrolDamageModifier = 1f;

	// status:
	protected bool m_bInitialised ;
	protected int m_iSpawnerFlags ;


	// state for despawn:
	protected bool m_bMarkedForDespawn ;

	protected float m_fDespawnTimer  = 0.0f ;
	/// <summary>
	/// Seconds the object must stay off screen after MarkForDespawn before DespawnNow runs.
	/// </summary>
	private const float k_fDespawnTime = 0.5f ;

	// event listener info

	protected string m_sKeyEventListenerID = string.Empty ;
	protected string m_sKeyEventRefID = string.Empty ;
	// target info
	protected string m_sTargetID = string.Empty ;
	protected string m_sPrevTargetID = string.Empty ;

	// damage vars
	protected bool m_bEnableDamage = true ;

	// velocity tracking - for anything that needs to know it's velocity in particular
	protected UnityEngine.Vector3 m_vVelocity = Vector3.zero ;
	protected Vector3 m_vPrevPos = Vector3.zero ;

	private bool m_keepAttackingTarget = false;

	// commands:
	protected bool m_bCancelCommands ;

	
	// MATERIAL HANDLING //
	protected AttackableObjectMaterials m_Materials = new AttackableObjectMaterials() ;

	// sounds:
	public string UnitID ;

	public string m_SpawnAudioID;

	public string m_DeathAudioID;

	public string m_GroupSpawnAudioID;

	public bool m_GroupSpawnAudioActive;

	/// <summary>
	/// Only group member 0 plays the group spawn sound.
	/// </summary>
	[HideInInspector]
	public int m_GroupNumber;
	
	public string m_ResistantAudioID;

	/// <summary>
	/// Ordered by RetrieveBehaviourHandlers, with any waypoint-movement handler last.
	/// </summary>
	protected BehaviourHandlerBase[] m_abBehaviourHandlerList = null ;

	protected Transform m_cachedTrans ;
	protected Rigidbody m_cachedRB ;
	
	protected Renderer[] Renderers ;
	protected DamageFX m_DamageFX;
	
	/// <summary>
	/// These stay null outside multiplayer, which turns off fury scaling and fury gain.
	/// </summary>
	protected HUDFuryMeter m_playerFuryMeter;
	protected HUDFuryMeter m_npcKnightFuryMeter;
}
