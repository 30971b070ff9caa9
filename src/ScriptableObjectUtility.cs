using UnityEngine;

/// <summary>
/// Helpers for settings kept in ScriptableObject assets.
/// </summary>
public static class ScriptableObjectUtility
{
	/// <summary>
	/// The settings asset of that name from Resources; when the build has none, a new instance
	/// holding the class defaults.
	/// </summary>
	public static T FindOrCreateSettingsAsset<T>(string assetName) where T : ScriptableObject
	{
		T asset = Resources.Load(assetName) as T;

		if (asset == null)
		{
			asset = ScriptableObject.CreateInstance<T>();
		}

		return asset;
	}
}
