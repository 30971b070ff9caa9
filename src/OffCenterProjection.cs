/*
 * Replaces the attached camera's projection every frame with a perspective matrix whose frustum is
 * shifted and zoomed. GetMatrixForLowResCam builds the same matrix for any other camera from this
 * component's settings.
 */
using UnityEngine;

public class OffCenterProjection : MonoBehaviour
{
    public float XOfs;
    public float YOfs;
    public float Zoom = 1.0f;

    void LateUpdate()
    {
        GetComponent<Camera>().projectionMatrix = PerspectiveOffCenter(GetComponent<Camera>(), new Vector2(XOfs, YOfs), Zoom);
    }

    public Matrix4x4 GetMatrixForLowResCam(Camera cam)
    {
        return PerspectiveOffCenter(cam, new Vector2(XOfs, YOfs), Zoom);
    }

    static Matrix4x4 PerspectiveOffCenter(Camera cam, Vector2 vOfs, float fZoom)
    {
        float n = cam.nearClipPlane;
        float f = cam.farClipPlane;

        // The near-plane half-height and half-width come from the vertical field of view and the
        // screen aspect, then shrink by Zoom; Zoom 2 halves both.
        float t = n * Mathf.Tan(Mathf.Deg2Rad * cam.fieldOfView * 0.5f);
        float r = t * Screen.width / Screen.height;

        r /= fZoom;
        t /= fZoom;

        // Offsets are fractions of the full frustum size: XOfs 0.5 shifts by half the width, so
        // the left edge lands on the centre line.
        vOfs.x *= r * 2.0f;
        vOfs.y *= t * 2.0f;

        float l = -r + vOfs.x;
        float w = r + vOfs.x;
        float b = -t + vOfs.y;
        float h = t + vOfs.y;

        // These are the usual off-centre frustum terms; with zero offsets a and c are 0 and the
        // matrix is a centred perspective.
        float x = 2f * n / (w - l);
        float y = 2f * n / (h - b);

        float a = (w + l) / (w - l);
        float c = (h + b) / (h - b);

        float q = -(f + n) / (f - n);
        float d = (-2f * f * n) / (f - n);
        float e = -1f;

        return new Matrix4x4
        {
            [0, 0] = x,
            [0, 1] = 0,
            [0, 2] = a,
            [0, 3] = 0,
            [1, 0] = 0,
            [1, 1] = y,
            [1, 2] = c,
            [1, 3] = 0,
            [2, 0] = 0,
            [2, 1] = 0,
            [2, 2] = q,
            [2, 3] = d,
            [3, 0] = 0,
            [3, 1] = 0,
            [3, 2] = e,
            [3, 3] = 0
        };
    }
}
