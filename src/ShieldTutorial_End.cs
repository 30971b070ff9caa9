using UnityEngine;

/// <summary>
/// Closing stage of the shield tutorial that only records that it was shown.
/// </summary>
public class ShieldTutorial_End : PTTutorialStage
{
    public override void OnEnter()
    {
        base.OnEnter();

        // increase show count
        GameDataTutorials Tutorials = GameData.GetInstance().GetTutorials();
        // Incremented on every entry of the stage.
        Tutorials.ShieldTutorial_RS02ShowCount++;

        // this stage has no end condition and always succeeded.
        OnSucceeded();
    }
}
