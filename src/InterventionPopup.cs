/*
 * Plain data for one popup: its scene, dialog offsets, button and arrow placement, delay,
 * behaviour flags and button lookup type.
 */
using UnityEngine;

public class InterventionPopup
{
    public PTUICustomLayoutScene CustomScene;
    public Vector2[] DialogOffset;
    public string ButtonName;
    public float ArrowAngle;
    public float ArrowDistanceOffset;
    public float Delay;
    public bool DragAndDrop;
    public bool WaitForCurrentToClose;
    public bool TriggerToolTips;
    public ButtonLookupTypes ButtonLookupType;
    public enum ButtonLookupTypes
    {
        None,
        WargearSlotNeedsUpgrade
    }
}
