using UnityEngine;

public class ScanlineScaler
{
    /// <summary>
    /// Sets the scanline shader global variables.
    /// </summary>
    public static void ApplyScale()
    {
        int nativeHeight = PerformanceManager.GetNativeResolutionY();
        // Example: a native height of 720 gives 0.5 * 720 / 16 = 22.5. Above 1000 the value is
        // halved, so 1080 gives 33.75 / 2 = 16.875.
        float cycleScale = 0.5f * nativeHeight / 16.0f;

        // To ease the eye strain on higher res/higher dpi platforms
        // take some allocated resolution out at the point where things
        // start to look cramped.
        if (nativeHeight > 1000)
        {
            cycleScale *= 0.5f;
        }

        Vector4 scanlineScale = Vector4.zero;
        scanlineScale.x = 1.0f;             // Line Darkness
        scanlineScale.y = cycleScale;       // Cycle Period
        scanlineScale.z = cycleScale;       // Cycle Currency
        // Example: a height of 720 gives 1 / 360.
        scanlineScale.w = 1.0f / (nativeHeight * 0.5f);          // Cycle Border
        Shader.SetGlobalVector("_ScanlineScale", scanlineScale);
    }
}
