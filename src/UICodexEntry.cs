/*
 * Binds one codex entry to a list row. SetUp stores the entry, records its one-based row index on
 * it, fills the localized title, sizes the background and shows the new marker while the entry is
 * unseen. Select marks the entry seen and toggles the open flag, which IsOpen reads and SetClosed
 * clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICodexEntry : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro m_text;
    [SerializeField]
    private GameObject m_backgroundRect;
    [SerializeField]
    private GameObject m_newMarker;

    public CodexEntry m_entry;

    private bool m_open = false;

    public void SetUp(CodexEntry entry, int indentLevel, int index)
    {
        m_entry = entry;
        m_entry.UIEntryIndex = index + 1;
        m_text.text = DrateLin.Get("TextBlock_Codex", entry.StringID, false);
        RectTransform rt = m_backgroundRect.GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
        // Each indent level takes 50 units off a width of 430, so indent level 2 gives 330.
        size.x = 430f - indentLevel * 50f;
        rt.sizeDelta = size;
        m_newMarker.SetActive(!m_entry.Seen);
        m_open = false;
    }

    public string GetTextContent()
    {
        return m_entry.TextContent;
    }

    public string GetImageContent()
    {
        return m_entry.ImageContent;
    }

    public void Select()
    {
        m_entry.Seen = true;
        m_newMarker.SetActive(false);
        m_open = !m_open;

    }

    public void SetClosed()
    {
        m_open = false;
    }

    public bool IsOpen()
    {
        return m_open;
    }
}
