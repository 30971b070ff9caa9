using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws upgrade progress as lit and unlit dots, with optional glow highlights on the newest lit
/// dots.
/// </summary>
public class ItemUpgradeDots : MonoBehaviour
{
    [SerializeField] 
    private Image[] m_dots;

    [SerializeField]
    private Sprite[] m_stateSprites;

    private GameObject[] m_highlights;

    void Awake()
    {
        // Only dots that have a child get a highlight entry; the others stay null and are skipped.
        m_highlights = new GameObject[m_dots.Length];

        for (int i = 0; i < m_dots.Length; ++i)
        {
            if (m_dots[i].transform.childCount > 0)
            {
                GameObject childObject = m_dots[i].transform.GetChild(0).gameObject;
                m_highlights[i] = childObject;
            }
        }
    }

    public void SetUp(int numDots, int numSwitchedOn, int numGlowing = 0)
    {
        // Zero or one dot hides the whole row. numDots must not exceed m_dots.Length.
        if ((m_dots.Length > 0) && (numDots > 1))     // There will be bugs to fix if the level is ever 5, so stick with showing numDots dots
        {
            gameObject.SetActive(true);

            int i;
            for (i = 0; i < numDots; ++i)
            {
                m_dots[i].gameObject.SetActive(true);

                bool shouldHighlight = false;
                if (i >= numSwitchedOn)
                {
                    m_dots[i].sprite = m_stateSprites[0];       // Unlit
                }
                else
                {
                    m_dots[i].sprite = m_stateSprites[1];       // Lit

                    // Glows the last numGlowing lit dots, e.g. 4 lit with 2 glowing highlights
                    // indices 2 and 3.
                    shouldHighlight = (i >= numSwitchedOn - numGlowing);
                }

                GameObject highlightIfItExists = null;
                if (m_dots[i].transform.childCount > 0)
                {
                    highlightIfItExists = m_dots[i].transform.GetChild(0).gameObject;
                }

                if (highlightIfItExists != null)        // Make sure the object is configured correctly, otherwise this bugs out
                {
                    highlightIfItExists.SetActive(shouldHighlight);
                }
            }

            // Assumes at least five dots are assigned, or this throws an index error.
            for (; i < 5; ++i)      // Note: Magic number here, could drive up to 10, but art would need setting at 10 and the player's item level would have to be flexible too
            {
                m_dots[i].gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void HideAllHighlights()
    {
        for (int i = 0; i < m_highlights.Length; ++i)
        {
            GameObject highlight = m_highlights[i];
            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }
    }

    public void ShowHighlights(int firstHighlightedDot, int lastHighlightedDot)
    {
        for (int i = 0; i < m_highlights.Length; ++i)
        {
            GameObject highlight = m_highlights[i];
            if (highlight != null)
            {
                highlight.SetActive((i >= firstHighlightedDot) && (i <= lastHighlightedDot));
            }
        }
    }
}
