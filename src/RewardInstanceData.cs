/*
 * Base for per-instance reward display data: holds an RNG that is reseeded from the instance seed
 * on each UpdateData, and declares the art accessors that subclasses supply.
 */
using UnityEngine;

public abstract class RewardInstanceData
{
    protected PTRandom  m_rng   = new PTRandom(0,false);

    protected RewardInstanceData()
    {
    }

    public virtual void UpdateData(RewardInstance inst, int seed, int scalingLevel)
    {
        m_rng.Seed((uint)seed);
    }

    public abstract Color GetKeyColor();
    public abstract Sprite GetSmallSprite();

    public abstract Sprite GetBackingArt();

    /// <summary>
    /// Looks for a sprite with the same name under LargeRewardSprites in Resources and falls back
    /// to the small sprite.
    /// </summary>
    public Sprite LoadLargeSprite()
    {
        Sprite smallSprite = GetSmallSprite();

        string name = "LargeRewardSprites/" + smallSprite.name;
        
        Sprite largeSprite = Resources.Load<Sprite>(name);

        return largeSprite ?? smallSprite;
    }
}
