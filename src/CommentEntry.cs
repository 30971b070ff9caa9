/*
 * Holds one comment string shared by all instances. Enabling the component empties it and fills
 * the placeholder label from GameText, and UpdateComment replaces it.
 */
using UnityEngine;
using UnityEngine.UI;


public class CommentEntry : MonoBehaviour
{
	[SerializeField] Text m_placeholder;
	[SerializeField] string m_placeholderStringId = string.Empty;

    public static string m_comment = string.Empty;
    
	public CommentEntry()
	{
	}
 
 	public void OnEnable()
	{
        m_comment = string.Empty;

        m_placeholder.text = GameText.Get(m_placeholderStringId, false);    
	}
	
	public void UpdateComment(string comment)
    {
        m_comment = comment;
	}
}
