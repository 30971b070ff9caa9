/*
 * Device checks; the single aspect-ratio check always returns false.
 */
using UnityEngine;

public static class PTDeviceInfo
{
    public static bool IsWideAspectRatioIphone()
    {
        return false;
    }
}
