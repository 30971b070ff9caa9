using UnityEngine;
using TMPro;

/// <summary>
/// Helpers for walking and changing a scene hierarchy.
/// </summary>
public static class SceneUtil
{
	/// <summary>
	/// Depth-first search below root for the first object called name; root itself is not checked.
	/// Null when root is null or nothing matches.
	/// </summary>
	public static GameObject FindChildGameObjectRecursive(GameObject root, string name)
	{
		if (root == null)
		{
			return null;
		}

		foreach (Transform child in root.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}

			GameObject found = FindChildGameObjectRecursive(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	/// <summary>
	/// Rebuilds the mesh of every TextMesh Pro text below root, inactive ones included, so text set
	/// this frame is drawn by a render made before the next layout pass.
	/// </summary>
	public static void ForciblyRefreshTextMeshProRecursive(Transform root)
	{
		TextMeshProUGUI[] texts = root.GetComponentsInChildren<TextMeshProUGUI>(true);
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].ForceMeshUpdate();
		}
	}

	/// <summary>
	/// Puts root and every object below it on the given layer.
	/// </summary>
	public static void SetLayerRecursive(GameObject root, int layer)
	{
		root.layer = layer;

		foreach (Transform child in root.transform)
		{
			SetLayerRecursive(child.gameObject, layer);
		}
	}

	/// <summary>
	/// True when t is ancestor itself or lies anywhere below it.
	/// </summary>
	public static bool IsDescendantOf(Transform ancestor, Transform t)
	{
		while (t != null)
		{
			if (t == ancestor)
			{
				return true;
			}
			t = t.parent;
		}

		return false;
	}
}
