/*
 * Holds tutorial state for the wargear and crafting screens in static fields: a list of active
 * named flags and four completion booleans. UpdateTutorialFlags refreshes the booleans from
 * feature unlocks or intervention records. SetTutorialFlag and ClearTutorialFlag add or remove
 * named flags, and the Is...Active properties read them through CheckFlag. ClearTutorialFlags
 * resets both kinds of state. There is no instance state, and the constructor does nothing.
 */
using System;
using System.Collections.Generic;

public class WargearTutorialsChecker
{
	private static bool s_craftingTutorialCompleted = false;                        //has the player completed the crafting tut?
	private static bool s_craftingCollectTutorialCompleted = false;                 //has the player completed the crafting collect tut?
	private static bool s_wargearDragEquipTutorialCompleted = false;                //has the player completed the wargear drag equip tut?
	private static bool s_wargearDetailEquipTutorialCompleted = false;              //has the player completed the wargear detail page equip tut?	
	/// <summary>
	/// When true, CheckFlag reports every flag as inactive, whatever the list holds.
	/// </summary>
	private static bool s_allInterventionsDisabled = false;
	/// <summary>
	/// Names of the active flags. SetTutorialFlag keeps them free of duplicates, and matching uses
	/// exact, case-sensitive string equality.
	/// </summary>
	private static List<string> s_activeTutorialFlags = new List<string>(); 

	public WargearTutorialsChecker()
	{
    }
	
	/// <summary>
	/// Each property checks one fixed flag name. For example, after
	/// SetTutorialFlag("valor_chests"), IsValorChestTutorialActive stays true until that flag is
	/// cleared or ClearTutorialFlags runs.
	/// </summary>
	public static bool IsCraftingTutorialActive { get { return CheckFlag("crafting_tutorial"); } }
	
	public static bool IsSupplyDropTutorialActive { get { return CheckFlag("free_supply_drop"); } }
	
	public static bool IsDetailEquipTutorialActive { get { return CheckFlag("detail_equip_tutorial"); } }
	
	public static bool IsValorChestTutorialActive { get { return CheckFlag("valor_chests"); } }	

	/// <summary>
	/// Determines whether the given tutorial flag is set/active.
	/// </summary>
	/// <returns><c>true</c> if the tutorial flag is set; otherwise, <c>false</c>.</returns>
	/// <param name="flagID">The name of the tutorial flag.</param>
	public static bool IsTutorialFlagActive(string flagID)
	{
		return CheckFlag(flagID);
	}
			
	public static bool IsCraftingTutorialComplete()
	{
		return s_craftingTutorialCompleted;
	}
		
	public static bool IsCraftingCollectTutorialComplete()
	{
		return s_craftingCollectTutorialCompleted;
	}
		
	public static bool IsWargearDragEquipTutorialComplete()
	{
		return s_wargearDragEquipTutorialCompleted;
	}
		
	public static bool IsWargearDetailEquipTutorialComplete()
	{
		return s_wargearDetailEquipTutorialCompleted;
	}
	
	public static void SetTutorialFlag(string flagID)
	{
		// Setting a flag that is already active does nothing and logs nothing.
		if( !s_activeTutorialFlags.Contains( flagID ) )
		{
			s_activeTutorialFlags.Add( flagID ); 
			UnityEngine.MonoBehaviour.print("########## Activating sequence flag: " + flagID);
		}
	}
		
	public static void ClearTutorialFlag(string flagID)
	{
		// Clearing a flag that is not active does nothing.
		if( s_activeTutorialFlags.Contains( flagID ) )
		{
			s_activeTutorialFlags.Remove( flagID ); 
			UnityEngine.MonoBehaviour.print("########## ENDING sequence flag: " + flagID);
		}
	}
	
	/// <summary>
	/// Resets the four completion booleans and empties the flag list, but leaves
	/// s_allInterventionsDisabled unchanged.
	/// </summary>
	public static void ClearTutorialFlags()
	{
		s_craftingTutorialCompleted = false;
		s_craftingCollectTutorialCompleted = false;
		s_wargearDragEquipTutorialCompleted = false;
		s_wargearDetailEquipTutorialCompleted = false;
		
		s_activeTutorialFlags.Clear();
	}
		
	public static void UpdateTutorialFlags() 
	{
		// An unlocked feature marks both related tutorials complete without looking up
		// interventions. Otherwise, each boolean copies the Done value of its intervention, which
		// is fetched by a fixed ID.
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.FullCrafting))
		{
			s_craftingTutorialCompleted = true;
			s_craftingCollectTutorialCompleted = true;
		}
		else
		{
			Intervention intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ03Crafting_05");
			s_craftingTutorialCompleted = intervention.Done;
		
			intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ03Crafting_05A");
			s_craftingCollectTutorialCompleted = intervention.Done;
		}
		
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.OtherWargearButtons))
		{
			s_wargearDragEquipTutorialCompleted = true;
			s_wargearDetailEquipTutorialCompleted = true;
		}
		else
		{
			Intervention intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ02EquipShield_06");
			s_wargearDragEquipTutorialCompleted = intervention.Done;
		
			intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ02AEquipGatling_03");
			s_wargearDetailEquipTutorialCompleted = intervention.Done;
		}
	}
	
	
	private static bool CheckFlag(string flagIDToCheck)
	{
		if (s_allInterventionsDisabled)
		{
			return false;
		}

		return s_activeTutorialFlags.Contains( flagIDToCheck ); 
	}
}
