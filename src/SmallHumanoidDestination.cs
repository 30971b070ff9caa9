using UnityEngine;

/// <summary>
/// Tracks how many humanoids are assigned to a destination, up to a limit checked by IsFull.
/// </summary>
public interface SmallHumanoidDestination {
	/// <summary>
	/// Is this destination full - number of AttackableSmallHumanoids.
	/// </summary>
	bool IsFull();

	/// <summary>
	/// Add an AttackableSmallHumanoid to the number of those assigned to this destination.
	/// Bounds checking should be provided
	/// </summary>
	void AddHumanoid( AttackableSmallHumanoid ash );
	
	/// <summary>
	/// Remove an AttackableSmallHumanoid from the number of those assigned to this destination.
	/// Bounds checking should be provided
	/// </summary>
	void Release( AttackableSmallHumanoid ash );

	/// <summary>
	/// Get a target point and direction on this destination for the given humanoid
	/// </summary>
	bool GetTargetPoint(AttackableSmallHumanoid ash, out Vector3 vPos, out Vector3 vDir);

	/// <summary>
	/// Get the point on this destination that is the closest to the given input position
	/// </summary>
	Vector3 SelectClosestAvailablePoint( Vector3 vPos, out bool validPointFound );

	/// <summary>
	/// Get the Cover Point Group this small humanoid destination belongs
	/// </summary>
	ECoverPointGroup GetCoverPointGroup();

	/// <summary>
	/// ID of this destination.
	/// </summary>
	string GetID();
}
