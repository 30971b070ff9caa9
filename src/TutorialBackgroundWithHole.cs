/*
 * Tutorial dialog background that blurs the main camera view into its image and passes a hole
 * position and scale to the image material's _MaskPos vector. The constructor stores each new
 * instance in the static field that GetInstance returns.
 */
using UnityEngine;

public class TutorialBackgroundWithHole : PTUIDialogBoxBackground
{
    private const float m_BackgroundGiantHoleScale = 0.52f;
    private const float m_BackgroundBigHoleScale = 0.325f;
    private const float m_BackgroundSmallHoleScale = 0.15f;

    public TutorialBackgroundWithHole()
    {
        s_Instance = this;
    }

    public static TutorialBackgroundWithHole GetInstance()
    {
        return s_Instance;
    }

    protected override void EnableEffect(bool enable)
    {
        // When disabled, the blur stops but m_image keeps the last texture it was given.
        var blurEffect = Game.GetInstance().GetCameraManager().GetMainCamera().GetComponentInChildren<ScreenBlur2>();

        if (enable)
        {
            blurEffect.EnableProcessing(true, true);
            m_image.texture = blurEffect.GetTexture();
        }
        else
        {
            blurEffect.EnableProcessing(false, false);
        }
    }

    public void SetHolePos(Vector2 normalisedPos, ETutorialBackgroundHoleScale eHoleScale)
    {
        float holeScale = 0f;
        if (eHoleScale == ETutorialBackgroundHoleScale.Small)
        {
            holeScale = m_BackgroundSmallHoleScale;
        }
        else if (eHoleScale == ETutorialBackgroundHoleScale.Big)
        {
            holeScale = m_BackgroundBigHoleScale;
        }
        else if (eHoleScale == ETutorialBackgroundHoleScale.Giant)
        {
            holeScale = m_BackgroundGiantHoleScale;
        }

        float aspectRatio = (float)Screen.width / (float)Screen.height;
        
        Vector4 MaskPos = Vector4.zero;
        // x is the inverse of the hole scale and y divides that by the aspect ratio. z and w shift
        // the position so that normalisedPos maps to 0.5. For example, Small (0.15) gives x of
        // about 6.67; at 16:9, y is about 3.75, and a centred position gives z of about -2.83 and
        // w of about -1.38. An unmatched enum leaves the scale at 0, which makes x infinite.
        MaskPos.x = 1f / holeScale;
        MaskPos.y = MaskPos.x / aspectRatio;
        MaskPos.z = 0.5f - normalisedPos.x * MaskPos.x;
        MaskPos.w = 0.5f - normalisedPos.y * MaskPos.y;
        m_image.material.SetVector("_MaskPos", MaskPos);
    }

    public static TutorialBackgroundWithHole s_Instance = null;
}
