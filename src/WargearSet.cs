/*
 * Gathers the WargearItem components beneath this object's transform and keeps those whose names
 * match a database definition. Names without a match are logged and ignored. RescanData rebuilds
 * m_Items, and HideAll and ShowAll rescan before deactivating or activating every collected item.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WargearSet : MonoBehaviour
{
    public List<WargearItem> m_Items = new List<WargearItem>();
    public int m_minLevel;
    public int m_maxLevel = 100;
    public bool m_namedItemsOnly;

    public void RescanData()
    {
        m_Items.Clear();

        ScanForItemsRecursive(transform);
    }

    /// <summary>
    /// Recursion stops at the first WargearItem on each branch, so items nested under another item
    /// are not collected.
    /// </summary>
    private void ScanForItemsRecursive(Transform t)
    {
        int childCount = t.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            Transform tfm = t.GetChild(i);
            WargearItem wgi = tfm.GetComponent<WargearItem>();
            if (wgi != null)
            {
                AddItem(wgi);
            }
            else
            {
                ScanForItemsRecursive(tfm);
            }
        }
    }

    private void AddItem(WargearItem wgi)
    {
        // Looked up by the item's object name.
        WargearItemDef def = WargearDatabase.GetInstance().FindItemDef(wgi.name);

        if (def != null)
        {
            m_Items.Add(wgi);
        }
        else
        {
            PTEditorUtil.Log("Warning! - '" + wgi.name + "' is not a valid wargear item name! Item will be ignored!");
        }
    }

    public void UpdateAllPrefabs()
    {

    }

    /// <summary>
    /// Creates the directory part of fileName when it does not exist yet.
    /// </summary>
    private void CreateDirIfNotPresent(string fileName)
    {
        string dir = Path.GetDirectoryName(fileName);
        bool dirExists = Directory.Exists(dir);
        if (!dirExists)
        {
            Directory.CreateDirectory(dir);
        }
    }

    public void HideAll()
    {
        RescanData();

        foreach (WargearItem itm in m_Items)
        {
            itm.gameObject.SetActive(false);
        }
    }

    public void ShowAll()
    {
        RescanData();

        foreach (WargearItem itm in m_Items)
        {
            itm.gameObject.SetActive(true);
            // Each shown item also runs its preview attachment.
            itm.DoPreviewAttachment();
        }
    }
}
