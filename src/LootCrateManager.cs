/*
 * Keeps a static list of live loot crates: each crate adds itself on Spawn and removes itself when
 * its collect flight ends, and Reset forgets them all. CheckForTaps turns a screen touch into
 * collecting a crate.
 */
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------------------------------------
//	A class for managing active loot crates from killed enemies
//-----------------------------------------------------------------------
public class LootCrateManager
{
    //-------------------------------------------------------------------
    public LootCrateManager()
    {
    }

    //-------------------------------------------------------------------
    public static void Reset()
    {
        // Only forgets the crates; it neither collects them nor returns them to the pool.
        s_ActiveCrates.Clear();
    }

    //-------------------------------------------------------------------
    public static void Add(LootCrate c)
    {
        s_ActiveCrates.Add(c);
    }

    //-------------------------------------------------------------------
    public static void Remove(LootCrate c)
    {
        s_ActiveCrates.Remove(c);
    }

    //-------------------------------------------------------------------
    public static bool CheckForTaps(Vector2 touchPos)
    {
        for (int i = 0; i < s_ActiveCrates.Count; i++)
        {
            if (s_ActiveCrates[i].IsActive())
            {
                // The tap radius grows with the screen, so 1080 pixels high gives 135 pixels.
                float fCollectRadius = Screen.height * 0.125f;

                Camera cam = Game.GetInstance().GetCameraManager().GetMainCamera();
                Vector3 vWorldPos = s_ActiveCrates[i].transform.position;
                Vector3 vScreenPos = cam.WorldToScreenPoint(vWorldPos);
                // Only the projected x and y are compared; the depth is ignored.
                Vector2 vDiff = new Vector2(vScreenPos.x, vScreenPos.y) - touchPos;

                if (vDiff.magnitude < fCollectRadius)
                {
                    // Tapped it, collect it!
                    s_ActiveCrates[i].Collect();
                    // At most one crate is collected per tap, the first in list order that is
                    // within range.
                    return true;
                }
            }
        }

        return false;
    }

    //-------------------------------------------------------------------
    // Member Data:
    private static List<LootCrate>              s_ActiveCrates = new List<LootCrate>();
}
