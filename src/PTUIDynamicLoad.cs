/*
 * Loads a sprite or texture from Resources when the object is enabled and unloads it when the
 * object is disabled, so the asset stays loaded only while shown. The hidden serialized path is
 * used as the load key exactly as stored. If both an Image and a RawImage are present, the Image
 * is used.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class PTUIDynamicLoad : MonoBehaviour {

    public const string RESOURCES_PATH_PREFIX = "Resources/";

    [SerializeField]
    [HideInInspector]
    string m_resourcePath;

    Image m_cachedImage;
    RawImage m_cachedRawImage;

    void GetReferences() {
        if (m_cachedImage == null) {
            m_cachedImage = GetComponent<Image>();
        }
        if (m_cachedRawImage == null) {
            m_cachedRawImage = GetComponent<RawImage>();
        }
    }

    void OnEnable() {

        GetReferences();

        if (!string.IsNullOrEmpty(m_resourcePath)) {      
            if (m_cachedImage != null) {
                var sprite = Resources.Load<Sprite>(m_resourcePath); m_cachedImage.sprite = sprite;
            }

            else if (m_cachedRawImage != null) {
                var tex = Resources.Load<Texture2D>(m_resourcePath); m_cachedRawImage.texture = tex;
            }
        }
    }

    void OnDisable() {

        GetReferences();

        // Whatever sprite the Image currently holds is unloaded, not only one that OnEnable
        // loaded. The reference is cleared before UnloadAsset so the graphic never points at an
        // unloaded asset.
        if (m_cachedImage != null && m_cachedImage.sprite != null) {
            var sprite = m_cachedImage.sprite;
            m_cachedImage.sprite = null;
            Resources.UnloadAsset(sprite);
        }

        else if (m_cachedRawImage != null && m_cachedRawImage.texture != null) {
            var tex = m_cachedRawImage.texture;
            m_cachedRawImage.texture = null;
            Resources.UnloadAsset(tex);
        }
    }
}
