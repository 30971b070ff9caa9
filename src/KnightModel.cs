/// <summary>
///  A model of a Knight used internally by the front end
/// Can be used to render UI displays of mission results, level selection
/// or anywhere you want to make up a Knight outside of an active Mission
/// </summary>
public class KnightModel {
    /// <summary>
    ///  List of available knight models
    /// </summary>
    public enum MeshType
    {
        None,
        ImperialKnight,
        ChaosKnight,
        QuestorisKnight
    };

    public KnightModel() {
    }

    /// <summary>
    /// Maps a mesh type to the player prefab path under Player/. None and any value outside the
    /// enum fall through to "Unknown", so callers must check for that rather than expect null.
    /// </summary>
    public static string GetPlayerPrefabPath(MeshType meshType)
    {
        switch (meshType)
        {
        case MeshType.None:
            break;
        case MeshType.ImperialKnight:
            return "Player/Player";
        case MeshType.ChaosKnight:
            return "Player/ChaosPlayer";
        case MeshType.QuestorisKnight:
            return "Player/QuestorisPlayer";
        }

        return "Unknown";
    }

    /// <summary>
    /// NPC prefabs are used on the front end, for example in
    /// mission menu and results
    /// </summary>
    /// <param name="meshType"></param>
    /// <returns></returns>
    public static string GetNPCPrefabPath(MeshType meshType)
    {
        // Same mapping as GetPlayerPrefabPath but to the NPC prefab of each variant. Adding a
        // MeshType needs a case here and there, or it resolves to "Unknown".
        switch (meshType)
        {
            case MeshType.None:
                break;
            case MeshType.ImperialKnight:
                return "Player/NPC_Knight";
            case MeshType.ChaosKnight:
                return "Player/NPC_ChaosKnight";
            case MeshType.QuestorisKnight:
                return "Player/NPC_QuestorisKnight";
        }

        return "Unknown";
    }
}
