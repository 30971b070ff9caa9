/*
 * Progress threshold action; PTTweenerExtended calls TriggerNow once when progress reaches
 * AtProgress while Pending.
 */
using UnityEngine;
using System;

[Serializable]
public abstract class PTTweenerTrigger
{
    public float AtProgress;
    [HideInInspector]
    public bool Pending = true;

    public abstract void TriggerNow();
}
