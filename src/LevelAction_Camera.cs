using UnityEngine;

/// <summary>
/// Switches the game camera to CameraName over BlendTime, first handing the camera the config or
/// fixed point data that suits its kind.
/// </summary>
[System.Serializable]
public class LevelAction_Camera : LevelAction
{
	public enum CameraType
	{
		Gameplay,
		Cinematic
	}

	public CameraType CamType;
	public string CameraName = string.Empty;
	public float BlendTime = 1.0f;

	public CameraDefDefault DefaultConfig;
	public CameraDefOffsetFromPlayer OffsetFromPlayerConfig;
	public FixedPointCameraData FixedPointData;

	protected override bool Process(float fTimeStep)
	{
		CameraManager camMgr = Game.GetInstance().GetCameraManager();
		CameraBase cam = camMgr.FindGameCamera(CameraName);

		CameraDefault camDefault = cam as CameraDefault;
		if (camDefault != null && DefaultConfig != null)
		{
			camDefault.SwitchConfig(DefaultConfig, BlendTime);
		}

		CameraOffsetFromPlayer camOffset = cam as CameraOffsetFromPlayer;
		if (camOffset != null && OffsetFromPlayerConfig != null)
		{
			camOffset.SwitchConfig(OffsetFromPlayerConfig, BlendTime);
		}

		CameraFixedPoint camFixed = cam as CameraFixedPoint;
		if (camFixed != null && FixedPointData != null)
		{
			camFixed.SetData(FixedPointData, BlendTime);
		}

		camMgr.SwitchGameCamera(CameraName, BlendTime);
		return true;
	}
}
