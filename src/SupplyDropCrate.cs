/*
 * Runs a crate's door, body and glow animations and tracks which phase they are in. The public
 * calls start named clips on each child's Animation component and set the state. Update then polls
 * only the upper door each frame. It moves Opening to Opened, or Closing to Closed, once that
 * door's clips stop. Callers read the phase through GetState.
 */
using UnityEngine;

public class SupplyDropCrate : MonoBehaviour {
	public enum EState {
		None,
		Opening,
		Closing,
		Opened,
		Closed,
		Selecting
	}
	[SerializeField]
	private GameObject m_doorUpper = null;
	[SerializeField]
	private GameObject m_doorLower = null;
	[SerializeField]
	private GameObject m_crate = null;
	[SerializeField]
	private GameObject m_glow = null;
	/// <summary>
	/// Starts as Closed, and only Update and the public calls change it.
	/// </summary>
	private EState m_state = EState.Closed;
	
	// Update is called once per frame
	void Update () {
		switch (m_state)
		{
		case EState.Opening:
		{
			// Only the upper door is checked, so lower door or crate clips may still be running
			// when the state changes.
			if (!m_doorUpper.GetComponent<Animation>().IsPlaying("B_Door_Upper_Move_Right") &&
				!m_doorUpper.GetComponent<Animation>().IsPlaying("B_Door_Upper_Move_Left"))
			{
				m_state = EState.Opened;
			}
		}
		break;
		case EState.Closing:
		{
			if (!m_doorUpper.GetComponent<Animation>().IsPlaying("A_Door_Upper_Move_Right") &&
				!m_doorUpper.GetComponent<Animation>().IsPlaying("A_Door_Upper_Move_Left"))
			{
				m_state = EState.Closed;
			}
		}
		break;
		}
	}
	public void SelectCrate()
	{
		m_doorUpper.GetComponent<Animation>().Play("Door_Upper_Select");
		m_doorLower.GetComponent<Animation>().Play("Door_Lower_Select");
		m_crate.GetComponent<Animation>().Play("UberCrate_Select_Drop_Open");
		m_glow.GetComponent<Animation>().Play("Uber_Loot_Crate_Glow_Opening");
		// Update has no case for Selecting, so the state stays here until an exit, open or close
		// call.
		m_state = EState.Selecting;
	}
	public void ExitCrate()
	{
		// Plays the same door clips as CloseDoorLeft, so Update's Closing check waits on
		// A_Door_Upper_Move_Left.
		m_doorUpper.GetComponent<Animation>().Play("A_Door_Upper_Move_Left");
		m_doorLower.GetComponent<Animation>().Play("A_Door_Lower_Move_Left");
		m_crate.GetComponent<Animation>().Play("UberCrate_Select_Drop_Close");
		m_state = EState.Closing;
	}
	public void OpenDoorLeft()
	{
		m_doorUpper.GetComponent<Animation>().Play("B_Door_Upper_Move_Left");
		m_doorLower.GetComponent<Animation>().Play("B_Door_Lower_Move_Left");
		m_state = EState.Opening;
	}
	public void OpenDoorRight()
	{
		m_doorUpper.GetComponent<Animation>().Play("B_Door_Upper_Move_Right");
		m_doorLower.GetComponent<Animation>().Play("B_Door_Lower_Move_Right");
		m_state = EState.Opening;
	}
	public void CloseDoorLeft()
	{
		m_doorUpper.GetComponent<Animation>().Play("A_Door_Upper_Move_Left");
		m_doorLower.GetComponent<Animation>().Play("A_Door_Lower_Move_Left");
		m_state = EState.Closing;
	}
	public void CloseDoorRight()
	{
		m_doorUpper.GetComponent<Animation>().Play("A_Door_Upper_Move_Right");
		m_doorLower.GetComponent<Animation>().Play("A_Door_Lower_Move_Right");
		m_state = EState.Closing;
	}
	public EState GetState()
	{
		return m_state;
	}
}
