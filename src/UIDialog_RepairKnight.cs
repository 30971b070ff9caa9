using UnityEngine;

/// <summary>
/// Tells the player how damaged the knight is. The knight repairs itself over time (see
/// GameDataPlayer.UpdateStructuralIntegrity); the dialog shows the integrity as it stands now.
/// </summary>
public class UIDialog_RepairKnight : PTUIDialogBase
{
	[SerializeField]
	private DrateLinMeshPro m_integrityText;

	public override void Open()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		playerData.UpdateStructuralIntegrity();
		m_integrityText.text = playerData.GetStructuralIntegrity().ToString("p0");
		base.Open();
	}
}
