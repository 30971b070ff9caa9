/*
 * Sizes an overlay camera and rect to a photo capture, fills in the player's knight name, level
 * and gear score, then has each child timed-event overlay decide whether to show.
 */
using UnityEngine;

public class KnightPhotoOverlay : MonoBehaviour
{
	public DrateLinMeshPro m_knightName;

	public DrateLinMeshPro m_knightLevel;

	public DrateLinMeshPro m_knightGearRating;

	public Camera m_overlayCamera;

	public RectTransform m_overlayRectTransform;

	public void Setup(int captureWidth, int captureHeight)
	{
		// Integer division: an odd height such as 1081 gives an orthographic size of 540.
		m_overlayCamera.orthographicSize = captureHeight / 2;
		Vector2 sizeDelta = new Vector2(captureWidth, captureHeight);
		m_overlayRectTransform.sizeDelta = sizeDelta;
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		m_knightName.text = playerData.GetKnightName().ToUpper();
		m_knightLevel.text = playerData.GetCurrentLevel().ToString();
		m_knightGearRating.text = GameText.GetGearScoreString(GameData.GetInstance().GetMainKnightState().CalcTotalGearScore());
		// Passing true includes inactive children, so overlays hidden by an earlier call can be
		// switched back on.
		DDNADrivenOverlay[] componentsInChildren = GetComponentsInChildren<DDNADrivenOverlay>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].ActivateIfNecessary();
		}
	}
}
