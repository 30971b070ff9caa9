using UnityEngine;

/// <summary>
/// A weapon hint made in mission over the enemy it is about. It follows that enemy on the HUD and
/// removes itself once the enemy is dead or gone.
/// </summary>
public class WeaponTutorial : MonoBehaviour
{
	public AttackableObject AttackableObject;

	public void Show()
	{
		gameObject.SetActive(true);
		FollowTarget();
	}

	void LateUpdate()
	{
		FollowTarget();
	}

	private void FollowTarget()
	{
		if (AttackableObject == null || AttackableObject.IsDead())
		{
			Destroy(gameObject);
			return;
		}

		Camera camera = Game.GetInstance().GetCameraManager().GetMainCamera();
		Vector2 vScreenPos = camera.WorldToScreenPoint(AttackableObject.transform.position + Vector3.up * (AttackableObject.ApproxHeight / 2f));
		GetComponent<RectTransform>().anchoredPosition = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(vScreenPos);
	}
}
