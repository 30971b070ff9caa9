/*
 * Shows the crates the player lost as a row of icons cloned from a template item. Show sorts the
 * list with CrateOpeningOrderComparer, sizes the grid cells, destroys the clones left by the last
 * call, and then makes new clones. Any earlier display is fully replaced on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LostLootDisplay : MonoBehaviour
{
    public GameObject m_noLootMessage; 
    public LostLootItem m_itemTemplate;
    public int m_maxSize;
    public int m_totalWidth;
    public int m_limit = 5;         //num of item displaya at max

    /// <summary>
    /// The crate list is sorted in place, so the caller's list keeps the new order. Cell size is
    /// total width divided by the full crate count and then capped at m_maxSize. For example, 600 /
    /// 4 gives 150, which is clamped to 120 if m_maxSize is 120. At most m_limit clones are made.
    /// </summary>
    public void Show(List<InventoryItem> crates)
    {
        CrateOpeningOrderComparer comparer = new CrateOpeningOrderComparer();
        crates.Sort(comparer);

        bool weGotLoot = crates.Count > 0;

        if (m_noLootMessage != null)
            m_noLootMessage.SetActive(!weGotLoot);

        // The template stays hidden and is only copied, so it never counts as a shown item.
        m_itemTemplate.gameObject.SetActive(false);

        // s = total / n
        if (m_totalWidth > 0 && crates.Count>0)
        {
            float size = (float)m_totalWidth / (float) crates.Count;
            size = Mathf.Clamp(size, 0, (float)m_maxSize);
            
            GridLayoutGroup group = m_itemTemplate.transform.parent.GetComponent<GridLayoutGroup>();
            if (group != null)
            {
                group.cellSize = new Vector2(size, size);
            }
        }

        List<GameObject> go = new List<GameObject>();
        Transform parent = m_itemTemplate.transform.parent;
        for(int i=0; i<parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);            
            // Skipping the template keeps it alive for later calls. Only children that carry a
            // LostLootItem are removed.
            if(child.GetComponent<LostLootItem>() != null && child != m_itemTemplate.transform)
            {
                go.Add(child.gameObject);
            }
        }
        foreach(GameObject obj in go)
        {
            Destroy(obj);
        }

        
        for (int i = 0; i < crates.Count; i++)
        {
            if (i < m_limit)
            {
                GameObject obj = Instantiate(m_itemTemplate.gameObject);
                // With false, the clone keeps its local layout values and so fits the grid.
                obj.transform.SetParent(m_itemTemplate.transform.parent, false);
                LostLootItem item = obj.GetComponent<LostLootItem>();
                ItemQuality q = crates[i].GetQuality();
                item.SetQuality(q);

                obj.SetActive(true);
            }
        }
    }
}
