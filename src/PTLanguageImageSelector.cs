using UnityEngine;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Image))]
public class PTLanguageImageSelector : MonoBehaviour 
{
	[System.Serializable]
		public struct LocalisedImage
	{
		public PTLanguage lang;
		public Sprite image;
	}
	public LocalisedImage[] localisedImages;

	/// <summary>
	/// Sets the Image sprite to the entry whose lang matches PTLanguages.GetCurrentLanguage().
	/// </summary>
	void Start () 
	{
		PTLanguage current_lang = PTLanguages.GetCurrentLanguage();
		
		// When nothing matches, FirstOrDefault returns a default LocalisedImage.
		LocalisedImage image = localisedImages.FirstOrDefault(item => { return item.lang == current_lang; });
		
		if (image.lang != PTLanguage.None)
		{
			gameObject.GetComponent<Image>().sprite = image.image;
		}
	}
}
