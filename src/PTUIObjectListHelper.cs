using UnityEngine;

/// <summary>
/// Fills UI lists with copies of a template entry.
/// </summary>
public static class PTUIObjectListHelper
{
	/// <summary>
	/// Makes the list hold exactly iCount children: copies of the template are added, surplus
	/// children are removed at once, so child i can be read straight after the call.
	/// </summary>
	public static void RepopulateObjectList(int iCount, GameObject template, GameObject list)
	{
		Transform listTransform = list.transform;
		while (listTransform.childCount > iCount)
		{
			Transform child = listTransform.GetChild(listTransform.childCount - 1);
			child.SetParent(null, false);
			Object.Destroy(child.gameObject);
		}
		while (listTransform.childCount < iCount)
		{
			GameObject entry = Object.Instantiate(template, listTransform, false);
			entry.SetActive(true);
		}
	}
}
