/*
 * Holds the player's ability flags (basic, cannon and carapace weapons, shield, zoom, combat
 * damage text) in one shared object that GetInstance creates on first call. Callers read flags
 * with the Is methods and change them with the Set methods. The setters invoke
 * OnGameFeaturesDataChanged when it is non-null, and SetWeaponAvailability also toggles the
 * matching HUD cooldown. Init turns the weapon, shield and zoom flags on for the shared instance.
 */
using UnityEngine;

public class GameFeatures
{
    public delegate void OnChangeGameFeaturesData();

	static private GameFeatures m_instance;
    private GameFeaturesData m_playerCurrentAvailableAbilities;
    /// <summary>
    /// Invoked with no arguments after a setter changes a flag; null means no listener.
    /// </summary>
    public OnChangeGameFeaturesData OnGameFeaturesDataChanged = null;

    public GameFeatures()
    { }

	static public GameFeatures GetInstance()
    {
		if (m_instance == null)
        {
			m_instance = new GameFeatures();
        }
		
		return m_instance;
    }
	
	public void Init()
	{
		m_instance.ResetAllWeaponsAndShield(true);
	}

    public bool IsWeaponAvailable(SelectedWeaponType weaponType)
    {
        // Weapon types not handled by the switch fall to default and report as available.
        bool isAvailable = true;

        switch (weaponType)
        {
            case SelectedWeaponType.Default:
                isAvailable = m_playerCurrentAvailableAbilities.BasicWeapon;
                break;
            case SelectedWeaponType.PrimaryCannon:
                isAvailable = m_playerCurrentAvailableAbilities.CannonWeapon;
                break;
            case SelectedWeaponType.CarapaceWeapon:
                isAvailable = m_playerCurrentAvailableAbilities.CarapaceWeapon;
                break;
            default:
                break;
        }

        return isAvailable;
    }

    public bool IsShieldAvailable()
    {
        return m_playerCurrentAvailableAbilities.Shield;
    }

    public bool IsZoomAvailable()
    {
        return m_playerCurrentAvailableAbilities.BasicZoom;
    }

    public void SetWeaponAvailability(SelectedWeaponType weaponType, bool available)
    {
        switch (weaponType)
        {
            case SelectedWeaponType.Default:
                m_playerCurrentAvailableAbilities.BasicWeapon = available;
                break;
            case SelectedWeaponType.PrimaryCannon:
                m_playerCurrentAvailableAbilities.CannonWeapon = available;
                break;
			case SelectedWeaponType.CarapaceWeapon:
				m_playerCurrentAvailableAbilities.CarapaceWeapon = available;
				break;
            default:
                break;
        }

        // Runs for every weapon type, even ones the switch ignores, and dereferences Game's
        // instance and HUD, so both must exist here.
        Game.GetInstance().GetHUD().ToggleCooldownSet(weaponType, available);

        if ( OnGameFeaturesDataChanged != null ) {
            OnGameFeaturesDataChanged();
        }
    }

    public void SetShieldAvailability(bool available)
    {
        m_playerCurrentAvailableAbilities.Shield = available;

        if (OnGameFeaturesDataChanged != null) {
            OnGameFeaturesDataChanged();
        }
    }

    public void SetZoomAvailability(bool available)
    {
        m_playerCurrentAvailableAbilities.BasicZoom = available;

        if (OnGameFeaturesDataChanged != null) {
            OnGameFeaturesDataChanged();
        }
    }

    /// <summary>
    /// Sets five flags together; CombatDamageText is left as it is and OnGameFeaturesDataChanged is
    /// not invoked.
    /// </summary>
    public void ResetAllWeaponsAndShield(bool available)
    {
        m_playerCurrentAvailableAbilities.BasicWeapon = available;
        m_playerCurrentAvailableAbilities.BasicZoom = available;
        m_playerCurrentAvailableAbilities.CannonWeapon = available;
        m_playerCurrentAvailableAbilities.CarapaceWeapon = available;
        m_playerCurrentAvailableAbilities.Shield = available;
    }
    
    private void PrintWeaponAvailability()
    {
    }

    public void SetCombatDamageText(bool available)
    {
        m_playerCurrentAvailableAbilities.CombatDamageText = available;

        if (OnGameFeaturesDataChanged != null) {
            OnGameFeaturesDataChanged();
        }
    }

    public bool IsDamageTextEnabled()
    {
        return m_playerCurrentAvailableAbilities.CombatDamageText;
    }

    public GameFeaturesData GetGameFeaturesData()
    {
        return m_playerCurrentAvailableAbilities;
    }
}
