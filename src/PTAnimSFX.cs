using System;
using UnityEngine;

[Serializable]
public class PTAnimSFX
{
    public string ID; // Anim name;
    public Transform transform; // Attach position
    /// <summary>
    /// Defaults to full volume (1) for newly created entries.
    /// </summary>
    public float Volume = 1;
}
