/*
 * Fills a layout's image and text slots from a scene description. Each image slot at index i gets
 * the Texture2D loaded from the scene's Resources path at i. Each text slot gets the string from
 * DrateLin.Get for the scene's block and ID, passed through the shared token replacer when one is
 * registered. Slots beyond the shorter of each pair of arrays are left untouched.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PTUICustomLayout : MonoBehaviour
{
    [SerializeField]
    public string LayoutName;

    [SerializeField]
    private RawImage[] m_images;
    [SerializeField]
    private TextMeshProUGUI[] m_texts;

    static PTIStringTokenReplacer s_stringReplacer = null;

    /// <summary>
    /// The replacer is static, so one registration applies to every layout and replaces any earlier
    /// one.
    /// </summary>
    public static void RegisterTokenReplacer(PTIStringTokenReplacer tokenReplacer)
    {
        s_stringReplacer = tokenReplacer;
    }

    public virtual void Open(PTUICustomLayoutScene scene)
    {
        gameObject.SetActive(true);

        //Skip remaining images if any
        for (int img = 0; img < m_images.Length; img++)
        {
            if (img >= scene.Images.Length)
                break;

            // A missing resource loads as null and is still assigned, which clears that slot's
            // texture.
            Texture2D texture = Resources.Load<Texture2D>(scene.Images[img]);

            m_images[img].texture = texture;
        }

        //Skip remaining strings if any
        for (int text = 0; text < m_texts.Length; text++)
        {
            if (text >= scene.Strings.Length)
                break;

            string stringID = scene.Strings[text];
            // A null ID leaves that text slot's existing contents.
            if (stringID != null)
            {
                string display = DrateLin.Get(scene.StringsBlock, stringID, false);
                if (s_stringReplacer != null)
                {
                    display = s_stringReplacer.ReplaceTokens(display);
                }
                m_texts[text].text = display;
            }
        }
    } 
}
