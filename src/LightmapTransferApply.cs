using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Applies the baked lightmaps of an environment scene, which are kept as textures under
/// Resources/Lightmaps/&lt;scene name&gt;/, to the lighting in use. A scene with no such textures
/// keeps the lightmaps it loaded with.
/// </summary>
public static class LightmapTransferApply
{
	private const string k_lightmapsFolder = "Lightmaps/";

	/// <summary>
	/// The lightmaps of the active scene replace those in use.
	/// </summary>
	public static void AssignLightmaps()
	{
		AssignLightmaps(SceneManager.GetActiveScene().name, false);
	}

	/// <summary>
	/// The scene's lightmaps are added after those in use when append is set (a patrol section
	/// joining the sections before it), and replace them otherwise.
	/// </summary>
	public static void AssignLightmaps(string sceneName, bool append)
	{
		object[] textures = Resources.LoadAll(k_lightmapsFolder + sceneName, typeof(Texture2D));
		if (textures == null || textures.Length == 0)
		{
			return;
		}

		LightmapData[] existing = append ? LightmapSettings.lightmaps : null;
		int existingCount = existing != null ? existing.Length : 0;

		LightmapData[] lightmaps = new LightmapData[existingCount + textures.Length];
		for (int i = 0; i < existingCount; i++)
		{
			lightmaps[i] = existing[i];
		}

		for (int i = 0; i < textures.Length; i++)
		{
			lightmaps[existingCount + i] = new LightmapData();
			lightmaps[existingCount + i].lightmapColor = textures[i] as Texture2D;
		}

		LightmapSettings.lightmaps = lightmaps;
	}
}
