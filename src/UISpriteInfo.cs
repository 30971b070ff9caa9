/*
 * Serializable pairing of a sprite with a key colour, implicitly convertible to its Sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class UISpriteInfo
{
    public Sprite Sprite;
    public Color KeyColour;
    public static implicit operator Sprite(UISpriteInfo uisi) { return uisi.Sprite; }
    public UISpriteInfo()
    {
    }
}
