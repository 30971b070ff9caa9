/*
 * Loads on enable and unloads on disable in the same way as PTUIDynamicLoad, and gives the Image
 * the same priority over a RawImage. The difference is that the serialized value is a full asset
 * path. ResourcePath converts that path into a load key, and it recomputes the key on every read.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class PTUIDynamicLoadManual : MonoBehaviour {

    public const string RESOURCES_PATH_PREFIX = "Resources/";

    [SerializeField]
    string m_fullPath;

    public string FullPath { get { return m_fullPath; } set { m_fullPath = value; } }
    
    public string ResourcePath {

        get {
            // Appending "" turns a null m_fullPath into an empty string, so Contains does not
            // throw.
            string returnPath = m_fullPath + "";
            if (returnPath.Contains(RESOURCES_PATH_PREFIX)) {
                int indexOfSubstring = returnPath.IndexOf(RESOURCES_PATH_PREFIX);
                // Drops everything up to and including the first "Resources/", then strips the
                // extension. For example, "Assets/Art/Resources/Icons/star.png" becomes
                // "Icons/star". A path without "Resources/" gives an empty string, and OnEnable
                // then loads nothing.
                returnPath = returnPath.Remove(0, indexOfSubstring + RESOURCES_PATH_PREFIX.Length);
                returnPath = System.IO.Path.ChangeExtension(returnPath, null);
                return returnPath;
            }
            return string.Empty;
        } set {
            // Assigning ResourcePath stores the value as the full path, not as a key.
            m_fullPath = value;
        }
    }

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

        if (!string.IsNullOrEmpty(ResourcePath)) {

            if (m_cachedImage != null) {
                var sprite = Resources.Load<Sprite>(ResourcePath); m_cachedImage.sprite = sprite;
            }

            else if (m_cachedRawImage != null) {
                var tex = Resources.Load<Texture2D>(ResourcePath); m_cachedRawImage.texture = tex;
            }
        }
    }

    void OnDisable() {

        GetReferences();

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
