/*
 * Only holds a serialized UnityEvent set up in the inspector; it defines no methods.
 */
using UnityEngine;
using UnityEngine.Events;

public class PerformActionWhenInternetConnects : MonoBehaviour
{
    [SerializeField]
    UnityEvent m_event = new UnityEvent();
}
