using UnityEngine;

/// <summary>
/// Specific version of Spawner that stores the name of a GameObject then spawns it
/// </summary>
public class PatrolSpawner : Spawner
{
    [SerializeField]
    private PatrolSpawnerTypes m_spawnerType;

    // for building events, so you can flag this spawner with this var - basically tell when to end the game
    public bool IsEndMelee = false;

    //--------------------------------------------------------
    public PatrolSpawnerTypes SpawnerType
    {
        get { return m_spawnerType; }
    }
    //--------------------------------------------------------
    #region Spawner implementation
    public override bool SelectPrefab()
    {
        // Always false, so base selection never picks a prefab. It is set only through Init or
        // InitWithGameObject.
        return false;    // done this way so we could override in this class without breaking the Spawner base selectprefab method
    }
    #endregion
    //--------------------------------------------------------
    public bool Init(string objNameToSpawn)
    {
        // first store the prefab
        m_SelectedObjectPrefab = null;

        // quick check
        if (string.IsNullOrEmpty(objNameToSpawn))
        {
            return false;
        }

        // Try Load from our prefabs
        m_SelectedObjectPrefab = Resources.Load("Prefabs/Spawnables/" + objNameToSpawn, typeof(GameObject)) as GameObject;

        // The name is a path under Resources/Prefabs/Spawnables. If no GameObject is there, the
        // prefab stays null and this returns false.
        return m_SelectedObjectPrefab != null;
    }
    //--------------------------------------------------------
    public bool InitWithGameObject(GameObject go)
    {
        // A null argument clears the prefab and returns false.
        m_SelectedObjectPrefab = go;
        return m_SelectedObjectPrefab != null;
    }
}
