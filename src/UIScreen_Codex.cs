/*
 * Builds a collapsible tree of unlocked codex entries as rows under one parent, and shows the
 * selected entry's text and image in a scrolling content pane. Enter clones a template row for
 * each unlocked entry in depth-first order, shows only the top-level rows, then selects the first
 * row. Exit destroys the clones and unloads the text block that Enter loaded. Pressing a row
 * selects it and opens or closes its descendants by switching rows on or off through each entry's
 * UIEntryIndex. The list height is then recomputed from the number of visible rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIScreen_Codex : UIScreenBase_Map {

    [SerializeField]
    private DrateLinMeshPro m_progressText;

    [SerializeField]
    private Image m_progressBar;

    [SerializeField]
    private DrateLinMeshPro m_contentText;

    [SerializeField]
    private RawImage m_contentImage;

    [SerializeField]
    private ScrollRect m_scrollRect;

    [SerializeField]
    private GameObject m_codexEntryTemplate;

    [SerializeField]
    private GameObject m_codexEntryParent;

    /// <summary>
    /// Current tree depth during AddCodexEntriesRecursive; Enter starts it at -1 so the first call
    /// raises it to 0 for top-level entries.
    /// </summary>
    private int					m_indentationLevel;
    private UICodexEntry		m_currentEntry;

    private CodexData			m_codexData;

    /// <summary>
    /// Running count of rows created in Enter, handed to each row in creation order starting at 0.
    /// </summary>
    private int					m_indexCounter;

    /// <summary>
    /// Grid cell height, read in Enter before the first selection because
    /// UpdateEntriesScrollHeight, which SelectEntry calls, multiplies it by the visible row count.
    /// </summary>
    private float				m_heightOfEntry;

    private void Awake() {

        if( m_codexData == null ) {
            m_codexData = (CodexData)PTXmlResources.Instance.Get( "CodexData" );
        }
    }

    public override void Enter()
    {
        PTXmlResourceContainer.Load( "TextBlock_Codex" );

        base.Enter();

        m_codexData.UpdateUnlocking();

        m_indentationLevel = -1;
        m_indexCounter = 0;
        AddCodexEntriesRecursive( m_codexData.CodexEntryList );

        GridLayoutGroup layoutGroup = m_codexEntryParent.GetComponent<GridLayoutGroup>();
        m_heightOfEntry = layoutGroup.cellSize.y;

        // Hidden after cloning so the template is neither shown nor counted by
        // UpdateEntriesScrollHeight, which counts only active children; Exit turns it back on.
        m_codexEntryTemplate.SetActive( false );

        int progress = m_codexData.GetNumUnlocked();
        int total = m_codexData.GetNumEntries();
        // For example, 3 unlocked out of 12 entries fills the bar to 0.25.
        m_progressBar.fillAmount = (float)progress / (float)total;
        m_progressText.text = string.Format( GameText.Get( "STR_PROGRESS_X_OF_Y" ), progress, total );

        // pressing first entry in the list for aesthetics
        Transform firstChild = m_codexEntryParent.gameObject.transform.childCount > 1 ? m_codexEntryParent.gameObject.transform.GetChild(1) : null; // 0 is TemplateObject
        // firstChild is null when no entry is unlocked, so this null check guards that case.
        if( firstChild != null )
        {
            GameObject firstChildObject = firstChild.gameObject;
            UICodexEntry UIentry = firstChildObject.GetComponent<UICodexEntry>();
            SelectEntry( UIentry, false );
            UIentry.SetClosed();
        }

    }


    /// <summary>
    /// Depth-first: a row is created for an unlocked entry before its children's rows, so a
    /// parent's row comes before its subtree's rows. A locked entry is skipped together with its
    /// whole subtree, since the recursion only happens inside the unlocked branch.
    /// </summary>
    private void AddCodexEntriesRecursive( List< CodexEntry > codexEntries ) {

        m_indentationLevel ++;

        for( int i = 0; i < codexEntries.Count; ++i ) {

            if( codexEntries[ i ].Unlocked ) {

                GameObject newObject = Object.Instantiate( m_codexEntryTemplate ) as GameObject;
                newObject.transform.SetParent( m_codexEntryParent.transform, false );

                UICodexEntry newEntry = newObject.GetComponent<UICodexEntry>();
                newEntry.SetUp( codexEntries[ i ], m_indentationLevel, m_indexCounter );
                m_indexCounter ++;

                if( codexEntries[ i ].CodexEntryList != null ) {
                    AddCodexEntriesRecursive( codexEntries[ i ].CodexEntryList );
                }

                // Only top-level rows start visible; nested rows stay hidden until an ancestor is
                // opened through SelectEntry.
                newObject.SetActive( m_indentationLevel == 0 );
            }
        }

        --m_indentationLevel;
    }

    public override void Exit() {

        int childCount = m_codexEntryParent.transform.childCount;

        // Destroy is deferred to the end of the frame, so the children stay in place during this
        // loop and the count taken above and the indices stay valid.
        for( int i = 0; i < childCount; ++i ) {

            GameObject childObject = m_codexEntryParent.transform.GetChild( i ).gameObject;

            if( childObject != m_codexEntryTemplate.gameObject ) {
                Destroy( childObject );
            }
        }

        m_codexEntryTemplate.SetActive( true );

        // Releases the text block loaded at the start of Enter.
        DrateLin.UnregisterBlockAndUnload( "TextBlock_Codex" );

        base.Exit();
    }

    public void EntryPressed( UICodexEntry entry ) {
        SelectEntry( entry, true );
    }

    public void SelectEntry( UICodexEntry entry, bool recurse ) {

        // Select runs on every press, but the content pane is only rebuilt when a different row is
        // chosen, so pressing the current row again only opens or closes it.
        entry.Select();

        if( entry != m_currentEntry ) {
            m_currentEntry = entry;

            string imageContent = entry.GetImageContent();

            if( imageContent != null ) {
                Texture2D texture = Resources.Load< Texture2D >( imageContent );
                m_contentImage.texture = texture;

                RectTransform rt = m_contentImage.GetComponent< RectTransform >();
                Vector2 sizeDelta = rt.sizeDelta;
                // The image rect takes the texture's pixel size, e.g. a 256x128 texture gives a
                // 256 by 128 rect.
                sizeDelta.x = texture.width;
                sizeDelta.y = texture.height;
                rt.sizeDelta = sizeDelta;
            }

            string textContent = entry.GetTextContent();

            if( textContent != null ) {
				m_contentText.text = DrateLin.Get( "TextBlock_Codex", textContent );
				// Passes the current image size plus margins of 50 horizontally and 20 vertically.
				m_contentText.SetIndentUntil(m_contentImage.texture.width + 50, m_contentImage.texture.height + 20);
				m_contentText.ForceMeshUpdate(); //to ensure text scrolls correctly
				
                // Full text height plus 50 of padding; e.g. extents of 200 give a height of 450,
                // which sets how far the content pane can scroll.
                float height = m_contentText.bounds.extents.y * 2.0f + 50;
                RectTransform rt = m_contentText.gameObject.GetComponent< RectTransform >();
                Vector2 sizeDelta = rt.sizeDelta;
                sizeDelta.y = height;
                rt.sizeDelta = sizeDelta;                
            }

            m_scrollRect.StopMovement();
            // A vertical normalized position of 1 is the top of a ScrollRect, so each newly
            // selected entry starts unscrolled.
            m_scrollRect.verticalNormalizedPosition = 1.0f;

			// Reported once per change of selection, with the entry's StringID.
			GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Complete, QuestTypeComplete.EComplete.LearnCodex, entry.m_entry.StringID );
		}

        // Enter passes false so the initial selection does not expand the tree; presses pass true.
        if( recurse ) {

            if( entry.IsOpen() ) {
                RecursivelyOpen( entry.m_entry.CodexEntryList );
                entry.m_entry.Open = true;
            }
            else {
                // Only the pressed entry's Open flag changes, so nested children keep their own
                // flags and a later RecursivelyOpen restores their expanded state.
                RecursivelyClose( entry.m_entry.CodexEntryList );
                entry.m_entry.Open = false;
            }
        }

        UpdateEntriesScrollHeight();
    }

    /// <summary>
    /// Shows each direct child's row and descends only into children whose Open flag is set, so
    /// collapsed branches stay hidden.
    /// </summary>
    public void RecursivelyOpen( List< CodexEntry > list ) {

        for( int i = 0; i < list.Count; ++i ) {
            int entryIndex = list[ i ].UIEntryIndex;
            m_codexEntryParent.gameObject.transform.GetChild( entryIndex ).gameObject.SetActive( true );

            if( list[ i ].Open ) {
                RecursivelyOpen( list[ i ].CodexEntryList );
            }
        }
    }

    /// <summary>
    /// Hides each direct child's row; only open children are descended into, because rows below a
    /// closed child are already hidden.
    /// </summary>
    public void RecursivelyClose( List< CodexEntry > list ) {

        for( int i = 0; i < list.Count; ++i ) {
            int entryIndex = list[ i ].UIEntryIndex;
            m_codexEntryParent.gameObject.transform.GetChild( entryIndex ).gameObject.SetActive( false );

            if( list[ i ].Open ) {
                RecursivelyClose( list[ i ].CodexEntryList );
            }
        }
    }

    /// <summary>
    /// Sizes the row parent to visible rows times cell height, e.g. 8 active rows with a 60-unit
    /// cell give 480, so the list scrolls only as far as the visible rows reach.
    /// </summary>
    private void UpdateEntriesScrollHeight() {

        Transform parentTransform = m_codexEntryParent.gameObject.transform;
        int numChildren = parentTransform.childCount;

        int numActiveEntries = 0;
        for( int i = 0; i < numChildren; ++i ) {
            if( parentTransform.GetChild( i ).gameObject.activeSelf ) {
                numActiveEntries ++;
            }
        }

        RectTransform rt = m_codexEntryParent.GetComponent< RectTransform >();
        Vector2 sizeDelta = rt.sizeDelta;
        sizeDelta.y = m_heightOfEntry * numActiveEntries;
        rt.sizeDelta = sizeDelta;
    }
}
