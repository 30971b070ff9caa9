using UnityEngine;

/// <summary>
/// Holds one HUDCooldown per weapon type as children; the first found child is the fallback.
/// </summary>
public class HUDCooldownSet : MonoBehaviour
{
    /// <summary>
    /// Choose the HUD cooldown to use based on the given weapon type.
    /// Disable all other HUD cooldowns in the set.
    /// </summary>
    public HUDCooldown SelectWeapon(ItemSubType weaponSubType)
    {
        HUDCooldown defaultHUDCooldown = null;
        HUDCooldown selected = null;
        for (int i = 0; i < transform.childCount; ++i)
        {
            HUDCooldown child = transform.GetChild(i).GetComponent<HUDCooldown>();
            if (child != null)
            {
                // Every child is disabled first so at most one stays visible after selection.
                child.gameObject.SetActive(false);
                if (defaultHUDCooldown == null)
                {
                    defaultHUDCooldown = child;
                }
                // Matched against the lower-cased enum name, so m_WeaponSubType must be written in
                // lower case to match.
                if (child.m_WeaponSubType == weaponSubType.ToString().ToLower())
                {
                    selected = child;
                }

            }
        }

        // Checked after the loop so every child is already hidden when the whole set is turned
        // off.
        if (weaponSubType == ItemSubType.None)
        { // none of the weapons equipped
            this.gameObject.SetActive(false);
            return null;
        }

        if (selected == null)
        {
            // no HUD element for this weapon type - use default, and show HUDCooldownSet
            selected = defaultHUDCooldown;
        }
        if (selected != null)
        {
            selected.gameObject.SetActive(true);
        }
        this.gameObject.SetActive(true);
        return selected;
    }

    /// <summary>
    /// Turn the whole set on/off
    /// </summary>
    public void ToggleCooldownSet(bool enabled)
    {
        this.gameObject.SetActive(enabled);
    }
}
