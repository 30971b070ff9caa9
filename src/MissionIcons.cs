/*
 * Maps mission icon IDs to sprites set in the inspector, with m_sprites in the same order as
 * SpriteID.
 */
using UnityEngine;
using System;

public class MissionIcons : MonoBehaviour 
{
    public enum SpriteID
    {
        UnfilledStar,
        FilledStar,
        FilledStar_All,
        Story,
        Time,
        Kill,
        Destroy,
        Assassinate,
        Escort,
        Protect,
        HardMode,
        Patrol
    }
    
    [SerializeField]
    private Sprite[] m_sprites;

    public Sprite GetSprite(SpriteID sprite)
    {
        return m_sprites[(int)sprite];
    }

    public Sprite GetSprite(string spriteStr)
    {
        // The name must match a SpriteID member exactly; Enum.Parse throws for any other string.
        MissionIcons.SpriteID sprite = (MissionIcons.SpriteID)System.Enum.Parse(typeof(MissionIcons.SpriteID), spriteStr);
        return m_sprites[(int)sprite];
    }
}
