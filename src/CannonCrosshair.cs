/*
 * Adds the player cannon's ammo readout to the shared crosshair behaviour. Each frame the ammo bar
 * shows one slot per maximum charge, with the held charges lit. When the cannon is empty and the
 * crosshair active, two reload indicators appear and move apart, stretch and fade as the cooldown
 * timer runs.
 */
using UnityEngine;
using GalmeLor.UI;
using UnityEngine.UI;

public class CannonCrosshair : BaseCrosshair
{
    public ReplicateImage m_AmmoBar;
    public Image m_ReloadIndicatorL;
    public Image m_ReloadIndicatorR;

    public override void Update()
    {
        base.Update();
        PlayerCannon cannon = Game.GetInstance().GetPlayer().GetCannon();

        int numCharges = cannon.GetCooldown().GetNumCharges();
        int maxCharges = cannon.GetCooldown().GetMaxCharges();
        m_AmmoBar.numCopies = maxCharges;
        m_AmmoBar.litCount = numCharges;
        if (numCharges > 0 || !m_bActive)
        {
            m_ReloadIndicatorL.enabled = false;
            m_ReloadIndicatorR.enabled = false;
        }
        else
        {
            m_ReloadIndicatorL.enabled = true;
            m_ReloadIndicatorR.enabled = true;

            // Timer 0 puts each indicator 35 units from centre and timer 1 puts it 142 units away;
            // 0.5 gives 88.5.
            float xDistance = Mathf.Lerp(35f, 142f, cannon.GetCooldown().GetTimerValue());
            // Lerp clamps its input, so alpha stays at 1 until the timer reaches 0.75, then fades:
            // a timer of 0.9 gives 0.4, and 1 gives 0.
            float alpha = Mathf.Lerp(0, 1, (1f - cannon.GetCooldown().GetTimerValue()) * 4f);

            // Width reaches 0.5 at timer 0.5 and stays there.
            float scale = Mathf.Lerp(0.25f, 0.5f, cannon.GetCooldown().GetTimerValue() * 2f);


            // Only x is changed; y and z of position and scale are kept.
            Vector3 scaleCopy = m_ReloadIndicatorL.transform.localScale;
            scaleCopy.x = scale;
            Vector3 locPosCopy = m_ReloadIndicatorL.transform.localPosition;
            locPosCopy.x = -xDistance;
            m_ReloadIndicatorL.transform.localPosition = locPosCopy;
            m_ReloadIndicatorL.transform.localScale = scaleCopy;

            scaleCopy = m_ReloadIndicatorR.transform.localScale;
            scaleCopy.x = scale;
            locPosCopy = m_ReloadIndicatorR.transform.localPosition;
            locPosCopy.x = xDistance;
            m_ReloadIndicatorR.transform.localPosition = locPosCopy;
            m_ReloadIndicatorR.transform.localScale = scaleCopy;

            Color colorCopy = m_ReloadIndicatorL.color;
            // Sets the left image's alpha outright, and the result is written back every
            // frame.
            colorCopy.a = alpha;
            m_ReloadIndicatorL.color = colorCopy;
            // The right indicator takes the left one's whole colour, not just its alpha.
            m_ReloadIndicatorR.color = colorCopy;
        }
    }
}
