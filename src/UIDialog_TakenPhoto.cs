/*
 * Dialog that shows a photo texture, set through SetPhotoImage, in a raw image and closes from
 * each of its save and post handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog_TakenPhoto : PTUIDialogBase
{
	[SerializeField]
	private RawImage m_photoImage;

	public void SetCapture(PTPhotoCapture capture)
	{
	}

	public void SetPhotoImage(Texture texture)
	{
		m_photoImage.texture = texture;
	}

	public void SavePhoto()
	{
		Close();
	}

	public void PostPhoto_Facebook()
	{
		Close();
	}

	public void PostPhoto_Twitter()
	{
		Close();
	}

	public override void Close()
	{
		base.Close();
	}
}
