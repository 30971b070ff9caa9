/// <summary>
/// Marks the level checkpoint that a restart resumes from.
/// </summary>
[System.Serializable]
public class LevelAction_Checkpoint : LevelAction
{
	protected override bool Process(float fTimeStep)
	{
		Game.GetInstance().GetLevelManager().CheckpointReached();
		return true;
	}
}
