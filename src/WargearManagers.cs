/*
 * Lazily creates and caches one persistent WargearManager per KnightInstance value. It forwards
 * OnExitGame and OnExitFE to whichever managers have been created.
 */
using UnityEngine;

public class WargearManagers
{
    private const int MaxKnights = 2;

    private static WargearManager[] s_instances;

    public WargearManagers()
    {
    }

    static WargearManagers()
    {
        s_instances = new WargearManager[ MaxKnights ];

        for ( int i = 0; i < MaxKnights; ++i )
        {
            s_instances[i] = null;
        }
    }

    public static WargearManager Get(KnightInstance inst)
    {
        // The enum value is used directly as the slot index, so only values 0 and 1 fit.
        int index = (int)inst;

        if (s_instances[index] == null)
        {
            GameObject obj = new GameObject("[WargearManager:" + inst.ToString() + "]");

            // Keeps the manager's object alive across scene loads, so the cached reference stays
            // valid.
            GameObject.DontDestroyOnLoad(obj);

            s_instances[index] = obj.AddComponent<WargearManager>();
            // Tells the new manager which knight it serves before Get returns it.
            s_instances[index].SetInstance(inst);
        }

        return s_instances[index];
    }

    public static void OnExitGame()
    {
        for (int i = 0; i < MaxKnights; ++i)
        {
            if (s_instances[i] != null)
            {
                s_instances[i].OnExitGame();
            }
        }
    }

    public static void OnExitFE()
    {
        for (int i = 0; i < MaxKnights; ++i)
        {
            if (s_instances[i] != null)
            {
                s_instances[i].OnExitFE();
            }
        }
    }
}
