using UnityEngine;

/// <summary>
/// The popup of a tutorial intervention: a character's portrait and words in one of the custom
/// layouts, and, when the popup points at a button, the arrow callout on that button.
/// </summary>
public class UIDialog_StoryPopup : UIDialog_Intervention
{
	[SerializeField]
	private PTUICustomLayoutGroup m_customLayoutContainer;

	/// <summary>
	/// The layout that a popup raised from code (ThrowFakeStoryPopup) is shown in.
	/// </summary>
	[SerializeField]
	private string m_fakePopupLayout = string.Empty;

	private const string k_stringsBlock = "TextBlock_Main";

	public void SetUp(InterventionPopup popup)
	{
		m_customLayoutContainer.Open(popup.CustomScene);

		if (!string.IsNullOrEmpty(popup.ButtonName) && TutorialCallOut.GetInstance() != null)
		{
			TutorialCallOut.GetInstance().Open(popup);
		}
	}

	/// <summary>
	/// Shows a character saying one string, as an intervention popup would, outside any
	/// intervention.
	/// </summary>
	public static void ThrowFakeStoryPopup(string stringID, string characterImage)
	{
		UIDialog_StoryPopup dialog = (UIDialog_StoryPopup)PTUIDialogManager.GetListedDialog("UIDialog_StoryPopup");

		PTUICustomLayoutScene scene = new PTUICustomLayoutScene();
		scene.Name = stringID;
		scene.Layout = dialog.m_fakePopupLayout;
		scene.Images = new string[] { characterImage };
		scene.StringsBlock = k_stringsBlock;
		scene.Strings = new string[] { stringID };

		InterventionPopup popup = new InterventionPopup();
		popup.CustomScene = scene;
		popup.ButtonName = string.Empty;

		dialog.SetUp(popup);
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Solid);
	}
}
