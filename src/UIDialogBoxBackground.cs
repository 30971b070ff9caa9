/*
 * When blur is enabled, turns the screen blur under the main camera on or off with this
 * background, and on enable shows the blur's texture in the background image.
 */
using UnityEngine;

public class UIDialogBoxBackground : PTUIDialogBoxBackground
{
	public bool m_useBlurEffect;

	protected override void EnableEffect(bool enable)
	{
		if (m_useBlurEffect)
		{
			Camera mainCamera = PTUIScreenManager.GetMainCamera();
			ScreenBlur2 componentInChildren = mainCamera.GetComponentInChildren<ScreenBlur2>();
			if (enable)
			{
				componentInChildren.EnableProcessing(true, true);
				m_image.texture = componentInChildren.GetTexture();
			}
			else
			{
				componentInChildren.EnableProcessing(false, false);
			}
		}
	}
}
