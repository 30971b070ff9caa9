/*
 * Sets the assigned Image to one of two sprites from a bool. SetSprites changes only the pair used
 * by later Toggle calls, not the sprite currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTSpriteToggle : MonoBehaviour {

    [SerializeField]
    private Image m_imageToToggle;
    [SerializeField]
    private Sprite m_ONsprite;
    [SerializeField]
    private Sprite m_OFFsprite;


    public void Toggle(bool toggleValue)
    {
        {
            m_imageToToggle.sprite = toggleValue ? m_ONsprite : m_OFFsprite;
        }
    }

    public void SetSprites(Sprite on,Sprite off)
    {
        m_ONsprite = on;
        m_OFFsprite = off;
    }
}
