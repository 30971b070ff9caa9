/*
 * Exposes the serialized array of locator objects to other code.
 */
using UnityEngine;

public class UISupplyRunLocatorManager : MonoBehaviour
{
    [SerializeField]
    GameObject[] m_locators;

    public GameObject[] GetLocators()
    {
        return m_locators;
    }
}
