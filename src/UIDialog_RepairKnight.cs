using UnityEngine;

/// <summary>
/// Offers to repair a knight too damaged to start a mission. The knight repairs itself over time
/// (see GameDataPlayer.UpdateStructuralIntegrity); the dialog shows the integrity as it stands now
/// and the gold that repairs it at once, which is spent through the game's spend path. Once
/// repaired, the mission start that asked goes on.
/// </summary>
public class UIDialog_RepairKnight : PTUIDialogBase
{
	[SerializeField]
	private DrateLinMeshPro m_integrityText;

	[SerializeField]
	private DrateLinMeshPro m_costText;

	private GameDataPlayer.OnIntegrityCheckOKDelegate m_onRepaired;

	/// <summary>
	/// What goes on once the knight is repaired; nothing when the dialog is opened from the
	/// integrity meter.
	/// </summary>
	public void SetOnRepaired(GameDataPlayer.OnIntegrityCheckOKDelegate onRepaired)
	{
		m_onRepaired = onRepaired;
	}

	public override void Open()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		playerData.UpdateStructuralIntegrity();
		m_integrityText.text = playerData.GetStructuralIntegrity().ToString("p0");
		m_costText.text = GameText.GetCurrencyString(ECurrencyType.Hard, playerData.GetRepairCost());
		base.Open();
	}

	public override void Close()
	{
		m_onRepaired = null;
		base.Close();
	}

	/// <summary>
	/// The repair button: the gold is spent (asked to confirm, or the insufficient currency dialog
	/// when the player is short), then the knight is whole and the mission start goes on.
	/// </summary>
	public void RepairButtonPressed()
	{
		GameDataPlayer.OnIntegrityCheckOKDelegate onRepaired = m_onRepaired;
		UIActions.GetInstance().SpendCurrency("STR_REPAIR_KNIGHT", true, ECurrencyType.Hard, GameData.GetInstance().GetPlayerData().GetRepairCost(), () =>
		{
			GameData.GetInstance().GetPlayerData().RepairStructuralIntegrity();
			if (onRepaired != null)
			{
				onRepaired();
			}
		});
		Close();
	}
}
