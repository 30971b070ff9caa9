/*
 * Fills a Unity scroll list with pooled entry objects for inventory items, optionally inserts
 * category sub-headings, tracks the selected item, and lets a sideways drag slide an entry until
 * it turns into that entry's own drag. PopulateItemList reuses the list parent's existing
 * children, returns surplus ones to the pool and allocates more from it, so CreateObjectPools has
 * to run before the list is filled. Pointer drags are forwarded to the ScrollRect and also drive
 * the slide: StartItemSlide records where the grab began, UpdateItemSlide tracks the pointer or
 * hands over to the entry once the pointer passes the edge, Update animates the grabbed button,
 * and EndItemSlide snaps it back. Entry callbacks are relayed to the receiver given to
 * SetReceiver, which has to be set before any of them fire. Each frame, entries fully inside the
 * visible area are marked seen, and ClearNewFlags clears the new flag only on those.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Because this object takes the drag events itself, each handler forwards them to the ScrollRect
/// by hand so the list still scrolls vertically.
/// </summary>
public class InventoryItemList : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region UI INSPECTOR EXPOSED MEMBERS

    [SerializeField] private GameObject                 m_itemListParent;
    [SerializeField] private InventoryItemListEntry     m_itemListEntryTemplate;
    [SerializeField] private SubHeaderListEntry         m_subHeaderEntryTemplate;
    [SerializeField] private ScrollRect                 m_itemScrollRect;
    [SerializeField] private ItemScrapper               m_scrapper;
    /// <summary>
    /// Chooses the edge an item is pulled toward; None turns item sliding off, though drags still
    /// scroll and widen the list.
    /// </summary>
    [SerializeField] private ItemDragDirections         m_itemDragDir;
    /// <summary>
    /// Offset a grabbed button moves to even with no pointer progress; the slide distance is added
    /// in proportion to progress, so the default maximum offset is 30 + 50 = 80.
    /// </summary>
    [SerializeField] private float                      m_grabNudgeDistX        = 30;
    [SerializeField] private float                      m_grabSlideDistX        = 50;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the Lerp factor, so at 60 fps the default moves the
    /// button about 17/60 ≈ 0.28 of the remaining gap each frame.
    /// </summary>
    [SerializeField] private float                      m_grabAnimSpeed         = 17;

    #endregion
    
    #region ENUMS
    
    public enum ItemDragDirections
    {
        None,
        LeftEdge,
        RightEdge
    }

    /// <summary>
    /// The numeric values index the heading string array built in PopulateItemList, so the order
    /// here and there has to match.
    /// </summary>
    private enum SubHeadings
    {
        Upgradeable,
        EquippedWeapon,
        EquippedArmour,
        UnequippedWeapon,
        UnequippedArmour,
        
        Count
    }
    
    #endregion

    #region NESTED TYPES

    /// <summary>
    /// Pairs a heading with the list index of the first item in its category; CompareTo orders by
    /// that index so headings are inserted top to bottom.
    /// </summary>
    private class SubHeader : System.IComparable<SubHeader>
    {
        public SubHeadings m_heading;
        public int m_itemIndex;
        public SubHeader(SubHeadings heading, int itemIndex)
        {
            m_heading = heading;
            m_itemIndex = itemIndex;
        }
        
        public int CompareTo(SubHeader other)
        {
            if (m_itemIndex < other.m_itemIndex)
            {
                return -1;
            }

            if (m_itemIndex > other.m_itemIndex)
            {
                return 1;
            }

            return 0;
        }
    }

    #endregion
    
    #region PRIVATE MEMBERS

    // object pools
    private const    int                                     DefaultNumListEntryObjectsInPool = 10;
    /// <summary>
    /// Initial pool sizes only; PTPoolManager is asked for more objects as needed.
    /// </summary>
    private const    int                                     DefaultNumSubHeadersInPool = 5;

    /// <summary>
    /// Flags read through CheckModeFlag (HighlightSelected, ShowCategories, ShowUpgradesCategory)
    /// and passed to every entry in ShowItem.
    /// </summary>
    private InventoryItemListMode                           m_mode;
    private IInventoryItemListParent                        m_receiver;
    /// <summary>
    /// Compared by reference against each entry's item to decide which entry shows as selected.
    /// </summary>
    private InventoryItem                                   m_selected;

    // drag to scrap
    private List<GameObject>                                m_mainButtons = new List<GameObject>();
    /// <summary>
    /// Pointer position as a fraction of the list width, rising toward the drag edge; lowered in
    /// SlideButtonTowardsDesiredPos whenever the pointer moves back past it.
    /// </summary>
    private float                                           m_grabPosX_Start;
    private float                                           m_grabPosX_Current;
    /// <summary>
    /// Non-null only while a button is being slid; Update animates it only in that case.
    /// </summary>
    private RectTransform                                   m_grabbedItemTrans;
    private bool                                            m_dragAndDropEnabled = true;
    /// <summary>
    /// Set once the entry's own drag has begun, after which slide updates are ignored until the
    /// drag ends.
    /// </summary>
    private bool                                            m_dragAndDropStarted;
    /// <summary>
    /// Sign applied to the slide offset: -1 moves the button left, 1 moves it right.
    /// </summary>
    private float                                           m_itemDragDirection = 1.0f;

    // drag to extend
    private bool                                            m_scrollListIsWidened;

    // quick equip feature: on drag end, we reselect last selected item after moving it to new position in list
    private Vector3                                         m_lastSelectedWorldPos = Vector3.zero;

    #endregion
    
    #region MONOBEHAVIOUR

    /// <summary>
    /// None maps to 1, but the slide methods return early for None, so that sign is never used for
    /// movement.
    /// </summary>
    private void OnEnable()
    {
        switch (m_itemDragDir)
        {
            case ItemDragDirections.LeftEdge:
                m_itemDragDirection = -1;
                break;
            case ItemDragDirections.RightEdge:
                m_itemDragDirection = 1;
                break;
            case ItemDragDirections.None:
                m_itemDragDirection = 1;
                break;
        }
    }

    /// <summary>
    /// Skips both the animation and the seen-flag pass while the list parent is inactive.
    /// </summary>
    private void Update()
    {
        if (!m_itemListParent.gameObject.activeSelf)
        {
            return;
        }

        if (m_grabbedItemTrans != null)
        {
            SlideButtonTowardsDesiredPos();
        }

        SetSeenFlagsForDisplayedItems();
    }
    
    #endregion

    #region IDRAGHANDLER

    /// <summary>
    /// The ScrollRect is fed the event first, so vertical scrolling starts even when the drag also
    /// grabs an item.
    /// </summary>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        m_itemScrollRect.OnBeginDrag (eventData);
        
        if(m_dragAndDropEnabled)
        {
            StartItemSlide(eventData);    
        }

        // Widening happens on every drag, whether or not drag-and-drop is enabled, and OnEndDrag
        // undoes it unconditionally to keep the width balanced.
        TemporarilyWidenScrollRect();
        
        // Prepares the haptic generators before any impact is triggered, for example the one in
        // OnItemScrapped.
        Haptics.Instance.Prewarm_ImpactGenerators();
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        m_itemScrollRect.OnDrag (eventData);

        if(m_dragAndDropEnabled)
        {
            UpdateItemSlide (eventData);    
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        m_itemScrollRect.OnEndDrag (eventData);
        
        if(m_dragAndDropEnabled)
        {
            EndItemSlide();
        }

        // Undoes the widening from OnBeginDrag; the flag check inside makes this harmless if
        // OnItemDragStart already narrowed the list.
        ReturnScrollRectToRegularWidth();
    }

    #endregion

    #region IINVENTORYITEMLISTPARENT RECEIVER

    public void SetReceiver(IInventoryItemListParent receiver)
    {
        m_receiver = receiver;
    }

    public virtual void OnItemDeselected(InventoryItemListEntry entry)
    {
        m_receiver.OnItemDeselected(entry);
    }

    public virtual void OnItemEquipped(InventoryItemListEntry entry)
    {
        // Maps to the receiver's OnItemDragEquipped, not a method of the same name.
        m_receiver.OnItemDragEquipped(entry);
    }

    /// <summary>
    /// The receiver is told first, then the scrapper starts on the entry; OnItemScrapped ends the
    /// scrapper after notifying the receiver.
    /// </summary>
    public void OnItemScrapStart(InventoryItemListEntry entry)
    {
        m_receiver.OnItemScrapStart(entry);
        m_scrapper.Begin(entry);
    }
    
    public void OnItemScrapped(InventoryItemListEntry entry)
    {
        m_receiver.OnItemScrapped(entry);
        m_scrapper.End();
        Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
    }

    /// <summary>
    /// After the receiver is notified, Select refreshes every entry's highlight and records the
    /// entry's world position.
    /// </summary>
    public void OnItemSelected(InventoryItemListEntry entry)
    {
        m_receiver.OnItemSelected(entry);
        Select (entry.GetItem());
    }

    /// <summary>
    /// Scrolling is switched off while the entry itself is dragged, and the width is restored at
    /// once; OnItemDragEnd or EnableListScrolling turns scrolling back on.
    /// </summary>
    public virtual void OnItemDragStart(InventoryItemListEntry entry)
    {
        m_receiver.OnItemDragStart(entry);

        m_itemScrollRect.enabled = false;

        ReturnScrollRectToRegularWidth();
    }

    public virtual void OnItemDragEnd(InventoryItemListEntry entry)
    {
        m_receiver.OnItemDragEnd(entry);

        m_itemScrollRect.enabled = true;
    }

    public void EndScrapItem (InventoryItemListEntry entry)
    {
        entry.EndScrap();
    }

    public void EnableListScrolling()
    {
        m_itemScrollRect.enabled = true;
    }

    #endregion

    #region public methods

    public Vector3 LastSelectedWorldPos
    {
        get { return m_lastSelectedWorldPos; }
    }

    /// <summary>
    /// The templates are the pool keys used later by AllocFromPool and ReturnToPool, so this must
    /// run before PopulateItemList needs to allocate.
    /// </summary>
    public void CreateObjectPools()
    {
        PTPoolManager.InitPool(m_itemListEntryTemplate.gameObject, DefaultNumListEntryObjectsInPool);

        if (m_subHeaderEntryTemplate != null)
        {
            PTPoolManager.InitPool(m_subHeaderEntryTemplate.gameObject, DefaultNumSubHeadersInPool);
        }
    }

    /// <summary>
    /// Spawned children are handed back to their pools first, while those pools still exist, and
    /// only then are the pools removed.
    /// </summary>
    public void DestroyObjectPools()
    {
        DepopulateItemList();
        PTPoolManager.RemovePool(m_itemListEntryTemplate.gameObject);
        if (m_subHeaderEntryTemplate != null)
        {
            PTPoolManager.RemovePool(m_subHeaderEntryTemplate.gameObject);
        }
    }

    public void SetMode(InventoryItemListMode mode)
    {
        m_mode = mode;
    }

    /// <summary>
    /// The item list is modified in place: with removeEquipped, the first equipped item is removed
    /// from the caller's list. Keeping the scroll position is dropped when the count changes by
    /// more than one, e.g. 10 to 11 keeps it but 10 to 3 scrolls to the top.
    /// </summary>
    public void PopulateItemList (List<InventoryItem> items, bool removeEquipped, bool maintainScrollPos = true)
    {
        if (maintainScrollPos)
        {
            int oldItemCount = m_mainButtons.Count;
            int newItemCount = items.Count;
            if (Mathf.Abs(oldItemCount - newItemCount) > 1)
            {
                // completely different item list - maintaining scroll pos likely to
                // return an out of range value
                maintainScrollPos = false;
            }
        }
        
        // Read before any child changes, so it reflects the position the user was looking at.
        float oldYScrollPos = m_itemScrollRect.content.anchoredPosition.y;
        
        var highlightSelected = InventoryItemListEntry.CheckModeFlag (m_mode, InventoryItemListMode.HighlightSelected);
        
        // find equipped - remove from list and add to section header
        InventoryItem equippedItem = null;
        // Only the first equipped item is found; it is passed to every entry's ShowItem even after
        // being removed from the list.
        for (int i = 0, n = items.Count; i < n; ++i)
        {
            if (items[i].IsEquipped())
            {
                equippedItem = items[i];
                break;
            }
        }

        if (removeEquipped && equippedItem != null)
        {
            items.Remove (equippedItem);
        }

        // Surplus children are only collected here and returned to the pool after the loop, so the
        // children are left as they are while they are walked by index.
        int objectCount = m_itemListParent.transform.childCount;
        GameObject obj = null;
        GameObject current = null;
        m_mainButtons.Clear();
        int newItemIndex = 0;
        List<GameObject> destroyUs = new List<GameObject>();
        for (int i = 0; i < objectCount; ++i)
        {
            current = m_itemListParent.transform.GetChild(i).gameObject;
            InventoryItemListEntry newEntry = current.GetComponent<InventoryItemListEntry>();
            // Children without an entry component are headings: the heading template stays as a
            // hidden child, and pooled headings go back to the pool because headings are rebuilt
            // below.
            if (newEntry == null)
            {
                //doesn't have an item - this is just a placeholder - we can reuse it.
                if (current == m_subHeaderEntryTemplate.gameObject)
                {
                    current.SetActive (false);
                }
                else
                {
                    destroyUs.Add (current);
                }
                
                continue;
            }

            // Existing entries are reused in child order, so the first reused entry shows
            // items[0], the next items[1], and so on.
            if (newItemIndex < items.Count)
            {
                current.SetActive (true);
                SetUpEntry (newEntry, items[newItemIndex], equippedItem, highlightSelected);
                newItemIndex++;
            }
            else
            {
                // run out of new items to display
                if (current == m_itemListEntryTemplate.gameObject)
                {
                    current.SetActive(false);
                }
                else
                {
                    destroyUs.Add (current);
                }
            }
        }

        for (int i = 0, n = destroyUs.Count; i < n; ++i)
        {
            PTPoolManager.ReturnToPool (destroyUs[i]);
        }

        //instantiate as many more objects as we need
        for (; newItemIndex < items.Count; ++newItemIndex)
        {
            // Passing false to SetParent keeps the pooled object's local layout values instead of
            // preserving its world position.
            obj = PTPoolManager.AllocFromPool (m_itemListEntryTemplate.gameObject);
            obj.transform.SetParent(m_itemListParent.transform, false);
            obj.SetActive(true);

            InventoryItemListEntry newEntry = obj.GetComponent<InventoryItemListEntry>();
            SetUpEntry (newEntry, items[newItemIndex], equippedItem, highlightSelected);
        }
        
        // ensure scrolling is enabled
        m_itemScrollRect.enabled = true;

        // add the headings now
        if (items.Count > 0 && InventoryItemListEntry.CheckModeFlag (m_mode, InventoryItemListMode.ShowCategories))
        {
            // Order matches the SubHeadings enum values, which AddSubHeadings uses as indices into
            // this array.
            var subHeadings = new string[]
            {
                "STR_UPGRADEABLE_ITEMS",
                "STR_EQUIPPED_WEAPONS",
                "STR_EQUIPPED_ARMOUR",
                "STR_UNEQUIPPED_WEAPONS",
                "STR_UNEQUIPPED_ARMOUR"
            };

            AddSubHeadings(items, subHeadings);
        }
        
        // The maximum scroll is the last child's depth minus the viewport height, floored at 0;
        // e.g. last child at y -900 and viewport 400 give a maximum of 500, so a saved 700 becomes
        // 500.
        if (maintainScrollPos)
        {
            // scroll up so we can see the new position of selected item
            RectTransform rt = m_itemListParent.transform.GetChild(m_itemListParent.transform.childCount - 1).transform as RectTransform;
            float yMax = rt.anchoredPosition.y;
            oldYScrollPos = Mathf.Clamp (oldYScrollPos, 
                0,
                Mathf.Max (0.0f,
                    -yMax - ((RectTransform) m_itemScrollRect.transform).rect.height));
            m_itemScrollRect.content.anchoredPosition = new Vector2 (m_itemScrollRect.content.anchoredPosition.x, oldYScrollPos);
        }
        else
        {
            // scroll up to top, as user may need to see the new vertical position of newly added weapons
            m_itemScrollRect.verticalNormalizedPosition = 1;
        }

        // update the seen flags for newly displayed items
        SetSeenFlagsForDisplayedItems();
    }

    /// <summary>
    /// Each main button is registered once, so StartItemSlide can recognise a drag that began on an
    /// item's button.
    /// </summary>
    private void SetUpEntry (InventoryItemListEntry entry, InventoryItem item, InventoryItem equippedItem, bool highlightSelected)
    {
        if (!m_mainButtons.Contains (entry.MainButton.gameObject))
        {
            m_mainButtons.Add (entry.MainButton.gameObject);
        }
        entry.ShowItem (item, equippedItem, m_mode, false);
        entry.SetSelected(m_selected == item, highlightSelected);
    }

    /// <summary>
    /// Each item falls in the first matching category: upgradeable (only with
    /// ShowUpgradesCategory), equipped weapon, equipped armour, unequipped weapon, unequipped
    /// armour. A heading is recorded at the first item of each category, so each heading appears at
    /// most once.
    /// </summary>
    private void AddSubHeadings(List<InventoryItem> items, string[] headerStrIDs)
    {
        var subHeaders = new List<SubHeader>();
        var showUpgradesIndex = InventoryItemListEntry.CheckModeFlag (m_mode, InventoryItemListMode.ShowUpgradesCategory);

        for (var i = 0; i < items.Count; ++i)
        {
            if (items[i].CanBeUpgradedToSatisfyEntryConditions() && showUpgradesIndex)
            {
                if (subHeaders.Find(x => x.m_heading == SubHeadings.Upgradeable) == null)
                {
                    subHeaders.Add(new SubHeader(SubHeadings.Upgradeable, i));    
                }
            }
            else if (items[i].IsEquipped())
            {
                if (items[i].IsWeapon())
                {
                    if (subHeaders.Find(x => x.m_heading == SubHeadings.EquippedWeapon) == null)
                    {
                        subHeaders.Add(new SubHeader(SubHeadings.EquippedWeapon, i));    
                    }
                }
                else
                {
                    if (subHeaders.Find(x => x.m_heading == SubHeadings.EquippedArmour) == null)
                    {
                        subHeaders.Add(new SubHeader(SubHeadings.EquippedArmour, i));
                    }
                }
            }
            else if (items[i].IsWeapon())
            {
                if (subHeaders.Find(x => x.m_heading == SubHeadings.UnequippedWeapon) == null)
                {
                    subHeaders.Add(new SubHeader(SubHeadings.UnequippedWeapon, i));
                }
            }
            else
            {
                if (subHeaders.Find(x => x.m_heading == SubHeadings.UnequippedArmour) == null)
                {
                    subHeaders.Add(new SubHeader(SubHeadings.UnequippedArmour, i));
                }
            }
        }
        
        subHeaders.Sort();
        
        // Every inserted heading pushes later items down one place, so the offset grows per
        // heading; item indexes 0, 3 and 7 become insertion indexes 0, 4 and 9.
        int offset = 0;
        for (int i = 0, n = subHeaders.Count; i < n; ++i)
        {
            AddHeading (subHeaders[i].m_itemIndex + offset, headerStrIDs[(int)subHeaders[i].m_heading]);

            offset++;
        }
    }

    /// <summary>
    /// Index 0 reuses the heading template that is already a child; any other index takes a pooled
    /// copy and moves it to that sibling position.
    /// </summary>
    private void AddHeading(int insertionIndex, string strID)
    {
        GameObject obj = null;
        if (insertionIndex == 0)
        {
            obj = m_subHeaderEntryTemplate.gameObject;
        }
        else
        {
            obj = PTPoolManager.AllocFromPool (m_subHeaderEntryTemplate.gameObject);
            obj.transform.SetParent(m_itemListParent.transform, false);
            obj.transform.SetSiblingIndex(insertionIndex);
        }
        obj.SetActive(true);

        SubHeaderListEntry header = obj.GetComponent<SubHeaderListEntry>();
        header.SetTitle (strID);
    }

    /// <summary>
    /// An active child counts as visible when its bottom edge lies above the rect's min.y and its
    /// top edge lies below its max.y, with positions offset by the content's own y.
    /// </summary>
    private void SetSeenFlagsForDisplayedItems()
    {
        if (!m_itemListParent.gameObject.activeSelf)
        {
            return;
        }
        
        int objectCount = m_itemListParent.transform.childCount;
        float visibleAreaTop = m_itemScrollRect.gameObject.GetComponent<RectTransform>().rect.min.y;
        float visibleAreaBottom = m_itemScrollRect.gameObject.GetComponent<RectTransform>().rect.max.y;
        float parentYPos = m_itemListParent.transform.localPosition.y;
        // Once a visible entry has been found, the first active child outside the area ends the
        // loop, since the children below it are further down the list.
        bool okToBreak = false;
        for (int i = 0; i < objectCount; i++)
        {
            GameObject current = m_itemListParent.transform.GetChild(i).gameObject;
            if (current.activeSelf)
            {
                RectTransform currentRT = current.GetComponent<RectTransform>();
                float currentYPos = current.transform.localPosition.y;

                if (currentYPos + parentYPos + currentRT.rect.min.y > visibleAreaTop)
                {
                    if (currentYPos + parentYPos + currentRT.rect.max.y < visibleAreaBottom)
                    {
                        InventoryItemListEntry entry = current.GetComponent<InventoryItemListEntry>();
                        if (entry != null)
                        {
                            entry.SetWasSeen();
                            okToBreak = true;
                        }
                        // Visible headings continue the walk without setting okToBreak, so the
                        // loop is not stopped before the first visible entry.
                        continue;
                    }
                }

                if (okToBreak)
                {
                    break;
                }
            }
        }
    }

    // provide a way to make the view disappear even when we are in the middle of
    // a click or drag operation...
    public void ClearItemList()
    {
        // New flags are cleared while the entries still hold their items; repopulating with an
        // empty list then hides or pools every entry and scrolls to the top.
        ClearNewFlags();
        PopulateItemList(new List<InventoryItem>(), false, false);
    }

    /// <summary>
    /// Returns every spawned entry and heading to its pool, leaves both templates as children,
    /// unregisters main buttons and clears the selection.
    /// </summary>
    public void DepopulateItemList()
    {
        ClearNewFlags();
        
        int objectCount = m_itemListParent.transform.childCount;
        
        List<GameObject> destroyUs = new List<GameObject>();
        
        for (int i = 0; i < objectCount; ++i)
        {
            GameObject current = m_itemListParent.transform.GetChild(i).gameObject;
            InventoryItemListEntry newEntry = current.GetComponent<InventoryItemListEntry>();
            if (newEntry == null)
            {
                if (current != m_subHeaderEntryTemplate.gameObject)
                {
                    destroyUs.Add(current);
                }
                continue;
            }
            
            if (m_mainButtons.Contains(newEntry.MainButton.gameObject))
            {
                m_mainButtons.Remove(newEntry.MainButton.gameObject);
            }
            
            if (current != m_itemListEntryTemplate.gameObject)
            {
                destroyUs.Add (current);
            }
        }

        for (int i = 0, n = destroyUs.Count; i < n; ++i)
        {
            PTPoolManager.ReturnToPool (destroyUs[i]);
        }
        
        m_selected = null;
    }
    
    public void ClearNewFlags()
    {
        int objectCount = m_itemListParent.transform.childCount;
        // Walks children from last to first; only entries already marked seen have their item's
        // new flag cleared.
        while (--objectCount >= 0)
        {
            GameObject current = m_itemListParent.transform.GetChild(objectCount).gameObject;
            InventoryItemListEntry newEntry = current.GetComponent<InventoryItemListEntry>();
            if (newEntry == null)
            {
                continue;
            }
            
            // don't mark the item as seen if it isn't on the screen at its new position
            if (newEntry.GetWasSeen())
            {
                InventoryItem item = newEntry.GetItem();
                if (item != null)
                {
                    item.SetNew(false);
                }
            }
        }
    }

    /// <summary>
    /// Selects the first active entry whose item matches, or simply the first active entry when
    /// item is null; it goes through OnItemSelected so the receiver is notified. Returns false when
    /// nothing matches.
    /// </summary>
    public bool SelectByItem(InventoryItem item = null)
    {
        int count = m_itemListParent.transform.childCount;
        if (count > 0)
        {
    	    for (int i = 0; i < count; i++)
    	    {
    	        GameObject current = m_itemListParent.transform.GetChild(i).gameObject;
                if (current.activeSelf)
    	        {
                    InventoryItemListEntry entry = current.GetComponent<InventoryItemListEntry>();
                    if (entry != null)
                    {
                        if (item == null || item == entry.GetItem())
                        {
                            OnItemSelected (entry);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Every entry with a component is updated, active or not; a null item matches entries whose
    /// item is null, and if several match, the last one's position is kept.
    /// </summary>
    public void Select(InventoryItem item = null)
    {
        m_selected = item;

        var highlightSelected = InventoryItemListEntry.CheckModeFlag (m_mode, InventoryItemListMode.HighlightSelected);
        
        int count = m_itemListParent.transform.childCount;
        GameObject current = null;
        for (int i = 0; i < count; ++i)
        {
            current = m_itemListParent.transform.GetChild(i).gameObject;
            InventoryItemListEntry entry = current.GetComponent<InventoryItemListEntry>();
            if (entry != null)
            {
                bool matchFound = entry.GetItem() == item;
                entry.SetSelected(matchFound, highlightSelected);
                
                if (matchFound)
                {
                    // Keep track of last selected WorldPos - used for quick equip feature
                    m_lastSelectedWorldPos = current.transform.position;
                }
            }
            
        }
    }

    public bool IsItemSelected(InventoryItem item)
    {
        return (item == m_selected);
    }

    /// <summary>
    /// When off, drags still scroll and widen the list, but no item slides or starts its own drag.
    /// </summary>
    public void EnableDragAndDrop(bool on)
    {
        m_dragAndDropEnabled = on;
    }

    #endregion
    
    #region DRAG TO EXTEND SCROLLRECT WIDTH

    /// <summary>
    /// The flag ensures the widening is applied once per drag and undone once, however many calls
    /// arrive.
    /// </summary>
    private void TemporarilyWidenScrollRect()
    {
        if (!m_scrollListIsWidened)
        {
            ModifyScrollRectWidth(1);
            m_scrollListIsWidened = true;
        }
    }
    
    private void ReturnScrollRectToRegularWidth()
    {
        if (m_scrollListIsWidened)
        {
            ModifyScrollRectWidth(-1);
            m_scrollListIsWidened = false;
        }
    }

    /// <summary>
    /// Changes the parent's width by 2 × (nudge + slide), 160 with the defaults. It clears the flag
    /// itself, but both callers set the flag after calling, so their value is the one that stays.
    /// </summary>
    private void ModifyScrollRectWidth(float signFactor)
    {
        float sizeDeltaDiff = (2 * (m_grabNudgeDistX + m_grabSlideDistX));
        RectTransform rt = transform.parent.GetComponent<RectTransform>();
        rt.sizeDelta = rt.sizeDelta + new Vector2(signFactor * sizeDeltaDiff, 0);
        m_scrollListIsWidened = false;
    }
    
    #endregion
    
    #region DRAG AND DROP

    /// <summary>
    /// Only a registered main button that the event system reports as selected can be grabbed;
    /// anything else leaves no item grabbed.
    /// </summary>
    private void StartItemSlide(PointerEventData eventData)
    {
        if (m_itemDragDir == ItemDragDirections.None)
        {
            return;
        }

        if (eventData.selectedObject == null)
        {
            return;
        }

        if (!m_mainButtons.Contains (eventData.selectedObject))
        {
            return;
        }
        
        m_grabbedItemTrans = eventData.selectedObject.GetComponent<RectTransform>();
        
        RectTransform rt = this.GetComponent<RectTransform>();
       
        m_grabPosX_Start = GetDirectionalPointerXFraction(rt, eventData);

        m_dragAndDropStarted = false;
    }

    /// <summary>
    /// A fraction above 1 means the pointer has passed the drag edge of this list; the entry found
    /// above the selected button then starts its own drag and sliding stops updating.
    /// </summary>
    private void UpdateItemSlide(PointerEventData eventData)
    {
        if (m_itemDragDir == ItemDragDirections.None)
        {
            return;
        }
        if (m_dragAndDropStarted)
        {
            return;
        }
        
        if (!m_mainButtons.Contains (eventData.selectedObject))
        {
            return;
        }

        RectTransform rt = this.GetComponent<RectTransform>();
        float directionalWidthFraction = GetDirectionalPointerXFraction(rt, eventData);

        bool dragTooFar = directionalWidthFraction > 1.0f;
        if (dragTooFar)
        {
            InventoryItemListEntry entry = eventData.selectedObject.GetComponentInParent<InventoryItemListEntry> ();
            if (entry != null)
            {
                entry.OnDragStart();
                m_dragAndDropStarted = true;
            }
        }
        else
        {
            m_grabPosX_Current = directionalWidthFraction;
        }
    }

    /// <summary>
    /// The button is snapped back to zero offset before the reference is cleared, because
    /// SetButtonSlidePos does nothing without it.
    /// </summary>
    private void EndItemSlide()
    {
        SetButtonSlidePos(0);
        m_grabbedItemTrans = null;
        m_dragAndDropStarted = false;
    }

    // size-independent
    private float GetDirectionalPointerXFraction(RectTransform rt, PointerEventData eventData)
    {
        Vector2 localCursor;
        // When the pointer cannot be mapped into the rect, 0.5 is returned, as if it were halfway
        // across.
        if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.enterEventCamera, out localCursor))
        {
            return 0.5f;
        }

        // 0 at the left edge and 1 at the right; e.g. xMin -200, width 400 and cursor x 100 give
        // 0.75, or 0.25 for LeftEdge. Values fall outside 0..1 when the pointer is outside the
        // rect.
        float fraction = (localCursor.x - rt.rect.xMin) / rt.rect.width;
        
        switch (m_itemDragDir)
        {
            case ItemDragDirections.LeftEdge:
                return 1.0f - fraction;
            
            case ItemDragDirections.RightEdge:
                
                return fraction;
        }
        
        // default - used for None type
        return 0.5f;
    }
    
    /// <summary>
    /// Moving the pointer back lowers the start point, so progress is always measured from the
    /// furthest point back reached during the drag.
    /// </summary>
    private void SlideButtonTowardsDesiredPos()
    {
        if (m_grabPosX_Current < m_grabPosX_Start)
        {
            m_grabPosX_Start = m_grabPosX_Current;
        }
        
        // Maps progress from start to edge onto roughly 0..1, with 1.01 keeping the divisor above
        // zero when the start is 1; start 0.5 and current 0.75 give 0.25 / 0.51 ≈ 0.49 and a
        // target of 30 + 0.49 × 50 ≈ 54.5.
        float grabSlide01 = (m_grabPosX_Current - m_grabPosX_Start) / (1.01f - m_grabPosX_Start);
        
        float grabSlide = (m_grabNudgeDistX + (grabSlide01 * m_grabSlideDistX));
        
        Vector3 localPosition = m_grabbedItemTrans.localPosition;
        float oldSlideDist = localPosition.x;
        // The current x is multiplied by the sign to turn it into a positive distance, so the Lerp
        // works the same for both edges before SetButtonSlidePos applies the sign again.
        float newSlideDist = Mathf.Lerp (oldSlideDist * m_itemDragDirection, grabSlide, Time.deltaTime * m_grabAnimSpeed);
        SetButtonSlidePos (newSlideDist);
    }

    /// <summary>
    /// A positive distance moves the button toward the drag edge; with LeftEdge, 54.5 becomes a
    /// local x of -54.5.
    /// </summary>
    private void SetButtonSlidePos(float slideDistance)
    {
        if (m_grabbedItemTrans == null)
        {
            return;
        }
        
        Vector3 localPosition = m_grabbedItemTrans.localPosition;
        localPosition.x = slideDistance * m_itemDragDirection;
        m_grabbedItemTrans.localPosition = localPosition;
    }
    
    
    #endregion
}
