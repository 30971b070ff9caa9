/*
 * Records a scene name as the next scene, then exits the front end.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour
{
    public string SceneToLoad;

	public void LoadIt()
	{
		Global.SetNextScene( SceneToLoad );
        FrontEnd.GetInstance().ExitFE();
	}
}
