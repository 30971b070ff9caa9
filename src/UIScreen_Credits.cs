/*
 * Resets the credits scroll each time the screen is entered, after base setup.
 */
using UnityEngine;

public class UIScreen_Credits : UIFrontEndScreen {

    [SerializeField]
    private PTUICreditsScroll m_creditsScroll;

    public override void Enter() {
        base.Enter();

        m_creditsScroll.Reset();
    }
}
