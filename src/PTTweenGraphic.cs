/*
 * Base that collects every Graphic on this GameObject before the inherited Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class PTTweenGraphic : PTTweenerWithCurve
{
    protected Graphic[] m_graphicComponents;

    protected override void Awake()
    {
        m_graphicComponents = GetComponents<Graphic>();
        base.Awake();
    }
}
