/*
 * Runs the shared crosshair behaviour, then each frame sizes the ammo bar to the player cannon's
 * maximum charges and lights as many as it now holds.
 */
using UnityEngine;
using GalmeLor.UI;
using UnityEngine.UI;

public class GatlingCrosshair : BaseCrosshair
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
    }
}
