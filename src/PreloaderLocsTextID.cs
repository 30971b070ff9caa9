using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------
/// Localisation Component: string identifier
/// Stores a string identifier, and updates Text object on start.
//--------------------------------------------------------------------
[ExecuteInEditMode]
public class PreloaderLocsTextID : MonoBehaviour
{
    [SerializeField] protected string m_TextID;

    void Start()
    {
        UpdateString();
    }

    /// <summary>
    /// Does nothing when this object has no Text component. Because of ExecuteInEditMode, it also
    /// runs in the editor, where it still needs a Preloader instance.
    /// </summary>
    void UpdateString()
    {
        Text txt1 = GetComponent<Text>();
        if( txt1 != null )
        {
            txt1.text = PreloaderLocs.GetInstance().GetString( m_TextID );
        }
    }
}
