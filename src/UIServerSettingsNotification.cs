/*
 * Notification subclass whose SetUp does nothing, so it adds no behaviour beyond UINotification.
 */
using UnityEngine;

public class UIServerSettingsNotification : UINotification {
    public void SetUp() {}
}
