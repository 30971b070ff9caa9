/*
 * Shows the active or inactive weapon model depending on whether the linked large enemy is in
 * melee or can enter it, and scrolls the active blade's texture while it is active.
 */
using UnityEngine;

public class NPCMeleeWeapon : MonoBehaviour
{
    public AttackableLargeEnemy m_largeEnemy;
    
    public GameObject m_InactiveObject;
    public GameObject m_ActiveObject;

    public Renderer m_UVScrollingBlade;
    
    private bool m_meleeWeaponIsActive = false;
    public float m_UVScrollRate = 2.0f;
    private Vector4 m_vUVScroll = new Vector4(1f, 1f, 0f, 0f);

    void Update()
    {
        bool melee = m_largeEnemy.IsInMeleeOrMeleeable();

        // Objects are switched only on a change; the flag starts false, so an enemy already in
        // melee swaps them on the first frame.
        if (m_meleeWeaponIsActive != melee)
        {
            m_InactiveObject.SetActive(!melee);
            m_ActiveObject.SetActive(melee);
        }

        m_meleeWeaponIsActive = melee;

        if (m_meleeWeaponIsActive && m_UVScrollingBlade != null)
        {
            // The w component is the vertical texture offset within _MainTex_ST, and it is kept
            // inside 0..1.
            m_vUVScroll.w += Time.deltaTime * m_UVScrollRate;
            if (m_vUVScroll.w > 1.0f)
            {
                m_vUVScroll.w -= 1.0f;
            }
            m_UVScrollingBlade.material.SetVector("_MainTex_ST", m_vUVScroll);

        }
    }
}
