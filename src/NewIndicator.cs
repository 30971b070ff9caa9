/*
 * Spins two spinner objects in opposite directions, the second at twice the speed, even while game
 * time is paused.
 */
using UnityEngine;

public class NewIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject[]        m_spikySpinner;
    [SerializeField]
    private float               m_spikySpinSpeed;

    private void Update()
    {
        // Unscaled time keeps the rotation going when timeScale is 0. The array needs at least two
        // entries.
        m_spikySpinner[0].transform.Rotate(Vector3.forward, Time.unscaledDeltaTime * m_spikySpinSpeed);
        m_spikySpinner[1].transform.Rotate(Vector3.forward, Time.unscaledDeltaTime * -2 * m_spikySpinSpeed);
    }

}
